/*
 * Read-only view of a license: product, company, key, serial, user, machine, host, version,
 * validity, activation, expiry, properties and device info.
 */
using System;
using System.Collections;

internal interface ILicenseContext
{
    Hashtable GetProperties();
    string GetProductName();
    IPageContext GetLicenseScope();
    string GetLicenseKey();
    string GetUserName();
    ObservableStringDictionary GetDeviceInfo();
    bool IsValid();
    bool IsActivated();
    string GetMachineId();
    string GetSerialNumber();
    string GetCompany();
    Version GetVersion();
    string GetProductCode();
    bool IsExpired();
    DateTime GetExpiryDate();
    string GetHostName();
}
