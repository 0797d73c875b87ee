/*
 * Contract every check implements: inspect a parsed file and report a result.
 */
namespace Obnevex.LibCDT.Validation;

public interface IValidation
{
    Task<ValidationResult> Validate(CDTFile cdtFile);
}
