internal interface IResetter
{
    void ResetTo(LicenseSession session, int value);
}
