/*
 * License state contract built on top of ILabelHolder and IVersionedItem. Most flag and count
 * getters come with a matching setter, and every validation member takes a LicenseValidator.
 */
using System;
using System.ComponentModel;
using ZaltaVex.Licensing.v5;

internal interface ILicenseInfo : ILabelHolder, IVersionedItem
{
    bool IsActivated();
    ProductLicense GetLicense();
    bool IsTrial();
    void SetTrial(bool trial);
    bool IsExpired();
    void SetExpired(bool expired);
    string GetKey();
    void SetKey(string key);
    CodeAlgorithm GetAlgorithm();
    void SetAlgorithm(CodeAlgorithm algorithm);
    bool IsRegistered();
    void SetRegistered(bool registered);
    bool IsOffline();
    void SetOffline(bool offline);
    int GetMaxUsers();
    void SetMaxUsers(int maxUsers);
    int GetUsageCount();
    void SetUsageCount(int count);
    /// <summary>
    /// GetDaysLeft and GetVersion have no setters here; SetVersion comes from IVersionedItem.
    /// </summary>
    int GetDaysLeft();
    int GetVersion();
    bool Validate(LicenseValidator validator, string key, int version);
    bool CheckActivation(LicenseValidator validator, string key);
    ValidationResult ValidateLicense(LicenseValidator validator, bool silent);
    /// <summary>
    /// Unlike ValidateLicense, this returns a ValidationWorker and takes a completed EventHandler
    /// alongside silent.
    /// </summary>
    ValidationWorker BeginActivation(LicenseValidator validator, bool silent, EventHandler completed);
    /// <summary>
    /// Advanced browsability hides this member from default completion lists in editors that honour
    /// the attribute.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    void ApplySettings(PropertyBag settings, int flags);
    string GetProductCode(LicenseValidator validator);
    /// <summary>
    /// All three results come back only through the out ints named first, second and third.
    /// </summary>
    void GetLimits(LicenseValidator validator, out int first, out int second, out int third);
    int GetLicenseCount();
}
