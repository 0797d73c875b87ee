// Plain stand-in for the DWG/DXF toolkit: the types and members the CAD library names (generated from its calls); toolkit calls throw.
using System;
using System.Collections.Generic;

namespace Teigha.Core
{
    public class BrepBuilderComplexArray : List<dynamic>
    {
        public BrepBuilderComplexArray(params object[] args) { }
    }
    public class BrepBuilderInitialCoedge : StandIn
    {
        public BrepBuilderInitialCoedge(params object[] args) : base(args) { }
        public dynamic GetEdgeIndex(params object[] args) { throw StandIn.Missing("BrepBuilderInitialCoedge.GetEdgeIndex"); }
        public dynamic direction { get => Get("direction"); set => Set("direction", value); }
    }
    public class BrepBuilderInitialData : StandIn
    {
        public BrepBuilderInitialData(params object[] args) : base(args) { }
        public dynamic complexes { get => Get("complexes"); set => Set("complexes", value); }
        public dynamic edges { get => Get("edges"); set => Set("edges", value); }
    }
    public class BrepBuilderInitialEdge : StandIn
    {
        public BrepBuilderInitialEdge(params object[] args) : base(args) { }
        public dynamic GetCurve(params object[] args) { throw StandIn.Missing("BrepBuilderInitialEdge.GetCurve"); }
    }
    public class BrepBuilderInitialEdgeArray : List<BrepBuilderInitialEdge>
    {
        public BrepBuilderInitialEdgeArray(params object[] args) { }
    }
    public class BrepBuilderInitialLoop : StandIn
    {
        public BrepBuilderInitialLoop(params object[] args) : base(args) { }
        public dynamic coedges { get => Get("coedges"); set => Set("coedges", value); }
    }
    public class BrepBuilderInitialSurface : StandIn
    {
        public BrepBuilderInitialSurface(params object[] args) : base(args) { }
        public dynamic direction { get => Get("direction"); set => Set("direction", value); }
        public dynamic loops { get => Get("loops"); set => Set("loops", value); }
        public dynamic pSurf { get => Get("pSurf"); set => Set("pSurf", value); }
    }
    public class BrepBuilderInitialSurfaceArray : List<BrepBuilderInitialSurface>
    {
        public BrepBuilderInitialSurfaceArray(params object[] args) { }
    }
    public class BrepBuilderShellsArray : List<dynamic>
    {
        public BrepBuilderShellsArray(params object[] args) { }
    }
    public enum BrepType { kSolid, kOpenShell }
    public enum FileAccessMode { kFileWrite }
    public enum FileCreationDisposition { kCreateAlways }
    public enum FileShareMode { kShareDenyNo }
    public static class Globals
    {
        public static dynamic odActivate(params object[] args) { throw StandIn.Missing("Globals.odActivate"); }
        public static dynamic odrxDynamicLinker(params object[] args) { throw StandIn.Missing("Globals.odrxDynamicLinker"); }
        public static dynamic odrxSystemServices(params object[] args) { throw StandIn.Missing("Globals.odrxSystemServices"); }
    }
    public enum LineWeight { kLnWtByLayer = -1, kLnWtByBlock = -2, kLnWtByLwDefault = -3 }
    public class MemoryManager : StandIn
    {
        public MemoryManager(params object[] args) : base(args) { }
        public static dynamic GetMemoryManager(params object[] args) { throw StandIn.Missing("MemoryManager.GetMemoryManager"); }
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
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdBrBrep.Dispose"); }
        public dynamic getTransformation(params object[] args) { throw StandIn.Missing("OdBrBrep.getTransformation"); }
    }
    public class OdBrBrepComplexTraverser : StandIn
    {
        public OdBrBrepComplexTraverser(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdBrBrepComplexTraverser.done"); }
        public dynamic getComplex(params object[] args) { throw StandIn.Missing("OdBrBrepComplexTraverser.getComplex"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdBrBrepComplexTraverser.next"); }
        public dynamic setBrep(params object[] args) { throw StandIn.Missing("OdBrBrepComplexTraverser.setBrep"); }
    }
    public class OdBrComplex : StandIn
    {
        public OdBrComplex(params object[] args) : base(args) { }
    }
    public class OdBrComplexShellTraverser : StandIn
    {
        public OdBrComplexShellTraverser(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdBrComplexShellTraverser.done"); }
        public dynamic getShell(params object[] args) { throw StandIn.Missing("OdBrComplexShellTraverser.getShell"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdBrComplexShellTraverser.next"); }
        public dynamic setComplex(params object[] args) { throw StandIn.Missing("OdBrComplexShellTraverser.setComplex"); }
    }
    public enum OdBrErrorStatus { odbrOK }
    public class OdBrFace : StandIn
    {
        public OdBrFace(params object[] args) : base(args) { }
        public dynamic getOrientToSurface(params object[] args) { throw StandIn.Missing("OdBrFace.getOrientToSurface"); }
        public dynamic getSurface(params object[] args) { throw StandIn.Missing("OdBrFace.getSurface"); }
        public dynamic getSurfaceAsNurb(params object[] args) { throw StandIn.Missing("OdBrFace.getSurfaceAsNurb"); }
    }
    public class OdBrFaceLoopTraverser : StandIn
    {
        public OdBrFaceLoopTraverser(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdBrFaceLoopTraverser.done"); }
        public dynamic getLoop(params object[] args) { throw StandIn.Missing("OdBrFaceLoopTraverser.getLoop"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdBrFaceLoopTraverser.next"); }
        public dynamic setFace(params object[] args) { throw StandIn.Missing("OdBrFaceLoopTraverser.setFace"); }
    }
    public class OdBrLoop : StandIn
    {
        public OdBrLoop(params object[] args) : base(args) { }
    }
    public class OdBrLoopEdgeTraverser : StandIn
    {
        public OdBrLoopEdgeTraverser(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdBrLoopEdgeTraverser.done"); }
        public dynamic getEdge(params object[] args) { throw StandIn.Missing("OdBrLoopEdgeTraverser.getEdge"); }
        public dynamic getEdgeOrientToLoop(params object[] args) { throw StandIn.Missing("OdBrLoopEdgeTraverser.getEdgeOrientToLoop"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdBrLoopEdgeTraverser.next"); }
        public dynamic setLoop(params object[] args) { throw StandIn.Missing("OdBrLoopEdgeTraverser.setLoop"); }
    }
    public class OdBrShell : StandIn
    {
        public OdBrShell(params object[] args) : base(args) { }
    }
    public class OdBrShellFaceTraverser : StandIn
    {
        public OdBrShellFaceTraverser(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdBrShellFaceTraverser.done"); }
        public dynamic getFace(params object[] args) { throw StandIn.Missing("OdBrShellFaceTraverser.getFace"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdBrShellFaceTraverser.next"); }
        public dynamic setShell(params object[] args) { throw StandIn.Missing("OdBrShellFaceTraverser.setShell"); }
    }
    public class OdBrepBuilder : StandIn
    {
        public OdBrepBuilder(params object[] args) : base(args) { }
        public enum EntityDirection { kForward, kReversed }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdBrepBuilder.Dispose"); }
        public dynamic addCoedge(params object[] args) { throw StandIn.Missing("OdBrepBuilder.addCoedge"); }
        public dynamic addComplex(params object[] args) { throw StandIn.Missing("OdBrepBuilder.addComplex"); }
        public dynamic addEdge(params object[] args) { throw StandIn.Missing("OdBrepBuilder.addEdge"); }
        public dynamic addFace(params object[] args) { throw StandIn.Missing("OdBrepBuilder.addFace"); }
        public dynamic addLoop(params object[] args) { throw StandIn.Missing("OdBrepBuilder.addLoop"); }
        public dynamic addShell(params object[] args) { throw StandIn.Missing("OdBrepBuilder.addShell"); }
        public dynamic enableValidator(params object[] args) { throw StandIn.Missing("OdBrepBuilder.enableValidator"); }
        public dynamic finish(params object[] args) { throw StandIn.Missing("OdBrepBuilder.finish"); }
        public dynamic finishComplex(params object[] args) { throw StandIn.Missing("OdBrepBuilder.finishComplex"); }
        public dynamic finishFace(params object[] args) { throw StandIn.Missing("OdBrepBuilder.finishFace"); }
        public dynamic finishLoop(params object[] args) { throw StandIn.Missing("OdBrepBuilder.finishLoop"); }
        public dynamic finishShell(params object[] args) { throw StandIn.Missing("OdBrepBuilder.finishShell"); }
    }
    public class OdBrepBuilderFillerModule : StandIn
    {
        public OdBrepBuilderFillerModule(params object[] args) : base(args) { }
        public dynamic getDataFrom(params object[] args) { throw StandIn.Missing("OdBrepBuilderFillerModule.getDataFrom"); }
    }
    public class OdBrepBuilderFillerParams : StandIn
    {
        public OdBrepBuilderFillerParams(params object[] args) : base(args) { }
    }
    public class OdCmEntityColor : StandIn
    {
        public OdCmEntityColor(params object[] args) : base(args) { }
        public dynamic setColorIndex(params object[] args) { throw StandIn.Missing("OdCmEntityColor.setColorIndex"); }
        public dynamic setRGB(params object[] args) { throw StandIn.Missing("OdCmEntityColor.setRGB"); }
        public static dynamic lookUpACI(params object[] args) { throw StandIn.Missing("OdCmEntityColor.lookUpACI"); }
        public static dynamic Items_ColorMethod { get; set; }
        public dynamic blue(params object[] args) { throw StandIn.Missing("OdCmEntityColor.blue"); }
        public dynamic green(params object[] args) { throw StandIn.Missing("OdCmEntityColor.green"); }
        public dynamic red(params object[] args) { throw StandIn.Missing("OdCmEntityColor.red"); }
    }
    public class OdCmTransparency : StandIn
    {
        public OdCmTransparency(params object[] args) : base(args) { }
        public dynamic alpha(params object[] args) { throw StandIn.Missing("OdCmTransparency.alpha"); }
    }
    public class OdDbHandle : StandIn
    {
        readonly ulong value;
        public OdDbHandle(params object[] args) : base(args) { value = args.Length > 0 ? System.Convert.ToUInt64(args[0]) : 0; }
        // The handle's text is its value in hexadecimal.
        public override string ToString() { return value.ToString("X"); }
    }
    public class OdGeCircArc2d : Teigha.Core.OdGeCurve2d
    {
        public OdGeCircArc2d(params object[] args) : base(args) { }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.center"); }
        public dynamic endAng(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.endAng"); }
        public dynamic isClockWise(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.isClockWise"); }
        public dynamic radius(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.radius"); }
        public dynamic setAngles(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.setAngles"); }
        public dynamic setCenter(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.setCenter"); }
        public dynamic setRadius(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.setRadius"); }
        public dynamic startAng(params object[] args) { throw StandIn.Missing("OdGeCircArc2d.startAng"); }
    }
    public class OdGeCompositeCurve3d : Teigha.Core.OdGeCurve3d
    {
        public OdGeCompositeCurve3d(params object[] args) : base(args) { }
    }
    public class OdGeCone : Teigha.Core.OdGeSurface
    {
        public OdGeCone(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeCone.Assign"); }
        public dynamic apex(params object[] args) { throw StandIn.Missing("OdGeCone.apex"); }
        public dynamic axisOfSymmetry(params object[] args) { throw StandIn.Missing("OdGeCone.axisOfSymmetry"); }
        public dynamic baseCenter(params object[] args) { throw StandIn.Missing("OdGeCone.baseCenter"); }
        public dynamic baseRadius(params object[] args) { throw StandIn.Missing("OdGeCone.baseRadius"); }
        public dynamic halfAngle(params object[] args) { throw StandIn.Missing("OdGeCone.halfAngle"); }
        public dynamic isOuterNormal(params object[] args) { throw StandIn.Missing("OdGeCone.isOuterNormal"); }
        public dynamic refAxis(params object[] args) { throw StandIn.Missing("OdGeCone.refAxis"); }
    }
    public class OdGeCurve2d : Teigha.Core.OdGeEntity2d
    {
        public dynamic copy(params object[] args) { throw StandIn.Missing("OdGeCurve2d.copy"); }

        public OdGeCurve2d(params object[] args) : base(args) { }
        public static dynamic getCPtr(params object[] args) { throw StandIn.Missing("OdGeCurve2d.getCPtr"); }
    }
    public class OdGeCurve3d : Teigha.Core.OdGeEntity3d
    {
        public OdGeCurve3d(params object[] args) : base(args) { }
        public dynamic hasEndPoint(params object[] args) { throw StandIn.Missing("OdGeCurve3d.hasEndPoint"); }
        public dynamic hasStartPoint(params object[] args) { throw StandIn.Missing("OdGeCurve3d.hasStartPoint"); }
        public dynamic type(params object[] args) { throw StandIn.Missing("OdGeCurve3d.type"); }
    }
    public class OdGeCurve3dPtrArray : List<OdGeCurve3d>
    {
        public OdGeCurve3dPtrArray(params object[] args) { }
    }
    public class OdGeCylinder : Teigha.Core.OdGeSurface
    {
        public OdGeCylinder(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeCylinder.Assign"); }
        public dynamic axisOfSymmetry(params object[] args) { throw StandIn.Missing("OdGeCylinder.axisOfSymmetry"); }
        public dynamic isOuterNormal(params object[] args) { throw StandIn.Missing("OdGeCylinder.isOuterNormal"); }
        public dynamic origin(params object[] args) { throw StandIn.Missing("OdGeCylinder.origin"); }
        public dynamic radius(params object[] args) { throw StandIn.Missing("OdGeCylinder.radius"); }
        public dynamic refAxis(params object[] args) { throw StandIn.Missing("OdGeCylinder.refAxis"); }
        public dynamic setIsOuterNormal(params object[] args) { throw StandIn.Missing("OdGeCylinder.setIsOuterNormal"); }
    }
    public class OdGeDoubleArray : List<double>
    {
        public OdGeDoubleArray(params object[] args) { }
    }
    public class OdGeEllipArc2d : Teigha.Core.OdGeCurve2d
    {
        public OdGeEllipArc2d(params object[] args) : base(args) { }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.center"); }
        public dynamic endAng(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.endAng"); }
        public dynamic majorAxis(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.majorAxis"); }
        public dynamic majorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.majorRadius"); }
        public dynamic minorAxis(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.minorAxis"); }
        public dynamic minorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.minorRadius"); }
        public dynamic startAng(params object[] args) { throw StandIn.Missing("OdGeEllipArc2d.startAng"); }
    }
    public class OdGeEllipArc3d : Teigha.Core.OdGeCurve3d
    {
        public OdGeEllipArc3d(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.Assign"); }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.center"); }
        public dynamic endAng(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.endAng"); }
        public dynamic getPlane(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.getPlane"); }
        public dynamic majorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.majorRadius"); }
        public dynamic minorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.minorRadius"); }
        public dynamic startAng(params object[] args) { throw StandIn.Missing("OdGeEllipArc3d.startAng"); }
    }
    public class OdGeEllipCone : Teigha.Core.OdGeSurface
    {
        public OdGeEllipCone(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeEllipCone.Assign"); }
        public dynamic baseCenter(params object[] args) { throw StandIn.Missing("OdGeEllipCone.baseCenter"); }
        public dynamic getHeight(params object[] args) { throw StandIn.Missing("OdGeEllipCone.getHeight"); }
        public dynamic halfAngle(params object[] args) { throw StandIn.Missing("OdGeEllipCone.halfAngle"); }
        public dynamic isOuterNormal(params object[] args) { throw StandIn.Missing("OdGeEllipCone.isOuterNormal"); }
        public dynamic majorAxis(params object[] args) { throw StandIn.Missing("OdGeEllipCone.majorAxis"); }
        public dynamic majorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipCone.majorRadius"); }
        public dynamic minorAxis(params object[] args) { throw StandIn.Missing("OdGeEllipCone.minorAxis"); }
        public dynamic minorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipCone.minorRadius"); }
    }
    public class OdGeEllipCylinder : Teigha.Core.OdGeSurface
    {
        public OdGeEllipCylinder(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.Assign"); }
        public dynamic axisOfSymmetry(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.axisOfSymmetry"); }
        public dynamic getAngles<T0, T1>(out T0 a0, out T1 a1) { a0 = default(T0); a1 = default(T1); throw StandIn.Missing("OdGeEllipCylinder.getAngles"); }
        public dynamic getHeight(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.getHeight"); }
        public dynamic isOuterNormal(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.isOuterNormal"); }
        public dynamic majorAxis(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.majorAxis"); }
        public dynamic majorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.majorRadius"); }
        public dynamic minorAxis(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.minorAxis"); }
        public dynamic minorRadius(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.minorRadius"); }
        public dynamic origin(params object[] args) { throw StandIn.Missing("OdGeEllipCylinder.origin"); }
    }
    public class OdGeEntity2d : StandIn
    {
        public dynamic type(params object[] args) { throw StandIn.Missing("OdGeEntity2d.type"); }
        public OdGeEntity2d(params object[] args) : base(args) { }
        public static dynamic getCPtr(params object[] args) { throw StandIn.Missing("OdGeEntity2d.getCPtr"); }
    }
    public class OdGeEntity3d : StandIn
    {
        public OdGeEntity3d(params object[] args) : base(args) { }
    }
    public class OdGeExtents3d : StandIn
    {
        public OdGeExtents3d(params object[] args) : base(args) { }
        public dynamic maxPoint(params object[] args) { throw StandIn.Missing("OdGeExtents3d.maxPoint"); }
        public dynamic minPoint(params object[] args) { throw StandIn.Missing("OdGeExtents3d.minPoint"); }
    }
    public class OdGeExternalBoundedSurface : Teigha.Core.OdGeSurface
    {
        public OdGeExternalBoundedSurface(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeExternalBoundedSurface.Assign"); }
        public dynamic getBaseSurfaceEx(params object[] args) { throw StandIn.Missing("OdGeExternalBoundedSurface.getBaseSurfaceEx"); }
    }
    public class OdGeInterval : StandIn
    {
        public OdGeInterval(params object[] args) : base(args) { }
        public dynamic length(params object[] args) { throw StandIn.Missing("OdGeInterval.length"); }
        public dynamic lowerBound(params object[] args) { throw StandIn.Missing("OdGeInterval.lowerBound"); }
        public dynamic upperBound(params object[] args) { throw StandIn.Missing("OdGeInterval.upperBound"); }
    }
    public class OdGeKnotVector : List<double>
    {
        public OdGeKnotVector(params object[] args) { }
        public dynamic append(params object[] args) { throw StandIn.Missing("OdGeKnotVector.append"); }
        public dynamic length(params object[] args) { throw StandIn.Missing("OdGeKnotVector.length"); }
    }
    public class OdGeLineSeg2d : Teigha.Core.OdGeCurve2d
    {
        public OdGeLineSeg2d(params object[] args) : base(args) { }
        public dynamic endPoint(params object[] args) { throw StandIn.Missing("OdGeLineSeg2d.endPoint"); }
        public dynamic startPoint(params object[] args) { throw StandIn.Missing("OdGeLineSeg2d.startPoint"); }
    }
    public class OdGeLineSeg3d : Teigha.Core.OdGeCurve3d
    {
        public OdGeLineSeg3d(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeLineSeg3d.Assign"); }
        public dynamic endPoint(params object[] args) { throw StandIn.Missing("OdGeLineSeg3d.endPoint"); }
        public dynamic startPoint(params object[] args) { throw StandIn.Missing("OdGeLineSeg3d.startPoint"); }
    }
    public class OdGeMatrix3d : StandIn
    {
        public OdGeMatrix3d(params object[] args) : base(args) { }
        public dynamic setCoordSystem(params object[] args) { throw StandIn.Missing("OdGeMatrix3d.setCoordSystem"); }
        public dynamic this[int i0, int i1] { get { throw StandIn.Missing("OdGeMatrix3d indexer"); } set { throw StandIn.Missing("OdGeMatrix3d indexer"); } }
        public dynamic isScaledOrtho(params object[] args) { throw StandIn.Missing("OdGeMatrix3d.isScaledOrtho"); }
    }
    public class OdGeNurbCurve2d : Teigha.Core.OdGeCurve2d
    {
        public OdGeNurbCurve2d(params object[] args) : base(args) { }
        public dynamic controlPointAt(params object[] args) { throw StandIn.Missing("OdGeNurbCurve2d.controlPointAt"); }
        public dynamic degree(params object[] args) { throw StandIn.Missing("OdGeNurbCurve2d.degree"); }
        public dynamic isRational(params object[] args) { throw StandIn.Missing("OdGeNurbCurve2d.isRational"); }
        public dynamic knots(params object[] args) { throw StandIn.Missing("OdGeNurbCurve2d.knots"); }
        public dynamic numControlPoints(params object[] args) { throw StandIn.Missing("OdGeNurbCurve2d.numControlPoints"); }
        public dynamic weightAt(params object[] args) { throw StandIn.Missing("OdGeNurbCurve2d.weightAt"); }
    }
    public class OdGeNurbCurve3d : Teigha.Core.OdGeCurve3d
    {
        public OdGeNurbCurve3d(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.Assign"); }
        public dynamic controlPointAt(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.controlPointAt"); }
        public dynamic degree(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.degree"); }
        public dynamic isRational(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.isRational"); }
        public dynamic knotAt(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.knotAt"); }
        public dynamic numControlPoints(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.numControlPoints"); }
        public dynamic numKnots(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.numKnots"); }
        public dynamic weightAt(params object[] args) { throw StandIn.Missing("OdGeNurbCurve3d.weightAt"); }
    }
    public class OdGeNurbSurface : Teigha.Core.OdGeSurface
    {
        public OdGeNurbSurface(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeNurbSurface.Assign"); }
        public dynamic getDefinition<T0, T1, T2, T3, T4, T5>(out T0 a0, out T1 a1, out T2 a2, out T3 a3, out T4 a4, out T5 a5, object a6, object a7, object a8, object a9) { a0 = default(T0); a1 = default(T1); a2 = default(T2); a3 = default(T3); a4 = default(T4); a5 = default(T5); throw StandIn.Missing("OdGeNurbSurface.getDefinition"); }
        public dynamic set(params object[] args) { throw StandIn.Missing("OdGeNurbSurface.set"); }
    }
    public class OdGePlane : Teigha.Core.OdGeSurface
    {
        public OdGePlane(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGePlane.Assign"); }
        public dynamic getCoordSystem(params object[] args) { throw StandIn.Missing("OdGePlane.getCoordSystem"); }
        public dynamic isNormalReversed(params object[] args) { throw StandIn.Missing("OdGePlane.isNormalReversed"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdGePlane.normal"); }
        public dynamic pointOnPlane(params object[] args) { throw StandIn.Missing("OdGePlane.pointOnPlane"); }
    }
    public class OdGePoint2d : StandIn
    {
        public OdGePoint2d(params object[] args) : base(args) { }
        public static OdGePoint2d operator *(OdGePoint2d a, double b) { throw StandIn.Missing("OdGePoint2d operator *"); }
        public double x { get => (double)(Get("x") ?? 0.0); set => Set("x", value); }
        public double y { get => (double)(Get("y") ?? 0.0); set => Set("y", value); }
    }
    public class OdGePoint2dArray : List<OdGePoint2d>
    {
        public OdGePoint2dArray(params object[] args) { }
    }
    public class OdGePoint3d : StandIn
    {
        public OdGePoint3d(params object[] args) : base(args) { }
        public static dynamic kOrigin { get; set; }
        public double x { get => (double)(Get("x") ?? 0.0); set => Set("x", value); }
        public double y { get => (double)(Get("y") ?? 0.0); set => Set("y", value); }
        public double z { get => (double)(Get("z") ?? 0.0); set => Set("z", value); }
    }
    public class OdGePoint3dArray : List<OdGePoint3d>
    {
        public OdGePoint3dArray(params object[] args) { }
        public static dynamic Repeat(params object[] args) { throw StandIn.Missing("OdGePoint3dArray.Repeat"); }
    }
    public class OdGeScale3d : StandIn
    {
        public OdGeScale3d(params object[] args) : base(args) { }
    }
    public class OdGeSphere : Teigha.Core.OdGeSurface
    {
        public OdGeSphere(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeSphere.Assign"); }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdGeSphere.center"); }
        public dynamic isOuterNormal(params object[] args) { throw StandIn.Missing("OdGeSphere.isOuterNormal"); }
        public dynamic northAxis(params object[] args) { throw StandIn.Missing("OdGeSphere.northAxis"); }
        public dynamic radius(params object[] args) { throw StandIn.Missing("OdGeSphere.radius"); }
        public dynamic refAxis(params object[] args) { throw StandIn.Missing("OdGeSphere.refAxis"); }
    }
    public class OdGeSurface : Teigha.Core.OdGeEntity3d
    {
        public OdGeSurface(params object[] args) : base(args) { }
        public dynamic type(params object[] args) { throw StandIn.Missing("OdGeSurface.type"); }
    }
    public class OdGeTorus : Teigha.Core.OdGeSurface
    {
        public OdGeTorus(params object[] args) : base(args) { }
        public dynamic Assign(params object[] args) { throw StandIn.Missing("OdGeTorus.Assign"); }
        public dynamic axisOfSymmetry(params object[] args) { throw StandIn.Missing("OdGeTorus.axisOfSymmetry"); }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdGeTorus.center"); }
        public dynamic isOuterNormal(params object[] args) { throw StandIn.Missing("OdGeTorus.isOuterNormal"); }
        public dynamic majorRadius(params object[] args) { throw StandIn.Missing("OdGeTorus.majorRadius"); }
        public dynamic minorRadius(params object[] args) { throw StandIn.Missing("OdGeTorus.minorRadius"); }
        public dynamic refAxis(params object[] args) { throw StandIn.Missing("OdGeTorus.refAxis"); }
    }
    public class OdGeVector2d : StandIn
    {
        public OdGeVector2d(params object[] args) : base(args) { }
    }
    public class OdGeVector3d : StandIn
    {
        public OdGeVector3d(params object[] args) : base(args) { }
        public static dynamic kZAxis { get; set; }
        public dynamic length(params object[] args) { throw StandIn.Missing("OdGeVector3d.length"); }
        public double x { get => (double)(Get("x") ?? 0.0); set => Set("x", value); }
        public double y { get => (double)(Get("y") ?? 0.0); set => Set("y", value); }
        public double z { get => (double)(Get("z") ?? 0.0); set => Set("z", value); }
    }
    public class OdGiMaterialColor : StandIn
    {
        public OdGiMaterialColor(params object[] args) : base(args) { }
        public dynamic color(params object[] args) { throw StandIn.Missing("OdGiMaterialColor.color"); }
    }
    public class OdGiMaterialMap : StandIn
    {
        public OdGiMaterialMap(params object[] args) : base(args) { }
        public dynamic sourceFileName(params object[] args) { throw StandIn.Missing("OdGiMaterialMap.sourceFileName"); }
    }
    public class OdGiRasterImage : Teigha.Core.OdRxObject
    {
        public OdGiRasterImage(params object[] args) : base(args) { }
        public enum Units { kInch }
    }
    public class OdGiRasterImageDesc : StandIn
    {
        public OdGiRasterImageDesc(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdGiRasterImageDesc.createObject"); }
    }
    public class OdGiVisualStyle : StandIn
    {
        public OdGiVisualStyle(params object[] args) : base(args) { }
        public enum Type { k2DWireframe, k3DWireframe, kConceptual, kFlat, kFlatWithEdges, kHidden, kRealistic, kShaded, kShadedWithEdges }
    }
    public class OdInt32Array : List<int>
    {
        public OdInt32Array(params object[] args) { }
        public static dynamic Repeat(params object[] args) { throw StandIn.Missing("OdInt32Array.Repeat"); }
    }
    public class OdMemoryStream : Teigha.Core.OdStreamBuf
    {
        public OdMemoryStream(params object[] args) : base(args) { }
        public static dynamic createNew(params object[] args) { throw StandIn.Missing("OdMemoryStream.createNew"); }
        public dynamic getBytesByNum(params object[] args) { throw StandIn.Missing("OdMemoryStream.getBytesByNum"); }
        public dynamic length(params object[] args) { throw StandIn.Missing("OdMemoryStream.length"); }
        public dynamic putBytes(params object[] args) { throw StandIn.Missing("OdMemoryStream.putBytes"); }
        public dynamic rewind(params object[] args) { throw StandIn.Missing("OdMemoryStream.rewind"); }
    }
    public class OdRectangle3d : StandIn
    {
        public OdRectangle3d(params object[] args) : base(args) { }
        public dynamic lowLeft { get => Get("lowLeft"); set => Set("lowLeft", value); }
    }
    public enum OdResult { eOk, eEmptySet, eNotApplicable }
    public class OdRxDictionary : Teigha.Core.OdRxObject
    {
        public OdRxDictionary(params object[] args) : base(args) { }
        public dynamic getAt(params object[] args) { throw StandIn.Missing("OdRxDictionary.getAt"); }
        public dynamic putAt(params object[] args) { throw StandIn.Missing("OdRxDictionary.putAt"); }
    }
    public class OdRxModule : Teigha.Core.OdRxObject
    {
        public OdRxModule(params object[] args) : base(args) { }
        public static dynamic getCPtr(params object[] args) { throw StandIn.Missing("OdRxModule.getCPtr"); }
    }
    public class OdRxObject : StandIn
    {
        public OdRxObject(params object[] args) : base(args) { }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdRxObject.Dispose"); }
        public static dynamic getCPtr(params object[] args) { throw StandIn.Missing("OdRxObject.getCPtr"); }
    }
    public class OdRxObjectPtrArray : List<OdRxObject>
    {
        public OdRxObjectPtrArray(params object[] args) { }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdRxObjectPtrArray.Dispose"); }
    }
    public class OdRxVariantValue : StandIn
    {
        public OdRxVariantValue(params object[] args) : base(args) { }
    }
    public class OdStreamBuf : Teigha.Core.OdRxObject
    {
        public OdStreamBuf(params object[] args) : base(args) { }
        public dynamic length(params object[] args) { throw StandIn.Missing("OdStreamBuf.length"); }
        public dynamic getBytesByNum(params object[] args) { throw StandIn.Missing("OdStreamBuf.getBytesByNum"); }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdStreamBuf.Dispose"); }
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
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdPrcFile.createObject"); }
        public dynamic readFile(params object[] args) { throw StandIn.Missing("OdPrcFile.readFile"); }
        public dynamic writeFile(params object[] args) { throw StandIn.Missing("OdPrcFile.writeFile"); }
    }
}

namespace Teigha.TD
{
    /// <summary>
    /// The toolkit's module loader set-up: made once before the toolkit is used, it puts the
    /// toolkit's modules where the toolkit loads them from. The toolkit is not present, so there is
    /// nothing to put.
    /// </summary>
    public class ModuleCopyHelper : StandIn
    {
        public ModuleCopyHelper(params object[] args) : base(args) { }
    }
    /// <summary>The toolkit's database module entry points (initialisation of the toolkit).</summary>
    public static class TD_Db
    {
        public static dynamic odInitialize(params object[] args) { throw StandIn.Missing("TD_Db.odInitialize"); }
        public static dynamic odUninitialize(params object[] args) { throw StandIn.Missing("TD_Db.odUninitialize"); }
    }
    /// <summary>The toolkit's helper entry points.</summary>
    public static class Helpers
    {
        public static dynamic odUninit(params object[] args) { throw StandIn.Missing("Helpers.odUninit"); }
    }
    /// <summary>Direction the rows of a table run in.</summary>
    public enum FlowDirection { kTtoB, kBtoT }
    public class PdfExportModule : Teigha.Core.OdRxModule
    {
        public PdfExportModule(params object[] args) : base(args) { }
        public dynamic create(params object[] args) { throw StandIn.Missing("PdfExportModule.create"); }
    }
    public class OdPdfExport : Teigha.Core.OdRxObject
    {
        public OdPdfExport(params object[] args) : base(args) { }
        public dynamic exportPdf(params object[] args) { throw StandIn.Missing("OdPdfExport.exportPdf"); }
        public dynamic exportPdfErrorCode(params object[] args) { throw StandIn.Missing("OdPdfExport.exportPdfErrorCode"); }
    }
    public class PDFExportParams : StandIn
    {
        public PDFExportParams(params object[] args) : base(args) { }
        public dynamic setDatabase(params object[] args) { throw StandIn.Missing("PDFExportParams.setDatabase"); }
        public dynamic setOutput(params object[] args) { throw StandIn.Missing("PDFExportParams.setOutput"); }
    }
    public enum CellAlignment { kTopLeft = 1, kTopCenter, kTopRight, kMiddleLeft, kMiddleCenter, kMiddleRight, kBottomLeft, kBottomCenter, kBottomRight }
    public enum UnitsValue { kUnitsUndefined, kUnitsInches, kUnitsFeet, kUnitsMiles, kUnitsMillimeters, kUnitsCentimeters, kUnitsMeters, kUnitsKilometers, kUnitsMicroinches, kUnitsMils, kUnitsYards, kUnitsAngstroms, kUnitsNanometers, kUnitsMicrons, kUnitsDecimeters, kUnitsDekameters, kUnitsHectometers, kUnitsGigameters, kUnitsAstronomical, kUnitsLightYears, kUnitsParsecs, kUnitsUSSurveyFeet }
    public enum SaveType { kDwg, kDxf }
    public enum DwgVersion { vAC12, vAC14, vAC15, vAC18, vAC21, vAC24, vAC27, vAC32 }
    public enum MeasurementValue { kEnglish, kMetric }
    public class ExHostAppServices : Teigha.TD.OdDbHostAppServices
    {
        public ExHostAppServices(params object[] args) : base(args) { }
        public dynamic createDatabase(params object[] args) { throw StandIn.Missing("ExHostAppServices.createDatabase"); }
    }
    public class EdgeArray : List<Teigha.Core.OdGeCurve2d>
    {
        public EdgeArray(params object[] args) { }
    }
    public class OdCmColor : StandIn
    {
        public OdCmColor(params object[] args) : base(args) { }
        public dynamic blue(params object[] args) { throw StandIn.Missing("OdCmColor.blue"); }
        public dynamic green(params object[] args) { throw StandIn.Missing("OdCmColor.green"); }
        public dynamic isByBlock(params object[] args) { throw StandIn.Missing("OdCmColor.isByBlock"); }
        public dynamic isByLayer(params object[] args) { throw StandIn.Missing("OdCmColor.isByLayer"); }
        public dynamic red(params object[] args) { throw StandIn.Missing("OdCmColor.red"); }
        public dynamic setColorIndex(params object[] args) { throw StandIn.Missing("OdCmColor.setColorIndex"); }
        public dynamic setRGB(params object[] args) { throw StandIn.Missing("OdCmColor.setRGB"); }
    }
    public class OdDb2LineAngularDimension : Teigha.TD.OdDbDimension
    {
        public OdDb2LineAngularDimension(params object[] args) : base(args) { }
        public dynamic arcPoint(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.arcPoint"); }
        public dynamic dimensionText(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.dimensionText"); }
        public dynamic dimpost(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.dimpost"); }
        public dynamic dimtxt(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.dimtxt"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDb2LineAngularDimension.getPlane"); }
        public dynamic textPosition(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.textPosition"); }
        public dynamic xLine1End(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.xLine1End"); }
        public dynamic xLine1Start(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.xLine1Start"); }
        public dynamic xLine2End(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.xLine2End"); }
        public dynamic xLine2Start(params object[] args) { throw StandIn.Missing("OdDb2LineAngularDimension.xLine2Start"); }
    }
    public class OdDb2dPolyline : Teigha.TD.OdDbCurve
    {
        public OdDb2dPolyline(params object[] args) : base(args) { }
        public dynamic defaultStartWidth(params object[] args) { throw StandIn.Missing("OdDb2dPolyline.defaultStartWidth"); }
        public dynamic elevation(params object[] args) { throw StandIn.Missing("OdDb2dPolyline.elevation"); }
        public dynamic isClosed(params object[] args) { throw StandIn.Missing("OdDb2dPolyline.isClosed"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDb2dPolyline.normal"); }
        public dynamic thickness(params object[] args) { throw StandIn.Missing("OdDb2dPolyline.thickness"); }
        public dynamic vertexIterator(params object[] args) { throw StandIn.Missing("OdDb2dPolyline.vertexIterator"); }
    }
    public class OdDb2dVertex : Teigha.TD.OdDbEntity
    {
        public OdDb2dVertex(params object[] args) : base(args) { }
        public dynamic bulge(params object[] args) { throw StandIn.Missing("OdDb2dVertex.bulge"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDb2dVertex.position"); }
        public dynamic startWidth(params object[] args) { throw StandIn.Missing("OdDb2dVertex.startWidth"); }
    }
    public class OdDb3PointAngularDimension : Teigha.TD.OdDbDimension
    {
        public OdDb3PointAngularDimension(params object[] args) : base(args) { }
        public dynamic centerPoint(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.centerPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.createObject"); }
        public dynamic dimensionText(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.dimensionText"); }
        public dynamic dimpost(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.dimpost"); }
        public dynamic dimtxt(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.dimtxt"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDb3PointAngularDimension.getPlane"); }
        public dynamic setArcPoint(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setArcPoint"); }
        public dynamic setCenterPoint(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setCenterPoint"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setDatabaseDefaults"); }
        public dynamic setDimadec(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setDimadec"); }
        public dynamic setDimensionText(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setDimensionText"); }
        public dynamic setDimexe(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setDimexe"); }
        public dynamic setDimexo(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setDimexo"); }
        public dynamic setTextPosition(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setTextPosition"); }
        public dynamic setXLine1Point(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setXLine1Point"); }
        public dynamic setXLine2Point(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.setXLine2Point"); }
        public dynamic textPosition(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.textPosition"); }
        public dynamic xLine1Point(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.xLine1Point"); }
        public dynamic xLine2Point(params object[] args) { throw StandIn.Missing("OdDb3PointAngularDimension.xLine2Point"); }
    }
    public class OdDb3dPolyline : Teigha.TD.OdDbCurve
    {
        public OdDb3dPolyline(params object[] args) : base(args) { }
        public dynamic appendVertex(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.appendVertex"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.createObject"); }
        public dynamic isClosed(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.isClosed"); }
        public dynamic makeClosed(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.makeClosed"); }
        public dynamic makeOpen(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.makeOpen"); }
        public dynamic polyType(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.polyType"); }
        public dynamic setPolyType(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.setPolyType"); }
        public dynamic vertexIterator(params object[] args) { throw StandIn.Missing("OdDb3dPolyline.vertexIterator"); }
    }
    public class OdDb3dPolylineVertex : Teigha.TD.OdDbEntity
    {
        public OdDb3dPolylineVertex(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDb3dPolylineVertex.createObject"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDb3dPolylineVertex.position"); }
        public dynamic setPosition(params object[] args) { throw StandIn.Missing("OdDb3dPolylineVertex.setPosition"); }
    }
    public class OdDb3dSolid : Teigha.TD.OdDbEntity
    {
        public OdDb3dSolid(params object[] args) : base(args) { }
        public dynamic brep(params object[] args) { throw StandIn.Missing("OdDb3dSolid.brep"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDb3dSolid.createObject"); }
        public static dynamic desc(params object[] args) { throw StandIn.Missing("OdDb3dSolid.desc"); }
        public dynamic setBody(params object[] args) { throw StandIn.Missing("OdDb3dSolid.setBody"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDb3dSolid.setDatabaseDefaults"); }
    }
    public class OdDbAlignedDimension : Teigha.TD.OdDbDimension
    {
        public OdDbAlignedDimension(params object[] args) : base(args) { }
        public dynamic dimLinePoint(params object[] args) { throw StandIn.Missing("OdDbAlignedDimension.dimLinePoint"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbAlignedDimension.normal"); }
        public dynamic xLine1Point(params object[] args) { throw StandIn.Missing("OdDbAlignedDimension.xLine1Point"); }
        public dynamic xLine2Point(params object[] args) { throw StandIn.Missing("OdDbAlignedDimension.xLine2Point"); }
    }
    public class OdDbArc : Teigha.TD.OdDbCurve
    {
        public OdDbArc(params object[] args) : base(args) { }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdDbArc.center"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbArc.createObject"); }
        public dynamic endAngle(params object[] args) { throw StandIn.Missing("OdDbArc.endAngle"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbArc.normal"); }
        public dynamic radius(params object[] args) { throw StandIn.Missing("OdDbArc.radius"); }
        public dynamic setCenter(params object[] args) { throw StandIn.Missing("OdDbArc.setCenter"); }
        public dynamic setEndAngle(params object[] args) { throw StandIn.Missing("OdDbArc.setEndAngle"); }
        public dynamic setRadius(params object[] args) { throw StandIn.Missing("OdDbArc.setRadius"); }
        public dynamic setStartAngle(params object[] args) { throw StandIn.Missing("OdDbArc.setStartAngle"); }
        public dynamic startAngle(params object[] args) { throw StandIn.Missing("OdDbArc.startAngle"); }
        public dynamic thickness(params object[] args) { throw StandIn.Missing("OdDbArc.thickness"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbArc.transformBy"); }
    }
    public class OdDbAttribute : Teigha.TD.OdDbText
    {
        public OdDbAttribute(params object[] args) : base(args) { }
        public dynamic alignmentPoint(params object[] args) { throw StandIn.Missing("OdDbAttribute.alignmentPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbAttribute.createObject"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbAttribute.height"); }
        public dynamic horizontalMode(params object[] args) { throw StandIn.Missing("OdDbAttribute.horizontalMode"); }
        public dynamic isConstant(params object[] args) { throw StandIn.Missing("OdDbAttribute.isConstant"); }
        public dynamic isInvisible(params object[] args) { throw StandIn.Missing("OdDbAttribute.isInvisible"); }
        public dynamic isMirroredInX(params object[] args) { throw StandIn.Missing("OdDbAttribute.isMirroredInX"); }
        public dynamic isMirroredInY(params object[] args) { throw StandIn.Missing("OdDbAttribute.isMirroredInY"); }
        public dynamic isPreset(params object[] args) { throw StandIn.Missing("OdDbAttribute.isPreset"); }
        public dynamic isVerifiable(params object[] args) { throw StandIn.Missing("OdDbAttribute.isVerifiable"); }
        public dynamic mirrorInX(params object[] args) { throw StandIn.Missing("OdDbAttribute.mirrorInX"); }
        public dynamic mirrorInY(params object[] args) { throw StandIn.Missing("OdDbAttribute.mirrorInY"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbAttribute.normal"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbAttribute.position"); }
        public dynamic rotation(params object[] args) { throw StandIn.Missing("OdDbAttribute.rotation"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbAttribute.setDatabaseDefaults"); }
        public dynamic setHeight(params object[] args) { throw StandIn.Missing("OdDbAttribute.setHeight"); }
        public dynamic setHorizontalMode(params object[] args) { throw StandIn.Missing("OdDbAttribute.setHorizontalMode"); }
        public dynamic setInvisible(params object[] args) { throw StandIn.Missing("OdDbAttribute.setInvisible"); }
        public dynamic setTag(params object[] args) { throw StandIn.Missing("OdDbAttribute.setTag"); }
        public dynamic setTextString(params object[] args) { throw StandIn.Missing("OdDbAttribute.setTextString"); }
        public dynamic setTextStyle(params object[] args) { throw StandIn.Missing("OdDbAttribute.setTextStyle"); }
        public dynamic setVerticalMode(params object[] args) { throw StandIn.Missing("OdDbAttribute.setVerticalMode"); }
        public dynamic setWidthFactor(params object[] args) { throw StandIn.Missing("OdDbAttribute.setWidthFactor"); }
        public dynamic tag(params object[] args) { throw StandIn.Missing("OdDbAttribute.tag"); }
        public dynamic textString(params object[] args) { throw StandIn.Missing("OdDbAttribute.textString"); }
        public dynamic textStyle(params object[] args) { throw StandIn.Missing("OdDbAttribute.textStyle"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbAttribute.transformBy"); }
        public dynamic verticalMode(params object[] args) { throw StandIn.Missing("OdDbAttribute.verticalMode"); }
        public dynamic widthFactor(params object[] args) { throw StandIn.Missing("OdDbAttribute.widthFactor"); }
    }
    public class OdDbAttributeDefinition : Teigha.TD.OdDbText
    {
        public OdDbAttributeDefinition(params object[] args) : base(args) { }
        public dynamic alignmentPoint(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.alignmentPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.createObject"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.height"); }
        public dynamic horizontalMode(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.horizontalMode"); }
        public dynamic isConstant(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.isConstant"); }
        public dynamic isInvisible(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.isInvisible"); }
        public dynamic isMirroredInX(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.isMirroredInX"); }
        public dynamic isMirroredInY(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.isMirroredInY"); }
        public dynamic isPreset(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.isPreset"); }
        public dynamic isVerifiable(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.isVerifiable"); }
        public dynamic mirrorInX(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.mirrorInX"); }
        public dynamic mirrorInY(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.mirrorInY"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.normal"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.position"); }
        public dynamic prompt(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.prompt"); }
        public dynamic rotation(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.rotation"); }
        public dynamic setConstant(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setConstant"); }
        public dynamic setHeight(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setHeight"); }
        public dynamic setHorizontalMode(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setHorizontalMode"); }
        public dynamic setInvisible(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setInvisible"); }
        public dynamic setPosition(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setPosition"); }
        public dynamic setPreset(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setPreset"); }
        public dynamic setPrompt(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setPrompt"); }
        public dynamic setTag(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setTag"); }
        public dynamic setTextString(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setTextString"); }
        public dynamic setTextStyle(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setTextStyle"); }
        public dynamic setVerifiable(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setVerifiable"); }
        public dynamic setVerticalMode(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setVerticalMode"); }
        public dynamic setWidthFactor(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.setWidthFactor"); }
        public dynamic tag(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.tag"); }
        public dynamic textString(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.textString"); }
        public dynamic textStyle(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.textStyle"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.transformBy"); }
        public dynamic verticalMode(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.verticalMode"); }
        public dynamic widthFactor(params object[] args) { throw StandIn.Missing("OdDbAttributeDefinition.widthFactor"); }
    }
    public class OdDbAuditInfo : StandIn
    {
        public OdDbAuditInfo(params object[] args) : base(args) { }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdDbAuditInfo.Dispose"); }
        public dynamic setFixErrors(params object[] args) { throw StandIn.Missing("OdDbAuditInfo.setFixErrors"); }
    }
    public class OdDbBlockReference : Teigha.TD.OdDbEntity
    {
        public OdDbBlockReference(params object[] args) : base(args) { }
        public dynamic appendAttribute(params object[] args) { throw StandIn.Missing("OdDbBlockReference.appendAttribute"); }
        public dynamic attributeIterator(params object[] args) { throw StandIn.Missing("OdDbBlockReference.attributeIterator"); }
        public dynamic blockTableRecord(params object[] args) { throw StandIn.Missing("OdDbBlockReference.blockTableRecord"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbBlockReference.createObject"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDbBlockReference.getPlane"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbBlockReference.normal"); }
        public dynamic objectId(params object[] args) { throw StandIn.Missing("OdDbBlockReference.objectId"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbBlockReference.position"); }
        public dynamic rotation(params object[] args) { throw StandIn.Missing("OdDbBlockReference.rotation"); }
        public dynamic scaleFactors(params object[] args) { throw StandIn.Missing("OdDbBlockReference.scaleFactors"); }
        public dynamic setBlockTableRecord(params object[] args) { throw StandIn.Missing("OdDbBlockReference.setBlockTableRecord"); }
        public dynamic setPosition(params object[] args) { throw StandIn.Missing("OdDbBlockReference.setPosition"); }
        public dynamic setScaleFactors(params object[] args) { throw StandIn.Missing("OdDbBlockReference.setScaleFactors"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbBlockReference.transformBy"); }
    }
    public class OdDbBlockTable : Teigha.TD.OdDbSymbolTable
    {
        public OdDbBlockTable(params object[] args) : base(args) { }
        public dynamic add(params object[] args) { throw StandIn.Missing("OdDbBlockTable.add"); }
        public dynamic getAt(params object[] args) { throw StandIn.Missing("OdDbBlockTable.getAt"); }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbBlockTable.newIterator"); }
    }
    public class OdDbBlockTableRecord : Teigha.TD.OdDbSymbolTableRecord
    {
        public OdDbBlockTableRecord(params object[] args) : base(args) { }
        public dynamic appendOdDbEntity(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.appendOdDbEntity"); }
        public dynamic blockInsertUnits(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.blockInsertUnits"); }
        public dynamic comments(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.comments"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.createObject"); }
        public dynamic getLayoutId(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.getLayoutId"); }
        public dynamic getName(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.getName"); }
        public dynamic isAnonymous(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.isAnonymous"); }
        public dynamic isResolved(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.isResolved"); }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.newIterator"); }
        public dynamic objectId(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.objectId"); }
        public dynamic origin(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.origin"); }
        public dynamic pathName(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.pathName"); }
        public dynamic setName(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.setName"); }
        public dynamic setOrigin(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.setOrigin"); }
        public dynamic setPathName(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.setPathName"); }
        public dynamic xData(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.xData"); }
        public dynamic xrefDatabase(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.xrefDatabase"); }
        public dynamic xrefStatus(params object[] args) { throw StandIn.Missing("OdDbBlockTableRecord.xrefStatus"); }
    }
    public class OdDbBody : Teigha.TD.OdDbEntity
    {
        public OdDbBody(params object[] args) : base(args) { }
        public dynamic brep(params object[] args) { throw StandIn.Missing("OdDbBody.brep"); }
        public static dynamic desc(params object[] args) { throw StandIn.Missing("OdDbBody.desc"); }
    }
    public class OdDbCircle : Teigha.TD.OdDbCurve
    {
        public OdDbCircle(params object[] args) : base(args) { }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdDbCircle.center"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbCircle.createObject"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbCircle.normal"); }
        public dynamic radius(params object[] args) { throw StandIn.Missing("OdDbCircle.radius"); }
        public dynamic setCenter(params object[] args) { throw StandIn.Missing("OdDbCircle.setCenter"); }
        public dynamic setNormal(params object[] args) { throw StandIn.Missing("OdDbCircle.setNormal"); }
        public dynamic setRadius(params object[] args) { throw StandIn.Missing("OdDbCircle.setRadius"); }
        public dynamic thickness(params object[] args) { throw StandIn.Missing("OdDbCircle.thickness"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbCircle.transformBy"); }
    }
    public class OdDbCurve : Teigha.TD.OdDbEntity
    {
        public OdDbCurve(params object[] args) : base(args) { }
        public dynamic getGeomExtents(params object[] args) { throw StandIn.Missing("OdDbCurve.getGeomExtents"); }
        public dynamic isClosed(params object[] args) { throw StandIn.Missing("OdDbCurve.isClosed"); }
    }
    public class OdDbDatabase : Teigha.Core.OdRxObject
    {
        public dynamic getVisualStyleDictionaryId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getVisualStyleDictionaryId"); }

        public dynamic appServices(params object[] args) { throw StandIn.Missing("OdDbDatabase.appServices"); }

        public OdDbDatabase(params object[] args) : base(args) { }
        public dynamic setComments(params object[] args) { throw StandIn.Missing("OdDbDatabase.setComments"); }
        public dynamic purge(params object[] args) { throw StandIn.Missing("OdDbDatabase.purge"); }
        public dynamic audit(params object[] args) { throw StandIn.Missing("OdDbDatabase.audit"); }
        public dynamic getATTMODE(params object[] args) { throw StandIn.Missing("OdDbDatabase.getATTMODE"); }
        public dynamic getBlockTableId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getBlockTableId"); }
        public dynamic getINSBASE(params object[] args) { throw StandIn.Missing("OdDbDatabase.getINSBASE"); }
        public dynamic getINSUNITS(params object[] args) { throw StandIn.Missing("OdDbDatabase.getINSUNITS"); }
        public dynamic setINSUNITS(params object[] args) { throw StandIn.Missing("OdDbDatabase.setINSUNITS"); }
        public dynamic getModelSpaceId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getModelSpaceId"); }
        public dynamic writeFile(params object[] args) { throw StandIn.Missing("OdDbDatabase.writeFile"); }
        public dynamic getLTSCALE(params object[] args) { throw StandIn.Missing("OdDbDatabase.getLTSCALE"); }
        public dynamic getLayerTableId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getLayerTableId"); }
        public dynamic getLinetypeTableId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getLinetypeTableId"); }
        public dynamic getMaterialDictionaryId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getMaterialDictionaryId"); }
        public dynamic getTextStyleTableId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getTextStyleTableId"); }
        public dynamic getViewportTableId(params object[] args) { throw StandIn.Missing("OdDbDatabase.getViewportTableId"); }
    }
    public class OdDbDiametricDimension : Teigha.TD.OdDbDimension
    {
        public OdDbDiametricDimension(params object[] args) : base(args) { }
        public dynamic chordPoint(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.chordPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.createObject"); }
        public dynamic dimcen(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.dimcen"); }
        public dynamic dimensionText(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.dimensionText"); }
        public dynamic dimpost(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.dimpost"); }
        public dynamic dimtxt(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.dimtxt"); }
        public dynamic farChordPoint(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.farChordPoint"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.normal"); }
        public dynamic setChordPoint(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setChordPoint"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setDatabaseDefaults"); }
        public dynamic setDimcen(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setDimcen"); }
        public dynamic setDimdec(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setDimdec"); }
        public dynamic setDimensionText(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setDimensionText"); }
        public dynamic setFarChordPoint(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setFarChordPoint"); }
        public dynamic setLeaderLength(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setLeaderLength"); }
        public dynamic setTextPosition(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.setTextPosition"); }
        public dynamic textPosition(params object[] args) { throw StandIn.Missing("OdDbDiametricDimension.textPosition"); }
    }
    public class OdDbDictionary : Teigha.TD.OdDbObject
    {
        public OdDbDictionary(params object[] args) : base(args) { }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdDbDictionary.Dispose"); }
        public dynamic getAt(params object[] args) { throw StandIn.Missing("OdDbDictionary.getAt"); }
        public dynamic nameAt(params object[] args) { throw StandIn.Missing("OdDbDictionary.nameAt"); }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbDictionary.newIterator"); }
        public dynamic setAt(params object[] args) { throw StandIn.Missing("OdDbDictionary.setAt"); }
    }
    public class OdDbDictionaryIterator : StandIn
    {
        public OdDbDictionaryIterator(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdDbDictionaryIterator.done"); }
        public dynamic name(params object[] args) { throw StandIn.Missing("OdDbDictionaryIterator.name"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdDbDictionaryIterator.next"); }
        public dynamic objectId(params object[] args) { throw StandIn.Missing("OdDbDictionaryIterator.objectId"); }
    }
    public class OdDbDimStyleTableRecord : Teigha.TD.OdDbSymbolTableRecord
    {
        public dynamic dimse2(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimse2"); }

        public dynamic dimse1(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimse1"); }

        public dynamic dimlfac(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimlfac"); }

        public dynamic dimexo(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimexo"); }

        public dynamic dimexe(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimexe"); }

        public dynamic dimdec(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimdec"); }

        public dynamic dimblk2(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimblk2"); }

        public dynamic dimblk(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimblk"); }

        public dynamic dimadec(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimadec"); }

        public OdDbDimStyleTableRecord(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.createObject"); }
        public dynamic dimblk1(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.dimblk1"); }
        public dynamic setDimblk1(params object[] args) { throw StandIn.Missing("OdDbDimStyleTableRecord.setDimblk1"); }
    }
    public class OdDbDimension : Teigha.TD.OdDbEntity
    {
        public OdDbDimension(params object[] args) : base(args) { }
        public dynamic dimensionText(params object[] args) { throw StandIn.Missing("OdDbDimension.dimensionText"); }
        public dynamic dimpost(params object[] args) { throw StandIn.Missing("OdDbDimension.dimpost"); }
        public dynamic dimsah(params object[] args) { throw StandIn.Missing("OdDbDimension.dimsah"); }
        public dynamic dimtxt(params object[] args) { throw StandIn.Missing("OdDbDimension.dimtxt"); }
        public dynamic isUsingDefaultTextPosition(params object[] args) { throw StandIn.Missing("OdDbDimension.isUsingDefaultTextPosition"); }
        public dynamic recomputeDimBlock(params object[] args) { throw StandIn.Missing("OdDbDimension.recomputeDimBlock"); }
        public dynamic textPosition(params object[] args) { throw StandIn.Missing("OdDbDimension.textPosition"); }
        public dynamic getDimstyleData(params object[] args) { throw StandIn.Missing("OdDbDimension.getDimstyleData"); }
        public dynamic setDimtxt(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimtxt"); }
        public dynamic setDimasz(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimasz"); }
        public dynamic setDimlfac(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimlfac"); }
        public dynamic setDimtxsty(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimtxsty"); }
        public dynamic setDimsah(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimsah"); }
        public dynamic setDimblk(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimblk"); }
        public dynamic setDimblk1(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimblk1"); }
        public dynamic setDimblk2(params object[] args) { throw StandIn.Missing("OdDbDimension.setDimblk2"); }
    }
    public class OdDbDynBlockReference : StandIn
    {
        public OdDbDynBlockReference(params object[] args) : base(args) { }
        public dynamic getBlockProperties(params object[] args) { throw StandIn.Missing("OdDbDynBlockReference.getBlockProperties"); }
        public dynamic isDynamicBlock(params object[] args) { throw StandIn.Missing("OdDbDynBlockReference.isDynamicBlock"); }
    }
    public class OdDbDynBlockReferenceProperty : StandIn
    {
        public OdDbDynBlockReferenceProperty(params object[] args) : base(args) { }
        public dynamic propertyName(params object[] args) { throw StandIn.Missing("OdDbDynBlockReferenceProperty.propertyName"); }
        public dynamic propertyType(params object[] args) { throw StandIn.Missing("OdDbDynBlockReferenceProperty.propertyType"); }
        public dynamic value(params object[] args) { throw StandIn.Missing("OdDbDynBlockReferenceProperty.value"); }
    }
    public class OdDbDynBlockReferencePropertyArray : List<OdDbDynBlockReferenceProperty>
    {
        public OdDbDynBlockReferencePropertyArray(params object[] args) { }
    }
    public class OdDbEllipse : Teigha.TD.OdDbCurve
    {
        public OdDbEllipse(params object[] args) : base(args) { }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdDbEllipse.Dispose"); }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdDbEllipse.center"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbEllipse.createObject"); }
        public dynamic getEndParam<T0>(out T0 a0) { a0 = default(T0); throw StandIn.Missing("OdDbEllipse.getEndParam"); }
        public dynamic getStartParam<T0>(out T0 a0) { a0 = default(T0); throw StandIn.Missing("OdDbEllipse.getStartParam"); }
        public dynamic majorAxis(params object[] args) { throw StandIn.Missing("OdDbEllipse.majorAxis"); }
        public dynamic minorAxis(params object[] args) { throw StandIn.Missing("OdDbEllipse.minorAxis"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbEllipse.normal"); }
        public dynamic set(params object[] args) { throw StandIn.Missing("OdDbEllipse.set"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbEllipse.transformBy"); }
    }
    public class OdDbEntity : Teigha.TD.OdDbObject
    {
        public OdDbEntity(params object[] args) : base(args) { }
        public dynamic setLayer(params object[] args) { throw StandIn.Missing("OdDbEntity.setLayer"); }
        public dynamic setColorIndex(params object[] args) { throw StandIn.Missing("OdDbEntity.setColorIndex"); }
        public dynamic setColor(params object[] args) { throw StandIn.Missing("OdDbEntity.setColor"); }
        public dynamic setTransparency(params object[] args) { throw StandIn.Missing("OdDbEntity.setTransparency"); }
        public dynamic setLinetype(params object[] args) { throw StandIn.Missing("OdDbEntity.setLinetype"); }
        public dynamic setLinetypeScale(params object[] args) { throw StandIn.Missing("OdDbEntity.setLinetypeScale"); }
        public dynamic setLineWeight(params object[] args) { throw StandIn.Missing("OdDbEntity.setLineWeight"); }
        public dynamic setVisibility(params object[] args) { throw StandIn.Missing("OdDbEntity.setVisibility"); }
        public dynamic color(params object[] args) { throw StandIn.Missing("OdDbEntity.color"); }
        public dynamic explodeGeometry { get => Get("explodeGeometry"); set => Set("explodeGeometry", value); }
        public dynamic getGeomExtents(params object[] args) { throw StandIn.Missing("OdDbEntity.getGeomExtents"); }
        public dynamic handle(params object[] args) { throw StandIn.Missing("OdDbEntity.handle"); }
        public dynamic isKindOf(params object[] args) { throw StandIn.Missing("OdDbEntity.isKindOf"); }
        public dynamic layer(params object[] args) { throw StandIn.Missing("OdDbEntity.layer"); }
        public dynamic lineWeight(params object[] args) { throw StandIn.Missing("OdDbEntity.lineWeight"); }
        public dynamic linetype(params object[] args) { throw StandIn.Missing("OdDbEntity.linetype"); }
        public dynamic linetypeScale(params object[] args) { throw StandIn.Missing("OdDbEntity.linetypeScale"); }
        public dynamic material(params object[] args) { throw StandIn.Missing("OdDbEntity.material"); }
        public dynamic objectId(params object[] args) { throw StandIn.Missing("OdDbEntity.objectId"); }
        public dynamic transparency(params object[] args) { throw StandIn.Missing("OdDbEntity.transparency"); }
        public dynamic visibility(params object[] args) { throw StandIn.Missing("OdDbEntity.visibility"); }
        public dynamic xData(params object[] args) { throw StandIn.Missing("OdDbEntity.xData"); }
    }
    public class OdDbExtrudedSurface : Teigha.TD.OdDbSurface
    {
        public OdDbExtrudedSurface(params object[] args) : base(args) { }
        public dynamic getSweepEntity(params object[] args) { throw StandIn.Missing("OdDbExtrudedSurface.getSweepEntity"); }
        public dynamic getSweepOptions(params object[] args) { throw StandIn.Missing("OdDbExtrudedSurface.getSweepOptions"); }
        public dynamic getSweepVec(params object[] args) { throw StandIn.Missing("OdDbExtrudedSurface.getSweepVec"); }
    }
    public class OdDbFace : Teigha.TD.OdDbEntity
    {
        public OdDbFace(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbFace.createObject"); }
        public dynamic getVertexAt(params object[] args) { throw StandIn.Missing("OdDbFace.getVertexAt"); }
        public dynamic isEdgeVisibleAt(params object[] args) { throw StandIn.Missing("OdDbFace.isEdgeVisibleAt"); }
        public dynamic makeEdgeInvisibleAt(params object[] args) { throw StandIn.Missing("OdDbFace.makeEdgeInvisibleAt"); }
        public dynamic makeEdgeVisibleAt(params object[] args) { throw StandIn.Missing("OdDbFace.makeEdgeVisibleAt"); }
        public dynamic setVertexAt(params object[] args) { throw StandIn.Missing("OdDbFace.setVertexAt"); }
    }
    public class OdDbFaceRecord : Teigha.TD.OdDbEntity
    {
        public OdDbFaceRecord(params object[] args) : base(args) { }
        public dynamic getVertexAt(params object[] args) { throw StandIn.Missing("OdDbFaceRecord.getVertexAt"); }
    }
    public class OdDbFcf : Teigha.TD.OdDbEntity
    {
        public OdDbFcf(params object[] args) : base(args) { }
    }
    public class OdDbHardPointerId : StandIn
    {
        public OdDbHardPointerId(params object[] args) : base(args) { }
    }
    public class OdDbHatch : Teigha.TD.OdDbEntity
    {
        public OdDbHatch(params object[] args) : base(args) { }
        public enum HatchLoopType { kPolyline }
        public enum HatchPatternType { kPreDefined }
        public enum HatchStyle { kNormal }
        public dynamic appendLoop(params object[] args) { throw StandIn.Missing("OdDbHatch.appendLoop"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbHatch.createObject"); }
        public dynamic explode { get => Get("explode"); set => Set("explode", value); }
        public dynamic getLoopAt(params object[] args) { throw StandIn.Missing("OdDbHatch.getLoopAt"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDbHatch.getPlane"); }
        public dynamic loopTypeAt(params object[] args) { throw StandIn.Missing("OdDbHatch.loopTypeAt"); }
        public dynamic numLoops(params object[] args) { throw StandIn.Missing("OdDbHatch.numLoops"); }
        public dynamic patternName(params object[] args) { throw StandIn.Missing("OdDbHatch.patternName"); }
        public dynamic setAssociative(params object[] args) { throw StandIn.Missing("OdDbHatch.setAssociative"); }
        public dynamic setColor(params object[] args) { throw StandIn.Missing("OdDbHatch.setColor"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbHatch.setDatabaseDefaults"); }
        public dynamic setHatchStyle(params object[] args) { throw StandIn.Missing("OdDbHatch.setHatchStyle"); }
        public dynamic setPattern(params object[] args) { throw StandIn.Missing("OdDbHatch.setPattern"); }
        public dynamic setPatternAngle(params object[] args) { throw StandIn.Missing("OdDbHatch.setPatternAngle"); }
        public dynamic setPatternScale(params object[] args) { throw StandIn.Missing("OdDbHatch.setPatternScale"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbHatch.transformBy"); }
    }
    public class OdDbHostAppServices : StandIn
    {
        public dynamic readFile(params object[] args) { throw StandIn.Missing("OdDbHostAppServices.readFile"); }
        public OdDbHostAppServices(params object[] args) : base(args) { }
        public dynamic brepBuilder(params object[] args) { throw StandIn.Missing("OdDbHostAppServices.brepBuilder"); }
    }
    public class OdDbLayerTable : Teigha.TD.OdDbSymbolTable
    {
        public OdDbLayerTable(params object[] args) : base(args) { }
        public dynamic add(params object[] args) { throw StandIn.Missing("OdDbLayerTable.add"); }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbLayerTable.newIterator"); }
    }
    public class OdDbLayerTableRecord : Teigha.TD.OdDbSymbolTableRecord
    {
        public OdDbLayerTableRecord(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.createObject"); }
        public dynamic setName(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.setName"); }
        public dynamic setColor(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.setColor"); }
        public dynamic setIsOff(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.setIsOff"); }
        public dynamic setIsLocked(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.setIsLocked"); }
        public dynamic color(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.color"); }
        public dynamic getName(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.getName"); }
        public dynamic isDependent(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.isDependent"); }
        public dynamic isFrozen(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.isFrozen"); }
        public dynamic isHidden(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.isHidden"); }
        public dynamic isLocked(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.isLocked"); }
        public dynamic isOff(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.isOff"); }
        public dynamic lineWeight(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.lineWeight"); }
        public dynamic linetypeObjectId(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.linetypeObjectId"); }
        public dynamic materialId(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.materialId"); }
        public dynamic transparency(params object[] args) { throw StandIn.Missing("OdDbLayerTableRecord.transparency"); }
    }
    public class OdDbLayout : Teigha.TD.OdDbPlotSettings
    {
        public OdDbLayout(params object[] args) : base(args) { }
        public dynamic getBottomMargin(params object[] args) { throw StandIn.Missing("OdDbLayout.getBottomMargin"); }
        public dynamic getCanonicalMediaName(params object[] args) { throw StandIn.Missing("OdDbLayout.getCanonicalMediaName"); }
        public dynamic getCustomPrintScale<T0, T1>(out T0 a0, out T1 a1) { a0 = default(T0); a1 = default(T1); throw StandIn.Missing("OdDbLayout.getCustomPrintScale"); }
        public dynamic getLayoutName(params object[] args) { throw StandIn.Missing("OdDbLayout.getLayoutName"); }
        public dynamic getLeftMargin(params object[] args) { throw StandIn.Missing("OdDbLayout.getLeftMargin"); }
        public dynamic getPaperImageOrigin(params object[] args) { throw StandIn.Missing("OdDbLayout.getPaperImageOrigin"); }
        public dynamic getPlotOrigin<T0, T1>(out T0 a0, out T1 a1) { a0 = default(T0); a1 = default(T1); throw StandIn.Missing("OdDbLayout.getPlotOrigin"); }
        public dynamic getPlotPaperSize<T0, T1>(out T0 a0, out T1 a1) { a0 = default(T0); a1 = default(T1); throw StandIn.Missing("OdDbLayout.getPlotPaperSize"); }
        public dynamic overallVportId(params object[] args) { throw StandIn.Missing("OdDbLayout.overallVportId"); }
        public dynamic plotPaperUnits(params object[] args) { throw StandIn.Missing("OdDbLayout.plotPaperUnits"); }
        public dynamic plotRotation(params object[] args) { throw StandIn.Missing("OdDbLayout.plotRotation"); }
    }
    public class OdDbLeader : Teigha.TD.OdDbCurve
    {
        public OdDbLeader(params object[] args) : base(args) { }
        public dynamic annotationObjId(params object[] args) { throw StandIn.Missing("OdDbLeader.annotationObjId"); }
        public dynamic appendVertex(params object[] args) { throw StandIn.Missing("OdDbLeader.appendVertex"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbLeader.createObject"); }
        public dynamic dimasz(params object[] args) { throw StandIn.Missing("OdDbLeader.dimasz"); }
        public dynamic dimensionStyle(params object[] args) { throw StandIn.Missing("OdDbLeader.dimensionStyle"); }
        public dynamic dimscale(params object[] args) { throw StandIn.Missing("OdDbLeader.dimscale"); }
        public dynamic getDimstyleData(params object[] args) { throw StandIn.Missing("OdDbLeader.getDimstyleData"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDbLeader.getPlane"); }
        public dynamic hasArrowHead(params object[] args) { throw StandIn.Missing("OdDbLeader.hasArrowHead"); }
        public dynamic hasHookLine(params object[] args) { throw StandIn.Missing("OdDbLeader.hasHookLine"); }
        public dynamic isHookLineOnXDir(params object[] args) { throw StandIn.Missing("OdDbLeader.isHookLineOnXDir"); }
        public dynamic isSplined(params object[] args) { throw StandIn.Missing("OdDbLeader.isSplined"); }
        public dynamic numVertices(params object[] args) { throw StandIn.Missing("OdDbLeader.numVertices"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbLeader.setDatabaseDefaults"); }
        public dynamic setDimasz(params object[] args) { throw StandIn.Missing("OdDbLeader.setDimasz"); }
        public dynamic setDimldrblk(params object[] args) { throw StandIn.Missing("OdDbLeader.setDimldrblk"); }
        public dynamic setDimscale(params object[] args) { throw StandIn.Missing("OdDbLeader.setDimscale"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbLeader.transformBy"); }
        public dynamic vertexAt(params object[] args) { throw StandIn.Missing("OdDbLeader.vertexAt"); }
    }
    public class OdDbLine : Teigha.TD.OdDbCurve
    {
        public OdDbLine(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbLine.createObject"); }
        public dynamic endPoint(params object[] args) { throw StandIn.Missing("OdDbLine.endPoint"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbLine.normal"); }
        public dynamic setEndPoint(params object[] args) { throw StandIn.Missing("OdDbLine.setEndPoint"); }
        public dynamic setStartPoint(params object[] args) { throw StandIn.Missing("OdDbLine.setStartPoint"); }
        public dynamic startPoint(params object[] args) { throw StandIn.Missing("OdDbLine.startPoint"); }
        public dynamic thickness(params object[] args) { throw StandIn.Missing("OdDbLine.thickness"); }
    }
    public class OdDbLinetypeTable : Teigha.TD.OdDbSymbolTable
    {
        public OdDbLinetypeTable(params object[] args) : base(args) { }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbLinetypeTable.newIterator"); }
    }
    public class OdDbLinetypeTableRecord : Teigha.TD.OdDbSymbolTableRecord
    {
        public OdDbLinetypeTableRecord(params object[] args) : base(args) { }
        public dynamic comments(params object[] args) { throw StandIn.Missing("OdDbLinetypeTableRecord.comments"); }
        public dynamic dashLengthAt(params object[] args) { throw StandIn.Missing("OdDbLinetypeTableRecord.dashLengthAt"); }
        public dynamic getName(params object[] args) { throw StandIn.Missing("OdDbLinetypeTableRecord.getName"); }
        public dynamic numDashes(params object[] args) { throw StandIn.Missing("OdDbLinetypeTableRecord.numDashes"); }
    }
    public class OdDbLoftedSurface : Teigha.TD.OdDbSurface
    {
        public OdDbLoftedSurface(params object[] args) : base(args) { }
    }
    public class OdDbMInsertBlock : Teigha.TD.OdDbBlockReference
    {
        public OdDbMInsertBlock(params object[] args) : base(args) { }
        public dynamic columnSpacing(params object[] args) { throw StandIn.Missing("OdDbMInsertBlock.columnSpacing"); }
        public dynamic columns(params object[] args) { throw StandIn.Missing("OdDbMInsertBlock.columns"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbMInsertBlock.normal"); }
        public dynamic rowSpacing(params object[] args) { throw StandIn.Missing("OdDbMInsertBlock.rowSpacing"); }
        public dynamic rows(params object[] args) { throw StandIn.Missing("OdDbMInsertBlock.rows"); }
    }
    public class OdDbMLeader : Teigha.TD.OdDbEntity
    {
        public OdDbMLeader(params object[] args) : base(args) { }
    }
    public class OdDbMText : Teigha.TD.OdDbEntity
    {
        public OdDbMText(params object[] args) : base(args) { }
        public enum AttachmentPoint { kTopLeft = 1, kTopCenter, kTopRight, kMiddleLeft, kMiddleCenter, kMiddleRight, kBottomLeft, kBottomCenter, kBottomRight, kBaseLeft, kBaseCenter, kBaseRight, kBaseAlign, kBottomAlign, kMiddleAlign, kTopAlign, kBaseFit, kBottomFit, kMiddleFit, kTopFit, kBaseMid, kBottomMid, kMiddleMid, kTopMid }
        public enum FlowDirection { kBtoT }
        public dynamic attachment(params object[] args) { throw StandIn.Missing("OdDbMText.attachment"); }
        public dynamic contents(params object[] args) { throw StandIn.Missing("OdDbMText.contents"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbMText.createObject"); }
        public dynamic flowDirection(params object[] args) { throw StandIn.Missing("OdDbMText.flowDirection"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDbMText.getPlane"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbMText.height"); }
        public dynamic lineSpacingFactor(params object[] args) { throw StandIn.Missing("OdDbMText.lineSpacingFactor"); }
        public dynamic location(params object[] args) { throw StandIn.Missing("OdDbMText.location"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbMText.normal"); }
        public dynamic rotation(params object[] args) { throw StandIn.Missing("OdDbMText.rotation"); }
        public dynamic setAttachment(params object[] args) { throw StandIn.Missing("OdDbMText.setAttachment"); }
        public dynamic setContents(params object[] args) { throw StandIn.Missing("OdDbMText.setContents"); }
        public dynamic setHeight(params object[] args) { throw StandIn.Missing("OdDbMText.setHeight"); }
        public dynamic setLineSpacingFactor(params object[] args) { throw StandIn.Missing("OdDbMText.setLineSpacingFactor"); }
        public dynamic setLocation(params object[] args) { throw StandIn.Missing("OdDbMText.setLocation"); }
        public dynamic setTextHeight(params object[] args) { throw StandIn.Missing("OdDbMText.setTextHeight"); }
        public dynamic setTextStyle(params object[] args) { throw StandIn.Missing("OdDbMText.setTextStyle"); }
        public dynamic setWidth(params object[] args) { throw StandIn.Missing("OdDbMText.setWidth"); }
        public dynamic textHeight(params object[] args) { throw StandIn.Missing("OdDbMText.textHeight"); }
        public dynamic textStyle(params object[] args) { throw StandIn.Missing("OdDbMText.textStyle"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbMText.transformBy"); }
        public dynamic width(params object[] args) { throw StandIn.Missing("OdDbMText.width"); }
    }
    public class OdDbMaterial : Teigha.TD.OdDbObject
    {
        public OdDbMaterial(params object[] args) : base(args) { }
        public dynamic ambient(params object[] args) { throw StandIn.Missing("OdDbMaterial.ambient"); }
        public dynamic description(params object[] args) { throw StandIn.Missing("OdDbMaterial.description"); }
        public dynamic diffuse(params object[] args) { throw StandIn.Missing("OdDbMaterial.diffuse"); }
        public dynamic name(params object[] args) { throw StandIn.Missing("OdDbMaterial.name"); }
        public dynamic opacity<T0>(out T0 a0, object a1) { a0 = default(T0); throw StandIn.Missing("OdDbMaterial.opacity"); }
        public dynamic specular<T2>(object a0, object a1, out T2 a2) { a2 = default(T2); throw StandIn.Missing("OdDbMaterial.specular"); }
    }
    public class OdDbMline : Teigha.TD.OdDbEntity
    {
        public OdDbMline(params object[] args) : base(args) { }
    }
    public class OdDbMlineStyle : Teigha.TD.OdDbObject
    {
        public OdDbMlineStyle(params object[] args) : base(args) { }
        public dynamic name(params object[] args) { throw StandIn.Missing("OdDbMlineStyle.name"); }
    }
    public class OdDbNurbSurface : Teigha.TD.OdDbSurface
    {
        public OdDbNurbSurface(params object[] args) : base(args) { }
    }
    public class OdDbObject : Teigha.Core.OdRxObject
    {
        public OdDbObject(params object[] args) : base(args) { }
    }
    public class OdDbObjectId : StandIn
    {
        public OdDbObjectId(params object[] args) : base(args) { }
        public dynamic database(params object[] args) { throw StandIn.Missing("OdDbObjectId.database"); }
        public dynamic isNull(params object[] args) { throw StandIn.Missing("OdDbObjectId.isNull"); }
        public static dynamic kNull { get; set; }
        public dynamic openObject(params object[] args) { throw StandIn.Missing("OdDbObjectId.openObject"); }
    }
    public class OdDbObjectIdArray : List<Teigha.TD.OdDbObjectId>
    {
        public OdDbObjectIdArray(params object[] args) { }
    }
    public class OdDbObjectIterator : StandIn
    {
        public OdDbObjectIterator(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdDbObjectIterator.done"); }
        public dynamic entity(params object[] args) { throw StandIn.Missing("OdDbObjectIterator.entity"); }
        public dynamic objectId(params object[] args) { throw StandIn.Missing("OdDbObjectIterator.objectId"); }
        public dynamic start(params object[] args) { throw StandIn.Missing("OdDbObjectIterator.start"); }
        public dynamic step(params object[] args) { throw StandIn.Missing("OdDbObjectIterator.step"); }
    }
    public class OdDbOle2Frame : Teigha.TD.OdDbEntity
    {
        public OdDbOle2Frame(params object[] args) : base(args) { }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbOle2Frame.position"); }
        public dynamic wcsHeight(params object[] args) { throw StandIn.Missing("OdDbOle2Frame.wcsHeight"); }
        public dynamic wcsWidth(params object[] args) { throw StandIn.Missing("OdDbOle2Frame.wcsWidth"); }
    }
    public class OdDbOrdinateDimension : Teigha.TD.OdDbDimension
    {
        public OdDbOrdinateDimension(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.createObject"); }
        public dynamic definingPoint(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.definingPoint"); }
        public dynamic dimensionText(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.dimensionText"); }
        public dynamic dimpost(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.dimpost"); }
        public dynamic dimtxt(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.dimtxt"); }
        public dynamic getPlane<T1>(object a0, out T1 a1) { a1 = default(T1); throw StandIn.Missing("OdDbOrdinateDimension.getPlane"); }
        public dynamic horizontalRotation(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.horizontalRotation"); }
        public dynamic isUsingXAxis(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.isUsingXAxis"); }
        public dynamic leaderEndPoint(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.leaderEndPoint"); }
        public dynamic origin(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.origin"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setDatabaseDefaults"); }
        public dynamic setDefiningPoint(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setDefiningPoint"); }
        public dynamic setDimdec(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setDimdec"); }
        public dynamic setDimensionText(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setDimensionText"); }
        public dynamic setDimexo(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setDimexo"); }
        public dynamic setHorizontalRotation(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setHorizontalRotation"); }
        public dynamic setLeaderEndPoint(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setLeaderEndPoint"); }
        public dynamic setOrigin(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setOrigin"); }
        public dynamic setTextPosition(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.setTextPosition"); }
        public dynamic textPosition(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.textPosition"); }
        public dynamic useXAxis(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.useXAxis"); }
        public dynamic useYAxis(params object[] args) { throw StandIn.Missing("OdDbOrdinateDimension.useYAxis"); }
    }
    public class OdDbPlaceHolder : Teigha.TD.OdDbObject
    {
        public OdDbPlaceHolder(params object[] args) : base(args) { }
    }
    public class OdDbPlotSettings : Teigha.TD.OdDbObject
    {
        public OdDbPlotSettings(params object[] args) : base(args) { }
        public enum PlotPaperUnits { kInches }
        public enum PlotRotation { k270degrees, k90degrees }
    }
    public class OdDbPoint : Teigha.TD.OdDbEntity
    {
        public OdDbPoint(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbPoint.createObject"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbPoint.position"); }
        public dynamic setColor(params object[] args) { throw StandIn.Missing("OdDbPoint.setColor"); }
        public dynamic setPosition(params object[] args) { throw StandIn.Missing("OdDbPoint.setPosition"); }
    }
    public class OdDbPolyFaceMesh : Teigha.TD.OdDbEntity
    {
        public OdDbPolyFaceMesh(params object[] args) : base(args) { }
        public dynamic numVertices(params object[] args) { throw StandIn.Missing("OdDbPolyFaceMesh.numVertices"); }
        public dynamic vertexIterator(params object[] args) { throw StandIn.Missing("OdDbPolyFaceMesh.vertexIterator"); }
    }
    public class OdDbPolyFaceMeshVertex : Teigha.TD.OdDbEntity
    {
        public OdDbPolyFaceMeshVertex(params object[] args) : base(args) { }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbPolyFaceMeshVertex.position"); }
    }
    public class OdDbPolygonMesh : Teigha.TD.OdDbEntity
    {
        public OdDbPolygonMesh(params object[] args) : base(args) { }
        public dynamic isMClosed(params object[] args) { throw StandIn.Missing("OdDbPolygonMesh.isMClosed"); }
        public dynamic isNClosed(params object[] args) { throw StandIn.Missing("OdDbPolygonMesh.isNClosed"); }
        public dynamic mSize(params object[] args) { throw StandIn.Missing("OdDbPolygonMesh.mSize"); }
        public dynamic nSize(params object[] args) { throw StandIn.Missing("OdDbPolygonMesh.nSize"); }
        public dynamic vertexIterator(params object[] args) { throw StandIn.Missing("OdDbPolygonMesh.vertexIterator"); }
    }
    public class OdDbPolygonMeshVertex : Teigha.TD.OdDbEntity
    {
        public OdDbPolygonMeshVertex(params object[] args) : base(args) { }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbPolygonMeshVertex.position"); }
    }
    public class OdDbPolyline : Teigha.TD.OdDbCurve
    {
        public OdDbPolyline(params object[] args) : base(args) { }
        public dynamic addVertexAt(params object[] args) { throw StandIn.Missing("OdDbPolyline.addVertexAt"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbPolyline.createObject"); }
        public dynamic elevation(params object[] args) { throw StandIn.Missing("OdDbPolyline.elevation"); }
        public dynamic getBulgeAt(params object[] args) { throw StandIn.Missing("OdDbPolyline.getBulgeAt"); }
        public dynamic getConstantWidth(params object[] args) { throw StandIn.Missing("OdDbPolyline.getConstantWidth"); }
        public dynamic getPointAt(params object[] args) { throw StandIn.Missing("OdDbPolyline.getPointAt"); }
        public dynamic hasBulges(params object[] args) { throw StandIn.Missing("OdDbPolyline.hasBulges"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbPolyline.normal"); }
        public dynamic numVerts(params object[] args) { throw StandIn.Missing("OdDbPolyline.numVerts"); }
        public dynamic reset(params object[] args) { throw StandIn.Missing("OdDbPolyline.reset"); }
        public dynamic setBulgeAt(params object[] args) { throw StandIn.Missing("OdDbPolyline.setBulgeAt"); }
        public dynamic setClosed(params object[] args) { throw StandIn.Missing("OdDbPolyline.setClosed"); }
        public dynamic setConstantWidth(params object[] args) { throw StandIn.Missing("OdDbPolyline.setConstantWidth"); }
        public dynamic setElevation(params object[] args) { throw StandIn.Missing("OdDbPolyline.setElevation"); }
        public dynamic setNormal(params object[] args) { throw StandIn.Missing("OdDbPolyline.setNormal"); }
        public dynamic thickness(params object[] args) { throw StandIn.Missing("OdDbPolyline.thickness"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbPolyline.transformBy"); }
    }
    public class OdDbProxyEntity : Teigha.TD.OdDbEntity
    {
        public OdDbProxyEntity(params object[] args) : base(args) { }
    }
    public class OdDbRadialDimension : Teigha.TD.OdDbDimension
    {
        public OdDbRadialDimension(params object[] args) : base(args) { }
        public dynamic center(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.center"); }
        public dynamic chordPoint(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.chordPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.createObject"); }
        public dynamic dimcen(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.dimcen"); }
        public dynamic dimensionText(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.dimensionText"); }
        public dynamic dimpost(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.dimpost"); }
        public dynamic dimtmove(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.dimtmove"); }
        public dynamic dimtxt(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.dimtxt"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.normal"); }
        public dynamic setCenter(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setCenter"); }
        public dynamic setChordPoint(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setChordPoint"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setDatabaseDefaults"); }
        public dynamic setDimcen(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setDimcen"); }
        public dynamic setDimdec(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setDimdec"); }
        public dynamic setDimensionText(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setDimensionText"); }
        public dynamic setLeaderLength(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setLeaderLength"); }
        public dynamic setTextPosition(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.setTextPosition"); }
        public dynamic textPosition(params object[] args) { throw StandIn.Missing("OdDbRadialDimension.textPosition"); }
    }
    public class OdDbRasterImage : Teigha.TD.OdDbEntity
    {
        public OdDbRasterImage(params object[] args) : base(args) { }
        public enum ImageDisplayOpt { kShow, kShowUnAligned, kTransparent }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdDbRasterImage.Dispose"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbRasterImage.createObject"); }
        public dynamic getOrientation(params object[] args) { throw StandIn.Missing("OdDbRasterImage.getOrientation"); }
        public dynamic imageDefId(params object[] args) { throw StandIn.Missing("OdDbRasterImage.imageDefId"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbRasterImage.setDatabaseDefaults"); }
        public dynamic setDisplayOpt(params object[] args) { throw StandIn.Missing("OdDbRasterImage.setDisplayOpt"); }
        public dynamic setImageDefId(params object[] args) { throw StandIn.Missing("OdDbRasterImage.setImageDefId"); }
        public dynamic setOrientation(params object[] args) { throw StandIn.Missing("OdDbRasterImage.setOrientation"); }
    }
    public class OdDbRasterImageDef : Teigha.TD.OdDbObject
    {
        public OdDbRasterImageDef(params object[] args) : base(args) { }
        public static dynamic createImageDictionary(params object[] args) { throw StandIn.Missing("OdDbRasterImageDef.createImageDictionary"); }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdDbRasterImageDef.Dispose"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbRasterImageDef.createObject"); }
        public dynamic setImage(params object[] args) { throw StandIn.Missing("OdDbRasterImageDef.setImage"); }
        public dynamic setSourceFileName(params object[] args) { throw StandIn.Missing("OdDbRasterImageDef.setSourceFileName"); }
        public dynamic sourceFileName(params object[] args) { throw StandIn.Missing("OdDbRasterImageDef.sourceFileName"); }
    }
    public class OdDbRay : Teigha.TD.OdDbCurve
    {
        public OdDbRay(params object[] args) : base(args) { }
    }
    public class OdDbRegion : Teigha.TD.OdDbEntity
    {
        public OdDbRegion(params object[] args) : base(args) { }
        public dynamic brep(params object[] args) { throw StandIn.Missing("OdDbRegion.brep"); }
        public static dynamic desc(params object[] args) { throw StandIn.Missing("OdDbRegion.desc"); }
    }
    public class OdDbRotatedDimension : Teigha.TD.OdDbDimension
    {
        public OdDbRotatedDimension(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.createObject"); }
        public dynamic dimLinePoint(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.dimLinePoint"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.normal"); }
        public dynamic rotation(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.rotation"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDatabaseDefaults"); }
        public dynamic setDimLinePoint(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimLinePoint"); }
        public dynamic setDimdec(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimdec"); }
        public dynamic setDimensionText(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimensionText"); }
        public dynamic setDimexe(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimexe"); }
        public dynamic setDimexo(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimexo"); }
        public dynamic setDimse1(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimse1"); }
        public dynamic setDimse2(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setDimse2"); }
        public dynamic setRotation(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setRotation"); }
        public dynamic setTextPosition(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setTextPosition"); }
        public dynamic setXLine1Point(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setXLine1Point"); }
        public dynamic setXLine2Point(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.setXLine2Point"); }
        public dynamic xLine1Point(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.xLine1Point"); }
        public dynamic xLine2Point(params object[] args) { throw StandIn.Missing("OdDbRotatedDimension.xLine2Point"); }
    }
    public class OdDbSolid : Teigha.TD.OdDbEntity
    {
        public OdDbSolid(params object[] args) : base(args) { }
        public dynamic getPointAt(params object[] args) { throw StandIn.Missing("OdDbSolid.getPointAt"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbSolid.normal"); }
        public dynamic thickness(params object[] args) { throw StandIn.Missing("OdDbSolid.thickness"); }
    }
    public class OdDbSpline : Teigha.TD.OdDbCurve
    {
        public OdDbSpline(params object[] args) : base(args) { }
        public enum SplineType { kFitPoints }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbSpline.createObject"); }
        public dynamic getNurbsData<T0, T1, T2, T3, T7, T8>(out T0 a0, out T1 a1, out T2 a2, out T3 a3, object a4, object a5, object a6, out T7 a7, out T8 a8) { a0 = default(T0); a1 = default(T1); a2 = default(T2); a3 = default(T3); a7 = default(T7); a8 = default(T8); throw StandIn.Missing("OdDbSpline.getNurbsData"); }
        public dynamic isRational(params object[] args) { throw StandIn.Missing("OdDbSpline.isRational"); }
        public dynamic numControlPoints(params object[] args) { throw StandIn.Missing("OdDbSpline.numControlPoints"); }
        public dynamic setNurbsData(params object[] args) { throw StandIn.Missing("OdDbSpline.setNurbsData"); }
        public dynamic setType(params object[] args) { throw StandIn.Missing("OdDbSpline.setType"); }
    }
    public class OdDbSubDMesh : Teigha.TD.OdDbEntity
    {
        public OdDbSubDMesh(params object[] args) : base(args) { }
        public dynamic Dispose(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.Dispose"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.createObject"); }
        public dynamic getFaceArray(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.getFaceArray"); }
        public dynamic getVertexTextureArray(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.getVertexTextureArray"); }
        public dynamic getVertices(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.getVertices"); }
        public dynamic setSubDMesh(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.setSubDMesh"); }
        public dynamic setVertexTextureArray(params object[] args) { throw StandIn.Missing("OdDbSubDMesh.setVertexTextureArray"); }
    }
    public class OdDbSurface : Teigha.TD.OdDbEntity
    {
        public OdDbSurface(params object[] args) : base(args) { }
        public dynamic brep(params object[] args) { throw StandIn.Missing("OdDbSurface.brep"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbSurface.createObject"); }
        public static dynamic desc(params object[] args) { throw StandIn.Missing("OdDbSurface.desc"); }
        public dynamic setBody(params object[] args) { throw StandIn.Missing("OdDbSurface.setBody"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbSurface.setDatabaseDefaults"); }
    }
    public class OdDbSweepOptions : StandIn
    {
        public OdDbSweepOptions(params object[] args) : base(args) { }
        public dynamic draftAngle(params object[] args) { throw StandIn.Missing("OdDbSweepOptions.draftAngle"); }
    }
    public class OdDbSymbolTable : Teigha.TD.OdDbObject
    {
        public OdDbSymbolTable(params object[] args) : base(args) { }
    }
    public class OdDbSymbolTableIterator : StandIn
    {
        public OdDbSymbolTableIterator(params object[] args) : base(args) { }
        public dynamic done(params object[] args) { throw StandIn.Missing("OdDbSymbolTableIterator.done"); }
        public dynamic getRecord(params object[] args) { throw StandIn.Missing("OdDbSymbolTableIterator.getRecord"); }
        public dynamic start(params object[] args) { throw StandIn.Missing("OdDbSymbolTableIterator.start"); }
        public dynamic step(params object[] args) { throw StandIn.Missing("OdDbSymbolTableIterator.step"); }
    }
    public class OdDbSymbolTableRecord : Teigha.TD.OdDbObject
    {
        public OdDbSymbolTableRecord(params object[] args) : base(args) { }
        public dynamic getName(params object[] args) { throw StandIn.Missing("OdDbSymbolTableRecord.getName"); }
    }
    public class OdDbTable : Teigha.TD.OdDbBlockReference
    {
        public OdDbTable(params object[] args) : base(args) { }
        public dynamic alignment(params object[] args) { throw StandIn.Missing("OdDbTable.alignment"); }
        public dynamic columnWidth(params object[] args) { throw StandIn.Missing("OdDbTable.columnWidth"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbTable.createObject"); }
        public dynamic direction(params object[] args) { throw StandIn.Missing("OdDbTable.direction"); }
        public dynamic flowDirection(params object[] args) { throw StandIn.Missing("OdDbTable.flowDirection"); }
        public dynamic getMergeRange(params object[] args) { throw StandIn.Missing("OdDbTable.getMergeRange"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbTable.height"); }
        public dynamic horzCellMargin(params object[] args) { throw StandIn.Missing("OdDbTable.horzCellMargin"); }
        public dynamic isMergedCell(params object[] args) { throw StandIn.Missing("OdDbTable.isMergedCell"); }
        public dynamic mergeCells(params object[] args) { throw StandIn.Missing("OdDbTable.mergeCells"); }
        public dynamic numColumns(params object[] args) { throw StandIn.Missing("OdDbTable.numColumns"); }
        public dynamic numRows(params object[] args) { throw StandIn.Missing("OdDbTable.numRows"); }
        public dynamic rowHeight(params object[] args) { throw StandIn.Missing("OdDbTable.rowHeight"); }
        public dynamic setAlignment(params object[] args) { throw StandIn.Missing("OdDbTable.setAlignment"); }
        public dynamic setColumnWidth(params object[] args) { throw StandIn.Missing("OdDbTable.setColumnWidth"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbTable.setDatabaseDefaults"); }
        public dynamic setFlowDirection(params object[] args) { throw StandIn.Missing("OdDbTable.setFlowDirection"); }
        public dynamic setHorzCellMargin(params object[] args) { throw StandIn.Missing("OdDbTable.setHorzCellMargin"); }
        public dynamic setNumColumns(params object[] args) { throw StandIn.Missing("OdDbTable.setNumColumns"); }
        public dynamic setNumRows(params object[] args) { throw StandIn.Missing("OdDbTable.setNumRows"); }
        public dynamic setPosition(params object[] args) { throw StandIn.Missing("OdDbTable.setPosition"); }
        public dynamic setRowHeight(params object[] args) { throw StandIn.Missing("OdDbTable.setRowHeight"); }
        public dynamic setTextHeight(params object[] args) { throw StandIn.Missing("OdDbTable.setTextHeight"); }
        public dynamic setTextString(params object[] args) { throw StandIn.Missing("OdDbTable.setTextString"); }
        public dynamic setTextStyle(params object[] args) { throw StandIn.Missing("OdDbTable.setTextStyle"); }
        public dynamic setVertCellMargin(params object[] args) { throw StandIn.Missing("OdDbTable.setVertCellMargin"); }
        public dynamic textHeight(params object[] args) { throw StandIn.Missing("OdDbTable.textHeight"); }
        public dynamic textString(params object[] args) { throw StandIn.Missing("OdDbTable.textString"); }
        public dynamic textStyle(params object[] args) { throw StandIn.Missing("OdDbTable.textStyle"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbTable.transformBy"); }
        public dynamic vertCellMargin(params object[] args) { throw StandIn.Missing("OdDbTable.vertCellMargin"); }
    }
    public class OdDbText : Teigha.TD.OdDbEntity
    {
        public OdDbText(params object[] args) : base(args) { }
        public dynamic alignmentPoint(params object[] args) { throw StandIn.Missing("OdDbText.alignmentPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbText.createObject"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbText.height"); }
        public dynamic horizontalMode(params object[] args) { throw StandIn.Missing("OdDbText.horizontalMode"); }
        public dynamic isMirroredInX(params object[] args) { throw StandIn.Missing("OdDbText.isMirroredInX"); }
        public dynamic isMirroredInY(params object[] args) { throw StandIn.Missing("OdDbText.isMirroredInY"); }
        public dynamic mirrorInX(params object[] args) { throw StandIn.Missing("OdDbText.mirrorInX"); }
        public dynamic mirrorInY(params object[] args) { throw StandIn.Missing("OdDbText.mirrorInY"); }
        public dynamic normal(params object[] args) { throw StandIn.Missing("OdDbText.normal"); }
        public dynamic position(params object[] args) { throw StandIn.Missing("OdDbText.position"); }
        public dynamic rotation(params object[] args) { throw StandIn.Missing("OdDbText.rotation"); }
        public dynamic setHeight(params object[] args) { throw StandIn.Missing("OdDbText.setHeight"); }
        public dynamic setHorizontalMode(params object[] args) { throw StandIn.Missing("OdDbText.setHorizontalMode"); }
        public dynamic setPosition(params object[] args) { throw StandIn.Missing("OdDbText.setPosition"); }
        public dynamic setTextString(params object[] args) { throw StandIn.Missing("OdDbText.setTextString"); }
        public dynamic setTextStyle(params object[] args) { throw StandIn.Missing("OdDbText.setTextStyle"); }
        public dynamic setVerticalMode(params object[] args) { throw StandIn.Missing("OdDbText.setVerticalMode"); }
        public dynamic setWidthFactor(params object[] args) { throw StandIn.Missing("OdDbText.setWidthFactor"); }
        public dynamic textString(params object[] args) { throw StandIn.Missing("OdDbText.textString"); }
        public dynamic textStyle(params object[] args) { throw StandIn.Missing("OdDbText.textStyle"); }
        public dynamic transformBy(params object[] args) { throw StandIn.Missing("OdDbText.transformBy"); }
        public dynamic verticalMode(params object[] args) { throw StandIn.Missing("OdDbText.verticalMode"); }
        public dynamic widthFactor(params object[] args) { throw StandIn.Missing("OdDbText.widthFactor"); }
    }
    public class OdDbTextStyleTable : Teigha.TD.OdDbSymbolTable
    {
        public dynamic getAt(params object[] args) { throw StandIn.Missing("OdDbTextStyleTable.getAt"); }

        public dynamic add(params object[] args) { throw StandIn.Missing("OdDbTextStyleTable.add"); }

        public OdDbTextStyleTable(params object[] args) : base(args) { }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbTextStyleTable.newIterator"); }
    }
    public class OdDbTextStyleTableRecord : Teigha.TD.OdDbSymbolTableRecord
    {
        public OdDbTextStyleTableRecord(params object[] args) : base(args) { }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.createObject"); }
        public dynamic setName(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.setName"); }
        public dynamic setFileName(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.setFileName"); }
        public dynamic setFont(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.setFont"); }
        public dynamic setXScale(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.setXScale"); }
        public static dynamic cast(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.cast"); }
        public dynamic fileName(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.fileName"); }
        public dynamic font<T0, T1, T2, T3, T4>(ref T0 a0, out T1 a1, out T2 a2, out T3 a3, out T4 a4) { a1 = default(T1); a2 = default(T2); a3 = default(T3); a4 = default(T4); throw StandIn.Missing("OdDbTextStyleTableRecord.font"); }
        public dynamic getName(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.getName"); }
        public dynamic xScale(params object[] args) { throw StandIn.Missing("OdDbTextStyleTableRecord.xScale"); }
    }
    public class OdDbViewport : Teigha.TD.OdDbEntity
    {
        public OdDbViewport(params object[] args) : base(args) { }
        public dynamic centerPoint(params object[] args) { throw StandIn.Missing("OdDbViewport.centerPoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbViewport.createObject"); }
        public dynamic customScale(params object[] args) { throw StandIn.Missing("OdDbViewport.customScale"); }
        public dynamic getDbHandle(params object[] args) { throw StandIn.Missing("OdDbViewport.getDbHandle"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbViewport.height"); }
        public dynamic isPerspectiveOn(params object[] args) { throw StandIn.Missing("OdDbViewport.isPerspectiveOn"); }
        public dynamic setCenterPoint(params object[] args) { throw StandIn.Missing("OdDbViewport.setCenterPoint"); }
        public dynamic setCustomScale(params object[] args) { throw StandIn.Missing("OdDbViewport.setCustomScale"); }
        public dynamic setDatabaseDefaults(params object[] args) { throw StandIn.Missing("OdDbViewport.setDatabaseDefaults"); }
        public dynamic setHeight(params object[] args) { throw StandIn.Missing("OdDbViewport.setHeight"); }
        public dynamic setPerspectiveOff(params object[] args) { throw StandIn.Missing("OdDbViewport.setPerspectiveOff"); }
        public dynamic setPerspectiveOn(params object[] args) { throw StandIn.Missing("OdDbViewport.setPerspectiveOn"); }
        public dynamic setUcs(params object[] args) { throw StandIn.Missing("OdDbViewport.setUcs"); }
        public dynamic setUcsPerViewport(params object[] args) { throw StandIn.Missing("OdDbViewport.setUcsPerViewport"); }
        public dynamic setViewCenter(params object[] args) { throw StandIn.Missing("OdDbViewport.setViewCenter"); }
        public dynamic setViewDirection(params object[] args) { throw StandIn.Missing("OdDbViewport.setViewDirection"); }
        public dynamic setVisualStyle(params object[] args) { throw StandIn.Missing("OdDbViewport.setVisualStyle"); }
        public dynamic setWidth(params object[] args) { throw StandIn.Missing("OdDbViewport.setWidth"); }
        public dynamic viewCenter(params object[] args) { throw StandIn.Missing("OdDbViewport.viewCenter"); }
        public dynamic viewDirection(params object[] args) { throw StandIn.Missing("OdDbViewport.viewDirection"); }
        public dynamic viewTarget(params object[] args) { throw StandIn.Missing("OdDbViewport.viewTarget"); }
        public dynamic visualStyle(params object[] args) { throw StandIn.Missing("OdDbViewport.visualStyle"); }
        public dynamic width(params object[] args) { throw StandIn.Missing("OdDbViewport.width"); }
    }
    public class OdDbViewportTable : Teigha.TD.OdDbSymbolTable
    {
        public OdDbViewportTable(params object[] args) : base(args) { }
        public dynamic getActiveViewportId(params object[] args) { throw StandIn.Missing("OdDbViewportTable.getActiveViewportId"); }
        public dynamic newIterator(params object[] args) { throw StandIn.Missing("OdDbViewportTable.newIterator"); }
    }
    public class OdDbViewportTableRecord : Teigha.TD.OdDbSymbolTableRecord
    {
        public OdDbViewportTableRecord(params object[] args) : base(args) { }
        public dynamic centerPoint(params object[] args) { throw StandIn.Missing("OdDbViewportTableRecord.centerPoint"); }
        public dynamic height(params object[] args) { throw StandIn.Missing("OdDbViewportTableRecord.height"); }
        public dynamic perspectiveEnabled(params object[] args) { throw StandIn.Missing("OdDbViewportTableRecord.perspectiveEnabled"); }
        public dynamic target(params object[] args) { throw StandIn.Missing("OdDbViewportTableRecord.target"); }
        public dynamic viewDirection(params object[] args) { throw StandIn.Missing("OdDbViewportTableRecord.viewDirection"); }
        public dynamic width(params object[] args) { throw StandIn.Missing("OdDbViewportTableRecord.width"); }
    }
    public class OdDbVisualStyle : Teigha.TD.OdDbObject
    {
        public OdDbVisualStyle(params object[] args) : base(args) { }
        public dynamic type(params object[] args) { throw StandIn.Missing("OdDbVisualStyle.type"); }
    }
    public class OdDbWipeout : Teigha.TD.OdDbRasterImage
    {
        public OdDbWipeout(params object[] args) : base(args) { }
    }
    public class OdDbXRefMan : Teigha.TD.OdDbObject
    {
        public OdDbXRefMan(params object[] args) : base(args) { }
        public static dynamic load(params object[] args) { throw StandIn.Missing("OdDbXRefMan.load"); }
        public static dynamic unload(params object[] args) { throw StandIn.Missing("OdDbXRefMan.unload"); }
    }
    public class OdDbXline : Teigha.TD.OdDbCurve
    {
        public OdDbXline(params object[] args) : base(args) { }
        public dynamic basePoint(params object[] args) { throw StandIn.Missing("OdDbXline.basePoint"); }
        public static dynamic createObject(params object[] args) { throw StandIn.Missing("OdDbXline.createObject"); }
        public dynamic setBasePoint(params object[] args) { throw StandIn.Missing("OdDbXline.setBasePoint"); }
        public dynamic setUnitDir(params object[] args) { throw StandIn.Missing("OdDbXline.setUnitDir"); }
        public dynamic unitDir(params object[] args) { throw StandIn.Missing("OdDbXline.unitDir"); }
    }
    public class OdDwfImport : Teigha.Core.OdRxObject
    {
        public OdDwfImport(params object[] args) : base(args) { }
        public enum ImportResult { bad_database, bad_file, bad_password, encrypted_file, fail, success }
        public dynamic import(params object[] args) { throw StandIn.Missing("OdDwfImport.import"); }
        public dynamic properties(params object[] args) { throw StandIn.Missing("OdDwfImport.properties"); }
    }
    public class OdDwfImportModule : StandIn
    {
        public dynamic create(params object[] args) { throw StandIn.Missing("OdDwfImportModule.create"); }

        public OdDwfImportModule(params object[] args) : base(args) { }
    }
    public class OdResBuf : StandIn
    {
        public OdResBuf(params object[] args) : base(args) { }
        public dynamic getBinaryChunk(params object[] args) { throw StandIn.Missing("OdResBuf.getBinaryChunk"); }
        public dynamic getPoint3d(params object[] args) { throw StandIn.Missing("OdResBuf.getPoint3d"); }
        public dynamic getDouble(params object[] args) { throw StandIn.Missing("OdResBuf.getDouble"); }
        public dynamic getInt16(params object[] args) { throw StandIn.Missing("OdResBuf.getInt16"); }
        public dynamic getInt32(params object[] args) { throw StandIn.Missing("OdResBuf.getInt32"); }
        public dynamic getString(params object[] args) { throw StandIn.Missing("OdResBuf.getString"); }
        public dynamic next(params object[] args) { throw StandIn.Missing("OdResBuf.next"); }
        public dynamic restype(params object[] args) { throw StandIn.Missing("OdResBuf.restype"); }
    }
    public enum OpenMode { kForRead, kForWrite }
    public enum Planarity {  }
    public enum Poly3dType { k3dSimplePoly, kQuadSplinePoly, kCubicSplinePoly }
    public enum TextHorzMode { kTextLeft, kTextCenter, kTextRight, kTextAlign, kTextMid, kTextFit }
    public enum TextVertMode { kTextBase, kTextBottom, kTextVertMid, kTextTop }
    public enum Visibility { kInvisible = 1, kVisible = 0 }
    public enum XrefStatus { kXrfNotAnXref, kXrfResolved }
}
