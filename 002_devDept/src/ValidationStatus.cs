/// <summary>
/// Outcome of checking a license or one of its parts. Callers rely on Valid being 2 and Trial 4
/// (the states that do not block) and on Unknown being the default.
/// </summary>
public enum ValidationStatus
{
    Unknown,
    Invalid,
    Valid,
    Expired,
    Trial,
    TrialExpired,
    InactiveTrial,
    Licensed,
    NotLicensed,
    NotActivated,
    Active,
    Available,
    Unavailable,
    Limited,
    Restricted,
    Unrestricted,
    Unpermitted,
    Denied,
    Disabled,
    Missing,
    Corrupted,
    Pending,
    Retry,
    NeedsUser,
    Success,
    Failure,
    InternalError,
    HardwareMismatch,
    EditionNotSupported,
    PointUnsupported,
    IPAddress,
    LicenseServer,
    Runtime
}
