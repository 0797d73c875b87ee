/// <summary>
/// Result of checking a licence's signature against this machine: the signature holds, it does
/// not, or the licence was signed for another machine.
/// </summary>
internal enum LicenseCheckState
{
    Invalid = 0,
    Valid = 1,
    Mismatch = 2,
}
