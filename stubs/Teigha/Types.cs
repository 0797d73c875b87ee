// Plain stand-in for the DWG/DXF toolkit: the types and members the CAD library names (generated from its calls); toolkit calls throw.
using System;
using System.Collections.Generic;

namespace Teigha.Core
{
    public enum FileAccessMode {  }
    public enum FileCreationDisposition {  }
    public enum FileShareMode {  }
    public static class Globals
    {
    }
    public enum LineWeight { kLnWtByLayer, kLnWtByBlock }
    public class MemoryManager : StandIn
    {
        public MemoryManager(params object[] args) : base(args) { }
    }
    public class MemoryTransaction : StandIn
    {
        public MemoryTransaction(params object[] args) : base(args) { }
    }
    public class OdBaseMaterialAndColorHelper : StandIn
    {
        public OdBaseMaterialAndColorHelper(params object[] args) : base(args) { }
    }
    public class OdBrBrep : StandIn
    {
        public OdBrBrep(params object[] args) : base(args) { }
    }
    public class OdBrBrepComplexTraverser : StandIn
    {
        public OdBrBrepComplexTraverser(params object[] args) : base(args) { }
    }
    public class OdBrComplex : StandIn
    {
        public OdBrComplex(params object[] args) : base(args) { }
    }
    public class OdBrComplexShellTraverser : StandIn
    {
        public OdBrComplexShellTraverser(params object[] args) : base(args) { }
    }
    public enum OdBrErrorStatus {  }
    public class OdBrFace : StandIn
    {
        public OdBrFace(params object[] args) : base(args) { }
    }
    public class OdBrFaceLoopTraverser : StandIn
    {
        public OdBrFaceLoopTraverser(params object[] args) : base(args) { }
    }
    public class OdBrLoop : StandIn
    {
        public OdBrLoop(params object[] args) : base(args) { }
    }
    public class OdBrLoopEdgeTraverser : StandIn
    {
        public OdBrLoopEdgeTraverser(params object[] args) : base(args) { }
    }
    public class OdBrShell : StandIn
    {
        public OdBrShell(params object[] args) : base(args) { }
    }
    public class OdBrShellFaceTraverser : StandIn
    {
        public OdBrShellFaceTraverser(params object[] args) : base(args) { }
    }
    public class OdBrepBuilder : StandIn
    {
        public OdBrepBuilder(params object[] args) : base(args) { }
        public enum EntityDirection { kForward, kReversed }
    }
    public class OdBrepBuilderFillerModule : StandIn
    {
        public OdBrepBuilderFillerModule(params object[] args) : base(args) { }
    }
    public class OdBrepBuilderFillerParams : StandIn
    {
        public OdBrepBuilderFillerParams(params object[] args) : base(args) { }
    }
    public class OdCmEntityColor : StandIn
    {
        public OdCmEntityColor(params object[] args) : base(args) { }
    }
    public class OdCmTransparency : StandIn
    {
        public OdCmTransparency(params object[] args) : base(args) { }
    }
    public class OdDbHandle : StandIn
    {
        public OdDbHandle(params object[] args) : base(args) { }
    }
    public class OdDbHandleSurrogate : StandIn
    {
        public OdDbHandleSurrogate(params object[] args) : base(args) { }
    }
    public class OdGeCircArc2d : StandIn
    {
        public OdGeCircArc2d(params object[] args) : base(args) { }
    }
    public class OdGeCompositeCurve3d : StandIn
    {
        public OdGeCompositeCurve3d(params object[] args) : base(args) { }
    }
    public class OdGeCone : StandIn
    {
        public OdGeCone(params object[] args) : base(args) { }
    }
    public class OdGeCurve2d : StandIn
    {
        public OdGeCurve2d(params object[] args) : base(args) { }
    }
    public class OdGeCurve3d : StandIn
    {
        public OdGeCurve3d(params object[] args) : base(args) { }
    }
    public class OdGeCurve3dPtrArray : List<OdGeCurve3d>
    {
        public OdGeCurve3dPtrArray(params object[] args) { }
    }
    public class OdGeCylinder : StandIn
    {
        public OdGeCylinder(params object[] args) : base(args) { }
    }
    public class OdGeDoubleArray : List<double>
    {
        public OdGeDoubleArray(params object[] args) { }
    }
    public class OdGeEllipArc2d : StandIn
    {
        public OdGeEllipArc2d(params object[] args) : base(args) { }
    }
    public class OdGeEllipArc3d : StandIn
    {
        public OdGeEllipArc3d(params object[] args) : base(args) { }
    }
    public class OdGeEllipCone : StandIn
    {
        public OdGeEllipCone(params object[] args) : base(args) { }
    }
    public class OdGeEllipCylinder : StandIn
    {
        public OdGeEllipCylinder(params object[] args) : base(args) { }
    }
    public class OdGeEntity2d : StandIn
    {
        public OdGeEntity2d(params object[] args) : base(args) { }
    }
    public class OdGeExtents3d : StandIn
    {
        public OdGeExtents3d(params object[] args) : base(args) { }
    }
    public class OdGeExternalBoundedSurface : StandIn
    {
        public OdGeExternalBoundedSurface(params object[] args) : base(args) { }
    }
    public class OdGeInterval : StandIn
    {
        public OdGeInterval(params object[] args) : base(args) { }
    }
    public class OdGeKnotVector : StandIn
    {
        public OdGeKnotVector(params object[] args) : base(args) { }
    }
    public class OdGeLineSeg2d : StandIn
    {
        public OdGeLineSeg2d(params object[] args) : base(args) { }
    }
    public class OdGeLineSeg3d : StandIn
    {
        public OdGeLineSeg3d(params object[] args) : base(args) { }
    }
    public class OdGeMatrix3d : StandIn
    {
        public OdGeMatrix3d(params object[] args) : base(args) { }
    }
    public class OdGeNurbCurve2d : StandIn
    {
        public OdGeNurbCurve2d(params object[] args) : base(args) { }
    }
    public class OdGeNurbCurve3d : StandIn
    {
        public OdGeNurbCurve3d(params object[] args) : base(args) { }
    }
    public class OdGeNurbSurface : StandIn
    {
        public OdGeNurbSurface(params object[] args) : base(args) { }
    }
    public class OdGePlane : StandIn
    {
        public OdGePlane(params object[] args) : base(args) { }
    }
    public class OdGePoint2d : StandIn
    {
        public OdGePoint2d(params object[] args) : base(args) { }
    }
    public class OdGePoint2dArray : List<OdGePoint2d>
    {
        public OdGePoint2dArray(params object[] args) { }
    }
    public class OdGePoint3d : StandIn
    {
        public OdGePoint3d(params object[] args) : base(args) { }
    }
    public class OdGePoint3dArray : List<OdGePoint3d>
    {
        public OdGePoint3dArray(params object[] args) { }
    }
    public class OdGePoint3dSurrogate : StandIn
    {
        public OdGePoint3dSurrogate(params object[] args) : base(args) { }
    }
    public class OdGeScale3d : StandIn
    {
        public OdGeScale3d(params object[] args) : base(args) { }
    }
    public class OdGeSphere : StandIn
    {
        public OdGeSphere(params object[] args) : base(args) { }
    }
    public class OdGeSurface : StandIn
    {
        public OdGeSurface(params object[] args) : base(args) { }
    }
    public class OdGeTorus : StandIn
    {
        public OdGeTorus(params object[] args) : base(args) { }
    }
    public class OdGeVector2d : StandIn
    {
        public OdGeVector2d(params object[] args) : base(args) { }
    }
    public class OdGeVector3d : StandIn
    {
        public OdGeVector3d(params object[] args) : base(args) { }
    }
    public class OdGiMaterialColor : StandIn
    {
        public OdGiMaterialColor(params object[] args) : base(args) { }
    }
    public class OdGiMaterialMap : StandIn
    {
        public OdGiMaterialMap(params object[] args) : base(args) { }
    }
    public class OdGiRasterImage : StandIn
    {
        public OdGiRasterImage(params object[] args) : base(args) { }
        public enum Units { kInch }
    }
    public class OdGiRasterImageDesc : StandIn
    {
        public OdGiRasterImageDesc(params object[] args) : base(args) { }
    }
    public class OdGiVisualStyle : StandIn
    {
        public OdGiVisualStyle(params object[] args) : base(args) { }
        public enum Type { k2DWireframe, k3DWireframe, kConceptual, kFlat, kFlatWithEdges, kHidden, kRealistic, kShaded, kShadedWithEdges }
    }
    public class OdInt32Array : List<int>
    {
        public OdInt32Array(params object[] args) { }
    }
    public class OdMemoryStream : StandIn
    {
        public OdMemoryStream(params object[] args) : base(args) { }
    }
    public class OdRectangle3d : StandIn
    {
        public OdRectangle3d(params object[] args) : base(args) { }
    }
    public enum OdResult {  }
    public class OdRxDictionary : StandIn
    {
        public OdRxDictionary(params object[] args) : base(args) { }
    }
    public class OdRxModule : StandIn
    {
        public OdRxModule(params object[] args) : base(args) { }
    }
    public class OdRxObject : StandIn
    {
        public OdRxObject(params object[] args) : base(args) { }
    }
    public class OdRxObjectPtrArray : List<OdRxObject>
    {
        public OdRxObjectPtrArray(params object[] args) { }
    }
    public class OdRxVariantValue : StandIn
    {
        public OdRxVariantValue(params object[] args) : base(args) { }
    }
    public class OdStreamBuf : StandIn
    {
        public OdStreamBuf(params object[] args) : base(args) { }
    }
    public class OdUInt8Array : List<byte>
    {
        public OdUInt8Array(params object[] args) { }
    }
    public class OdValue : StandIn
    {
        public OdValue(params object[] args) : base(args) { }
        public enum FormatOption { kFormatOptionNone }
    }
    public class RxSystemServicesImpl : StandIn
    {
        public RxSystemServicesImpl(params object[] args) : base(args) { }
    }
}

