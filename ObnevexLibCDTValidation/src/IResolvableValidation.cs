/*
 * Contract for checks that can also try to repair a file they flagged.
 */
namespace Obnevex.LibCDT.Validation;

public interface IResolvableValidation : IValidation
{
    Task<ResolutionResult> Resolve(CDTFile cDTFile);
}
