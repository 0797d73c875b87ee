using System;
using System.Collections.Generic;
 
internal sealed class LicenseData
{
    string userId;

    string sessionId;

    string email;

    string firstName;

    string lastName;

    string licenseId;

    byte operation;

    byte status;

    byte sessionStatus;

    byte trialStatus;

    int validationTimeout;

    /// <summary>
    /// Holds raw ticks rather than a DateTime. The Get...Utc helpers below are the only place the
    /// encoding is interpreted.
    /// </summary>
    long validationDate;

    long offlineExpirationDate;

    int systemClockTolerance;

    int offlineModeTolerance;

    /// <summary>
    /// The dictionary is held by reference. The setter stores the caller's instance, so later edits
    /// by the caller show through here.
    /// </summary>
    System.Collections.Generic.Dictionary<string, string> machineInfo;

    long expirationDate;

    long trialExpirationDate;

    bool showRemainingDays;

    string message;

    string verboseMessage;

    string build;

    byte packageType;

    byte toolType;

    string hash;
    public LicenseData()
    {
    }

    public string UserId
    {
        get { return userId; }
        set { userId = value; }
    }

    /// <summary>
    /// Session Id
    /// </summary>
    public string SessionId
    {
        get { return sessionId; }
        set { sessionId = value; }
    }

    public string Email
    {
        get { return email; }
        set { email = value; }
    }

    /// <summary>
    /// First name
    /// </summary>
    public string FirstName
    {
        get { return firstName; }
        set { firstName = value; }
    }

    /// <summary>
    /// Last Name
    /// </summary>
    public string LastName
    {
        get { return lastName; }
        set { lastName = value; }
    }

    /// <summary>
    /// License Id associated to user
    /// </summary>
    public string LicenseId
    {
        get { return licenseId; }
        set { licenseId = value; }
    }

    /// <summary>
    /// Authorizes the client to use a specific Eyeshot component
    /// </summary>
    public byte Operation
    {
        get { return operation; }
        set { operation = value; }
    }

    /// <summary>
    /// Is the current license valid?
    /// </summary>
    public byte Status
    {
        get { return status; }
        set { status = value; }
    }

    /// <summary>
    /// Is the current session valid?
    /// </summary>
    public byte SessionStatus
    {
        get { return sessionStatus; }
        set { sessionStatus = value; }
    }

    /// <summary>
    /// Is the current trial valid?
    /// </summary>
    public byte TrialStatus
    {
        get { return trialStatus; }
        set { trialStatus = value; }
    }

    /// <summary>
    /// License badge validation timeout in minutes
    /// </summary>
    public int ValidationTimeout
    {
        get { return validationTimeout; }
        set { validationTimeout = value; }
    }

    /// <summary>
    /// Current license validation date
    /// </summary>
    public long ValidationDate
    {
        get { return validationDate; }
        set { validationDate = value; }
    }

    /// <summary>
    /// License badge expiration date
    /// </summary>
    public long OfflineExpirationDate
    {
        get { return offlineExpirationDate; }
        set { offlineExpirationDate = value; }
    }

    /// <summary>
    /// Clock tolerance in minutes
    /// </summary>
    public int SystemClockTolerance
    {
        get { return systemClockTolerance; }
        set { systemClockTolerance = value; }
    }

    /// <summary>
    /// Minutes of offline tolerance
    /// </summary>
    public int OfflineModeTolerance
    {
        get { return offlineModeTolerance; }
        set { offlineModeTolerance = value; }
    }

    /// <summary>
    /// The current machine attributes
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> MachineInfo
    {
        get { return machineInfo; }
        set { machineInfo = value; }
    }

    /// <summary>
    /// Date and time after which any Eyeshot use will not be possible
    /// </summary>
    public long ExpirationDate
    {
        get { return expirationDate; }
        set { expirationDate = value; }
    }

    /// <summary>
    /// Date and time after which any Eyeshot trial use will not be possible
    /// </summary>
    public long TrialExpirationDate
    {
        get { return trialExpirationDate; }
        set { trialExpirationDate = value; }
    }

    /// <summary>
    /// If true show license remaining validity period
    /// </summary>
    public bool ShowRemainingDays
    {
        get { return showRemainingDays; }
        set { showRemainingDays = value; }
    }

    /// <summary>
    /// Message to be shown on License validation failure
    /// </summary>
    public string Message
    {
        get { return message; }
        set { message = value; }
    }

    /// <summary>
    /// Detailed message to be shown on License validation failure
    /// </summary>
    public string VerboseMessage
    {
        get { return verboseMessage; }
        set { verboseMessage = value; }
    }

    /// <summary>
    /// The component version
    /// </summary>
    public string Build
    {
        get { return build; }
        set { build = value; }
    }

    /// <summary>
    /// The license type
    /// </summary>
    public byte PackageType
    {
        get { return packageType; }
        set { packageType = value; }
    }

    /// <summary>
    /// The tool type
    /// </summary>
    public byte ToolType
    {
        get { return toolType; }
        set { toolType = value; }
    }

    public string Hash
    {
        get { return hash; }
        set { hash = value; }
    }

    /// <summary>
    /// The stored longs are DateTime ticks (100 ns units since 0001-01-01). A value of 0 yields
    /// DateTime.MinValue, and a value outside the DateTime range throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal DateTime GetValidationDateUtc()
    {
        return new DateTime(ValidationDate, DateTimeKind.Utc);
    }

    /// <summary>
    /// Same tick convention as ValidationDate. The Kind is stamped as UTC without any conversion.
    /// </summary>
    internal DateTime GetExpirationDateUtc()
    {
        return new DateTime(ExpirationDate, DateTimeKind.Utc);
    }

    internal DateTime GetTrialExpirationDateUtc()
    {
        return new DateTime(TrialExpirationDate, DateTimeKind.Utc);
    }

    /// <summary>
    /// Offline expiry uses the same tick encoding. A caller comparing it with local time must
    /// convert first.
    /// </summary>
    internal DateTime GetOfflineExpirationDateUtc()
    {
        return new DateTime(OfflineExpirationDate, DateTimeKind.Utc);
    }

    /// <summary>
    /// The timeout is whole minutes, so 90 becomes a span of 1 h 30 min. A negative value gives a
    /// negative span.
    /// </summary>
    internal TimeSpan GetValidationTimeSpan()
    {
        return TimeSpan.FromMinutes((double)ValidationTimeout);
    }

    /// <summary>
    /// Clock tolerance in minutes turned into a span, for example 5 becomes 00:05:00.
    /// </summary>
    internal TimeSpan GetSystemClockToleranceSpan()
    {
        return TimeSpan.FromMinutes((double)SystemClockTolerance);
    }

    /// <summary>
    /// Offline tolerance in minutes. A value of 0 gives TimeSpan.Zero, which leaves no offline
    /// grace.
    /// </summary>
    internal TimeSpan GetOfflineModeToleranceSpan()
    {
        return TimeSpan.FromMinutes((double)OfflineModeTolerance);
    }
}
