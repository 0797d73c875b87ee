/*
 * Holds the fields of one license record: version numbers, a product code, licensee name and
 * email, issue and expiry tick counts, an edition and a flags word. Each field has a plain get/set
 * pair that stores and returns the value unchanged, with no checks or conversion. The constructor
 * sets every field through these setters, so a new instance starts with empty strings rather than
 * nulls and with zero in each number except expiry.
 */
using System;

internal sealed class LicenseInfo
{
    /// <summary>
    /// UInt16 limits each version part to 0 through 65535.
    /// </summary>
    private UInt16 majorVersion;
    private UInt16 minorVersion;
    private string productCode;
    private string licenseeName;
    private string licenseeEmail;
    private Int64 issueTicks;
    private Int64 expiryTicks;
    private string edition;
    private Int64 flags;

    public LicenseInfo()
    {
        // Defaults go through the setters, so any logic later added to a setter also applies to a
        // fresh instance.
        SetMajorVersion(0);
        SetMinorVersion(0);
        SetProductCode(string.Empty);
        SetLicenseeName(string.Empty);
        SetLicenseeEmail(string.Empty);
        SetIssueTicks(0L);
        // Expiry starts at -1, unlike the issue ticks, so the two defaults differ and code
        // comparing them should not assume both start at zero.
        SetExpiryTicks(-1L);
        SetEdition(string.Empty);
        SetFlags(0L);
    }

    public UInt16 GetMajorVersion()
    {
        return majorVersion;
    }
    
    public void SetMajorVersion(UInt16 value)
    {
        majorVersion = value;
    }

    public UInt16 GetMinorVersion()
    {
        return minorVersion;
    }

    public void SetMinorVersion(UInt16 value)
    {
        minorVersion = value;
    }

    public string GetProductCode()
    {
        return productCode;
    }

    /// <summary>
    /// The setters do not reject null, so a string field can still become null after construction.
    /// </summary>
    public void SetProductCode(string value)
    {
        productCode = value;
    }

    public string GetLicenseeName()
    {
        return licenseeName;
    }

    public void SetLicenseeName(string value)
    {
        licenseeName = value;
    }

    public string GetLicenseeEmail()
    {
        return licenseeEmail;
    }

    public void SetLicenseeEmail(string value)
    {
        licenseeEmail = value;
    }

    public Int64 GetIssueTicks()
    {
        return issueTicks;
    }

    public void SetIssueTicks(Int64 value)
    {
        issueTicks = value;
    }

    public Int64 GetExpiryTicks()
    {
        return expiryTicks;
    }

    public void SetExpiryTicks(Int64 value)
    {
        expiryTicks = value;
    }

    public string GetEdition()
    {
        return edition;
    }

    public void SetEdition(string value)
    {
        edition = value;
    }

    public Int64 GetFlags()
    {
        return flags;
    }

    public void SetFlags(Int64 value)
    {
        flags = value;
    }
}
