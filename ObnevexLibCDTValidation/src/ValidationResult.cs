/*
 * Outcome of a check; Unknown comes first, so it is the default value.
 */
namespace Obnevex.LibCDT.Validation;

public enum ValidationResult
{
    Unknown,
    Pass,
    Warning,
    Failure
}
