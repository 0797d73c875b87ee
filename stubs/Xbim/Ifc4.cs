// Stand-in for the xBIM Xbim.Ifc4 entity classes: the IFC4 types the project reads or creates, each a view over its STEP attributes in schema order.
using System.Linq;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.MeasureResource
{
    public struct IfcLabel
    {
        private readonly string value;

        public IfcLabel(string value)
        {
            this.value = value;
        }

        public static implicit operator IfcLabel(string value) => new IfcLabel(value);
        public static implicit operator string(IfcLabel label) => label.value;
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is IfcLabel label ? label.value == value : obj is string text && text == value;
        public override int GetHashCode() => value?.GetHashCode() ?? 0;
    }
}

namespace Xbim.Ifc4.Kernel
{
    /// <summary>Any product: GlobalId, OwnerHistory, Name, Description, ObjectType, ObjectPlacement, Representation, then its own attributes.</summary>
    public class IfcProduct : PersistEntity, IIfcProduct
    {
        public IIfcObjectPlacement ObjectPlacement { get => Get<IIfcObjectPlacement>(5); set => Set(5, value); }
        public IIfcProductRepresentation Representation { get => Get<IIfcProductRepresentation>(6); set => Set(6, value); }
    }

    public class IfcRelAggregates : PersistEntity, IIfcRelAggregates
    {
        public IItemSet<IIfcObjectDefinition> RelatedObjects => GetSet<IIfcObjectDefinition>(5);
    }
}

namespace Xbim.Ifc4.ProductExtension
{
    public class IfcElement : Kernel.IfcProduct, IIfcElement { }
    public class IfcOpeningElement : IfcElement, IIfcOpeningElement { }

    public class IfcRelVoidsElement : PersistEntity, IIfcRelVoidsElement
    {
        public IIfcElement RelatingBuildingElement => Get<IIfcElement>(4);
    }

    public class IfcRelFillsElement : PersistEntity, IIfcRelFillsElement { }
}

namespace Xbim.Ifc4.GeometricConstraintResource
{
    public class IfcLocalPlacement : PersistEntity, IIfcLocalPlacement
    {
        public IIfcObjectPlacement PlacementRelTo => Get<IIfcObjectPlacement>(0);
        public IIfcAxis2Placement RelativePlacement => Get<IIfcAxis2Placement>(1);
    }
}

namespace Xbim.Ifc4.GeometryResource
{
    public class IfcCartesianPoint : PersistEntity, IIfcCartesianPoint
    {
        protected override int AttributeCount => 1;
        public IItemSet<double> Coordinates => GetSet<double>(0);
        public double X => Coordinates.Count > 0 ? Coordinates[0] : double.NaN;
        public double Y => Coordinates.Count > 1 ? Coordinates[1] : double.NaN;
        public double Z => Coordinates.Count > 2 ? Coordinates[2] : double.NaN;
    }

    public class IfcDirection : PersistEntity, IIfcDirection
    {
        private IItemSet<double> DirectionRatios => GetSet<double>(0);
        public double X => DirectionRatios.Count > 0 ? DirectionRatios[0] : double.NaN;
        public double Y => DirectionRatios.Count > 1 ? DirectionRatios[1] : double.NaN;
        public double Z => DirectionRatios.Count > 2 ? DirectionRatios[2] : double.NaN;
    }

    public class IfcAxis2Placement3D : PersistEntity, IIfcAxis2Placement3D
    {
        public IIfcCartesianPoint Location => Get<IIfcCartesianPoint>(0);
        public IIfcDirection Axis => Get<IIfcDirection>(1);
        public IIfcDirection RefDirection => Get<IIfcDirection>(2);
    }

    public class IfcPolyline : PersistEntity, IIfcPolyline { }

    public class IfcRepresentationMap : PersistEntity, IIfcRepresentationMap
    {
        public IIfcRepresentation MappedRepresentation => Get<IIfcRepresentation>(1);
    }

    public class IfcMappedItem : PersistEntity, IIfcMappedItem
    {
        public IIfcRepresentationMap MappingSource => Get<IIfcRepresentationMap>(0);
    }
}

namespace Xbim.Ifc4.RepresentationResource
{
    public class IfcRepresentation : PersistEntity, IIfcRepresentation
    {
        protected override int AttributeCount => 4;
        public IIfcRepresentationContext ContextOfItems { get => Get<IIfcRepresentationContext>(0); set => Set(0, value); }
        public IfcLabel? RepresentationIdentifier { get => Label(1); set => Set(1, value?.ToString()); }
        public IfcLabel? RepresentationType { get => Label(2); set => Set(2, value?.ToString()); }
        public IItemSet<IIfcRepresentationItem> Items => GetSet<IIfcRepresentationItem>(3);

