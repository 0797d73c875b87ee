/// <summary>
/// Applies an int state through a LicenseValidator in a single void call.
/// </summary>
internal interface IStateSetter
{
    void SetState(LicenseValidator validator, int state);
}
