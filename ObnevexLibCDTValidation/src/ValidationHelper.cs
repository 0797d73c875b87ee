/*
 * Discovers checks by reflection: each type in this library's own assembly that carries
 * ValidationAttribute becomes a ValidationInfo built from that attribute. GetValidationTypes and
 * GetValidationInfo both go through TryGetValidationInfoSave, which does the attribute lookup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Obnevex.LibCDT.Validation;

public static class ValidationHelper
{
    /// <summary>
    /// Each call builds new ValidationInfo objects, so their cached check instances are not shared
    /// between calls.
    /// </summary>
    public static List<ValidationInfo> GetValidationTypes()
    {
        var validationInfoList = new List<ValidationInfo>();

        foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
        {
            if (TryGetValidationInfoSave(type, out var validationInfo))
            {
                validationInfoList.Add(validationInfo);
            }
        }

        return validationInfoList;
    }

    public static ValidationInfo GetValidationInfo(Type type)
    {
        if (TryGetValidationInfoSave(type, out var validationInfo))
        {
            return validationInfo;
        }

        throw new Exception("Type does not contain the ValidationAttribute attribute.");
    }

    public static bool TryGetValidationInfoSave(Type type,
        [NotNullWhen(true)] out ValidationInfo? info)
    {
        var validationAttribute = type.GetCustomAttribute<ValidationAttribute>();

        if (validationAttribute is null)
        {
            info = null;
            return false;
        }

        info = new ValidationInfo(type, validationAttribute);

        return true;
    }
}
