/*
 * Report-only check of the sill plates at X = 0: the TopSill with the smallest Y and the
 * BottomSill with the largest Y must both exist and both have X equal to 0.
 */
using Obnevex.LibCDT.Components;

namespace Obnevex.LibCDT.Validation.Validations;

[Validation(false,
    "Checks if there is a top plate and bottom plate at X=0.",
    "Place a dummy plate at X=0 with no fasteners.")]
public class NoComponentAtX0Validation : IValidation
{
    public Task<ValidationResult> Validate(CDTFile cdtFile)
    {
        var topPlateValid = CheckTopPlateAtX0(cdtFile);
        var bottomPlateValid = CheckBottomPlateAtX0(cdtFile);

        // Both helpers run before their results are combined, and a missing plate of either kind
        // fails the check.
        return Task.FromResult(topPlateValid && bottomPlateValid
            ? ValidationResult.Pass
            : ValidationResult.Failure);
    }

    private bool CheckTopPlateAtX0(CDTFile cdtFile)
    {
        var topPlate = cdtFile.AllComponents.OfType<TopSill>()
            .OrderBy(x => x.Position.Y)
            .FirstOrDefault();

        // X is compared exactly, with no tolerance.
        return topPlate is not null && topPlate.Position.X == 0;
    }

    private bool CheckBottomPlateAtX0(CDTFile cdtFile)
    {
        var bottomPlate = cdtFile.AllComponents.OfType<BottomSill>()
            .OrderByDescending(x => x.Position.Y)
            .FirstOrDefault();

        return bottomPlate is not null && bottomPlate.Position.X == 0;
    }
}
