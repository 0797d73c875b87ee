/*
 * Adds settable position and dimensions to a component that parses and writes itself.
 */
namespace Obnevex.LibCDT.Components
{
    public interface IComponentWithPositionDimensions : IComponent
    {
        Position Position { get; set; }

        Dimension Dimensions { get; set; }
    }
}
