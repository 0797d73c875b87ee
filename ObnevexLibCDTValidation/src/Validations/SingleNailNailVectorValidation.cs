/*
 * Flags nail lines expected to use at most one nail, including zero. Resolve removes the lines
 * that the last Validate on this instance collected.
 */
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT.Validation.Validations;

[Validation(true,
    "Checks for single-nail nail vectors.",
    "Remove the single nail.")]
public class SingleNailNailVectorValidation : IValidation, IResolvableValidation
{
    private List<NailLine> _failingLines = new();

    public Task<ValidationResult> Validate(CDTFile cdtFile)
    {
        // Cleared first so that a repeated validation does not keep earlier lines.
        _failingLines.Clear();

        foreach (var nailLine in cdtFile.Operations.OfType<NailLine>())
        {
            if (nailLine.EsimatedNailUsage <= 1)
            {
                _failingLines.Add(nailLine);
            }
        }

        if (_failingLines.Count != 0)
        {
            return Task.FromResult(ValidationResult.Failure);
        }

        return Task.FromResult(ValidationResult.Pass);
    }

    public Task<ResolutionResult> Resolve(CDTFile cDTFile)
    {
        foreach (var failing in _failingLines)
        {
            // Success is returned whatever each Remove reports.
            _ = cDTFile.Operations.Remove(failing);
        }

        return Task.FromResult(ResolutionResult.Success);
    }
}
