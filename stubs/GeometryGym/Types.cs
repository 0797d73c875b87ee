// Plain stand-in for GeometryGym.Ifc: the IFC types the CAD library names (schema supertypes kept); toolkit calls throw.
using System;
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    public class DatabaseIfc : StandIn
    {
        public DatabaseIfc(params object[] args) : base(args) { }
    }
    public class IfcAnnotation : IfcProduct
    {
        public IfcAnnotation(params object[] args) : base(args) { }
    }
    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        public IfcArbitraryClosedProfileDef(params object[] args) : base(args) { }
    }
    public class IfcArbitraryClosedProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        public IfcArbitraryClosedProfileDefWithVoids(params object[] args) : base(args) { }
    }
    public class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        public IfcArbitraryProfileDefWithVoids(params object[] args) : base(args) { }
    }
    public class IfcArcIndex : StandIn, IfcSegmentIndexSelect
    {
        public IfcArcIndex(params object[] args) : base(args) { }
    }
    public class IfcAxis1Placement : IfcPlacement
    {
        public IfcAxis1Placement(params object[] args) : base(args) { }
    }
    public class IfcAxis2Placement2D : IfcPlacement
    {
        public IfcAxis2Placement2D(params object[] args) : base(args) { }
    }
    public class IfcAxis2Placement3D : IfcPlacement
    {
        public IfcAxis2Placement3D(params object[] args) : base(args) { }
    }
    public class IfcBooleanClippingResult : IfcBooleanResult
    {
        public IfcBooleanClippingResult(params object[] args) : base(args) { }
    }
    public enum IfcBooleanOperator {  }
    public class IfcBooleanResult : IfcRepresentationItem
    {
        public IfcBooleanResult(params object[] args) : base(args) { }
    }
    public class IfcBoundedCurve : IfcCurve
    {
        public IfcBoundedCurve(params object[] args) : base(args) { }
    }
    public class IfcBoxedHalfSpace : IfcHalfSpaceSolid
    {
        public IfcBoxedHalfSpace(params object[] args) : base(args) { }
    }
    public class IfcCShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcCShapeProfileDef(params object[] args) : base(args) { }
    }
    public class IfcCartesianPoint : IfcPoint
    {
        public IfcCartesianPoint(params object[] args) : base(args) { }
    }
    public class IfcCartesianPointList2D : IfcRepresentationItem
    {
        public IfcCartesianPointList2D(params object[] args) : base(args) { }
    }
    public class IfcCartesianPointList3D : IfcRepresentationItem
    {
        public IfcCartesianPointList3D(params object[] args) : base(args) { }
    }
    public class IfcCartesianTransformationOperator2D : IfcRepresentationItem
    {
        public IfcCartesianTransformationOperator2D(params object[] args) : base(args) { }
    }
    public class IfcCartesianTransformationOperator2DnonUniform : IfcCartesianTransformationOperator2D
    {
        public IfcCartesianTransformationOperator2DnonUniform(params object[] args) : base(args) { }
    }
    public class IfcCartesianTransformationOperator3D : IfcRepresentationItem
    {
        public IfcCartesianTransformationOperator3D(params object[] args) : base(args) { }
    }
    public class IfcCartesianTransformationOperator3DnonUniform : IfcCartesianTransformationOperator3D
    {
        public IfcCartesianTransformationOperator3DnonUniform(params object[] args) : base(args) { }
    }
    public class IfcCenterLineProfileDef : IfcProfileDef
    {
        public IfcCenterLineProfileDef(params object[] args) : base(args) { }
    }
    public class IfcCircle : IfcConic
    {
        public IfcCircle(params object[] args) : base(args) { }
    }
    public class IfcCircleProfileDef : IfcParameterizedProfileDef
    {
        public IfcCircleProfileDef(params object[] args) : base(args) { }
    }
    public class IfcCompositeCurve : IfcCurve
    {
        public IfcCompositeCurve(params object[] args) : base(args) { }
    }
    public class IfcCompositeCurveSegment : IfcRepresentationItem
    {
        public IfcCompositeCurveSegment(params object[] args) : base(args) { }
    }
    public class IfcConic : IfcCurve
    {
        public IfcConic(params object[] args) : base(args) { }
    }
    public class IfcConnectedFaceSet : IfcTopologicalRepresentationItem
    {
        public IfcConnectedFaceSet(params object[] args) : base(args) { }
    }
    public class IfcConversionBasedUnit : IfcNamedUnit
    {
        public IfcConversionBasedUnit(params object[] args) : base(args) { }
    }
    public class IfcCovering : IfcElement
    {
        public IfcCovering(params object[] args) : base(args) { }
    }
    public class IfcCurtainWall : IfcElement
    {
        public IfcCurtainWall(params object[] args) : base(args) { }
    }
    public class IfcCurve : IfcRepresentationItem, IfcGeometricSetSelect
    {
        public IfcCurve(params object[] args) : base(args) { }
    }
    public class IfcDerivedProfileDef : IfcProfileDef
    {
        public IfcDerivedProfileDef(params object[] args) : base(args) { }
    }
    public class IfcDirection : IfcRepresentationItem
    {
        public IfcDirection(params object[] args) : base(args) { }
    }
    public class IfcDoor : IfcElement
    {
        public IfcDoor(params object[] args) : base(args) { }
    }
    public class IfcElement : IfcProduct
    {
        public IfcElement(params object[] args) : base(args) { }
    }
    public class IfcElementQuantity : IfcPropertySetDefinition
    {
        public IfcElementQuantity(params object[] args) : base(args) { }
    }
    public class IfcEllipse : IfcConic
    {
        public IfcEllipse(params object[] args) : base(args) { }
    }
    public class IfcExtrudedAreaSolid : IfcSweptAreaSolid
    {
        public IfcExtrudedAreaSolid(params object[] args) : base(args) { }
    }
    public class IfcFace : IfcTopologicalRepresentationItem
    {
        public IfcFace(params object[] args) : base(args) { }
    }
    public class IfcFaceBasedSurfaceModel : IfcRepresentationItem
    {
        public IfcFaceBasedSurfaceModel(params object[] args) : base(args) { }
    }
    public class IfcFaceBound : IfcTopologicalRepresentationItem
    {
        public IfcFaceBound(params object[] args) : base(args) { }
    }
    public class IfcFaceOuterBound : IfcFaceBound
    {
        public IfcFaceOuterBound(params object[] args) : base(args) { }
    }
    public class IfcFacetedBrep : IfcRepresentationItem
    {
        public IfcFacetedBrep(params object[] args) : base(args) { }
    }
    public class IfcFixedReferenceSweptAreaSolid : IfcSweptAreaSolid
    {
        public IfcFixedReferenceSweptAreaSolid(params object[] args) : base(args) { }
    }
    public class IfcFlowFitting : IfcElement
    {
        public IfcFlowFitting(params object[] args) : base(args) { }
    }
    public class IfcFlowSegment : IfcElement
    {
        public IfcFlowSegment(params object[] args) : base(args) { }
    }
    public class IfcFlowTerminal : IfcElement
    {
        public IfcFlowTerminal(params object[] args) : base(args) { }
    }
    public class IfcFurnishingElement : IfcElement
    {
        public IfcFurnishingElement(params object[] args) : base(args) { }
    }
    public class IfcFurniture : IfcFurnishingElement
    {
        public IfcFurniture(params object[] args) : base(args) { }
    }
    public class IfcGeometricCurveSet : IfcRepresentationItem
    {
        public IfcGeometricCurveSet(params object[] args) : base(args) { }
    }
    public class IfcGeometricRepresentationItem : IfcRepresentationItem
    {
        public IfcGeometricRepresentationItem(params object[] args) : base(args) { }
    }
    public interface IfcGeometricSetSelect { }
    public class IfcGrid : IfcProduct
    {
        public IfcGrid(params object[] args) : base(args) { }
    }
    public class IfcGridAxis : StandIn
    {
        public IfcGridAxis(params object[] args) : base(args) { }
    }
    public class IfcGridPlacement : IfcObjectPlacement
    {
        public IfcGridPlacement(params object[] args) : base(args) { }
    }
    public class IfcHalfSpaceSolid : IfcRepresentationItem
    {
        public IfcHalfSpaceSolid(params object[] args) : base(args) { }
    }
    public class IfcIShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcIShapeProfileDef(params object[] args) : base(args) { }
    }
    public class IfcIndexedPolyCurve : IfcCurve
    {
        public IfcIndexedPolyCurve(params object[] args) : base(args) { }
    }
    public class IfcIndexedPolygonalFace : IfcRepresentationItem
    {
        public IfcIndexedPolygonalFace(params object[] args) : base(args) { }
    }
    public class IfcIndexedPolygonalFaceWithVoids : IfcIndexedPolygonalFace
    {
        public IfcIndexedPolygonalFaceWithVoids(params object[] args) : base(args) { }
    }
    public class IfcLShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcLShapeProfileDef(params object[] args) : base(args) { }
    }
    public class IfcLayer : StandIn
    {
        public IfcLayer(params object[] args) : base(args) { }
    }
    public class IfcLine : IfcCurve
    {
        public IfcLine(params object[] args) : base(args) { }
    }
    public class IfcLineIndex : StandIn, IfcSegmentIndexSelect
    {
        public IfcLineIndex(params object[] args) : base(args) { }
    }
    public class IfcLocalPlacement : IfcObjectPlacement
    {
        public IfcLocalPlacement(params object[] args) : base(args) { }
    }
    public class IfcLoop : IfcTopologicalRepresentationItem
    {
        public IfcLoop(params object[] args) : base(args) { }
    }
    public class IfcMappedItem : IfcRepresentationItem
    {
        public IfcMappedItem(params object[] args) : base(args) { }
    }
    public class IfcMaterial : StandIn, IfcMaterialSelect
    {
        public IfcMaterial(params object[] args) : base(args) { }
    }
    public class IfcMaterialDefinitionRepresentation : IfcProductRepresentation
    {
        public IfcMaterialDefinitionRepresentation(params object[] args) : base(args) { }
    }
    public class IfcMaterialLayer : StandIn, IfcMaterialSelect
    {
        public IfcMaterialLayer(params object[] args) : base(args) { }
    }
    public class IfcMaterialLayerSetUsage : StandIn, IfcMaterialSelect
    {
        public IfcMaterialLayerSetUsage(params object[] args) : base(args) { }
    }
    public class IfcMaterialList : StandIn, IfcMaterialSelect
    {
        public IfcMaterialList(params object[] args) : base(args) { }
    }
    public interface IfcMaterialSelect { }
    public class IfcMember : IfcElement
    {
        public IfcMember(params object[] args) : base(args) { }
    }
    public class IfcNamedUnit : StandIn, IfcUnit
    {
        public IfcNamedUnit(params object[] args) : base(args) { }
    }
    public class IfcObject : IfcObjectDefinition
    {
        public IfcObject(params object[] args) : base(args) { }
    }
    public class IfcObjectDefinition : StandIn
    {
        public IfcObjectDefinition(params object[] args) : base(args) { }
    }
    public class IfcObjectPlacement : StandIn
    {
        public IfcObjectPlacement(params object[] args) : base(args) { }
    }
    public class IfcOpeningElement : IfcElement
    {
        public IfcOpeningElement(params object[] args) : base(args) { }
    }
    public enum IfcOpeningElementTypeEnum {  }
    public class IfcOpeningStandardCase : IfcOpeningElement
    {
        public IfcOpeningStandardCase(params object[] args) : base(args) { }
    }
    public class IfcParameterizedProfileDef : IfcProfileDef
    {
        public IfcParameterizedProfileDef(params object[] args) : base(args) { }
    }
    public class IfcPhysicalQuantity : StandIn
    {
        public IfcPhysicalQuantity(params object[] args) : base(args) { }
    }
    public class IfcPlacement : IfcRepresentationItem
    {
        public IfcPlacement(params object[] args) : base(args) { }
    }
    public class IfcPlane : IfcRepresentationItem
    {
        public IfcPlane(params object[] args) : base(args) { }
    }
    public class IfcPlate : IfcElement
    {
        public IfcPlate(params object[] args) : base(args) { }
    }
    public class IfcPoint : IfcRepresentationItem, IfcGeometricSetSelect
    {
        public IfcPoint(params object[] args) : base(args) { }
    }
    public class IfcPolygonalBoundedHalfSpace : IfcHalfSpaceSolid
    {
        public IfcPolygonalBoundedHalfSpace(params object[] args) : base(args) { }
    }
    public class IfcPolygonalFaceSet : IfcTessellatedFaceSet
    {
        public IfcPolygonalFaceSet(params object[] args) : base(args) { }
    }
    public class IfcPolyline : IfcCurve
    {
        public IfcPolyline(params object[] args) : base(args) { }
    }
    public class IfcPolyloop : IfcLoop
    {
        public IfcPolyloop(params object[] args) : base(args) { }
    }
    public class IfcPresentationLayerAssignment : StandIn
    {
        public IfcPresentationLayerAssignment(params object[] args) : base(args) { }
    }
    public class IfcPresentationLayerWithStyle : IfcPresentationLayerAssignment
    {
        public IfcPresentationLayerWithStyle(params object[] args) : base(args) { }
    }
    public class IfcPresentationStyle : StandIn, IfcPresentationStyleSelect, IfcStyleAssignmentSelect
    {
        public IfcPresentationStyle(params object[] args) : base(args) { }
    }
    public class IfcPresentationStyleAssignment : StandIn, IfcStyleAssignmentSelect
    {
        public IfcPresentationStyleAssignment(params object[] args) : base(args) { }
    }
    public interface IfcPresentationStyleSelect { }
    public class IfcProduct : IfcObject
    {
        public IfcProduct(params object[] args) : base(args) { }
    }
    public class IfcProductRepresentation : StandIn
    {
        public IfcProductRepresentation(params object[] args) : base(args) { }
    }
    public class IfcProfileDef : StandIn
    {
        public IfcProfileDef(params object[] args) : base(args) { }
    }
    public class IfcProject : IfcObjectDefinition
    {
        public IfcProject(params object[] args) : base(args) { }
    }
    public class IfcProjectLibrary : IfcObjectDefinition
    {
        public IfcProjectLibrary(params object[] args) : base(args) { }
    }
    public class IfcProperty : StandIn
    {
        public IfcProperty(params object[] args) : base(args) { }
    }
    public class IfcPropertyEnumeratedValue : IfcProperty
    {
        public IfcPropertyEnumeratedValue(params object[] args) : base(args) { }
    }
    public class IfcPropertyListValue : IfcProperty
    {
        public IfcPropertyListValue(params object[] args) : base(args) { }
    }
    public class IfcPropertySet : IfcPropertySetDefinition
    {
        public IfcPropertySet(params object[] args) : base(args) { }
    }
    public class IfcPropertySetDefinition : StandIn
    {
        public IfcPropertySetDefinition(params object[] args) : base(args) { }
    }
    public class IfcPropertySingleValue : IfcProperty
    {
        public IfcPropertySingleValue(params object[] args) : base(args) { }
    }
    public class IfcQuantityArea : IfcPhysicalQuantity
    {
        public IfcQuantityArea(params object[] args) : base(args) { }
    }
    public class IfcQuantityCount : IfcPhysicalQuantity
    {
        public IfcQuantityCount(params object[] args) : base(args) { }
    }
    public class IfcQuantityLength : IfcPhysicalQuantity
    {
        public IfcQuantityLength(params object[] args) : base(args) { }
    }
    public class IfcQuantityVolume : IfcPhysicalQuantity
    {
        public IfcQuantityVolume(params object[] args) : base(args) { }
    }
    public class IfcQuantityWeight : IfcPhysicalQuantity
    {
        public IfcQuantityWeight(params object[] args) : base(args) { }
    }
    public class IfcRailing : IfcElement
    {
        public IfcRailing(params object[] args) : base(args) { }
    }
    public class IfcRamp : IfcElement
    {
        public IfcRamp(params object[] args) : base(args) { }
    }
    public class IfcRampFlight : IfcElement
    {
        public IfcRampFlight(params object[] args) : base(args) { }
    }
    public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
    {
        public IfcRectangleHollowProfileDef(params object[] args) : base(args) { }
    }
    public class IfcRectangleProfileDef : IfcParameterizedProfileDef
    {
        public IfcRectangleProfileDef(params object[] args) : base(args) { }
    }
    public class IfcRelAggregates : StandIn
    {
        public IfcRelAggregates(params object[] args) : base(args) { }
    }
    public class IfcRelDefinesByProperties : StandIn
    {
        public IfcRelDefinesByProperties(params object[] args) : base(args) { }
    }
    public class IfcRelVoidsElement : StandIn
    {
        public IfcRelVoidsElement(params object[] args) : base(args) { }
    }
    public class IfcRepresentation : StandIn
    {
        public IfcRepresentation(params object[] args) : base(args) { }
    }
    public class IfcRepresentationItem : StandIn
    {
        public IfcRepresentationItem(params object[] args) : base(args) { }
    }
    public class IfcRepresentationMap : StandIn
    {
        public IfcRepresentationMap(params object[] args) : base(args) { }
    }
    public class IfcRevolvedAreaSolid : IfcSweptAreaSolid
    {
        public IfcRevolvedAreaSolid(params object[] args) : base(args) { }
    }
    public class IfcRoof : IfcElement
    {
        public IfcRoof(params object[] args) : base(args) { }
    }
    public enum IfcSIPrefix {  }
    public class IfcSIUnit : IfcNamedUnit
    {
        public IfcSIUnit(params object[] args) : base(args) { }
    }
    public interface IfcSegmentIndexSelect { }
    public class IfcShapeRepresentation : IfcRepresentation
    {
        public IfcShapeRepresentation(params object[] args) : base(args) { }
    }
    public class IfcShell : IfcConnectedFaceSet
    {
        public IfcShell(params object[] args) : base(args) { }
    }
    public class IfcShellBasedSurfaceModel : IfcRepresentationItem
    {
        public IfcShellBasedSurfaceModel(params object[] args) : base(args) { }
    }
    public class IfcSpace : IfcSpatialElement
    {
        public IfcSpace(params object[] args) : base(args) { }
    }
    public class IfcSpatialElement : IfcProduct
    {
        public IfcSpatialElement(params object[] args) : base(args) { }
    }
    public class IfcStairFlight : IfcElement
    {
        public IfcStairFlight(params object[] args) : base(args) { }
    }
    public interface IfcStyleAssignmentSelect { }
    public class IfcStyledItem : IfcRepresentationItem
    {
        public IfcStyledItem(params object[] args) : base(args) { }
    }
    public class IfcStyledRepresentation : IfcRepresentation
    {
        public IfcStyledRepresentation(params object[] args) : base(args) { }
    }
    public class IfcSurfaceCurveSweptAreaSolid : IfcSweptAreaSolid
    {
        public IfcSurfaceCurveSweptAreaSolid(params object[] args) : base(args) { }
    }
    public class IfcSurfaceStyle : IfcPresentationStyle
    {
        public IfcSurfaceStyle(params object[] args) : base(args) { }
    }
    public interface IfcSurfaceStyleElementSelect { }
    public class IfcSurfaceStyleRendering : IfcSurfaceStyleShading
    {
        public IfcSurfaceStyleRendering(params object[] args) : base(args) { }
    }
    public class IfcSurfaceStyleShading : StandIn, IfcSurfaceStyleElementSelect
    {
        public IfcSurfaceStyleShading(params object[] args) : base(args) { }
    }
    public class IfcSweptAreaSolid : IfcRepresentationItem
    {
        public IfcSweptAreaSolid(params object[] args) : base(args) { }
    }
    public class IfcSweptDiskSolid : IfcRepresentationItem
    {
        public IfcSweptDiskSolid(params object[] args) : base(args) { }
    }
    public class IfcTShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcTShapeProfileDef(params object[] args) : base(args) { }
    }
    public class IfcTessellatedFaceSet : IfcRepresentationItem
    {
        public IfcTessellatedFaceSet(params object[] args) : base(args) { }
    }
    public class IfcTextLiteralWithExtent : IfcRepresentationItem
    {
        public IfcTextLiteralWithExtent(params object[] args) : base(args) { }
    }
    public class IfcTopologicalRepresentationItem : IfcRepresentationItem
    {
        public IfcTopologicalRepresentationItem(params object[] args) : base(args) { }
    }
    public class IfcTriangulatedFaceSet : IfcTessellatedFaceSet
    {
        public IfcTriangulatedFaceSet(params object[] args) : base(args) { }
    }
    public class IfcTrimmedCurve : IfcCurve
    {
        public IfcTrimmedCurve(params object[] args) : base(args) { }
    }
    public enum IfcTrimmingPreference {  }
    public class IfcUShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcUShapeProfileDef(params object[] args) : base(args) { }
    }
    public interface IfcUnit { }
    public enum IfcUnitEnum {  }
    public interface IfcValue { }
    public class IfcVector : IfcRepresentationItem
    {
        public IfcVector(params object[] args) : base(args) { }
    }
    public class IfcWall : IfcElement
    {
        public IfcWall(params object[] args) : base(args) { }
    }
    public class IfcWallStandardCase : IfcWall
    {
        public IfcWallStandardCase(params object[] args) : base(args) { }
    }
    public enum ReleaseVersion { IFC2x3 }
}
