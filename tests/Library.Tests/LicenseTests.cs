using devDept;
using devDept.Eyeshot;
using Xunit;

public class LicenseTests
{
    [Fact]
    public void UnlockWithMadeUpKeyLeavesProductLocked()
    {
        LicenseManager.Unlock(typeof(LicenseManager), "MADE-UP-0000-0000");

        Assert.Equal(licenseType.None, LicenseManager.ProductEdition);
    }

    [Fact]
    public void LibraryUnlockWithoutKeyKeepsTheApplicationKey()
    {
        // The library calls Unlock(null) when its first workspace type loads, after the
        // application may already have given its key.
        LicenseManager.Unlock(typeof(LicenseManager), "APP-KEY");
        LicenseManager.Unlock(null);

        Assert.Equal("APP-KEY", LicenseManager.SerialNumber);
    }
}
