/*
 * Stores a boundary-representation solid as shared arrays: vertices, edges addressed by each loop
 * segment's CurveIndex, the outer shell's faces, and any inner shells. Constructors take arrays
 * directly, copy another Brep in depth, or read serialized data. Remove deletes chosen loops from
 * one shell, then compacts the vertex, edge and face arrays and rewrites every stored index
 * through the maps that compaction returns. The ExtrudeRemove and ExtrudeAdd methods build a tool
 * solid by extruding a region or sketch, either once or as a linear or angular pattern. They then
 * run Difference or Union, swap in the first result's topology and request regeneration; the
 * Through variants size the extrusion from this body's own extent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using System.Text;
using System.Drawing;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Defines a 2D/3D boundary representation entity.
    /// </summary>
    [Serializable]
    public partial class Brep:Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {

        /// <summary>
        /// Tolerance used for every tool extrusion and CombineSolids call below. It is copied by
        /// the copy constructor, and other constructors keep this initial value.
        /// </summary>
        double mergeTolerance = 0.001;

        /// <summary>
        /// Inner shells. Slot k holds shell number k + 1, as used by TopologyElement.Shell and
        /// Edge.ShellIndex; shell 0 is faceArray. It starts empty, so loops over it do nothing when
        /// a body has no inner shells.
        /// </summary>
        Face[][] inners = new Face[0][];

        /// <summary>
        /// Edge table shared by all shells. Loop segments point into it by CurveIndex, and each
        /// edge points back to vertices through StartPointIndex/EndPointIndex and to faces through
        /// Parents, so deleting or reordering entries requires remapping all three.
        /// </summary>
        private Edge[] edgeItems;

        /// <summary>
        /// Faces of the outer shell, which is shell number 0.
        /// </summary>
        private Face[] faceArray;

        private Mesh convexHullMesh;

        private devDept.Graphics.EntityGraphicsData graphicsData;

        private (devDept.Graphics.EntityGraphicsData, Color?)[] graphicsBuffers;

        private float cachedScale;

        private bool graphicsFlag;

        private bool anyFaceHasMaterial;

        /// <summary>
        /// Stores the given arrays by reference and always rebuilds parent links; no topology
        /// repair, seam splitting or reorientation is done.
        /// </summary>
        public Brep(Point3D[] vertices, Edge[] edges, Face[] faces, Face[][] inners = null, double tolerance = 0.001)
            : this(vertices, edges, faces, true, inners, false, false, null, tolerance)
        {
        }

        /// <summary>
        /// The order matters: the arrays are stored and the tolerance is set before parent links
        /// are rebuilt, and faces are oriented only after any seam splitting, because splitting
        /// changes the edges that orientation works on. errorLog is handed on to the seam splitter
        /// and the orientation step.
        /// </summary>
        internal Brep(Point3D[] vertices, Edge[] edges, Face[] faces, bool rebuildParents, Face[][] inners, bool fixTopology, bool splitEdgeOnSeams, StringBuilder errorLog = null, double tolerance = 0.001)
            : this()
        {
            this._vertices = vertices;
            this.edgeItems = edges;
            this.faceArray = faces;
            // A null inners argument keeps the empty default, so later code can index inners
            // without a null check.
            if (inners != null) this.inners = inners;

            RebuildTolerance = tolerance;
            if (rebuildParents)
            {
                RebuildVertexParents();
                AssignEdgeOwnership();
            }

            if (fixTopology) SnapEdgesToVertices();
            if (splitEdgeOnSeams) devDept.Geometry.Utility.SplitEdgeOnSurfaceSeams(this, errorLog);            
            if (fixTopology) OrientAllFaces(errorLog);            
        }

        // ISelectableSubItems
        selectionFilterType selectionFilter = selectionFilterType.Entity;
        readonly List<SelectionInfoSubItems> selectedFaces = new List<SelectionInfoSubItems>();
        readonly List<SelectionInfoSubItemsArray> hoveredFaces = new List<SelectionInfoSubItemsArray>();
        readonly List<SelectionInfoSubItems> selectedLoops = new List<SelectionInfoSubItems>();
        readonly List<SelectionInfoSubItems> secondarySelections = new List<SelectionInfoSubItems>();
        private silhouettesDrawingType silhouettesDrawingMode = silhouettesDrawingType.SkipInwardPrimitives;

        /// <summary>
        /// Shared base setup: line type is taken from the entity and line thickness is computed
        /// once; topology arrays are left for the calling constructor to fill.
        /// </summary>
        private Brep() : base(entityNatureType.Curve)
        {
            // initialize default properties
            LineTypeMethod = colorMethodType.byEntity;
            CalcLineThickness(3);
        }

        /// <summary>
        /// For internal use only.
        /// </summary>
        protected internal Brep(Face[] faces, Face[][] inners) 
            : this()
        {
            // Only faces and inner shells are set; the vertex and edge arrays are left unassigned
            // by this constructor.
            this.faceArray = faces;
            if (inners != null) this.inners = inners;
        }

        /// <summary>
        /// Deep copy: every vertex, edge and face, including those of each inner shell, is cloned,
        /// so changes to the copy do not touch the source. keepTessellation decides whether edges
        /// and faces keep their tessellated data.
        /// </summary>
        protected Brep(Brep another, bool keepTessellation = false) 
            : base(another, keepTessellation)
        {
            mergeTolerance = another.mergeTolerance;
            _vertices = new Point3D[another._vertices.Length];
            for (int i = 0; i < another._vertices.Length; i++)
                _vertices[i] = (Point3D)another._vertices[i].Clone();

            edgeItems = new Edge[another.edgeItems.Length];
            for (int i = 0; i < another.edgeItems.Length; i++)
            {
                edgeItems[i] = keepTessellation ? (Edge)another.edgeItems[i].CloneWithTessellation() : (Edge)another.edgeItems[i].Clone();
            }

            // CloneFaces receives the same keepTessellation flag as the edges, so faces and edges
            // stay consistent about tessellation.
            faceArray = CloneFaces(another.faceArray, keepTessellation);

            inners = new Face[another.inners.Length][];
            for (int k = 0; k < another.inners.Length; k++)
                inners[k] = CloneFaces(another.inners[k], keepTessellation);

            SilhouettesDrawingMode = another.SilhouettesDrawingMode;            
        }

        /// <summary>
        /// Null arrays from the surrogate become empty arrays. Parent links are not rebuilt and no
        /// topology repair runs, so the stored links are used as they are.
        /// </summary>
        protected internal Brep(BrepSurrogate surrogate) : this(surrogate.GetVertices() ??
                                                                Array.Empty<Point3D>(), surrogate.GetEdges() ?? Array.Empty<Edge>(),
            surrogate.GetFaces() ?? Array.Empty<Face>(), false, surrogate.GetInners(), false,
             false, null, surrogate.GetRebuildTolerance())
        {
        }

        /// <summary>
        /// Used for deserialization.
        /// </summary>
        public Brep(SerializationInfo info, StreamingContext ctxt): base(info, ctxt)
        {
            // Reads the four topology arrays and the silhouette mode under fixed keys.
            // mergeTolerance is not read and keeps its initial value of 0.001.
            _vertices = (Point3D[]) info.GetValue("Vertices", typeof (Point3D[]));
            edgeItems = (Edge[]) info.GetValue("Edges", typeof (Edge[]));
            faceArray = (Face[])info.GetValue("Faces", typeof(Face[]));
            inners = (Face[][])info.GetValue("Inners", typeof(Face[][]));
            silhouettesDrawingMode = (silhouettesDrawingType)info.GetValue("SilhouettesDrawingMode", typeof(silhouettesDrawingType));
        }

        /// <summary>
        /// Removes a topological element (a face with a hole).
        /// </summary>
        /// <param name="element"></param>
        public void Remove(TopologyElement element)
        {
            // Shell 0 selects the outer faceArray, and Shell n > 0 selects inners[n - 1].
            var faces = element.Shell > 0 ? inners[element.Shell - 1] : this.faceArray;
            // loops[f][l] is true for a loop to keep. Every loop marked false is deleted, along
            // with all its edges and their end vertices.
            bool[][] loops = element.Loops;
            for (int fIndex = 0; fIndex < faces.Length; fIndex++)
            {
                var l = faces[fIndex].Loops;
                List<Loop> loopList = new List<Loop>(l.Length);
                for (int lIndex = 0; lIndex < l.Length; lIndex++)
                {
                    if (!loops[fIndex][lIndex])
                    {
                        foreach (var oe in l[lIndex].Segments)
                        {
                            // An edge shared by two deleted loops may already be null from the
                            // first pass, and its vertices are then already cleared.
                            if (this.edgeItems[oe.CurveIndex] != null)
                            {
                                this._vertices[this.edgeItems[oe.CurveIndex].StartPointIndex] = null;
                                this._vertices[this.edgeItems[oe.CurveIndex].EndPointIndex] = null;
                            }
                            this.edgeItems[oe.CurveIndex] = null;
                        }
                    }
                    else
                    {
                        loopList.Add(l[lIndex]);
                    }
                }
                // When none of a face's loops survive, the face is dropped. When only some
                // survive, a cloned face receives the shorter loop list, so the original Face
                // object is not changed.
                if (loopList.Count == 0)
                {
                    faces[fIndex] = null;
                }
                else if (loopList.Count != l.Length)
                {
                    faces[fIndex] = (Face)faces[fIndex].Clone();
                    faces[fIndex].Loops = loopList.ToArray();
                }
            }

            NullMap faceMap = default;
            // RemoveNulls returns a compacted array and fills the map from old to new index. For
            // example, edges [A, null, B] become [A, B] with 0→0 and 2→1.
            faces = NullMap.RemoveNulls(faces, null, ref faceMap, null);

            NullMap edgeMap = default;
            this.edgeItems = NullMap.RemoveNulls(this.edgeItems, null, ref edgeMap, null);

            NullMap vertexMap = default;
            this._vertices = NullMap.RemoveNulls(this._vertices, null, ref vertexMap, null);

            // Each remaining vertex is cast to Vertex, and its Parents, which are edge indices,
            // are rewritten through the edge map.
            foreach (Vertex v in this._vertices)
            {
                for (int k = 0; k < v.Parents.Length; k++)
                {
                    var index = v.Parents[k];
                    v.Parents[k] = edgeMap[index];
                }
            }

            // Every edge's vertex indices are remapped. Face parents are remapped only for edges
            // of the edited shell, since faces of other shells keep their positions.
            foreach (var e in this.edgeItems)
            {
                e.StartPointIndex = vertexMap[e.StartPointIndex];
                e.EndPointIndex = vertexMap[e.EndPointIndex];
                if (e.ShellIndex == element.Shell)
                {
                    e.Parents[0] = faceMap[e.Parents[0]];
                    if (e.Parents.Length > 1 && e.Parents[1] > 0)
                    {
                        e.Parents[1] = faceMap[e.Parents[1]];
                    }
                }
            }
            // faces now refers to the compacted array returned above, so it must be stored back
            // into the shell it came from.
            if (element.Shell == 0)
            {
                this.faceArray = faces;
            }
            else
            {
                this.inners[element.Shell - 1] = faces;
            }
            
            // remap
            RemapCurveIndices(this.faceArray, edgeMap);
            foreach (var shell in inners)
                RemapCurveIndices(shell, edgeMap);

            // Requests a full regeneration so the changed topology is drawn.
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Replaces each segment's CurveIndex with its new position from the map, over every loop
        /// of every face given.
        /// </summary>
        void RemapCurveIndices(Face[] faces, NullMap nestedMap)
        {
            foreach (var f in faces)
            {
                foreach (var l in f.Loops)
                {
                    for (int k = 0; k < l.Segments.Length; k++)
                    {
                        l.Segments[k].CurveIndex = nestedMap[l.Segments[k].CurveIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Returns an array of all the topological elements that can be removed.
        /// </summary>
        /// <returns></returns>
        public TopologyElement[] GetRemovableElements()
        {
            // Shell 0 is scanned through the Faces property, and inner shell i is reported as
            // shell i + 1, the numbering Remove expects.
            List<TopologyElement> result = new List<TopologyElement>();
            result.AddRange(EnumerateRemovableElements(Faces, 0));

            for (int i = 0; i < inners.Length; i++)
                result.AddRange(EnumerateRemovableElements(inners[i], i + 1));

            return result.ToArray();
        }

        /// <summary>
        /// Only faces with at least two loops are candidates, and the first loop is never offered.
        /// The HashSet drops elements that TopologyElement's equality treats as duplicates, for
        /// example the same hole reached from two faces.
        /// </summary>
        IEnumerable<TopologyElement> EnumerateRemovableElements(Face[] faces, int shell)
        {
            HashSet<TopologyElement> result = new HashSet<TopologyElement>();
            for (int i = 0; i < faces.Length; i++)
            {
                Face f = faces[i];
                if (f.Loops.Length < 2) continue;
                for (int ilp = 1; ilp < f.Loops.Length; ilp++)
                {
                    TopologyElement te = new TopologyElement(this, shell, i, ilp);
                    // An element must enclose at least one face. Its inner and boundary faces
                    // together must not outnumber the shell's faces; larger candidates are
                    // skipped.
                    if (te.InnerFaces.Count == 0) continue;
                    if (te.InnerFaces.Count + te.BoundaryFaces.Count <= faces.Length)
                        result.Add(te);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Extrudes the region once, then appends translated clones so that every copy occupies its
        /// own index range. Example: a solid with 8 vertices and 12 edges and numX = numY = 2 gives
        /// 3 clones; the clone with count = 1 has vertex indices shifted by 8 and curve indices by
        /// 12, and the result has 32 vertices and 48 edges. Parent links are not shifted here; the
        /// public constructor rebuilds them.
        /// </summary>
        static Brep BuildLinearPatternBrep(Region region, Interval extrInterval, double angleInRadians, devDept.Geometry.Plane newPlane, double offsetX, int numX, double offsetY, int numY, double tolerance)
        {
            // A zero tolerance is replaced by 0.001.
            if (tolerance == 0.0)
                tolerance = 0.001;

            var solidRegion = region.ExtrudeAsBrep(extrInterval, angleInRadians, tolerance);
            // Runs on the single extrusion before any clone is made, so every copy inherits its
            // result.
            ClearTopologyFlags(solidRegion.Vertices, solidRegion.Edges, solidRegion.Faces, new Face[0][], true);

            Vector3D axisX = newPlane.AxisX;
            Vector3D axisY = newPlane.AxisY;
            
            List<Point3D> vertices = new List<Point3D>(solidRegion.Vertices.Length * numX * numY);
            List<Edge> edges = new List<Edge>(solidRegion.Edges.Length * numX * numY);
            List<Face> faces = new List<Face>(solidRegion.Faces.Length * numX * numY);
            vertices.AddRange(solidRegion.Vertices);
            edges.AddRange(solidRegion.Edges);
            faces.AddRange(solidRegion.Faces);
            var I = solidRegion.Vertices.Length;
            var J = solidRegion.Edges.Length;

            int count = 0;

            for (int i = 0; i < numX; i++)
                for (int j = 0; j < numY; j++)
                {
                    // Grid cell (0, 0) is the original extrusion, already added above; count
                    // numbers only the clones, starting at 1.
                    if (i == 0 && j == 0) continue;
                    count++;
                    // A clone is translated so the original stays at the grid origin and later
                    // clones are copied from the unmoved solid. The offsets are spacing times grid
                    // index along the pattern plane's X and Y axes.
                    var copy = (Brep)solidRegion.Clone();
                    copy.Translate(offsetX * i * axisX);
                    copy.Translate(offsetY * j * axisY);

                    vertices.AddRange(copy.Vertices);

                    for (int iEd = 0; iEd < copy.Edges.Length; iEd++)
                    {
                        // Shifting by I * count moves this clone's vertex references past all
                        // vertices appended before it.
                        copy.Edges[iEd].StartPointIndex += I * count;
                        copy.Edges[iEd].EndPointIndex += I * count;
                        edges.Add(copy.Edges[iEd]);
                    }

                    for (int iF = 0; iF < copy.Faces.Length; iF++)
                    {
                        foreach (Loop l in copy.Faces[iF].Loops)
                            for (int iS = 0; iS < l.Segments.Length; iS++)
                                l.Segments[iS].CurveIndex += J * count;

                        faces.Add(copy.Faces[iF]);
                    }
                }

            return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), null, tolerance);
        }

        Brep BuildLinearPatternBrepOnPlane(Region region, double angleInRadians, devDept.Geometry.Plane newPlane, double offsetX, int numX, double offsetY, int numY, double tolerance)
        {
            // The extrusion interval covers this body's whole distance range from the region plane
            // and is widened on both sides by ExtrusionMarginFactor times that range, so the tool
            // reaches past the body at both ends.
            GetPlaneDistanceRange(region.Plane, out var h0, out var h1);
            double buffer = devDept.Geometry.Utility.ExtrusionMarginFactor * (h1 - h0);
            devDept.Geometry.Interval extrInterval = new devDept.Geometry.Interval(h0 - buffer, h1 + buffer);
            if (tolerance == 0.0)
                tolerance = 0.001;

            return BuildLinearPatternBrep(region, extrInterval, angleInRadians, newPlane, offsetX, numX, offsetY, numY, tolerance);
        }

        /// <summary>
        /// Works like the linear pattern, but rotates clone n by angleInRadians * n about the axis
        /// through center; offset always equals n, so clone n's indices are shifted by I * n and J
        /// * n. amount is passed to the extrusion where the linear pattern passes its draft angle,
        /// and callers pass their draft angle here.
        /// </summary>
        internal static Brep BuildAngularPatternBrep(Region region, Interval extrInterval, double amount, Vector3D axis, Point3D center, double angleInRadians, int num, double tolerance)
        {
            if (tolerance == 0.0)
                tolerance = 0.001;

            // The copies must not span more than a full turn. With angleInRadians = π/2, num = 4
            // gives exactly 2π and is allowed, while num = 5 gives 2.5π and throws.
            if (angleInRadians * num > 2 * Math.PI)
                throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("BrepExcMoreThanOnePolarPatterns", devDept.Eyeshot.Control.Localization.UsedCulture));

            var solidRegion = region.ExtrudeAsBrep(extrInterval, amount, tolerance);
            ClearTopologyFlags(solidRegion.Vertices, solidRegion.Edges, solidRegion.Faces, new Face[0][], true);
            Brep copy;

            List<Point3D> vertices = new List<Point3D>(solidRegion.Vertices.Length * num);
            List<Edge> edges = new List<Edge>(solidRegion.Edges.Length * num);
            List<Face> faces = new List<Face>(solidRegion.Faces.Length * num);
            vertices.AddRange(solidRegion.Vertices);
            edges.AddRange(solidRegion.Edges);
            faces.AddRange(solidRegion.Faces);
            var I = solidRegion.Vertices.Length;
            var J = solidRegion.Edges.Length;

            int offset = 0;
            // Copy 0 is the unrotated extrusion added above, so the loop adds num - 1 rotated
            // clones; num of 1 or less gives only the original.
            for (int n = 1; n < num; n++)
            {
                {
                    offset++;
                    copy = (Brep)solidRegion.Clone();
                    copy.Rotate(angleInRadians * n, axis, center);

                    vertices.AddRange(copy.Vertices);

                    for (int iEd = 0; iEd < copy.Edges.Length; iEd++)
                    {
                        copy.Edges[iEd].StartPointIndex += I * offset;
                        copy.Edges[iEd].EndPointIndex += I * offset;
                        edges.Add(copy.Edges[iEd]);
                    }

                    for (int iF = 0; iF < copy.Faces.Length; iF++)
                    {
                        foreach (Loop l in copy.Faces[iF].Loops)
                            for (int iS = 0; iS < l.Segments.Length; iS++)
                                l.Segments[iS].CurveIndex += J * offset;

                        faces.Add(copy.Faces[iF]);
                    }
                }
            }

            return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), null, tolerance);
        }


        /// <summary>
        /// Same interval sizing as BuildLinearPatternBrepOnPlane: this body's distance range from
        /// the region plane, widened by the margin on both sides.
        /// </summary>
        Brep BuildAngularPatternBrepOnRegion(Region region, double amount, devDept.Geometry.Vector3D axis, devDept.Geometry.Point3D center, double angleInRadians, int num, double tolerance)
        {
            GetPlaneDistanceRange(region.Plane, out var h0, out var h1);
            double buffer = devDept.Geometry.Utility.ExtrusionMarginFactor * (h1 - h0);
            Interval extrInterval = new Interval(h0 - buffer, h1 + buffer);
            if (tolerance == 0.0)
                tolerance = 0.001;

            return BuildAngularPatternBrep(region, extrInterval, amount, axis, center, angleInRadians, num, tolerance);
        }

        /// <summary>
        /// Extrudes the region by amount with no draft and subtracts it. When Difference returns
        /// null, the body is left unchanged and false is returned. Otherwise only the first
        /// resulting solid replaces this body's topology, and any further pieces are discarded.
        /// </summary>
        public bool ExtrudeRemove(Region reg, double amount)
        {
            Brep tool = reg.ExtrudeAsBrep(amount, 0d, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the scalar overload, but the extrusion spans the given interval.
        /// </summary>
        public bool ExtrudeRemove(Region reg, Interval amount)
        {
            Brep tool = reg.ExtrudeAsBrep(amount, 0d, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemove(Region reg, double amount, double angleInRadians)
        {
            // The extrusion direction is the region plane's Z axis scaled by amount, so a negative
            // amount extrudes to the opposite side; the angle is applied as a draft.
            Brep tool = reg.ExtrudeAsBrep(reg.Plane.AxisZ * amount, angleInRadians, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount)
        {
            // Each closed region of the sketch is extruded separately, and the pieces are merged
            // into a single tool before the subtraction.
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(amount, 0d, mergeTolerance)).ToArray(), mergeTolerance, false);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount)
        {
            // Sketch form of the interval overload: each region is extruded over the same interval
            // before merging.
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(amount, 0d, mergeTolerance)).ToArray(), mergeTolerance, false);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double angleInRadians)
        {
            // Each region is extruded along its own plane's Z axis with the draft angle before the
            // pieces are merged.
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(r.Plane.AxisZ * amount, angleInRadians, mergeTolerance)).ToArray(), mergeTolerance, false);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the smallest and largest distance from the plane to the corners of this body's
        /// bounding box. The cached box is used only when both limits are set to real values and no
        /// regeneration is pending; otherwise the body is rebuilt and the box recomputed.
        /// </summary>
        void GetPlaneDistanceRange(devDept.Geometry.Plane plane, out double minDistance, out double maxDistance)
        {
            Point3D boxMin, boxMax;
            if (localMin != Point3D.MaxValue && localMin != Point3D.MinValue &&
                localMax != Point3D.MaxValue && localMax != Point3D.MinValue &&
                localMin != null && localMax != null && RegenMode == regenType.NotNeeded)
            {
                boxMin = BoxMin;
                boxMax = BoxMax;
            }
            else
            {
                Rebuild(0d, true);
                GetBoundingBox(out boxMin, out boxMax, true);
            }

            Point3D[] corners = devDept.Geometry.Utility.GetBoundingBoxCorners(boxMin, boxMax);
            // Starting values are the extreme doubles, so the first corner sets both results. For
            // example, corner distances of 1 through 5 give min 1 and max 5.
            minDistance = double.MaxValue;
            maxDistance = double.MinValue;
            foreach (Point3D corner in corners)
            {
                double distance = plane.DistanceTo(corner);
                if (distance > maxDistance)
                    maxDistance = distance;
                if (distance < minDistance)
                    minDistance = distance;
            }
        }

        /// <summary>
        /// The extrusion spans the body's full distance range from the region plane plus the
        /// margin, so the cut goes all the way through whatever the body's size.
        /// </summary>
        public bool ExtrudeRemoveThrough(Region reg, double angleInRadians)
        {
            GetPlaneDistanceRange(reg.Plane, out var h0, out var h1);
            double buffer = devDept.Geometry.Utility.ExtrusionMarginFactor * (h1 - h0);
            Interval extrInterval = new Interval(h0 - buffer, h1 + buffer);
            Brep tool = reg.ExtrudeAsBrep(extrInterval, angleInRadians, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Computes the full-depth interval and delegates to the interval overload of
        /// ExtrudeRemove, so no draft is applied.
        /// </summary>
        public bool ExtrudeRemoveThrough(Region reg)
        {
            GetPlaneDistanceRange(reg.Plane, out var h0, out var h1);
            double buffer = devDept.Geometry.Utility.ExtrusionMarginFactor * (h1 - h0);
            Interval extrInterval = new Interval(h0 - buffer, h1 + buffer);
            return ExtrudeRemove(reg, extrInterval);
        }

        public bool ExtrudeRemoveThrough(devDept.Geometry.ConstraintSolver.Sketch sketch, double angleInRadians)
        {
            // The distance range is measured from the sketch plane, and that one interval is used
            // for every region of the sketch.
            GetPlaneDistanceRange(sketch.SketchPlane, out var h0, out var h1);
            double buffer = devDept.Geometry.Utility.ExtrusionMarginFactor * (h1 - h0);
            Interval extrInterval = new Interval(h0 - buffer, h1 + buffer);
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(extrInterval, angleInRadians, mergeTolerance)).ToArray(), mergeTolerance, false);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemoveThrough(devDept.Geometry.ConstraintSolver.Sketch sketch)
        {
            // A through cut with zero draft.
            return ExtrudeRemoveThrough(sketch, 0d);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The overloads below fill in defaults and funnel into the two full forms: draft 0 and
            // the region's own plane as the pattern plane when they are not given.
            return ExtrudeRemovePattern(region, amount, 0d, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(region, amount, 0d, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(region, amount, 0d, patternPln, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(region, amount, 0d, patternPln, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, double angleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(region, amount, angleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, double angleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(region, amount, angleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, double angleInRadians, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // A scalar depth becomes an interval that starts at the plane: 5 gives [0, 5], -5
            // gives [-5, 0], and 0 gives [0, 0].
            Interval range = amount > 0d ? new Interval(0d, amount) : new Interval(amount, 0d);
            return ExtrudeRemovePattern(region, range, angleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, double angleInRadians, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The full linear pattern is built as one tool, so a single Difference removes every
            // copy; on a null result the body is unchanged.
            Brep tool = BuildLinearPatternBrep(region, amount, angleInRadians, patternPln, spacingX, numberX, spacingY, numberY, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Additive counterparts of the linear pattern overloads, with the same defaults: draft 0
        /// and the region's plane.
        /// </summary>
        public bool ExtrudeAddPattern(Region region, double amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(region, amount, 0d, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, Interval amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(region, amount, 0d, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, double amount, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(region, amount, 0d, patternPln, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, Interval amount, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(region, amount, 0d, patternPln, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, double amount, double draftAngleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(region, amount, draftAngleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, Interval amount, double draftAngleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(region, amount, draftAngleInRadians, region.Plane, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, double amount, double draftAngleInRadians, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // Same depth-to-interval conversion as in the removing overload.
            Interval range = amount > 0d ? new Interval(0d, amount) : new Interval(amount, 0d);
            return ExtrudeAddPattern(region, range, draftAngleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
        }

        public bool ExtrudeAddPattern(Region region, Interval amount, double draftAngleInRadians, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            Brep tool = BuildLinearPatternBrep(region, amount, draftAngleInRadians, patternPln, spacingX, numberX, spacingY, numberY, mergeTolerance);
            // Union instead of Difference. Only the first solid of the result replaces this body's
            // topology.
            Brep[] result = Union(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemovePattern(Region region, double amount, Point3D center, double angleInRadians, int number)
        {
            // Angular overloads default the rotation axis to the region plane's Z axis and the
            // draft to 0.
            return ExtrudeRemovePattern(region, amount, 0d, region.Plane.AxisZ, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(region, amount, 0d, region.Plane.AxisZ, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(region, amount, 0d, axis, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(region, amount, 0d, axis, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(region, amount, draftAngleInRadians, region.Plane.AxisZ, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(region, amount, draftAngleInRadians, region.Plane.AxisZ, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, double amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            // Converts a scalar depth to an interval starting at the plane, as the linear
            // overloads do.
            Interval range = amount > 0d ? new Interval(0d, amount) : new Interval(amount, 0d);
            return ExtrudeRemovePattern(region, range, draftAngleInRadians, axis, center, angleInRadians, number);
        }

        public bool ExtrudeRemovePattern(Region region, Interval amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            // The whole angular pattern becomes one tool. More than a full turn of copies throws
            // before any change is made to this body.
            Brep tool = BuildAngularPatternBrep(region, amount, draftAngleInRadians, axis, center, angleInRadians, number, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        public bool ExtrudeRemoveThroughPattern(Region region, double angleInRadians, devDept.Geometry.Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The pattern's extrusion depth comes from this body's extent relative to the region
            // plane, so each copy cuts through the whole body.
            Brep tool = BuildLinearPatternBrepOnPlane(region, angleInRadians, patternPln, spacingX, numberX, spacingY, numberY, mergeTolerance);
            Brep[] result = Difference(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

    }
}
