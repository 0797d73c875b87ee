using System;
using System.Collections;

internal interface ILicenseSummary
{
    Hashtable GetProperties();
    string GetTitle();
    ActivationLicense GetActivationLicense();
    string GetProductName();
    string GetCompany();
    ObservableStringDictionary GetStatus();
    bool IsActivated();
    bool IsTrial();
    string GetOwner();
    string GetEmail();
    string GetKey();
    Version GetVersion();
    string GetHardwareId();
    bool IsExpired();
    DateTime GetExpiration();
    string GetChecksum();
}
