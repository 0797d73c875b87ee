/*
 * Outcome of a repair attempt; Success is the enum's default value.
 */
namespace Obnevex.LibCDT.Validation;

public enum ResolutionResult
{
    Success,
    Failure
}
