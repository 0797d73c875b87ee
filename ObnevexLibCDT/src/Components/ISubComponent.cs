/*
 * A positioned component holding child components and an optional designation.
 */
namespace Obnevex.LibCDT.Components
{
    public interface ISubComponent : IComponent, IComponentWithPositionDimensions
    {
        CDTList<IComponent> Components { get; }

        string? Designation { get; set; }
    }
}