namespace Teigha.PRC
{
    public class OdPrcFile : StandIn
    {
        public OdPrcFile(params object[] args) : base(args) { }
    }
}

namespace Teigha.TD
{
    public class EdgeArray : List<object>
    {
        public EdgeArray(params object[] args) { }
    }
    public class OdCmColor : StandIn
    {
        public OdCmColor(params object[] args) : base(args) { }
    }
    public class OdDb2LineAngularDimension : StandIn
    {
        public OdDb2LineAngularDimension(params object[] args) : base(args) { }
    }
    public class OdDb2dPolyline : StandIn
    {
        public OdDb2dPolyline(params object[] args) : base(args) { }
    }
    public class OdDb2dVertex : StandIn
    {
        public OdDb2dVertex(params object[] args) : base(args) { }
    }
    public class OdDb3PointAngularDimension : StandIn
    {
        public OdDb3PointAngularDimension(params object[] args) : base(args) { }
    }
    public class OdDb3dPolyline : StandIn
    {
        public OdDb3dPolyline(params object[] args) : base(args) { }
    }
    public class OdDb3dPolylineVertex : StandIn
    {
        public OdDb3dPolylineVertex(params object[] args) : base(args) { }
    }
    public class OdDb3dSolid : StandIn
    {
        public OdDb3dSolid(params object[] args) : base(args) { }
    }
    public class OdDbAlignedDimension : StandIn
    {
        public OdDbAlignedDimension(params object[] args) : base(args) { }
    }
    public class OdDbArc : StandIn
    {
        public OdDbArc(params object[] args) : base(args) { }
    }
    public class OdDbAttribute : StandIn
    {
        public OdDbAttribute(params object[] args) : base(args) { }
    }
    public class OdDbAttributeDefinition : StandIn
    {
        public OdDbAttributeDefinition(params object[] args) : base(args) { }
    }
    public class OdDbAuditInfo : StandIn
    {
        public OdDbAuditInfo(params object[] args) : base(args) { }
    }
    public class OdDbBlockReference : StandIn
    {
        public OdDbBlockReference(params object[] args) : base(args) { }
    }
    public class OdDbBlockTable : StandIn
    {
        public OdDbBlockTable(params object[] args) : base(args) { }
    }
    public class OdDbBlockTableRecord : StandIn
    {
        public OdDbBlockTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbBody : StandIn
    {
        public OdDbBody(params object[] args) : base(args) { }
    }
    public class OdDbCircle : StandIn
    {
        public OdDbCircle(params object[] args) : base(args) { }
    }
    public class OdDbCurve : StandIn
    {
        public OdDbCurve(params object[] args) : base(args) { }
    }
    public class OdDbDatabase : StandIn
    {
        public OdDbDatabase(params object[] args) : base(args) { }
    }
    public class OdDbDiametricDimension : StandIn
    {
        public OdDbDiametricDimension(params object[] args) : base(args) { }
    }
    public class OdDbDictionary : StandIn
    {
        public OdDbDictionary(params object[] args) : base(args) { }
    }
    public class OdDbDictionaryIterator : StandIn
    {
        public OdDbDictionaryIterator(params object[] args) : base(args) { }
    }
    public class OdDbDimStyleTableRecord : StandIn
    {
        public OdDbDimStyleTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbDimension : StandIn
    {
        public OdDbDimension(params object[] args) : base(args) { }
    }
    public class OdDbDynBlockReference : StandIn
    {
        public OdDbDynBlockReference(params object[] args) : base(args) { }
    }
    public class OdDbDynBlockReferenceProperty : StandIn
    {
        public OdDbDynBlockReferenceProperty(params object[] args) : base(args) { }
    }
    public class OdDbDynBlockReferencePropertyArray : StandIn
    {
        public OdDbDynBlockReferencePropertyArray(params object[] args) : base(args) { }
    }
    public class OdDbEllipse : StandIn
    {
        public OdDbEllipse(params object[] args) : base(args) { }
    }
    public class OdDbEntity : StandIn
    {
        public OdDbEntity(params object[] args) : base(args) { }
    }
    public class OdDbExtrudedSurface : StandIn
    {
        public OdDbExtrudedSurface(params object[] args) : base(args) { }
    }
    public class OdDbFace : StandIn
    {
        public OdDbFace(params object[] args) : base(args) { }
    }
    public class OdDbFaceRecord : StandIn
    {
        public OdDbFaceRecord(params object[] args) : base(args) { }
    }
    public class OdDbFcf : StandIn
    {
        public OdDbFcf(params object[] args) : base(args) { }
    }
    public class OdDbHardPointerId : StandIn
    {
        public OdDbHardPointerId(params object[] args) : base(args) { }
    }
    public class OdDbHatch : StandIn
    {
        public OdDbHatch(params object[] args) : base(args) { }
        public enum HatchLoopType { kPolyline }
        public enum HatchPatternType { kPreDefined }
        public enum HatchStyle { kNormal }
    }
    public class OdDbHostAppServices : StandIn
    {
        public OdDbHostAppServices(params object[] args) : base(args) { }
    }
    public class OdDbLayerTable : StandIn
    {
        public OdDbLayerTable(params object[] args) : base(args) { }
    }
    public class OdDbLayerTableRecord : StandIn
    {
        public OdDbLayerTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbLayout : StandIn
    {
        public OdDbLayout(params object[] args) : base(args) { }
    }
    public class OdDbLeader : StandIn
    {
        public OdDbLeader(params object[] args) : base(args) { }
    }
    public class OdDbLine : StandIn
    {
        public OdDbLine(params object[] args) : base(args) { }
    }
    public class OdDbLinetypeTable : StandIn
    {
        public OdDbLinetypeTable(params object[] args) : base(args) { }
    }
    public class OdDbLinetypeTableRecord : StandIn
    {
        public OdDbLinetypeTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbLoftedSurface : StandIn
    {
        public OdDbLoftedSurface(params object[] args) : base(args) { }
    }
    public class OdDbMInsertBlock : StandIn
    {
        public OdDbMInsertBlock(params object[] args) : base(args) { }
    }
    public class OdDbMLeader : StandIn
    {
        public OdDbMLeader(params object[] args) : base(args) { }
    }
    public class OdDbMText : StandIn
    {
        public OdDbMText(params object[] args) : base(args) { }
        public enum AttachmentPoint { kBaseAlign, kBaseFit, kBaseLeft }
        public enum FlowDirection { kBtoT }
    }
    public class OdDbMaterial : StandIn
    {
        public OdDbMaterial(params object[] args) : base(args) { }
    }
    public class OdDbMline : StandIn
    {
        public OdDbMline(params object[] args) : base(args) { }
    }
    public class OdDbMlineStyle : StandIn
    {
        public OdDbMlineStyle(params object[] args) : base(args) { }
    }
    public class OdDbNurbSurface : StandIn
    {
        public OdDbNurbSurface(params object[] args) : base(args) { }
    }
    public class OdDbObject : StandIn
    {
        public OdDbObject(params object[] args) : base(args) { }
    }
    public class OdDbObjectId : StandIn
    {
        public OdDbObjectId(params object[] args) : base(args) { }
    }
    public class OdDbObjectIdArray : List<Teigha.TD.OdDbObjectId>
    {
        public OdDbObjectIdArray(params object[] args) { }
    }
    public class OdDbObjectIterator : StandIn
    {
        public OdDbObjectIterator(params object[] args) : base(args) { }
    }
    public class OdDbOle2Frame : StandIn
    {
        public OdDbOle2Frame(params object[] args) : base(args) { }
    }
    public class OdDbOrdinateDimension : StandIn
    {
        public OdDbOrdinateDimension(params object[] args) : base(args) { }
    }
    public class OdDbPlaceHolder : StandIn
    {
        public OdDbPlaceHolder(params object[] args) : base(args) { }
    }
    public class OdDbPlotSettings : StandIn
    {
        public OdDbPlotSettings(params object[] args) : base(args) { }
        public enum PlotPaperUnits { kInches }
        public enum PlotRotation { k270degrees, k90degrees }
    }
    public class OdDbPoint : StandIn
    {
        public OdDbPoint(params object[] args) : base(args) { }
    }
    public class OdDbPolyFaceMesh : StandIn
    {
        public OdDbPolyFaceMesh(params object[] args) : base(args) { }
    }
    public class OdDbPolyFaceMeshVertex : StandIn
    {
        public OdDbPolyFaceMeshVertex(params object[] args) : base(args) { }
    }
    public class OdDbPolygonMesh : StandIn
    {
        public OdDbPolygonMesh(params object[] args) : base(args) { }
    }
    public class OdDbPolygonMeshVertex : StandIn
    {
        public OdDbPolygonMeshVertex(params object[] args) : base(args) { }
    }
    public class OdDbPolyline : StandIn
    {
        public OdDbPolyline(params object[] args) : base(args) { }
    }
    public class OdDbProxyEntity : StandIn
    {
        public OdDbProxyEntity(params object[] args) : base(args) { }
    }
    public class OdDbRadialDimension : StandIn
    {
        public OdDbRadialDimension(params object[] args) : base(args) { }
    }
    public class OdDbRasterImage : StandIn
    {
        public OdDbRasterImage(params object[] args) : base(args) { }
        public enum ImageDisplayOpt { kShow, kShowUnAligned, kTransparent }
    }
    public class OdDbRasterImageDef : StandIn
    {
        public OdDbRasterImageDef(params object[] args) : base(args) { }
    }
    public class OdDbRay : StandIn
    {
        public OdDbRay(params object[] args) : base(args) { }
    }
    public class OdDbRegion : StandIn
    {
        public OdDbRegion(params object[] args) : base(args) { }
    }
    public class OdDbRotatedDimension : StandIn
    {
        public OdDbRotatedDimension(params object[] args) : base(args) { }
    }
    public class OdDbSolid : StandIn
    {
        public OdDbSolid(params object[] args) : base(args) { }
    }
    public class OdDbSpline : StandIn
    {
        public OdDbSpline(params object[] args) : base(args) { }
        public enum SplineType { kFitPoints }
    }
    public class OdDbSubDMesh : StandIn
    {
        public OdDbSubDMesh(params object[] args) : base(args) { }
    }
    public class OdDbSurface : StandIn
    {
        public OdDbSurface(params object[] args) : base(args) { }
    }
    public class OdDbSweepOptions : StandIn
    {
        public OdDbSweepOptions(params object[] args) : base(args) { }
    }
    public class OdDbSymbolTableIterator : StandIn
    {
        public OdDbSymbolTableIterator(params object[] args) : base(args) { }
    }
    public class OdDbSymbolTableRecord : StandIn
    {
        public OdDbSymbolTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbTable : StandIn
    {
        public OdDbTable(params object[] args) : base(args) { }
    }
    public class OdDbText : StandIn
    {
        public OdDbText(params object[] args) : base(args) { }
    }
    public class OdDbTextStyleTable : StandIn
    {
        public OdDbTextStyleTable(params object[] args) : base(args) { }
    }
    public class OdDbTextStyleTableRecord : StandIn
    {
        public OdDbTextStyleTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbViewport : StandIn
    {
        public OdDbViewport(params object[] args) : base(args) { }
    }
    public class OdDbViewportTable : StandIn
    {
        public OdDbViewportTable(params object[] args) : base(args) { }
    }
    public class OdDbViewportTableRecord : StandIn
    {
        public OdDbViewportTableRecord(params object[] args) : base(args) { }
    }
    public class OdDbVisualStyle : StandIn
    {
        public OdDbVisualStyle(params object[] args) : base(args) { }
    }
    public class OdDbWipeout : StandIn
    {
        public OdDbWipeout(params object[] args) : base(args) { }
    }
    public class OdDbXRefMan : StandIn
    {
        public OdDbXRefMan(params object[] args) : base(args) { }
    }
    public class OdDbXline : StandIn
    {
        public OdDbXline(params object[] args) : base(args) { }
    }
    public class OdDwfImport : StandIn
    {
        public OdDwfImport(params object[] args) : base(args) { }
        public enum ImportResult { bad_database, bad_file, bad_password, encrypted_file, fail, success }
    }
    public class OdDwfImportModule : StandIn
    {
        public OdDwfImportModule(params object[] args) : base(args) { }
    }
    public class OdResBuf : StandIn
    {
        public OdResBuf(params object[] args) : base(args) { }
    }
    public enum OpenMode {  }
    public enum Planarity {  }
    public enum Visibility {  }
    public enum XrefStatus {  }
}