        public IIfcRepresentationMap RepresentationMap =>
            Model.Instances.OfType<IIfcRepresentationMap>().FirstOrDefault(map => map.MappedRepresentation == this);

        private IfcLabel? Label(int index)
        {
            var text = Get<string>(index);
            return text == null ? (IfcLabel?)null : new IfcLabel(text);
        }
    }

    public class IfcShapeRepresentation : IfcRepresentation, IIfcShapeRepresentation { }

    public class IfcGeometricRepresentationContext : PersistEntity, IIfcGeometricRepresentationContext { }

    public class IfcProductDefinitionShape : PersistEntity, IIfcProductDefinitionShape
    {
        public IItemSet<IIfcRepresentation> Representations => GetSet<IIfcRepresentation>(2);
    }
}

namespace Xbim.Ifc4.PresentationAppearanceResource
{
    public class IfcStyledItem : PersistEntity, IIfcStyledItem
    {
        protected override int AttributeCount => 3;
        public IIfcRepresentationItem Item { get => Get<IIfcRepresentationItem>(0); set => Set(0, value); }
        public IItemSet<IPersistEntity> Styles => GetSet<IPersistEntity>(1);
    }
}

namespace Xbim.Ifc4.PresentationOrganizationResource
{
    public class IfcPresentationLayerAssignment : PersistEntity, IIfcPresentationLayerAssignment
    {
        public IItemSet<IIfcLayeredItem> AssignedItems => GetSet<IIfcLayeredItem>(2);
    }
}

namespace Xbim.Ifc4.TopologyResource
{
    public class IfcPolyLoop : PersistEntity, IIfcPolyLoop
    {
        protected override int AttributeCount => 1;
        public IItemSet<IIfcCartesianPoint> Polygon => GetSet<IIfcCartesianPoint>(0);
    }

    public class IfcFaceBound : PersistEntity, IIfcFaceBound
    {
        protected override int AttributeCount => 2;
        public IIfcLoop Bound { get => Get<IIfcLoop>(0); set => Set(0, value); }
        public bool Orientation { get => (Values[1] as StepEnum)?.Name == "T"; set => Set(1, new StepEnum(value ? "T" : "F")); }
    }

    public class IfcFaceOuterBound : IfcFaceBound, IIfcFaceOuterBound { }

    public class IfcFace : PersistEntity, IIfcFace
    {
        protected override int AttributeCount => 1;
        public IItemSet<IIfcFaceBound> Bounds => GetSet<IIfcFaceBound>(0);
    }

    public class IfcClosedShell : PersistEntity, IIfcClosedShell
    {
        protected override int AttributeCount => 1;
        public IItemSet<IIfcFace> CfsFaces => GetSet<IIfcFace>(0);
    }
}

namespace Xbim.Ifc4.GeometricModelResource
{
    public class IfcFacetedBrep : PersistEntity, IIfcFacetedBrep
    {
        protected override int AttributeCount => 1;
        public IIfcClosedShell Outer { get => Get<IIfcClosedShell>(0); set => Set(0, value); }
    }

    public class IfcShellBasedSurfaceModel : PersistEntity, IIfcShellBasedSurfaceModel { }

    public class IfcCartesianPointList3D : PersistEntity, IIfcCartesianPointList3D
    {
        protected override int AttributeCount => 2;
        public IItemSet<IItemSet<double>> CoordList => GetSet<IItemSet<double>>(0);
    }

    public class IfcTriangulatedFaceSet : PersistEntity, IIfcTriangulatedFaceSet
    {
        protected override int AttributeCount => 5;
        public IIfcCartesianPointList3D Coordinates { get => Get<IIfcCartesianPointList3D>(0); set => Set(0, value); }
        public IItemSet<IItemSet<long>> CoordIndex => GetSet<IItemSet<long>>(3);
    }

    public class IfcExtrudedAreaSolid : PersistEntity, IIfcExtrudedAreaSolid
    {
        public IIfcProfileDef SweptArea => Get<IIfcProfileDef>(0);
    }
}

namespace Xbim.Ifc4.ProfileResource
{
    public class IfcArbitraryClosedProfileDef : PersistEntity, IIfcArbitraryClosedProfileDef
    {
        public IIfcCurve OuterCurve => Get<IIfcCurve>(2);
    }

    public class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef, IIfcArbitraryProfileDefWithVoids
    {
        public IItemSet<IIfcCurve> InnerCurves => GetSet<IIfcCurve>(3);
    }

    public class IfcRectangleProfileDef : PersistEntity, IIfcRectangleProfileDef { }
    public class IfcCircleProfileDef : PersistEntity, IIfcCircleProfileDef { }
    public class IfcCircleHollowProfileDef : IfcCircleProfileDef, IIfcCircleHollowProfileDef { }
}
