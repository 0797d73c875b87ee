/*
 * Declares enums for priority levels, prompt answers, license key kinds and Rijndael transform
 * direction.
 */
#pragma warning disable 1591

[System.Serializable()]
internal enum PriorityLevel
{
    NotSet = 0,
    Low = 1,
    Normal = 2,
    High = 3,
    /// <summary>
    /// Derived is the only negative value, so numeric comparisons rank it below NotSet.
    /// </summary>
    Derived = -1,
}
internal enum PromptAnswer
{
    Default = 2,
    Yes = 1,
    No = 0,
}
internal enum LicenseKeyType
{
    NotSet = 0,
    /// <summary>
    /// Key kinds start at 5, so values 1 to 4 match no named member.
    /// </summary>
    SerialNumber = 5,
    ActivationCode = 6,
    Simple = 7,
    Basic = 8,
    Advanced = 9,
}
namespace ZaltaVex.Licensing.v5
{
    [System.Serializable()]
    internal enum RijndaelManagedTransformMode
    {
        Encrypt = 0,
        Decrypt = 1,
    }
}
