/*
 * Check and repair for board layers whose face is Inner: Validate passes only when no layer is
 * Inner.
 */
using Obnevex.LibCDT.Components;

namespace Obnevex.LibCDT.Validation.Validations;

[Validation(true, "Machine does not process inside layers; check for inside layers and convert them to outside ones.",
    "Change all inside layers to outside layers.")]
public class InsideShouldBeOutsideValidation : IValidation, IResolvableValidation
{
    public Task<ValidationResult> Validate(CDTFile cdtFile)
    {
        if (!cdtFile.AllComponents.OfType<BoardLayer>().Any(x => x.Face == BoardLayerFace.Inner))
        {
            return Task.FromResult(ValidationResult.Pass);
        }

        return Task.FromResult(ValidationResult.Failure);
    }

    public Task<ResolutionResult> Resolve(CDTFile cDTFile)
    {
        // Repair is refused, with nothing changed, when any layer is already Outer.
        if (cDTFile.AllComponents.OfType<BoardLayer>().Any(x => x.Face == BoardLayerFace.Outer))
        {
            return Task.FromResult(ResolutionResult.Failure);
        }

        // Otherwise every Inner layer is switched to Outer in place.
        foreach (var layer in cDTFile.AllComponents.OfType<BoardLayer>()
                     .Where(x => x.Face == BoardLayerFace.Inner))
        {
            layer.Face = BoardLayerFace.Outer;
        }

        return Task.FromResult(ResolutionResult.Success);
    }
}
