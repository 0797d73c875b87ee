// Plain stand-in for GeometryGym.Ifc: the IFC types the CAD library names (schema supertypes kept); toolkit calls throw.
using System;
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    public class BaseClassIfc : StandIn
    {
        public BaseClassIfc(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
    }
    public class DatabaseIfc : GeometryGym.Ifc.BaseClassIfc
    {
        public DatabaseIfc(params object[] args) : base(args) { }
        public dynamic this[int i0] { get { throw StandIn.Missing("DatabaseIfc indexer"); } set { throw StandIn.Missing("DatabaseIfc indexer"); } }
        public dynamic Context { get => Get("Context"); set => Set("Context", value); }
        public dynamic Factory { get => Get("Factory"); set => Set("Factory", value); }
        public dynamic Project { get => Get("Project"); set => Set("Project", value); }
        public dynamic Release { get => Get("Release"); set => Set("Release", value); }
        public dynamic interpretLine(params object[] args) { throw StandIn.Missing("DatabaseIfc.interpretLine"); }
        public dynamic postImport(params object[] args) { throw StandIn.Missing("DatabaseIfc.postImport"); }
        public dynamic setFileLine(params object[] args) { throw StandIn.Missing("DatabaseIfc.setFileLine"); }
    }
    public class IfcAnnotation : GeometryGym.Ifc.IfcProduct
    {
        public IfcAnnotation(params object[] args) : base(args) { }
        public dynamic ContainedinStructure { get => Get("ContainedinStructure"); set => Set("ContainedinStructure", value); }
        public dynamic GlobalId { get => Get("GlobalId"); set => Set("GlobalId", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic Placement { get => Get("Placement"); set => Set("Placement", value); }
        public dynamic Representation { get => Get("Representation"); set => Set("Representation", value); }
    }
    public class IfcArbitraryClosedProfileDef : GeometryGym.Ifc.IfcProfileDef
    {
        public IfcArbitraryClosedProfileDef(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic OuterCurve { get => Get("OuterCurve"); set => Set("OuterCurve", value); }
    }
    public class IfcArbitraryClosedProfileDefWithVoids : GeometryGym.Ifc.IfcArbitraryClosedProfileDef
    {
        public IfcArbitraryClosedProfileDefWithVoids(params object[] args) : base(args) { }
    }
    public class IfcArbitraryProfileDefWithVoids : GeometryGym.Ifc.IfcArbitraryClosedProfileDef
    {
        public IfcArbitraryProfileDefWithVoids(params object[] args) : base(args) { }
        public dynamic InnerCurves { get => Get("InnerCurves"); set => Set("InnerCurves", value); }
    }
    public class IfcArcIndex : GeometryGym.Ifc.BaseClassIfc, IfcSegmentIndexSelect
    {
        public IfcArcIndex(params object[] args) : base(args) { }
        public dynamic mA { get => Get("mA"); set => Set("mA", value); }
        public dynamic mB { get => Get("mB"); set => Set("mB", value); }
        public dynamic mC { get => Get("mC"); set => Set("mC", value); }
    }
    public class IfcAxis1Placement : GeometryGym.Ifc.IfcPlacement
    {
        public IfcAxis1Placement(params object[] args) : base(args) { }
        public dynamic Axis { get => Get("Axis"); set => Set("Axis", value); }
        public dynamic Location { get => Get("Location"); set => Set("Location", value); }
    }
    public class IfcAxis2Placement2D : GeometryGym.Ifc.IfcPlacement
    {
        public IfcAxis2Placement2D(params object[] args) : base(args) { }
        public dynamic RefDirection { get => Get("RefDirection"); set => Set("RefDirection", value); }
    }
    public class IfcAxis2Placement3D : GeometryGym.Ifc.IfcPlacement
    {
        public IfcAxis2Placement3D(params object[] args) : base(args) { }
        public dynamic Axis { get => Get("Axis"); set => Set("Axis", value); }
        public dynamic RefDirection { get => Get("RefDirection"); set => Set("RefDirection", value); }
    }
    public class IfcBooleanClippingResult : GeometryGym.Ifc.IfcBooleanResult
    {
        public IfcBooleanClippingResult(params object[] args) : base(args) { }
        public dynamic FirstOperand { get => Get("FirstOperand"); set => Set("FirstOperand", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic SecondOperand { get => Get("SecondOperand"); set => Set("SecondOperand", value); }
    }
    public enum IfcBooleanOperator { DIFFERENCE, INTERSECTION, UNION }
    public class IfcBooleanResult : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcBooleanResult(params object[] args) : base(args) { }
        public dynamic FirstOperand { get => Get("FirstOperand"); set => Set("FirstOperand", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic Operator { get => Get("Operator"); set => Set("Operator", value); }
        public dynamic SecondOperand { get => Get("SecondOperand"); set => Set("SecondOperand", value); }
    }
    public class IfcBoundedCurve : GeometryGym.Ifc.IfcCurve
    {
        public IfcBoundedCurve(params object[] args) : base(args) { }
    }
    public class IfcBoxedHalfSpace : GeometryGym.Ifc.IfcHalfSpaceSolid
    {
        public IfcBoxedHalfSpace(params object[] args) : base(args) { }
    }
    public class IfcCShapeProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcCShapeProfileDef(params object[] args) : base(args) { }
        public dynamic Depth { get => Get("Depth"); set => Set("Depth", value); }
        public dynamic Girth { get => Get("Girth"); set => Set("Girth", value); }
        public dynamic InternalFilletRadius { get => Get("InternalFilletRadius"); set => Set("InternalFilletRadius", value); }
        public dynamic WallThickness { get => Get("WallThickness"); set => Set("WallThickness", value); }
        public dynamic Width { get => Get("Width"); set => Set("Width", value); }
    }
    public class IfcCartesianPoint : GeometryGym.Ifc.IfcPoint
    {
        public IfcCartesianPoint(params object[] args) : base(args) { }
        public dynamic Coordinates { get => Get("Coordinates"); set => Set("Coordinates", value); }
    }
    public class IfcCartesianPointList2D : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcCartesianPointList2D(params object[] args) : base(args) { }
        public dynamic CoordList { get => Get("CoordList"); set => Set("CoordList", value); }
    }
    public class IfcCartesianPointList3D : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcCartesianPointList3D(params object[] args) : base(args) { }
        public dynamic CoordList { get => Get("CoordList"); set => Set("CoordList", value); }
    }
    public class IfcCartesianTransformationOperator2D : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcCartesianTransformationOperator2D(params object[] args) : base(args) { }
        public dynamic Axis1 { get => Get("Axis1"); set => Set("Axis1", value); }
        public dynamic Axis2 { get => Get("Axis2"); set => Set("Axis2", value); }
        public dynamic LocalOrigin { get => Get("LocalOrigin"); set => Set("LocalOrigin", value); }
        public dynamic Scale { get => Get("Scale"); set => Set("Scale", value); }
    }
    public class IfcCartesianTransformationOperator2DnonUniform : GeometryGym.Ifc.IfcCartesianTransformationOperator2D
    {
        public IfcCartesianTransformationOperator2DnonUniform(params object[] args) : base(args) { }
        public dynamic Scale { get => Get("Scale"); set => Set("Scale", value); }
        public dynamic Scale2 { get => Get("Scale2"); set => Set("Scale2", value); }
    }
    public class IfcCartesianTransformationOperator3D : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcCartesianTransformationOperator3D(params object[] args) : base(args) { }
        public dynamic Axis1 { get => Get("Axis1"); set => Set("Axis1", value); }
        public dynamic Axis2 { get => Get("Axis2"); set => Set("Axis2", value); }
        public dynamic Axis3 { get => Get("Axis3"); set => Set("Axis3", value); }
        public dynamic LocalOrigin { get => Get("LocalOrigin"); set => Set("LocalOrigin", value); }
        public dynamic Scale { get => Get("Scale"); set => Set("Scale", value); }
    }
    public class IfcCartesianTransformationOperator3DnonUniform : GeometryGym.Ifc.IfcCartesianTransformationOperator3D
    {
        public IfcCartesianTransformationOperator3DnonUniform(params object[] args) : base(args) { }
        public dynamic Scale { get => Get("Scale"); set => Set("Scale", value); }
        public dynamic Scale2 { get => Get("Scale2"); set => Set("Scale2", value); }
        public dynamic Scale3 { get => Get("Scale3"); set => Set("Scale3", value); }
    }
    public class IfcCenterLineProfileDef : GeometryGym.Ifc.IfcProfileDef
    {
        public IfcCenterLineProfileDef(params object[] args) : base(args) { }
        public dynamic Curve { get => Get("Curve"); set => Set("Curve", value); }
        public dynamic Thickness { get => Get("Thickness"); set => Set("Thickness", value); }
    }
    public class IfcCircle : GeometryGym.Ifc.IfcConic
    {
        public IfcCircle(params object[] args) : base(args) { }
        public dynamic Radius { get => Get("Radius"); set => Set("Radius", value); }
    }
    public class IfcCircleProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcCircleProfileDef(params object[] args) : base(args) { }
        public dynamic Radius { get => Get("Radius"); set => Set("Radius", value); }
    }
    public class IfcCompositeCurve : GeometryGym.Ifc.IfcCurve
    {
        public IfcCompositeCurve(params object[] args) : base(args) { }
        public dynamic Segments { get => Get("Segments"); set => Set("Segments", value); }
    }
    public class IfcCompositeCurveSegment : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcCompositeCurveSegment(params object[] args) : base(args) { }
        public dynamic ParentCurve { get => Get("ParentCurve"); set => Set("ParentCurve", value); }
        public dynamic SameSense { get => Get("SameSense"); set => Set("SameSense", value); }
    }
    public class IfcConic : GeometryGym.Ifc.IfcCurve
    {
        public IfcConic(params object[] args) : base(args) { }
        public dynamic Position { get => Get("Position"); set => Set("Position", value); }
    }
    public class IfcConnectedFaceSet : GeometryGym.Ifc.IfcTopologicalRepresentationItem
    {
        public IfcConnectedFaceSet(params object[] args) : base(args) { }
        public dynamic CfsFaces { get => Get("CfsFaces"); set => Set("CfsFaces", value); }
    }
    public class IfcConversionBasedUnit : GeometryGym.Ifc.IfcNamedUnit
    {
        public IfcConversionBasedUnit(params object[] args) : base(args) { }
        public dynamic Name { get => Get("Name"); set => Set("Name", value); }
    }
    public class IfcCovering : GeometryGym.Ifc.IfcElement
    {
        public IfcCovering(params object[] args) : base(args) { }
    }
    public class IfcCurtainWall : GeometryGym.Ifc.IfcElement
    {
        public IfcCurtainWall(params object[] args) : base(args) { }
    }
    public class IfcCurve : GeometryGym.Ifc.IfcRepresentationItem, IfcGeometricSetSelect
    {
        public IfcCurve(params object[] args) : base(args) { }
        public dynamic KeyWord { get => Get("KeyWord"); set => Set("KeyWord", value); }
    }
    public class IfcDerivedProfileDef : GeometryGym.Ifc.IfcProfileDef
    {
        public IfcDerivedProfileDef(params object[] args) : base(args) { }
        public dynamic ContainerProfile { get => Get("ContainerProfile"); set => Set("ContainerProfile", value); }
        public dynamic Operator { get => Get("Operator"); set => Set("Operator", value); }
    }
    public class IfcDirection : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcDirection(params object[] args) : base(args) { }
        public dynamic DirectionRatioX { get => Get("DirectionRatioX"); set => Set("DirectionRatioX", value); }
        public dynamic DirectionRatioY { get => Get("DirectionRatioY"); set => Set("DirectionRatioY", value); }
        public dynamic DirectionRatioZ { get => Get("DirectionRatioZ"); set => Set("DirectionRatioZ", value); }
    }
    public class IfcDoor : GeometryGym.Ifc.IfcElement
    {
        public IfcDoor(params object[] args) : base(args) { }
    }
    public class IfcElement : GeometryGym.Ifc.IfcProduct
    {
        public IfcElement(params object[] args) : base(args) { }
        public dynamic ContainedinStructure { get => Get("ContainedinStructure"); set => Set("ContainedinStructure", value); }
        public dynamic Decomposes { get => Get("Decomposes"); set => Set("Decomposes", value); }
        public dynamic FillsVoids { get => Get("FillsVoids"); set => Set("FillsVoids", value); }
        public dynamic GlobalId { get => Get("GlobalId"); set => Set("GlobalId", value); }
        public dynamic HasOpenings { get => Get("HasOpenings"); set => Set("HasOpenings", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic IsDecomposedBy { get => Get("IsDecomposedBy"); set => Set("IsDecomposedBy", value); }
        public dynamic KeyWord { get => Get("KeyWord"); set => Set("KeyWord", value); }
        public dynamic MaterialSelect { get => Get("MaterialSelect"); set => Set("MaterialSelect", value); }
        public dynamic Placement { get => Get("Placement"); set => Set("Placement", value); }
        public dynamic Representation { get => Get("Representation"); set => Set("Representation", value); }
    }
    public class IfcElementQuantity : GeometryGym.Ifc.IfcPropertySetDefinition
    {
        public IfcElementQuantity(params object[] args) : base(args) { }
        public dynamic Quantities { get => Get("Quantities"); set => Set("Quantities", value); }
    }
    public class IfcEllipse : GeometryGym.Ifc.IfcConic
    {
        public IfcEllipse(params object[] args) : base(args) { }
        public dynamic SemiAxis1 { get => Get("SemiAxis1"); set => Set("SemiAxis1", value); }
        public dynamic SemiAxis2 { get => Get("SemiAxis2"); set => Set("SemiAxis2", value); }
    }
    public class IfcExtrudedAreaSolid : GeometryGym.Ifc.IfcSweptAreaSolid
    {
        public IfcExtrudedAreaSolid(params object[] args) : base(args) { }
        public dynamic Depth { get => Get("Depth"); set => Set("Depth", value); }
        public dynamic ExtrudedDirection { get => Get("ExtrudedDirection"); set => Set("ExtrudedDirection", value); }
        public dynamic Position { get => Get("Position"); set => Set("Position", value); }
        public dynamic SweptArea { get => Get("SweptArea"); set => Set("SweptArea", value); }
    }
    public class IfcFace : GeometryGym.Ifc.IfcTopologicalRepresentationItem
    {
        public IfcFace(params object[] args) : base(args) { }
        public dynamic Bounds { get => Get("Bounds"); set => Set("Bounds", value); }
    }
    public class IfcFaceBasedSurfaceModel : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcFaceBasedSurfaceModel(params object[] args) : base(args) { }
        public dynamic FbsmFaces { get => Get("FbsmFaces"); set => Set("FbsmFaces", value); }
    }
    public class IfcFaceBound : GeometryGym.Ifc.IfcTopologicalRepresentationItem
    {
        public IfcFaceBound(params object[] args) : base(args) { }
        public dynamic Bound { get => Get("Bound"); set => Set("Bound", value); }
    }
    public class IfcFaceOuterBound : GeometryGym.Ifc.IfcFaceBound
    {
        public IfcFaceOuterBound(params object[] args) : base(args) { }
    }
    public class IfcFacetedBrep : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcFacetedBrep(params object[] args) : base(args) { }
        public dynamic Outer { get => Get("Outer"); set => Set("Outer", value); }
    }
    public class IfcFixedReferenceSweptAreaSolid : GeometryGym.Ifc.IfcSweptAreaSolid
    {
        public IfcFixedReferenceSweptAreaSolid(params object[] args) : base(args) { }
    }
    public class IfcFlowFitting : GeometryGym.Ifc.IfcElement
    {
        public IfcFlowFitting(params object[] args) : base(args) { }
    }
    public class IfcFlowSegment : GeometryGym.Ifc.IfcElement
    {
        public IfcFlowSegment(params object[] args) : base(args) { }
    }
    public class IfcFlowTerminal : GeometryGym.Ifc.IfcElement
    {
        public IfcFlowTerminal(params object[] args) : base(args) { }
    }
    public class IfcFurnishingElement : GeometryGym.Ifc.IfcElement
    {
        public IfcFurnishingElement(params object[] args) : base(args) { }
    }
    public class IfcFurniture : GeometryGym.Ifc.IfcFurnishingElement
    {
        public IfcFurniture(params object[] args) : base(args) { }
    }
    public class IfcGeometricCurveSet : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcGeometricCurveSet(params object[] args) : base(args) { }
        public dynamic Elements { get => Get("Elements"); set => Set("Elements", value); }
    }
    public class IfcGeometricRepresentationItem : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcGeometricRepresentationItem(params object[] args) : base(args) { }
    }
    public interface IfcGeometricSetSelect {  }
    public class IfcGrid : GeometryGym.Ifc.IfcProduct
    {
        public IfcGrid(params object[] args) : base(args) { }
        public dynamic ContainedinStructure { get => Get("ContainedinStructure"); set => Set("ContainedinStructure", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic Placement { get => Get("Placement"); set => Set("Placement", value); }
        public dynamic UAxes { get => Get("UAxes"); set => Set("UAxes", value); }
        public dynamic VAxes { get => Get("VAxes"); set => Set("VAxes", value); }
        public dynamic WAxes { get => Get("WAxes"); set => Set("WAxes", value); }
    }
    public class IfcGridAxis : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcGridAxis(params object[] args) : base(args) { }
        public dynamic AxisCurve { get => Get("AxisCurve"); set => Set("AxisCurve", value); }
        public dynamic AxisTag { get => Get("AxisTag"); set => Set("AxisTag", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
    }
    public class IfcGridPlacement : GeometryGym.Ifc.IfcObjectPlacement
    {
        public IfcGridPlacement(params object[] args) : base(args) { }
    }
    public class IfcHalfSpaceSolid : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcHalfSpaceSolid(params object[] args) : base(args) { }
        public dynamic AgreementFlag { get => Get("AgreementFlag"); set => Set("AgreementFlag", value); }
        public dynamic BaseSurface { get => Get("BaseSurface"); set => Set("BaseSurface", value); }
    }
    public class IfcIShapeProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcIShapeProfileDef(params object[] args) : base(args) { }
        public dynamic FilletRadius { get => Get("FilletRadius"); set => Set("FilletRadius", value); }
        public dynamic FlangeThickness { get => Get("FlangeThickness"); set => Set("FlangeThickness", value); }
        public dynamic OverallDepth { get => Get("OverallDepth"); set => Set("OverallDepth", value); }
        public dynamic OverallWidth { get => Get("OverallWidth"); set => Set("OverallWidth", value); }
        public dynamic WebThickness { get => Get("WebThickness"); set => Set("WebThickness", value); }
    }
    public class IfcIndexedPolyCurve : GeometryGym.Ifc.IfcCurve
    {
        public IfcIndexedPolyCurve(params object[] args) : base(args) { }
        public dynamic Points { get => Get("Points"); set => Set("Points", value); }
        public dynamic Segments { get => Get("Segments"); set => Set("Segments", value); }
    }
    public class IfcIndexedPolygonalFace : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcIndexedPolygonalFace(params object[] args) : base(args) { }
        public dynamic CoordIndex { get => Get("CoordIndex"); set => Set("CoordIndex", value); }
    }
    public class IfcIndexedPolygonalFaceWithVoids : GeometryGym.Ifc.IfcIndexedPolygonalFace
    {
        public IfcIndexedPolygonalFaceWithVoids(params object[] args) : base(args) { }
        public dynamic InnerCoordIndices { get => Get("InnerCoordIndices"); set => Set("InnerCoordIndices", value); }
    }
    public class IfcLShapeProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcLShapeProfileDef(params object[] args) : base(args) { }
        public dynamic Depth { get => Get("Depth"); set => Set("Depth", value); }
        public dynamic Thickness { get => Get("Thickness"); set => Set("Thickness", value); }
        public dynamic Width { get => Get("Width"); set => Set("Width", value); }
    }
    public class IfcLine : GeometryGym.Ifc.IfcCurve
    {
        public IfcLine(params object[] args) : base(args) { }
        public dynamic Dir { get => Get("Dir"); set => Set("Dir", value); }
        public dynamic Pnt { get => Get("Pnt"); set => Set("Pnt", value); }
    }
    public class IfcLineIndex : GeometryGym.Ifc.BaseClassIfc, IfcSegmentIndexSelect
    {
        public IfcLineIndex(params object[] args) : base(args) { }
        public dynamic Indices { get => Get("Indices"); set => Set("Indices", value); }
    }
    public class IfcLocalPlacement : GeometryGym.Ifc.IfcObjectPlacement
    {
        public IfcLocalPlacement(params object[] args) : base(args) { }
        public dynamic PlacementRelTo { get => Get("PlacementRelTo"); set => Set("PlacementRelTo", value); }
        public dynamic RelativePlacement { get => Get("RelativePlacement"); set => Set("RelativePlacement", value); }
    }
    public class IfcLoop : GeometryGym.Ifc.IfcTopologicalRepresentationItem
    {
        public IfcLoop(params object[] args) : base(args) { }
    }
    public class IfcMappedItem : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcMappedItem(params object[] args) : base(args) { }
        public dynamic MappingSource { get => Get("MappingSource"); set => Set("MappingSource", value); }
        public dynamic MappingTarget { get => Get("MappingTarget"); set => Set("MappingTarget", value); }
    }
    public class IfcMaterial : GeometryGym.Ifc.BaseClassIfc, IfcMaterialSelect
    {
        public IfcMaterial(params object[] args) : base(args) { }
        public dynamic HasRepresentation { get => Get("HasRepresentation"); set => Set("HasRepresentation", value); }
        public dynamic Name { get => Get("Name"); set => Set("Name", value); }
    }
    public class IfcMaterialDefinitionRepresentation : GeometryGym.Ifc.IfcProductRepresentation
    {
        public IfcMaterialDefinitionRepresentation(params object[] args) : base(args) { }
        public dynamic Representations { get => Get("Representations"); set => Set("Representations", value); }
    }
    public class IfcMaterialLayer : GeometryGym.Ifc.BaseClassIfc, IfcMaterialSelect
    {
        public IfcMaterialLayer(params object[] args) : base(args) { }
        public dynamic LayerThickness { get => Get("LayerThickness"); set => Set("LayerThickness", value); }
        public dynamic Material { get => Get("Material"); set => Set("Material", value); }
    }
    public class IfcMaterialLayerSetUsage : GeometryGym.Ifc.BaseClassIfc, IfcMaterialSelect
    {
        public IfcMaterialLayerSetUsage(params object[] args) : base(args) { }
        public dynamic ForLayerSet { get => Get("ForLayerSet"); set => Set("ForLayerSet", value); }
    }
    public class IfcMaterialList : GeometryGym.Ifc.BaseClassIfc, IfcMaterialSelect
    {
        public IfcMaterialList(params object[] args) : base(args) { }
        public dynamic PrimaryMaterial { get => Get("PrimaryMaterial"); set => Set("PrimaryMaterial", value); }
    }
    public interface IfcMaterialSelect {  }
    public class IfcMember : GeometryGym.Ifc.IfcElement
    {
        public IfcMember(params object[] args) : base(args) { }
    }
    public class IfcNamedUnit : GeometryGym.Ifc.BaseClassIfc, IfcUnit
    {
        public IfcNamedUnit(params object[] args) : base(args) { }
        public dynamic UnitType { get => Get("UnitType"); set => Set("UnitType", value); }
    }
    public class IfcObject : GeometryGym.Ifc.IfcObjectDefinition
    {
        public IfcObject(params object[] args) : base(args) { }
        public dynamic IsDefinedBy { get => Get("IsDefinedBy"); set => Set("IsDefinedBy", value); }
        public dynamic IsTypedBy { get => Get("IsTypedBy"); set => Set("IsTypedBy", value); }
    }
    public class IfcObjectDefinition : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcObjectDefinition(params object[] args) : base(args) { }
        public dynamic GlobalId { get => Get("GlobalId"); set => Set("GlobalId", value); }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic KeyWord { get => Get("KeyWord"); set => Set("KeyWord", value); }
        public dynamic Name { get => Get("Name"); set => Set("Name", value); }
    }
    public class IfcObjectPlacement : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcObjectPlacement(params object[] args) : base(args) { }
    }
    public class IfcOpeningElement : GeometryGym.Ifc.IfcElement
    {
        public IfcOpeningElement(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic ObjectType { get => Get("ObjectType"); set => Set("ObjectType", value); }
        public dynamic Placement { get => Get("Placement"); set => Set("Placement", value); }
        public dynamic PredefinedType { get => Get("PredefinedType"); set => Set("PredefinedType", value); }
        public dynamic Representation { get => Get("Representation"); set => Set("Representation", value); }
    }
    public enum IfcOpeningElementTypeEnum { OPENING }
    public class IfcOpeningStandardCase : GeometryGym.Ifc.IfcOpeningElement
    {
        public IfcOpeningStandardCase(params object[] args) : base(args) { }
    }
    public class IfcParameterizedProfileDef : GeometryGym.Ifc.IfcProfileDef
    {
        public IfcParameterizedProfileDef(params object[] args) : base(args) { }
        public dynamic Position { get => Get("Position"); set => Set("Position", value); }
    }
    public class IfcPhysicalQuantity : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcPhysicalQuantity(params object[] args) : base(args) { }
        public dynamic Name { get => Get("Name"); set => Set("Name", value); }
    }
    public class IfcPlacement : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcPlacement(params object[] args) : base(args) { }
        public dynamic Location { get => Get("Location"); set => Set("Location", value); }
    }
    public class IfcPlane : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcPlane(params object[] args) : base(args) { }
        public dynamic Position { get => Get("Position"); set => Set("Position", value); }
    }
    public class IfcPlate : GeometryGym.Ifc.IfcElement
    {
        public IfcPlate(params object[] args) : base(args) { }
    }
    public class IfcPoint : GeometryGym.Ifc.IfcRepresentationItem, IfcGeometricSetSelect
    {
        public IfcPoint(params object[] args) : base(args) { }
    }
    public class IfcPolygonalBoundedHalfSpace : GeometryGym.Ifc.IfcHalfSpaceSolid
    {
        public IfcPolygonalBoundedHalfSpace(params object[] args) : base(args) { }
        public dynamic AgreementFlag { get => Get("AgreementFlag"); set => Set("AgreementFlag", value); }
        public dynamic BaseSurface { get => Get("BaseSurface"); set => Set("BaseSurface", value); }
        public dynamic PolygonalBoundary { get => Get("PolygonalBoundary"); set => Set("PolygonalBoundary", value); }
        public dynamic Position { get => Get("Position"); set => Set("Position", value); }
    }
    public class IfcPolygonalFaceSet : GeometryGym.Ifc.IfcTessellatedFaceSet
    {
        public IfcPolygonalFaceSet(params object[] args) : base(args) { }
        public dynamic Faces { get => Get("Faces"); set => Set("Faces", value); }
    }
    public class IfcPolyline : GeometryGym.Ifc.IfcCurve
    {
        public IfcPolyline(params object[] args) : base(args) { }
        public dynamic Points { get => Get("Points"); set => Set("Points", value); }
    }
    public class IfcPolyloop : GeometryGym.Ifc.IfcLoop
    {
        public IfcPolyloop(params object[] args) : base(args) { }
        public dynamic Polygon { get => Get("Polygon"); set => Set("Polygon", value); }
    }
    public class IfcPresentationLayerAssignment : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcPresentationLayerAssignment(params object[] args) : base(args) { }
        public dynamic Description { get => Get("Description"); set => Set("Description", value); }
        public dynamic Identifier { get => Get("Identifier"); set => Set("Identifier", value); }
        public dynamic Name { get => Get("Name"); set => Set("Name", value); }
    }
    public class IfcPresentationLayerWithStyle : GeometryGym.Ifc.IfcPresentationLayerAssignment
    {
        public IfcPresentationLayerWithStyle(params object[] args) : base(args) { }
        public dynamic LayerStyles { get => Get("LayerStyles"); set => Set("LayerStyles", value); }
    }
    public class IfcPresentationStyle : GeometryGym.Ifc.BaseClassIfc, IfcPresentationStyleSelect, IfcStyleAssignmentSelect
    {
        public IfcPresentationStyle(params object[] args) : base(args) { }
    }
    public class IfcPresentationStyleAssignment : GeometryGym.Ifc.BaseClassIfc, IfcStyleAssignmentSelect
    {
        public IfcPresentationStyleAssignment(params object[] args) : base(args) { }
        public dynamic Styles { get => Get("Styles"); set => Set("Styles", value); }
    }
    public interface IfcPresentationStyleSelect {  }
    public class IfcProduct : GeometryGym.Ifc.IfcObject
    {
        public IfcProduct(params object[] args) : base(args) { }
    }
    public class IfcProductRepresentation : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcProductRepresentation(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic Representations { get => Get("Representations"); set => Set("Representations", value); }
    }
    public class IfcProfileDef : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcProfileDef(params object[] args) : base(args) { }
        public dynamic KeyWord { get => Get("KeyWord"); set => Set("KeyWord", value); }
    }
    public class IfcProject : GeometryGym.Ifc.IfcObjectDefinition
    {
        public IfcProject(params object[] args) : base(args) { }
        public List<T> Extract<T>(params object[] args) { throw StandIn.Missing("IfcProject.Extract"); }
        public dynamic IsDecomposedBy { get => Get("IsDecomposedBy"); set => Set("IsDecomposedBy", value); }
        public dynamic IsDefinedBy { get => Get("IsDefinedBy"); set => Set("IsDefinedBy", value); }
        public dynamic UnitsInContext { get => Get("UnitsInContext"); set => Set("UnitsInContext", value); }
    }
    public class IfcProjectLibrary : GeometryGym.Ifc.IfcObjectDefinition
    {
        public IfcProjectLibrary(params object[] args) : base(args) { }
        public dynamic HasContext { get => Get("HasContext"); set => Set("HasContext", value); }
    }
    public class IfcProperty : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcProperty(params object[] args) : base(args) { }
    }
    public class IfcPropertyEnumeratedValue : GeometryGym.Ifc.IfcProperty
    {
        public IfcPropertyEnumeratedValue(params object[] args) : base(args) { }
        public dynamic EnumerationValues { get => Get("EnumerationValues"); set => Set("EnumerationValues", value); }
    }
    public class IfcPropertyListValue : GeometryGym.Ifc.IfcProperty
    {
        public IfcPropertyListValue(params object[] args) : base(args) { }
        public dynamic NominalValue { get => Get("NominalValue"); set => Set("NominalValue", value); }
    }
    public class IfcPropertySet : GeometryGym.Ifc.IfcPropertySetDefinition
    {
        public IfcPropertySet(params object[] args) : base(args) { }
        public dynamic HasProperties { get => Get("HasProperties"); set => Set("HasProperties", value); }
    }
    public class IfcPropertySetDefinition : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcPropertySetDefinition(params object[] args) : base(args) { }
        public dynamic Name { get => Get("Name"); set => Set("Name", value); }
    }
    public class IfcPropertySingleValue : GeometryGym.Ifc.IfcProperty
    {
        public IfcPropertySingleValue(params object[] args) : base(args) { }
        public dynamic NominalValue { get => Get("NominalValue"); set => Set("NominalValue", value); }
    }
    public class IfcQuantityArea : GeometryGym.Ifc.IfcPhysicalQuantity
    {
        public IfcQuantityArea(params object[] args) : base(args) { }
        public dynamic AreaValue { get => Get("AreaValue"); set => Set("AreaValue", value); }
    }
    public class IfcQuantityCount : GeometryGym.Ifc.IfcPhysicalQuantity
    {
        public IfcQuantityCount(params object[] args) : base(args) { }
        public dynamic CountValue { get => Get("CountValue"); set => Set("CountValue", value); }
    }
    public class IfcQuantityLength : GeometryGym.Ifc.IfcPhysicalQuantity
    {
        public IfcQuantityLength(params object[] args) : base(args) { }
        public dynamic LengthValue { get => Get("LengthValue"); set => Set("LengthValue", value); }
    }
    public class IfcQuantityVolume : GeometryGym.Ifc.IfcPhysicalQuantity
    {
        public IfcQuantityVolume(params object[] args) : base(args) { }
        public dynamic VolumeValue { get => Get("VolumeValue"); set => Set("VolumeValue", value); }
    }
    public class IfcQuantityWeight : GeometryGym.Ifc.IfcPhysicalQuantity
    {
        public IfcQuantityWeight(params object[] args) : base(args) { }
        public dynamic WeightValue { get => Get("WeightValue"); set => Set("WeightValue", value); }
    }
    public class IfcRailing : GeometryGym.Ifc.IfcElement
    {
        public IfcRailing(params object[] args) : base(args) { }
    }
    public class IfcRamp : GeometryGym.Ifc.IfcElement
    {
        public IfcRamp(params object[] args) : base(args) { }
    }
    public class IfcRampFlight : GeometryGym.Ifc.IfcElement
    {
        public IfcRampFlight(params object[] args) : base(args) { }
    }
    public class IfcRectangleHollowProfileDef : GeometryGym.Ifc.IfcRectangleProfileDef
    {
        public IfcRectangleHollowProfileDef(params object[] args) : base(args) { }
        public dynamic InnerFilletRadius { get => Get("InnerFilletRadius"); set => Set("InnerFilletRadius", value); }
        public dynamic OuterFilletRadius { get => Get("OuterFilletRadius"); set => Set("OuterFilletRadius", value); }
        public dynamic WallThickness { get => Get("WallThickness"); set => Set("WallThickness", value); }
        public dynamic XDim { get => Get("XDim"); set => Set("XDim", value); }
        public dynamic YDim { get => Get("YDim"); set => Set("YDim", value); }
    }
    public class IfcRectangleProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcRectangleProfileDef(params object[] args) : base(args) { }
        public dynamic XDim { get => Get("XDim"); set => Set("XDim", value); }
        public dynamic YDim { get => Get("YDim"); set => Set("YDim", value); }
    }
    public class IfcRelAggregates : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcRelAggregates(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic RelatedObjects { get => Get("RelatedObjects"); set => Set("RelatedObjects", value); }
    }
    public class IfcRelDefinesByProperties : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcRelDefinesByProperties(params object[] args) : base(args) { }
        public dynamic RelatingPropertyDefinition { get => Get("RelatingPropertyDefinition"); set => Set("RelatingPropertyDefinition", value); }
    }
    public class IfcRelVoidsElement : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcRelVoidsElement(params object[] args) : base(args) { }
        public dynamic RelatedOpeningElement { get => Get("RelatedOpeningElement"); set => Set("RelatedOpeningElement", value); }
    }
    public class IfcRepresentation : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcRepresentation(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic Items { get => Get("Items"); set => Set("Items", value); }
        public dynamic LayerAssignments { get => Get("LayerAssignments"); set => Set("LayerAssignments", value); }
        public dynamic RepresentationIdentifier { get => Get("RepresentationIdentifier"); set => Set("RepresentationIdentifier", value); }
        public dynamic RepresentationType { get => Get("RepresentationType"); set => Set("RepresentationType", value); }
    }
    public class IfcRepresentationItem : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcRepresentationItem(params object[] args) : base(args) { }
        public dynamic Index { get => Get("Index"); set => Set("Index", value); }
        public dynamic KeyWord { get => Get("KeyWord"); set => Set("KeyWord", value); }
        public dynamic LayerAssignments { get => Get("LayerAssignments"); set => Set("LayerAssignments", value); }
        public dynamic StyledByItem { get => Get("StyledByItem"); set => Set("StyledByItem", value); }
    }
    public class IfcRepresentationMap : GeometryGym.Ifc.BaseClassIfc
    {
        public IfcRepresentationMap(params object[] args) : base(args) { }
        public dynamic MappedRepresentation { get => Get("MappedRepresentation"); set => Set("MappedRepresentation", value); }
        public dynamic MappingOrigin { get => Get("MappingOrigin"); set => Set("MappingOrigin", value); }
    }
    public class IfcRevolvedAreaSolid : GeometryGym.Ifc.IfcSweptAreaSolid
    {
        public IfcRevolvedAreaSolid(params object[] args) : base(args) { }
        public dynamic Angle { get => Get("Angle"); set => Set("Angle", value); }
        public dynamic Axis { get => Get("Axis"); set => Set("Axis", value); }
    }
    public class IfcRoof : GeometryGym.Ifc.IfcElement
    {
        public IfcRoof(params object[] args) : base(args) { }
    }
    public enum IfcSIPrefix { NANO, MILLI, CENTI, DECI, NONE, DECA, HECTO, KILO, GIGA }
    public class IfcSIUnit : GeometryGym.Ifc.IfcNamedUnit
    {
        public IfcSIUnit(params object[] args) : base(args) { }
        public dynamic Prefix { get => Get("Prefix"); set => Set("Prefix", value); }
    }
    public interface IfcSegmentIndexSelect {  }
    public class IfcShapeRepresentation : GeometryGym.Ifc.IfcRepresentation
    {
        public IfcShapeRepresentation(params object[] args) : base(args) { }
    }
    public class IfcShell : GeometryGym.Ifc.IfcConnectedFaceSet
    {
        public IfcShell(params object[] args) : base(args) { }
    }
    public class IfcShellBasedSurfaceModel : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcShellBasedSurfaceModel(params object[] args) : base(args) { }
        public dynamic SbsmBoundary { get => Get("SbsmBoundary"); set => Set("SbsmBoundary", value); }
    }
    public class IfcSpace : GeometryGym.Ifc.IfcSpatialElement
    {
        public IfcSpace(params object[] args) : base(args) { }
    }
    public class IfcSpatialElement : GeometryGym.Ifc.IfcProduct
    {
        public IfcSpatialElement(params object[] args) : base(args) { }
        public dynamic GlobalId { get => Get("GlobalId"); set => Set("GlobalId", value); }
        public dynamic IsDecomposedBy { get => Get("IsDecomposedBy"); set => Set("IsDecomposedBy", value); }
        public dynamic KeyWord { get => Get("KeyWord"); set => Set("KeyWord", value); }
        public dynamic Placement { get => Get("Placement"); set => Set("Placement", value); }
        public dynamic Representation { get => Get("Representation"); set => Set("Representation", value); }
    }
    public class IfcStairFlight : GeometryGym.Ifc.IfcElement
    {
        public IfcStairFlight(params object[] args) : base(args) { }
    }
    public interface IfcStyleAssignmentSelect {  }
    public class IfcStyledItem : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcStyledItem(params object[] args) : base(args) { }
        public dynamic Styles { get => Get("Styles"); set => Set("Styles", value); }
    }
    public class IfcStyledRepresentation : GeometryGym.Ifc.IfcRepresentation
    {
        public IfcStyledRepresentation(params object[] args) : base(args) { }
        public dynamic Items { get => Get("Items"); set => Set("Items", value); }
    }
    public class IfcSurfaceCurveSweptAreaSolid : GeometryGym.Ifc.IfcSweptAreaSolid
    {
        public IfcSurfaceCurveSweptAreaSolid(params object[] args) : base(args) { }
        public dynamic Directrix { get => Get("Directrix"); set => Set("Directrix", value); }
    }
    public class IfcSurfaceStyle : GeometryGym.Ifc.IfcPresentationStyle
    {
        public IfcSurfaceStyle(params object[] args) : base(args) { }
        public dynamic Styles { get => Get("Styles"); set => Set("Styles", value); }
    }
    public interface IfcSurfaceStyleElementSelect {  }
    public class IfcSurfaceStyleRendering : GeometryGym.Ifc.IfcSurfaceStyleShading
    {
        public IfcSurfaceStyleRendering(params object[] args) : base(args) { }
        public dynamic SurfaceColour { get => Get("SurfaceColour"); set => Set("SurfaceColour", value); }
        public dynamic Transparency { get => Get("Transparency"); set => Set("Transparency", value); }
    }
    public class IfcSurfaceStyleShading : GeometryGym.Ifc.BaseClassIfc, IfcSurfaceStyleElementSelect
    {
        public IfcSurfaceStyleShading(params object[] args) : base(args) { }
        public dynamic SurfaceColour { get => Get("SurfaceColour"); set => Set("SurfaceColour", value); }
    }
    public class IfcSweptAreaSolid : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcSweptAreaSolid(params object[] args) : base(args) { }
        public dynamic Position { get => Get("Position"); set => Set("Position", value); }
        public dynamic SweptArea { get => Get("SweptArea"); set => Set("SweptArea", value); }
    }
    public class IfcSweptDiskSolid : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcSweptDiskSolid(params object[] args) : base(args) { }
        public dynamic Directrix { get => Get("Directrix"); set => Set("Directrix", value); }
        public dynamic EndParam { get => Get("EndParam"); set => Set("EndParam", value); }
        public dynamic InnerRadius { get => Get("InnerRadius"); set => Set("InnerRadius", value); }
        public dynamic Radius { get => Get("Radius"); set => Set("Radius", value); }
        public dynamic StartParam { get => Get("StartParam"); set => Set("StartParam", value); }
    }
    public class IfcTShapeProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcTShapeProfileDef(params object[] args) : base(args) { }
        public dynamic Depth { get => Get("Depth"); set => Set("Depth", value); }
        public dynamic FlangeThickness { get => Get("FlangeThickness"); set => Set("FlangeThickness", value); }
        public dynamic FlangeWidth { get => Get("FlangeWidth"); set => Set("FlangeWidth", value); }
        public dynamic WebThickness { get => Get("WebThickness"); set => Set("WebThickness", value); }
    }
    public class IfcTessellatedFaceSet : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcTessellatedFaceSet(params object[] args) : base(args) { }
        public dynamic Coordinates { get => Get("Coordinates"); set => Set("Coordinates", value); }
    }
    public class IfcTextLiteralWithExtent : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcTextLiteralWithExtent(params object[] args) : base(args) { }
        public dynamic BoxAlignment { get => Get("BoxAlignment"); set => Set("BoxAlignment", value); }
        public dynamic Description { get => Get("Description"); set => Set("Description", value); }
        public dynamic Placement { get => Get("Placement"); set => Set("Placement", value); }
    }
    public class IfcTopologicalRepresentationItem : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcTopologicalRepresentationItem(params object[] args) : base(args) { }
    }
    public class IfcTriangulatedFaceSet : GeometryGym.Ifc.IfcTessellatedFaceSet
    {
        public IfcTriangulatedFaceSet(params object[] args) : base(args) { }
        public dynamic CoordIndex { get => Get("CoordIndex"); set => Set("CoordIndex", value); }
    }
    public class IfcTrimmedCurve : GeometryGym.Ifc.IfcCurve
    {
        public IfcTrimmedCurve(params object[] args) : base(args) { }
        public dynamic BasisCurve { get => Get("BasisCurve"); set => Set("BasisCurve", value); }
        public dynamic IfcCartesianPoint1 { get => Get("IfcCartesianPoint1"); set => Set("IfcCartesianPoint1", value); }
        public dynamic IfcCartesianPoint2 { get => Get("IfcCartesianPoint2"); set => Set("IfcCartesianPoint2", value); }
        public dynamic IfcParameterValue1 { get => Get("IfcParameterValue1"); set => Set("IfcParameterValue1", value); }
        public dynamic IfcParameterValue2 { get => Get("IfcParameterValue2"); set => Set("IfcParameterValue2", value); }
        public dynamic MasterRepresentation { get => Get("MasterRepresentation"); set => Set("MasterRepresentation", value); }
        public dynamic SenseAgreement { get => Get("SenseAgreement"); set => Set("SenseAgreement", value); }
    }
    public enum IfcTrimmingPreference { CARTESIAN }
    public class IfcUShapeProfileDef : GeometryGym.Ifc.IfcParameterizedProfileDef
    {
        public IfcUShapeProfileDef(params object[] args) : base(args) { }
        public dynamic Depth { get => Get("Depth"); set => Set("Depth", value); }
        public dynamic FlangeThickness { get => Get("FlangeThickness"); set => Set("FlangeThickness", value); }
        public dynamic FlangeWidth { get => Get("FlangeWidth"); set => Set("FlangeWidth", value); }
        public dynamic WebThickness { get => Get("WebThickness"); set => Set("WebThickness", value); }
    }
    public interface IfcUnit {  }
    public enum IfcUnitEnum { LENGTHUNIT, PLANEANGLEUNIT }
    public interface IfcValue { dynamic Value { get; } }
    public class IfcVector : GeometryGym.Ifc.IfcRepresentationItem
    {
        public IfcVector(params object[] args) : base(args) { }
        public dynamic Magnitude { get => Get("Magnitude"); set => Set("Magnitude", value); }
        public dynamic Orientation { get => Get("Orientation"); set => Set("Orientation", value); }
    }
    public class IfcWall : GeometryGym.Ifc.IfcElement
    {
        public IfcWall(params object[] args) : base(args) { }
    }
    public class IfcWallStandardCase : GeometryGym.Ifc.IfcWall
    {
        public IfcWallStandardCase(params object[] args) : base(args) { }
    }
    public enum ReleaseVersion { IFC2x3 }
}
