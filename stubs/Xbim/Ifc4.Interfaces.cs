// Stand-in for the xBIM Xbim.Ifc4.Interfaces namespace: the schema interfaces the project reads, with only the attributes it uses.
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
    public interface IIfcObjectDefinition : IPersistEntity { }

    public interface IIfcProduct : IIfcObjectDefinition
    {
        IIfcObjectPlacement ObjectPlacement { get; set; }
        IIfcProductRepresentation Representation { get; set; }
    }

    public interface IIfcElement : IIfcProduct { }
    public interface IIfcOpeningElement : IIfcElement { }

    public interface IIfcRelVoidsElement : IPersistEntity
    {
        IIfcElement RelatingBuildingElement { get; }
    }

    public interface IIfcRelFillsElement : IPersistEntity { }

    public interface IIfcRelAggregates : IPersistEntity
    {
        IItemSet<IIfcObjectDefinition> RelatedObjects { get; }
    }

    public interface IIfcObjectPlacement : IPersistEntity { }

    public interface IIfcLocalPlacement : IIfcObjectPlacement
    {
        IIfcObjectPlacement PlacementRelTo { get; }
        IIfcAxis2Placement RelativePlacement { get; }
    }

    public interface IIfcAxis2Placement : IIfcPlacement { }

    public interface IIfcAxis2Placement3D : IIfcAxis2Placement, IIfcPlacement
    {
        IIfcCartesianPoint Location { get; }
        IIfcDirection Axis { get; }
        IIfcDirection RefDirection { get; }
    }

    public interface IIfcRepresentationItem : IPersistEntity, IIfcLayeredItem { }

    public interface IIfcCartesianPoint : IIfcRepresentationItem
    {
        IItemSet<double> Coordinates { get; }
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IIfcDirection : IIfcRepresentationItem
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IIfcCurve : IIfcRepresentationItem { }
    public interface IIfcPolyline : IIfcCurve { }

    public interface IIfcProductRepresentation : IPersistEntity
    {
        IItemSet<IIfcRepresentation> Representations { get; }
    }

    public interface IIfcProductDefinitionShape : IIfcProductRepresentation { }

    public interface IIfcRepresentationContext : IPersistEntity { }
    public interface IIfcGeometricRepresentationContext : IIfcRepresentationContext { }

    /// <summary>Anything a presentation layer can hold: representations and representation items.</summary>
    public interface IIfcLayeredItem : IPersistEntity { }

    public interface IIfcRepresentation : IIfcLayeredItem
    {
        IIfcRepresentationContext ContextOfItems { get; set; }
        IfcLabel? RepresentationIdentifier { get; set; }
        IfcLabel? RepresentationType { get; set; }
        IItemSet<IIfcRepresentationItem> Items { get; }

        /// <summary>The representation map that maps this representation, or null.</summary>
        IIfcRepresentationMap RepresentationMap { get; }
    }

    public interface IIfcShapeRepresentation : IIfcRepresentation { }

    public interface IIfcRepresentationMap : IPersistEntity
    {
        IIfcRepresentation MappedRepresentation { get; }
    }

    public interface IIfcMappedItem : IIfcRepresentationItem
    {
        IIfcRepresentationMap MappingSource { get; }
    }

    public interface IIfcStyledItem : IIfcRepresentationItem
    {
        IIfcRepresentationItem Item { get; set; }
        IItemSet<IPersistEntity> Styles { get; }
    }

    public interface IIfcPresentationLayerAssignment : IPersistEntity
    {
        IItemSet<IIfcLayeredItem> AssignedItems { get; }
    }

    public interface IIfcLoop : IIfcRepresentationItem { }

    public interface IIfcPolyLoop : IIfcLoop
    {
        IItemSet<IIfcCartesianPoint> Polygon { get; }
    }

    public interface IIfcFaceBound : IIfcRepresentationItem
    {
        IIfcLoop Bound { get; set; }
        bool Orientation { get; set; }
    }

    public interface IIfcFaceOuterBound : IIfcFaceBound { }

    public interface IIfcFace : IIfcRepresentationItem
    {
        IItemSet<IIfcFaceBound> Bounds { get; }
    }

    public interface IIfcClosedShell : IIfcRepresentationItem
    {
        IItemSet<IIfcFace> CfsFaces { get; }
    }

    public interface IIfcFacetedBrep : IIfcRepresentationItem
    {
        IIfcClosedShell Outer { get; set; }
    }

    public interface IIfcShellBasedSurfaceModel : IIfcRepresentationItem { }

    public interface IIfcCartesianPointList3D : IIfcRepresentationItem
    {
        IItemSet<IItemSet<double>> CoordList { get; }
    }

    public interface IIfcTriangulatedFaceSet : IIfcRepresentationItem
    {
        IIfcCartesianPointList3D Coordinates { get; set; }
        IItemSet<IItemSet<long>> CoordIndex { get; }
    }

    public interface IIfcProfileDef : IPersistEntity { }

    public interface IIfcExtrudedAreaSolid : IIfcRepresentationItem
    {
        IIfcProfileDef SweptArea { get; }
    }

    public interface IIfcArbitraryClosedProfileDef : IIfcProfileDef
    {
        IIfcCurve OuterCurve { get; }
    }

    public interface IIfcArbitraryProfileDefWithVoids : IIfcArbitraryClosedProfileDef
    {
        IItemSet<IIfcCurve> InnerCurves { get; }
    }

    public interface IIfcRectangleProfileDef : IIfcProfileDef { }
    public interface IIfcCircleProfileDef : IIfcProfileDef { }
    public interface IIfcCircleHollowProfileDef : IIfcCircleProfileDef { }
}
