// Stand-in for the xBIM entity factories: picks the class for each STEP type name; a name it does not know gets a plain entity that keeps its attributes as read.
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Common.Step21;
using Ifc4 = Xbim.Ifc4;
using Ifc2x3 = Xbim.Ifc2x3;

namespace Xbim.Ifc
{
    internal static class EntityFactory
    {
        private static readonly Dictionary<string, Type> ifc4 = new Dictionary<string, Type>();
        private static readonly Dictionary<string, Type> ifc2x3 = new Dictionary<string, Type>();

        static EntityFactory()
        {
            foreach (var type in new[]
            {
                typeof(Ifc4.Kernel.IfcRelAggregates), typeof(Ifc4.ProductExtension.IfcOpeningElement),
                typeof(Ifc4.ProductExtension.IfcRelVoidsElement), typeof(Ifc4.ProductExtension.IfcRelFillsElement),
                typeof(Ifc4.GeometricConstraintResource.IfcLocalPlacement), typeof(Ifc4.GeometryResource.IfcCartesianPoint),
                typeof(Ifc4.GeometryResource.IfcDirection), typeof(Ifc4.GeometryResource.IfcAxis2Placement3D),
                typeof(Ifc4.GeometryResource.IfcPolyline), typeof(Ifc4.GeometryResource.IfcRepresentationMap),
                typeof(Ifc4.GeometryResource.IfcMappedItem), typeof(Ifc4.RepresentationResource.IfcShapeRepresentation),
                typeof(Ifc4.RepresentationResource.IfcGeometricRepresentationContext),
                typeof(Ifc4.RepresentationResource.IfcProductDefinitionShape), typeof(Ifc4.PresentationAppearanceResource.IfcStyledItem),
                typeof(Ifc4.PresentationOrganizationResource.IfcPresentationLayerAssignment), typeof(Ifc4.TopologyResource.IfcPolyLoop),
                typeof(Ifc4.TopologyResource.IfcFaceBound), typeof(Ifc4.TopologyResource.IfcFaceOuterBound),
                typeof(Ifc4.TopologyResource.IfcFace), typeof(Ifc4.TopologyResource.IfcClosedShell),
                typeof(Ifc4.GeometricModelResource.IfcFacetedBrep), typeof(Ifc4.GeometricModelResource.IfcShellBasedSurfaceModel),
                typeof(Ifc4.GeometricModelResource.IfcCartesianPointList3D), typeof(Ifc4.GeometricModelResource.IfcTriangulatedFaceSet),
                typeof(Ifc4.GeometricModelResource.IfcExtrudedAreaSolid), typeof(Ifc4.ProfileResource.IfcArbitraryClosedProfileDef),
                typeof(Ifc4.ProfileResource.IfcArbitraryProfileDefWithVoids), typeof(Ifc4.ProfileResource.IfcRectangleProfileDef),
                typeof(Ifc4.ProfileResource.IfcCircleProfileDef), typeof(Ifc4.ProfileResource.IfcCircleHollowProfileDef),
            })
            {
                ifc4[type.Name.ToUpperInvariant()] = type;
            }
            // Subtypes that read the same attributes as a type above.
            foreach (var type in new[]
            {
                typeof(Ifc4.ProductExtension.IfcOpeningStandardCase), typeof(Ifc4.ProductExtension.IfcSystem),
                typeof(Ifc4.ProductExtension.IfcRelContainedInSpatialStructure), typeof(Ifc4.ProductExtension.IfcRelServicesBuildings),
                typeof(Ifc4.GeometricConstraintResource.IfcGridPlacement),
            })
            {
                ifc4[type.Name.ToUpperInvariant()] = type;
            }
            ifc4["IFCGEOMETRICREPRESENTATIONSUBCONTEXT"] = typeof(Ifc4.RepresentationResource.IfcGeometricRepresentationContext);
            ifc4["IFCPRESENTATIONLAYERWITHSTYLE"] = typeof(Ifc4.PresentationOrganizationResource.IfcPresentationLayerAssignment);
            foreach (var name in new[]
            {
                "WALL", "WALLSTANDARDCASE", "SLAB", "BEAM", "COLUMN", "DOOR", "WINDOW", "ROOF", "STAIR", "STAIRFLIGHT", "RAMP",
                "MEMBER", "PLATE", "RAILING", "COVERING", "CURTAINWALL", "FOOTING", "PILE", "BUILDINGELEMENTPROXY",
                "FURNISHINGELEMENT", "FLOWSEGMENT", "FLOWFITTING", "FLOWTERMINAL", "DISTRIBUTIONELEMENT",
            })
            {
                ifc4["IFC" + name] = typeof(Ifc4.ProductExtension.IfcElement);
            }
            foreach (var name in new[] { "ANNOTATION", "GRID", "PROXY" })
            {
                ifc4["IFC" + name] = typeof(Ifc4.Kernel.IfcProduct);
            }
            foreach (var name in new[] { "SITE", "BUILDING", "BUILDINGSTOREY", "SPACE" })
            {
                ifc4["IFC" + name] = typeof(Ifc4.ProductExtension.IfcSpatialElement);
            }
            foreach (var name in new[] { "DISTRIBUTIONSYSTEM", "BUILDINGSYSTEM" })
            {
                ifc4["IFC" + name] = typeof(Ifc4.ProductExtension.IfcSystem);
            }
            foreach (var type in new[]
            {
                typeof(Ifc2x3.GeometryResource.IfcCartesianPoint), typeof(Ifc2x3.TopologyResource.IfcPolyLoop),
                typeof(Ifc2x3.TopologyResource.IfcFaceOuterBound), typeof(Ifc2x3.TopologyResource.IfcFace),
                typeof(Ifc2x3.TopologyResource.IfcClosedShell), typeof(Ifc2x3.GeometricModelResource.IfcFacetedBrep),
                typeof(Ifc2x3.RepresentationResource.IfcShapeRepresentation), typeof(Ifc2x3.PresentationAppearanceResource.IfcStyledItem),
            })
            {
                ifc2x3[type.Name.ToUpperInvariant()] = type;
            }
        }

        public static PersistEntity Create(XbimSchemaVersion schema, string name)
        {
            if (name != null && ((schema == XbimSchemaVersion.Ifc2X3 && ifc2x3.TryGetValue(name, out var type)) || ifc4.TryGetValue(name, out type)))
            {
                return (PersistEntity)Activator.CreateInstance(type);
            }
            return new PersistEntity();
        }
    }
}
