/*
 * The Curve class here trims and intersects a curve with a plane, splits it at points, and renders
 * it together with an optional curvature graph. TrimBy and IntersectWith build a plane surface
 * clipped to the control-point bounding box and pass the box diagonal to the intersector.
 * ComputeCurvatureGraph stores a curvature value on each vertex and then calls Compile. Compile
 * rebuilds the wire and, when the scale is nonzero, the curvature graph through DrawCurvature.
 * Draw and DrawForSelection both go through DrawWireAndCurvature, which draws the graph only while
 * ShowCurvature is set and the scale is nonzero.
 */
namespace devDept.Eyeshot.Entities {
    public partial class Curve : devDept.Eyeshot.Entities.NurbsBase, devDept.Eyeshot.Entities.ICurve, System.ICloneable {

        public enum fitPointMethod : int {
            
            chordLength = 0,
            
            squareRoot = 1,
            
            uniform = 2,
        }

        internal delegate bool SegmentCallback(devDept.Eyeshot.Entities.ICurve curve, double parameter, devDept.Geometry.Vector3D direction, Region[] regions);

        public bool TrimBy(devDept.Geometry.Plane pln, double tol, bool flipSide) {
            devDept.Geometry.Point3D boxMin, boxMax;
            ControlBoundingBox(out boxMin, out boxMax);
            // The plane surface is limited to the box around the control points, so the
            // intersector works on a finite patch.
            Surface planeSurface = Surface.CreateTrimmedSurface(pln, boxMin, boxMax);
            SurfaceIntersector intersector = new SurfaceIntersector();
            devDept.Geometry.Point3D[] intersections = intersector.IntersectCurveWithSurface(this, planeSurface, pln, new devDept.Geometry.Size3D(boxMin, boxMax).Diagonal);
            // Only the first intersection is used and any others are ignored. When there is none,
            // the curve is left unchanged and false is returned.
            if (intersections.Length != 0) {
                // Each returned point must be an InterPoint so its curve parameter u can be read.
                // Any other Point3D makes this cast throw.
                devDept.Geometry.InterPoint first = (devDept.Geometry.InterPoint)intersections[0];
                TrimAt(first.u, flipSide);
                RegenMode = devDept.Eyeshot.Entities.regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public devDept.Geometry.Point3D[] IntersectWith(devDept.Geometry.Plane pln, double tol) {
            devDept.Geometry.Point3D boxMin, boxMax;
            ControlBoundingBox(out boxMin, out boxMax);
            Surface planeSurface = Surface.CreateTrimmedSurface(pln, boxMin, boxMax);
            SurfaceIntersector intersector = new SurfaceIntersector();
            return intersector.IntersectCurveWithSurface(this, planeSurface, pln, new devDept.Geometry.Size3D(boxMin, boxMax).Diagonal);
        }

        public bool SplitBy(devDept.Geometry.Point3D pt, out devDept.Eyeshot.Entities.ICurve lower, out devDept.Eyeshot.Entities.ICurve upper) {
            double parameter;
            // The point is projected onto the curve first, so a point lying off the curve still
            // splits it at the nearest curve location.
            ClosestPointTo(pt, out parameter);
            if (SplitAt(parameter, out lower, out upper)) {
                return true;
            }
            // Both outputs are reset to null so a failed split never returns partial results.
            lower = null;
            upper = null;
            return false;
        }

        public bool SplitBy(System.Collections.Generic.IList<devDept.Geometry.Point3D> points, out devDept.Eyeshot.Entities.ICurve[] segments) {
            bool result = devDept.Geometry.Utility.SplitAtClosestPoints(this, points, out segments);
            // Each segment copies this curve's attributes, whatever the result, so segments must
            // not be null even when the split fails.
            foreach (devDept.Eyeshot.Entities.ICurve segment in segments) {
                ((Entity)segment).CopyAttributes(this);
            }
            return result;
        }

        protected override void InitGraphicsData(devDept.Graphics.RenderContextBase renderContext) {
            base.InitGraphicsData(renderContext);
            // The curvature graph buffer is created once and then reused on every later compile.
            if (curvatureGraphData == null) {
                curvatureGraphData = renderContext.CreateEntityGraphicsData(this);
            }
        }

        protected internal override void Draw(devDept.Eyeshot.DrawParams data) {
            DrawWireAndCurvature(data);
            if (drawControlPolygon) {
                DrawControlPolygonAndPoints(data);
            }
        }

        private void DrawWireAndCurvature(devDept.Eyeshot.DrawParams data) {
            DrawWire(data);
            // A zero scale means no graph was compiled, so both conditions must hold before
            // drawing.
            if (showCurvature && curvatureScale != 0f) {
                data.RenderContext.Draw(curvatureGraphData);
            }
        }

        protected internal override void DrawForSelection(devDept.Eyeshot.GfxDrawForSelectionParams data) {
            DrawWireAndCurvature(data);
        }

        public override void Compile(devDept.Eyeshot.CompileParams data) {
            InitGraphicsData(data.RenderContext);
            Compiling = true;
            CompileWire(data);
            // This frees the previous curvature graph before it is rebuilt. InitGraphicsData has
            // just ensured curvatureGraphData exists.
            curvatureGraphData.Dispose();
            // With a zero scale, the graph stays disposed and is not recompiled.
            if (curvatureScale != 0f) {
                data.RenderContext.Compile(curvatureGraphData, new devDept.Graphics.DrawEntityCallBack(DrawCurvature), data);
            }
            Compiling = false;
            RegenMode = devDept.Eyeshot.Entities.regenType.NotNeeded;
        }

        protected void DrawCurvature(devDept.Graphics.RenderContextBase renderContext, object myParams) {
            // Each vertex adds two points, the vertex and the tip of its comb tooth, so DrawLines
            // draws separate segments. For example, 3 vertices give 6 points and 3 teeth.
            devDept.Geometry.Point3D[] lines = new devDept.Geometry.Point3D[_vertices.Length * 2];
            int count = 0;
            for (int i = 0; i < _vertices.Length; i++) {
                devDept.Geometry.PointTangentU vertex = (devDept.Geometry.PointTangentU)_vertices[i];
                lines[count++] = vertex;
                // The normal is scaled by plotValue times curvatureScale. With plotValue 0.5 and
                // scale 2, the normal is used at its own length; a negative scale flips the teeth
                // to the other side.
                lines[count++] = vertex + NormalAt(vertex.U) * (double)vertex.plotValue * (double)curvatureScale;
            }
            renderContext.DrawLines(lines);
        }

        private void DrawVerticesStrip(devDept.Graphics.RenderContextBase renderContext, object myParams) {
            renderContext.DrawLineStrip(_vertices);
        }

        protected internal override void DrawDirection(devDept.Eyeshot.DrawParams data) {
            // The direction arrow is placed at the end point and aligned with the end tangent.
            devDept.Geometry.UtilityEx.DrawArrowOnView((devDept.Eyeshot.DrawDirectionParams)data, EndTangent, EndPoint);
        }

        internal override void DrawControlPolygon(devDept.Graphics.RenderContextBase renderContext) {
            devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[ControlPoints.Length];
            for (int i = 0; i < ControlPoints.Length; i++) {
                // Euclid turns each homogeneous control point into a Cartesian position for
                // drawing.
                points[i] = ControlPoints[i].Euclid;
            }
            renderContext.DrawLineStrip(points);
        }

        internal override void DrawControlPoints(devDept.Graphics.RenderContextBase renderContext) {
            // Pushing and popping brackets the thick-point shader so it does not stay active for
            // later drawing.
            renderContext.PushShader();
            renderContext.SetShader(devDept.Graphics.shaderType.NoLightsThickPoints, null, false);
            renderContext.SetPointSize(4f, false, false);
            devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[ControlPoints.Length];
            for (int i = 0; i < ControlPoints.Length; i++) {
                points[i] = ControlPoints[i].Euclid;
            }
            renderContext.DrawPoints(points);
            renderContext.PopShader();
        }

        /// <summary>
        /// Curves add nothing to shadow rendering.
        /// </summary>
        protected internal override void DrawForShadow(devDept.Eyeshot.RenderParams data) {
        }

        public bool ShowCurvature {
            get {
                return showCurvature;
            }
            set {
                showCurvature = value;
            }
        }

        public void ComputeCurvatureGraph(devDept.Eyeshot.IWorkspace workspace, float scaleFactor) {
            // A zero scale is rejected because Compile would skip the graph and drawing would hide
            // it.
            if (scaleFactor == 0f) {
                throw new System.ArgumentException(StringResources.GetString(923173324), StringResources.GetString(923173302));
            }
            // The scale is stored before the vertex check, so a failing call still keeps the new
            // scale.
            curvatureScale = scaleFactor;
            if (Vertices == null) {
                throw new EyeshotException(StringResources.GetString(923173291));
            }
            for (int i = 0; i < Vertices.Length; i++) {
                devDept.Geometry.PointTangentU vertex = (devDept.Geometry.PointTangentU)Vertices[i];
                // Curvature is stored as a float on each vertex, where DrawCurvature reads it back
                // as the tooth length factor.
                vertex.plotValue = (float)Curvature(vertex.U);
            }
            Compile(new devDept.Eyeshot.CompileParams(workspace));
        }

        public override void Dispose() {
            base.Dispose();
            // The null check is needed because the graph buffer exists only after InitGraphicsData
            // has run.
            curvatureGraphData?.Dispose();
        }

        internal override void CollectIgesEntities(System.Collections.Generic.IList<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, ref int number) {
            // Only the first record is exported. The counter passed by ref moves forward through
            // Prepare and AssignNumber, so numbering continues across entities.
            Entity2 record = CreateEntityRecords()[0];
            record.Prepare(ref number, LayerName);
            record.AssignNumber(ref number);
            record.CollectInto(entities);
        }

    }
}
