/*
 * Read-only getters for license details, several of them plain strings. The settings table is a
 * non-generic Hashtable, so callers must cast each key and value they read.
 */
using System;
using System.Collections;

internal interface ILicenseDetails
{
    Hashtable GetSettingsTable();
    string GetProductName();
    ProductLicense GetLicense();
    string GetCompany();
    string GetDescription();
    PropertyBag GetLicenseKind();
    bool IsBundled();
    bool IsSupported();
    string GetUrl();
    string GetSupportEmail();
    string GetLicensee();
    Version GetVersionInfo();
    string GetBuildId();
    bool IsPrerelease();
    DateTime GetExpiryDate();
    string GetIssuer();
}
