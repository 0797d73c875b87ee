// Stand-in for the xBIM Xbim.Ifc2x3 entity classes the project creates; for these types IFC2x3 writes the same attributes as IFC4.
namespace Xbim.Ifc2x3.GeometryResource
{
    public class IfcCartesianPoint : Ifc4.GeometryResource.IfcCartesianPoint { }
}

namespace Xbim.Ifc2x3.TopologyResource
{
    public class IfcPolyLoop : Ifc4.TopologyResource.IfcPolyLoop { }
    public class IfcFaceOuterBound : Ifc4.TopologyResource.IfcFaceOuterBound { }
    public class IfcFace : Ifc4.TopologyResource.IfcFace { }
    public class IfcClosedShell : Ifc4.TopologyResource.IfcClosedShell { }
}

namespace Xbim.Ifc2x3.GeometricModelResource
{
    public class IfcFacetedBrep : Ifc4.GeometricModelResource.IfcFacetedBrep { }
}

namespace Xbim.Ifc2x3.RepresentationResource
{
    public class IfcShapeRepresentation : Ifc4.RepresentationResource.IfcShapeRepresentation { }
}

namespace Xbim.Ifc2x3.PresentationAppearanceResource
{
    public class IfcStyledItem : Ifc4.PresentationAppearanceResource.IfcStyledItem { }
}
