/*
 * Tags a check class with its repair flag and texts; ValidationHelper reads it by reflection into
 * ValidationInfo.
 */
namespace Obnevex.LibCDT.Validation;

public class ValidationAttribute(bool canAutoResolve, string description, string recommendedAction) : Attribute
{
    public bool CanAutoResolve { get; set; } = canAutoResolve;
    public string Description { get; set; } = description;
    public string RecommendedAction { get; set; } = recommendedAction;
}
