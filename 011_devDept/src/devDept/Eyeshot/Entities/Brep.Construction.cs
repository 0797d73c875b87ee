/*
 * Builds and maintains the topology of a boundary-representation solid: vertex, edge, face and
 * inner-face arrays, together with the cached data that depends on them. The public setters
 * replace one array, refresh selection and ownership data, and request regeneration. The
 * regeneration request also discards the cached convex hull. Loft and twisted-extrusion builders
 * first check their profiles and produce one surface per profile segment. BuildFromSurfaces then
 * turns those surfaces into numbered vertices, edges and four-edge face loops, plus optional
 * planar caps. CompactTopology finally drops null or degenerate items and renumbers what remains.
 * Other members match trim loops during face merging and answer tangency, trimming-error and
 * planar-region queries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Boundary representation.
    /// </summary>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the underlying edges array.
        /// </summary>
        public Edge[] Edges
        {
            get { return edgeItems; }

            set
            {
                // Replacing the array makes any stored edge selection and edge ownership refer to
                // indices that may no longer exist, so both are rebuilt here.
                edgeItems = value;

                EdgesSelectionInfo.Clear();

                // Ownership is computed after the new array is stored, because it reads edgeItems
                // together with the current faces.
                AssignEdgeOwnership();
                // Going through the overridden RegenMode setter also clears the cached convex
                // hull.
                RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Swaps in all four topology arrays at once, without clearing selection info or
        /// recomputing vertex parents or edge ownership. MergeFaces2 uses it to adopt the arrays of
        /// a freshly built result.
        /// </summary>
        private void SetTopology(Point3D[] vertices, Edge[] edges, Face[] faces, Face[][] inners)
        {
            _vertices = vertices;
            edgeItems = edges;
            faceArray = faces;
            this.inners = inners;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Gets or sets the underlying corners array.
        /// </summary>
        public override Point3D[] Vertices
        {
            get { return _vertices; }

            set
            {
                _vertices = value;

                // Vertex selection is stored by index, so it is cleared before the indices change
                // meaning.
                VerticesSelectionInfo.Clear();

                // Vertex parents are rebuilt before edge ownership, so ownership is computed on
                // the new vertex-to-parent links.
                RebuildVertexParents();
                AssignEdgeOwnership();
                RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Gets or sets the underlying faces array.
        /// </summary>
        public Face[] Faces
        {
            get { return faceArray; }

            set
            {
                faceArray = value;

                // Unlike the Vertices and Inners setters, this one does not rebuild vertex
                // parents; it only reassigns edge ownership.
                AssignEdgeOwnership();
                RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Gets or sets the underlying inners array.
        /// </summary>
        public Face[][] Inners
        {
            get { return inners; }

            set
            {
                inners = value;

                // Inner faces affect the vertex parent links, so those are rebuilt before edge
                // ownership, in the same order as the Vertices setter.
                RebuildVertexParents();
                AssignEdgeOwnership();
                RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Gets the convex hull of this object.
        /// </summary>
        protected Mesh ConvexHull
        {
            get { return convexHullMesh; }
        }

        /// <summary>
        /// Returns an array of the same length, cloning each face one by one. When cloneMeshes is
        /// true, each face's tessellation is copied along with it through CloneWithTessellation.
        /// </summary>
        private Face[] CloneFaces(Face[] faces, bool cloneMeshes)
        {
            Face[] res = new Face[faces.Length];

            for (int j = 0; j < faces.Length; j++)
                res[j] = cloneMeshes ? (Face)faces[j].CloneWithTessellation() : (Face)faces[j].Clone();

            return res;
        }

        /// <summary>
        /// Gets a copy of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public override object Clone()
        {
            // Passing false to the copy constructor means no tessellation is carried over.
            return new Brep(this, false);
        }

        /// <summary>
        /// Gets a copy of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public override object CloneWithTessellation()
        {
            // Tessellation is copied only when no full regeneration is pending. If RegenMode is
            // RegenAndCompile, the existing mesh is about to be rebuilt anyway, so it is not
            // copied.
            return new Brep(this, RegenMode != regenType.RegenAndCompile);
        }

        private protected override void CopyFromEntity(Entity entity)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the maximum trimming error among all the faces.
        /// </summary>
        /// <returns>The maximum trimming error.</returns>
        public double GetError()
        {
            // Starting at double.MinValue lets the first face always win the comparison. A Brep
            // with no faces therefore returns double.MinValue.
            double maxError = double.MinValue;

            foreach (Face face in Faces)
            {
                // Each face measures its trimming error against this Brep's shared edge array.
                double error = face.GetError(edgeItems);

                if (error > maxError)
                    maxError = error;
            }

            return maxError;
        }

        /// <summary>
        /// Array.Resize keeps the leading edges and either drops the trailing ones or pads with
        /// nulls. It triggers no ownership update and no regeneration.
        /// </summary>
        internal void ResizeEdges(int size)
        {
            Array.Resize(ref edgeItems, size);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Builds a Brep using planar/ruled surfaces.
        /// </summary>
        /// <param name="curveList">Curves to loft through.</param>
        /// <param name="degree">Degree of U (lengthwise) surface curves in the Surfaces (i.e. 2nd dimension in UVWSurface.controlPoints).</param>
        /// <param name="splitAtCorners">Specifies whether to split sharp corners or not.</param>
        /// <param name="endCaps">Specifies whether to close the profiles or not.</param>
        /// <param name="speedChange">If true, loft tries to align start points, otherwise it aligns start and end points.</param>
        /// <param name="tolerance">Tolerance value.</param>
        /// <returns>The lofted Brep.</returns>
        public static Brep Loft(IList<ICurve> curveList, int degree, bool splitAtCorners = true, bool endCaps = true, bool speedChange = false, double tolerance = 0d)
        {
            // A tolerance of zero means the default, 1e-3, which is later stored as
            // RebuildTolerance.
            if (tolerance == 0d)
                tolerance = 1e-3;

            Utility.ClampLoftDegree(curveList.Count, ref degree);

            // A Point at the start makes the loft begin from an apex, so closedness is read from
            // the second entry instead.
            bool isPointFirst = curveList[0] is Point;
            bool isClosed = isPointFirst ? curveList[1].IsClosed : curveList[0].IsClosed;
            bool isPointLast = curveList[curveList.Count - 1] is Point;
            int curveIndex;

            // End caps are planar faces bounded by the profile, so they require closed profiles.
            if (!isClosed && endCaps)
                throw new EyeshotException(StringResources.GetString(923178465));

            // Points are allowed only as the first or last entry. Every other entry must share the
            // closedness of the first real profile.
            for (curveIndex = 0; curveIndex < curveList.Count; curveIndex++)
            {
                if (curveIndex != 0 && curveIndex != curveList.Count - 1)
                {
                    if (curveList[curveIndex] is Point)
                        throw new EyeshotException(StringResources.GetString(923178388));
                }

                if (curveList[curveIndex].IsClosed != isClosed)
                {
                    // Allowed exception: a start and/or end point is treated as closed point.
                    if (curveIndex == 0 || curveIndex == curveList.Count - 1)
                    {
                        if (curveList[curveIndex] is Point)
                            continue;
                    }

                    throw new EyeshotException(StringResources.GetString(923178302));
                }
            }

            bool flip = false;

            // Surface.Loft yields one surface per profile segment. N is therefore the number of
            // side faces and the size of each section loop.
            Surface[] surfaces = Surface.Loft(curveList, degree, splitAtCorners, speedChange);
            int N = surfaces.Length;

            var orientedEdgesOfCaps = new OrientedEdge[2][];

            ICurve startCurve = null;
            Plane start = null, end = null;

            if (endCaps)
            {
                orientedEdgesOfCaps[0] = new OrientedEdge[N];
                orientedEdgesOfCaps[1] = new OrientedEdge[N];

                // The planarity tolerance scales with the size of the curve. For example, a
                // control box diagonal of 100 gives a tolerance of 1e-7.
                var lenCrv = curveList[0].GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;
                var lenCrv2 = curveList[curveList.Count - 1].GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;

                if (!curveList[0].IsPlanar(lenCrv, out start) || !curveList[curveList.Count - 1].IsPlanar(lenCrv2, out end))
                    throw new EyeshotException(StringResources.GetString(923178237));

                // The start edge of the first surface is compared with the normal of the start
                // plane. When their dot product is at least 1e-6, the face and cap senses are
                // inverted.
                startCurve = surfaces[0].IsocurveU(surfaces[0].DomainV.Low);

                if (!(Vector3D.Dot(start.AxisZ, startCurve.StartTangent) < 1.0e-6))
                    flip = true;
            }

            var brep = BuildFromSurfaces(surfaces, start, end, orientedEdgesOfCaps, endCaps, isClosed, flip, isPointFirst, isPointLast);
            // This overrides the 0.001 tolerance that BuildFromSurfaces passes to the Brep
            // constructor.
            brep.RebuildTolerance = tolerance;
            return brep;
        }

        /// <summary>
        /// Generates the solid obtained extruding a curve along a direction while rotating it about an axis by a specified angle.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="direction">Extrusion and rotation axis direction.</param>
        /// <param name="center">Rotation axis origin.</param>
        /// <param name="angle">Rotation angle (spans from 0 to 2 PI).</param>
        /// <param name="tol">Tolerance.</param>
        /// <param name="endCaps">Specifies whether to close the ends or not.</param>
        /// <returns>The resulting Brep.</returns>
        public static Brep ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, double tol, bool endCaps = true)
        {
            // Computes the number of sections using input tolerance.
            int numberOfSections = Surface.RevolveSectionCount(curve.GetNurbsForm(), center, angle, tol);

            // The input tolerance is used both to count sections and as the rebuild tolerance of
            // the result.
            return ExtrudeWithTwist(curve, direction, center, angle, numberOfSections, endCaps, tol);
        }

        /// <summary>
        /// Generates the solid obtained extruding a curve along a direction while rotating it about an axis by a specified angle.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="direction">Extrusion and rotation axis direction.</param>
        /// <param name="center">Rotation axis origin.</param>
        /// <param name="angle">Rotation angle (spans from 0 to 2 PI).</param>
        /// <param name="numberOfSections">Number of rotated surface approximated sections.</param>
        /// <param name="endCaps">Specifies whether to close the ends or not.</param>        
        /// <param name="rebuildTol">Rebuild tolerance assigned to the result when greater than zero.</param>        
        /// <returns>The resulting Brep.</returns>
        public static Brep ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, int numberOfSections, bool endCaps = true, double rebuildTol = 0d)
        {
            if (rebuildTol == 0d)
                rebuildTol = 0d;

            // A single point cannot be extruded into side faces, so it is rejected.
            if (curve is Point)
                throw new EyeshotException(StringResources.GetString(923178169));

            bool isClosed = curve.IsClosed;
            bool flip = false;

            if (!isClosed && endCaps)
                throw new EyeshotException(StringResources.GetString(923178465));

            Surface[] surfaces = Surface.ExtrudeWithTwist(curve, direction, center, angle, numberOfSections);

            // BuildFromSurfaces takes section edges from the U-domain ends and lateral edges from
            // the V-domain ends. Each surface's parameter directions are swapped before being
            // handed to it.
            foreach (Surface surface in surfaces)
                surface.SwapUV();

            int count = surfaces.Length;
            var orientedEdgesOfCaps = new OrientedEdge[2][];

            ICurve startCurve = null;
            Plane start = null, end = null;
            Plane first = null;

            if (endCaps)
            {
                orientedEdgesOfCaps[0] = new OrientedEdge[count];
                orientedEdgesOfCaps[1] = new OrientedEdge[count];

                // Uses the same size-relative planarity tolerance as Loft: the control box
                // diagonal times 1e-9.
                var lenCrv = curve.GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;

                if (!curve.IsPlanar(lenCrv, out start))
                    throw new EyeshotException(StringResources.GetString(923178237));

                // The end cap plane is the start plane moved by the same translation and twist as
                // the profile, so it lies where the far profile ends.
                first = (Plane)start.Clone();
                first.Translate(direction);
                first.Rotate(angle, direction, center);

                startCurve = surfaces[0].IsocurveU(surfaces[0].DomainV.Low);

                if (!(Vector3D.Dot(start.AxisZ, startCurve.StartTangent) < 1.0e-6))
                    flip = true;
            }

            var brep = BuildFromSurfaces(surfaces, start, first, orientedEdgesOfCaps, endCaps, isClosed, flip, false, false);
            // Only positive values are stored. Otherwise the result keeps the 0.001 set by
            // BuildFromSurfaces.
            if(rebuildTol > 0)
                brep.RebuildTolerance = rebuildTol;
            return brep;
        }

        #region CommonUsedCreation

        /// <summary>
        /// Decides whether two faces are bounded by the same set of curves, allowing either
        /// direction. Along the way, it records in crvIndex a map from each face2 edge index to the
        /// matching face1 edge index. It returns true only when the curve counts are equal and
        /// every face2 curve is consumed by a match.
        /// </summary>
        private static bool MatchTrimLoops(Face face1, Face face2, Edge[] brep1Edges, Edge[] brep2Edges, ref Dictionary<int, int> crvIndex)
        {
            List<ICurve> curves1 = new List<ICurve>();
            foreach (ICurve loop in face1.GetOrientedTrimLoops(brep1Edges, true))
            {
                foreach (ICurve crv in loop.GetIndividualCurves())
                {
                    curves1.Add((ICurve)crv.Clone());
                }
            }

            List<ICurve> curves2 = new List<ICurve>();
            foreach (ICurve loop in face2.GetOrientedTrimLoops(brep2Edges, true))
            {
                foreach (ICurve crv in loop.GetIndividualCurves())
                {
                    curves2.Add((ICurve)crv.Clone());
                }
            }
            // Different curve counts can never pair one to one, so the search is skipped.
            if (curves1.Count != curves2.Count)
            {
                return false;
            }
            for (int i = 0; i < curves1.Count; i++)
            {
                ICurve crv1 = curves1[i];

                for (int j = 0; j < curves2.Count; j++)
                {
                    ICurve crv2 = curves2[j];
                    // Each face1 curve takes the first remaining face2 curve that is equal or
                    // reversed.
                    if (Utility.AreCurvesEqualsOrOpposite(crv1, crv2, true, false))
                    {
                        // If an edge index is already mapped, for example from an earlier face
                        // pair, the first mapping is kept.
                        if (!crvIndex.ContainsKey(crv2.EdgeIndex))
                            crvIndex.Add(crv2.EdgeIndex, crv1.EdgeIndex);

                        // Removing the matched curve ensures no face2 curve can satisfy two face1
                        // curves.
                        curves2.RemoveAt(j);
                        break;
                    }
                }
            }
            if (curves2.Count == 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Merges brep2 into this Brep across coincident face pairs. intersFace1 and intersFace2
        /// are parallel arrays, and -1 marks an unused slot. Face and edge correspondences from
        /// every pair build up in shared dictionaries. BuildBooleanResult then uses them to build
        /// one combined topology, which replaces this Brep's arrays.
        /// </summary>
        internal void MergeFaces2(int[] intersFace1, Brep brep2, int[] intersFace2, int[] resultsR1, bool flip)
        {
            Dictionary<int, int> brep2Tobrep1Ed = new Dictionary<int, int>();

            Dictionary<int, int> edgeMatchesCurve = new Dictionary<int, int>();

            Dictionary<int, int> brep2ToBrep1 = new Dictionary<int, int>();
            for (int i = 0; i < intersFace1.Length; i++)
            {
                if (intersFace1[i] != -1)
                {
                    Face f1 = Faces[intersFace1[i]];
                    Face f2 = brep2.Faces[intersFace2[i]];

                    // This flips the sense of the first loop of brep2's face in place, so brep2
                    // itself is changed.
                    if (flip)
                        f2.Loops[0].Sense = !f2.Loops[0].Sense;

                    // Dictionary.Add throws if the same brep2 face index appears twice among the
                    // used pairs.
                    brep2ToBrep1.Add(intersFace2[i], intersFace1[i]);
                    // Every paired face must have matching trim curves, or the merge is aborted
                    // with an exception.
                    if (!MatchTrimLoops(f1, f2, Edges, brep2.Edges, ref edgeMatchesCurve))
                        throw new EyeshotException(StringResources.GetString(923178093));

                    MapEdgeEndpoints(this, brep2, f2, edgeMatchesCurve, brep2Tobrep1Ed);
                }
            }


            // Only the first entries of intersFace1 and resultsR1 are passed on, so both arrays
            // must contain at least one element.
            Brep result = BuildBooleanResult(this, brep2, flip, brep2ToBrep1, brep2Tobrep1Ed, edgeMatchesCurve, intersFace1[0], resultsR1[0], false);
            // SetTopology replaces the arrays without recomputing selection or ownership data.
            SetTopology(result.Vertices, result.Edges, result.Faces, result.Inners);
        }

        /// <summary>
        /// Inverts flip at most once, based on how the generatrix of a spherical or cylindrical
        /// surface is oriented against the analytic surface it is compared with.
        /// </summary>
        internal static void ToggleOrientationIfReversed(Surface srfs, AnalyticSurf surface, ref bool flip)
        {
            SphericalSurface s = srfs as SphericalSurface;
            // The spherical check is skipped when the analytic surface is a RevolvedSurf. It
            // toggles only when the generatrix is an Arc whose plane normal opposes the sphere's
            // plane normal.
            if (s != null && !(surface is RevolvedSurf))
            {
                if (s.Generatrix is Arc && Vector3D.AreOpposite(((Arc)s.Generatrix).Plane.AxisZ, s.Plane.AxisZ))
                {
                    flip = !flip;
                }
            }
            else
            {
                CylindricalSurface s1 = srfs as CylindricalSurface;
                if (s1 != null)
                {
                    // In the cylindrical case, the generatrix is cast to Line and the analytic
                    // surface to PlanarSurf. The flip toggles when the line opposes the plane's X
                    // axis, or else when the line is more than 90 degrees from the plane normal.
                    if (Vector3D.AreOpposite(((Line)s1.Generatrix).StartTangent, ((PlanarSurf)surface).Plane.AxisX))
                    {
                        flip = !flip;
                    }
                    else if (Vector3D.AngleBetween(s1.Generatrix.StartTangent, ((PlanarSurf)surface).Plane.AxisZ) > Math.PI / 2)
                    {
                        flip = !flip;
                    }
                }
            }
        }


        #endregion

        #region LoftingMethods

        /// <summary>
        /// Turns N side surfaces into Brep topology. Edges are laid out as start section edges in
        /// [0, N), end section edges in [N, 2N), and lateral edges from 2N on; an open profile adds
        /// one closing lateral edge at the end. Vertices are laid out as the start section followed
        /// by the end section. Missing pieces are left null or marked -1, and CompactTopology
        /// removes them afterwards.
        /// </summary>
        private static Brep BuildFromSurfaces(Surface[] surfaces, Plane start, Plane end, OrientedEdge[][] orientedEdgesOfCaps, bool endCaps, bool isClosed, bool flip, bool isPointFirst, bool isPointLast)
        {
            int i;

            var N = surfaces.Length;

            // Vertices on the start and on the end sections
            var numberOfStartVertices = isPointFirst ? 1 : N + (isClosed ? 0 : 1);
            // A point end contributes a single vertex. Otherwise a closed section has N vertices
            // and an open one N + 1.
            var numberOfEndVertices = isPointLast ? 1 : N + (isClosed ? 0 : 1);

            // Integer division keeps numberOfEdges / 3 equal to N and numberOfEdges * 2 / 3 equal
            // to 2N even with the extra open edge. For example, N = 3 open gives 10 edges, with
            // blocks starting at 3 and 6, and the closing edge at 9.
            var numberOfEdges = N * 3 + (isClosed ? 0 : 1);
            var numberOfVertices = numberOfStartVertices + numberOfEndVertices;

            var vertices = new Point3D[numberOfVertices];
            var edges = new Edge[numberOfEdges];
            var loops = new OrientedEdge[N][];

            List<Face> faces = new List<Face>();

            ICurve vStart = null;
            ICurve vEnd = null;
            ICurve uStart = null;
            ICurve uEnd = null;

            Surface surface = null;

            for (i = 0; i < N; i++)
            {
                surface = surfaces[i];

                // vStart and vEnd run between the two sections, along the lateral sides of the
                // surface. uStart and uEnd are the surface's boundaries on the start and end
                // sections.
                vStart = surface.IsocurveU(surface.DomainV.Low);
                vEnd = surface.IsocurveU(surface.DomainV.High);

                uStart = surface.IsocurveV(surface.DomainU.Low);
                uEnd = surface.IsocurveV(surface.DomainU.High);

                int startOffset = numberOfStartVertices;

                // With a point end, only the first pass writes the single apex vertex.
                if (!isPointFirst || i == 0)
                    vertices[i] = new Vertex(vStart.StartPoint.X, vStart.StartPoint.Y, vStart.StartPoint.Z);

                if (!isPointLast || i == 0)
                    vertices[i + startOffset] = new Vertex(vStart.EndPoint.X, vStart.EndPoint.Y, vStart.EndPoint.Z);

                const double edgeLengthThreshold = 1e-12;

                // Points used to create edges, defaulting to the single vertex for point first or last.
                int pie = isPointFirst ? 0 : i;
                // pie and pin are this surface's vertices on the start and end sections. They
                // collapse to the apex index when that end is a point.
                int pin = isPointLast ? startOffset : i + startOffset;

                // Next vertices on the start and end sections.
                int p1 = (i + 1) % Math.Max(N, startOffset);
                // p1 and p2 are the next vertices along each section, wrapping on closed sections.
                // For example, N = 4 closed at i = 3 gives p1 = 0 and p2 = 4. An open section has
                // N + 1 vertices, so p1 reaches N without wrapping.
                int p2 = (i + 1) % numberOfEndVertices + startOffset;

                // Start and end edges for each surface (V curves)
                edges[i] = !isPointFirst ? new Edge(uStart, pie, p1) : null;
                // No section edge is built at a point end, since that boundary collapses to the
                // apex.
                edges[i + numberOfEdges / 3] = !isPointLast ? new Edge(uEnd, pin, p2) : null;

                // Edges between consecutive isopoints (U curves)
                edges[i + numberOfEdges * 2 / 3] = vStart.Length() > edgeLengthThreshold ? new Edge(vStart, pie, pin) : null;

                // Each loop is end section edge (forward), next lateral edge (reversed), start
                // section edge (reversed), this lateral edge (forward). Absent edges are marked
                // -1.
                loops[i] = new OrientedEdge[4];

                var numberOfEdgesDivThree = i;

                loops[i][2] = new OrientedEdge(edges[numberOfEdgesDivThree] != null ? numberOfEdgesDivThree : -1, false);

                numberOfEdgesDivThree = p1 + numberOfEdges * 2 / 3;
                // The next lateral edge may not exist yet, so its presence is judged by the length
                // of vEnd rather than by a null check.
                loops[i][1] = new OrientedEdge(vEnd.Length() > edgeLengthThreshold ? numberOfEdgesDivThree : -1, false);

                numberOfEdgesDivThree = i + numberOfEdges / 3;
                loops[i][0] = new OrientedEdge(edges[numberOfEdgesDivThree] != null ? numberOfEdgesDivThree : -1, true);

                numberOfEdgesDivThree = i + numberOfEdges * 2 / 3;
                loops[i][3] = new OrientedEdge(edges[numberOfEdgesDivThree] != null ? numberOfEdgesDivThree : -1, true);

                if (endCaps)
                {
                    // Trim curves for caps. First V-Isocurve, last V-Isocurve
                    orientedEdgesOfCaps[0][i] = new OrientedEdge(i, true);
                    // The start cap is bounded by every start section edge, and the end cap by
                    // every end section edge.
                    orientedEdgesOfCaps[1][i] = new OrientedEdge(i + numberOfEdges / 3, true);
                }

                // The trailing i is passed as the surface index, so each face's surface is
                // numbered by its position in the loft.
                AnalyticSurf surf = new NurbsSurf(surface.DegreeU, surface.KnotVectorU, surface.DegreeV, surface.KnotVectorV, surface.ControlPoints, i);
                // Side faces and their loops take the sense !flip, so Loft's tangent test decides
                // their orientation.
                faces.Add(new Face(surf, new Loop(loops[i], !flip), !flip, default(Color?), (string)null));
            }

            if (!isClosed) 
            {
                // On an open section, this fills the extra last vertex of each section from the
                // far boundary of the final surface. The final lateral edge then connects these
                // two vertices.
                vertices[vertices.Length / 2 - 1] = new Vertex(vEnd.StartPoint.X, vEnd.StartPoint.Y, vEnd.StartPoint.Z);
                vertices[vertices.Length - 1] = new Vertex(vEnd.EndPoint.X, vEnd.EndPoint.Y, vEnd.EndPoint.Z);

                vEnd = surface.IsocurveU(surface.DomainV.High);
                edges[edges.Length - 1] = new Edge(vEnd, vertices.Length / 2 - 1, vertices.Length - 1);
            }

            if (endCaps)
            {
                //make the cap faces
                if (!isPointFirst)
                {
                    // The end cap below gets the opposite sense to the start cap, because both
                    // planes come from the profile curves rather than from the solid's sides.
                    var startCapsFace = new PlanarSurf(start.Origin, start.AxisZ, start.AxisX, 0);
                    faces.Add(new Face(startCapsFace, new Loop(orientedEdgesOfCaps[0], !flip), !flip, default(Color?), (string)null));
                }

                if (!isPointLast)
                {
                    var endCapsFace = new PlanarSurf(end.Origin, end.AxisZ, end.AxisX, 0);
                    faces.Add(new Face(endCapsFace, new Loop(orientedEdgesOfCaps[1], flip), flip, default(Color?), (string)null));
                }
            }

            Face[] resultFaces = faces.ToArray();

            // The first numberOfStartVertices vertices and N edges are the shift amounts used for
            // removed items. Only the end cap loop is renumbered here.
            CompactTopology(numberOfStartVertices, numberOfEdges / 3, 0, 0, ref vertices, ref edges, ref loops, ref resultFaces, ref orientedEdgesOfCaps[1]);

            // Inner faces are null and the tolerance is 0.001; Loft and ExtrudeWithTwist may
            // overwrite the tolerance.
            return new Brep(vertices, edges, resultFaces, null, 0.001);
        }

        /// <summary>
        /// Appends a start cap with sense flip and an end cap with the opposite sense, in that
        /// order.
        /// </summary>
        private static void AddPlanarCapFaces(List<Face> faces, PlanarSurf startCapsFace, PlanarSurf endCapsFace, Loop[] startLoops, Loop[] endLoops, bool flip)
        {
            Face face1 = new Face(startCapsFace, startLoops, flip, default(Color?), (string)null);
            Face face2 = new Face(endCapsFace, endLoops, !flip, default(Color?), (string)null);

            faces.Add(face1);
            faces.Add(face2);
        }

        /// <summary>
        /// Builds the prism of a profile translated by a vector. Each profile segment gives one
        /// TabulatedSurf face with a four-edge loop. The bottom and top section boundaries are
        /// returned as two loops with opposite senses. index offsets vertex indices and surface
        /// numbers, while loopOffset offsets edge indices in the loops.
        /// </summary>
        private static void BuildExtrudedSurfaces(ICurve curve, Vector3D translationVector, int index, int loopOffset, bool flip, out Point3D[] vertices,
                                        out Edge[] edges,
                                        out Face[] faces,
                                        out Loop outer,
                                        out Loop inner)
        {
            int i, k;

            ICurve[] explodedCurves;
            UtilityEx.FlattenToCurves(curve, 0d, false, out explodedCurves, false);

            int arrayLength = explodedCurves.Length;
            int vectorSize;

            // A closed profile of n segments has n vertices per section and 3n edges.
            if (curve.IsClosed)
            {
                vectorSize = explodedCurves.Length;

                vertices = new Vertex[vectorSize * 2];

                edges = new Edge[vectorSize * 3];

                faces = new Face[vectorSize];
            }
            else
            {
                // An open profile has one more vertex per section and one extra closing vertical
                // edge. For example, 3 segments give 4 vertices per section, 10 edges and 3 faces.
                vectorSize = explodedCurves.Length + 1;

                vertices = new Vertex[vectorSize * 2];

                edges = new Edge[vectorSize * 3 - 2];

                faces = new Face[vectorSize - 1];
            }


            for (i = 0; i < vectorSize; i++)
            {
                Point3D point;

                // Each vertex is the start of its segment. The extra vertex of an open profile is
                // the end of the last segment.
                if (curve.IsClosed || (i < vectorSize - 1))
                {
                    point = (Point3D)explodedCurves[i].StartPoint.Clone();
                }
                else
                {
                    point = (Point3D)explodedCurves[i - 1].EndPoint.Clone();
                }

                vertices[i] = new Vertex(point.X, point.Y, point.Z);

                // The point is a clone, so translating it for the top section leaves the profile
                // segment unchanged.
                point.TransformBy(new Translation(translationVector));

                vertices[vectorSize + i] = new Vertex(point.X, point.Y, point.Z);
            }

            int plusOne;
            Entity translatedCurve;
            for (k = 0; k < arrayLength; k++)
            {
                // On a closed profile, the last segment wraps back to vertex 0; on an open one, it
                // ends at the extra vertex.
                plusOne = (k + 1) % vectorSize;

                int offsetStart = index + vectorSize;

                //prof. edges at the intersection between the straight blade surfaces.
                translatedCurve = (Entity)explodedCurves[k].Clone();
                edges[k] = new Edge((ICurve)translatedCurve.Clone(), k + index, index + plusOne);

                translatedCurve.TransformBy(new Translation(translationVector));
                // The same clone is translated in place after the bottom edge got its own copy, so
                // each edge keeps a separate curve.
                edges[arrayLength + k] = new Edge((ICurve)translatedCurve.Clone(), offsetStart + k, offsetStart + plusOne);

                // Vertical edges join bottom vertex k to top vertex k, forming the sides shared by
                // adjacent faces.
                edges[arrayLength * 2 + k] = new Edge(new Line((Point3D)vertices[k].Clone(), (Point3D)vertices[k + vectorSize].Clone()), index + k, offsetStart + k);
            }

            if (!curve.IsClosed)
            {
                // The open profile's last vertical edge sits in the final slot, beyond the 3n
                // block.
                edges[edges.Length - 1] = new Edge(new Line((Point3D)vertices[vectorSize - 1].Clone(), (Point3D)vertices[vectorSize * 2 - 1].Clone()), index + vectorSize - 1, index + vectorSize * 2 - 1);
            }

            OrientedEdge[][] oEdges = new OrientedEdge[arrayLength][];

            var outerBoundary = new OrientedEdge[arrayLength];
            var innerBoundary = new OrientedEdge[arrayLength];

            for (i = 0; i < arrayLength; i++)
            {
                oEdges[i] = new OrientedEdge[4];

                oEdges[i][0] = new OrientedEdge(loopOffset + i, true);
                // The next vertical edge is found with the same wrap as plusOne. On an open
                // profile, the last face therefore reaches the closing vertical edge.
                oEdges[i][1] = new OrientedEdge(loopOffset + arrayLength * 2 + ((i + 1) % vectorSize), true);
                oEdges[i][2] = new OrientedEdge(loopOffset + arrayLength + i, false);
                oEdges[i][3] = new OrientedEdge(loopOffset + arrayLength * 2 + i, false);

                outerBoundary[i] = new OrientedEdge(loopOffset + i, true);
                innerBoundary[i] = new OrientedEdge(loopOffset + arrayLength + i, true);
            }

            //boundaries for the shared inner loop of all faces
            outer = new Loop(outerBoundary, flip);
            // The top boundary runs with the opposite sense to the bottom one.
            inner = new Loop(innerBoundary, !flip);

            var srfs = new TabulatedSurf[arrayLength];
            for (int j = 0; j < arrayLength; j++)
            {
                srfs[j] = new TabulatedSurf((ICurve)explodedCurves[j].Clone(), (Vector3D)translationVector.Clone(), index + j);

                if (explodedCurves[j] is Arc)
                {
                    double param;
                    // An arc spanning a full turn is replaced by its circle, so the tabulated
                    // surface is built on a closed curve.
                    var c = Utility.FullArcAsCircle((Arc)explodedCurves[j], out param);
                    if (c != null)
                        srfs[j] = new TabulatedSurf((ICurve)c, (Vector3D)translationVector.Clone(), index + j);

                }

                faces[j] = new Face(srfs[j], new[] { new Loop(oEdges[j], !flip) }, !flip, default(Color?), (string)null);
            }
        }

        #endregion
        #region ContructionMethods

        /// <summary>
        /// Packs vertices and edges by dropping null entries and edges whose start index is -1, and
        /// maps old indices to new ones. It then rewrites each face loop, and optionally a cap
        /// loop, through that map. Faces left with exactly two Line edges are discarded, and faces
        /// beyond the loops array are kept as they are.
        /// </summary>
        private static void CompactTopology(int vertexShift, int edgeShift, int vertexOffset, int edgeOffset, ref Point3D[] vertices, ref Edge[] edges, ref OrientedEdge[][] loops, ref Face[] faces, ref OrientedEdge[] capLoop)
        {
            int i;

            //reindex vertex start end points
            int[] vertexPos = new int[vertices.Length];

            //reindex the edge index on each loop
            int[] edgePos = new int[edges.Length];

            List<Edge> resultEdges = new List<Edge>(edges.Length);
            List<Point3D> resultVertices = new List<Point3D>(vertices.Length);
            List<Face> resultFaces = new List<Face>(faces.Length);
            List<OrientedEdge[]> resultLoops = new List<OrientedEdge[]>(loops.Length);

            //remove unused vertices
            for (i = 0; i < vertices.Length; i++)
            {
                // Kept vertices take consecutive new positions. Removed ones are mapped back by
                // vertexShift; for example, a null at 5 with shift 4 maps to 1.
                if (vertices[i] != null)
                {
                    resultVertices.Add(vertices[i]);
                    vertexPos[i] = vertexOffset + resultVertices.Count - 1;
                }
                else
                    vertexPos[i] = vertexOffset + i - vertexShift;
            }

            //recalc edge positions, for the current level
            for (i = 0; i < edges.Length; i++)
            {
                if (edges[i] != null)
                {
                    // Only kept edges get their endpoint indices rewritten. Null edges leave
                    // edgePos at 0, but any loop entry pointing at them is already -1.
                    if (edges[i].StartPointIndex != -1)
                    {
                        edges[i].StartPointIndex = vertexPos[edges[i].StartPointIndex - vertexOffset];
                        edges[i].EndPointIndex = vertexPos[edges[i].EndPointIndex - vertexOffset];

                        resultEdges.Add(edges[i]);

                        edgePos[i] = edgeOffset + resultEdges.Count - 1;
                    }
                    else
                        edgePos[i] = edgeOffset + i - edgeShift;
                }
            }

            // Loop i belongs to face i. Entries marked -1 are skipped, and the others are
            // renumbered in their original order.
            for (i = 0; i < loops.Length; i++)
            {
                List<OrientedEdge> loops0 = new List<OrientedEdge>();
                if (loops[i][0].CurveIndex != -1)
                {
                    OrientedEdge l = new OrientedEdge(edgePos[loops[i][0].CurveIndex - edgeOffset], loops[i][0].Sense);
                    loops0.Add(l);
                }
                if (loops[i].Length > 1 && loops[i][1].CurveIndex != -1)
                {

                    OrientedEdge l = new OrientedEdge(edgePos[loops[i][1].CurveIndex - edgeOffset], loops[i][1].Sense);
                    loops0.Add(l);
                }
                if (loops[i].Length > 2 && loops[i][2].CurveIndex != -1)
                {
                    OrientedEdge l = new OrientedEdge(edgePos[loops[i][2].CurveIndex - edgeOffset], loops[i][2].Sense);
                    loops0.Add(l);
                }
                if (loops[i].Length > 3 && loops[i][3].CurveIndex != -1)
                {
                    OrientedEdge l = new OrientedEdge(edgePos[loops[i][3].CurveIndex - edgeOffset], loops[i][3].Sense);
                    loops0.Add(l);
                }
                if (capLoop != null)
                {
                    // The cap loop is renumbered in step with the side loops, so it needs at least
                    // as many entries as there are loops.
                    capLoop[i].CurveIndex = edgePos[capLoop[i].CurveIndex - edgeOffset];
                }

                // Exactly two remaining edges that are both Lines cannot enclose an area, so that
                // face and its loop are omitted. Every other case is kept.
                if (loops0.Count >= 3 || loops0.Count < 2 || !(resultEdges[loops0[0].CurveIndex].Curve is Line) || !(resultEdges[loops0[1].CurveIndex].Curve is Line))
                {
                    resultLoops.Add(loops0.ToArray());
                    // The rebuilt loop keeps the sense of the face's first original loop.
                    faces[i].Loops = new Loop[] { new Loop(loops0.ToArray(), faces[i].Loops[0].Sense) };

                    resultFaces.Add(faces[i]);
                }
            }

            // Add the remaining faces (caps)
            for (; i < faces.Length; i++)
            {
                // Faces past the loop count are the caps appended last by BuildFromSurfaces; they
                // are kept unchanged.
                resultFaces.Add(faces[i]);
            }

            vertices = resultVertices.ToArray();
            edges = resultEdges.ToArray();
            loops = resultLoops.ToArray();
            faces = resultFaces.ToArray();
        }

        #endregion
        #endregion

        #region Misc

        /// <summary>
        /// Builds the hull once and caches it. Any RegenAndCompile request clears the cache, so the
        /// next call rebuilds it.
        /// </summary>
        internal virtual void ComputeConvexHull()
        {
            if (convexHullMesh == null)
            {
                Point3D baricenter = new Point3D();
                List<Point3D> candidatePoints;
                int i;
                int nSrf = 0;

                #region Compute bounding sphere center as an approximation of object bary-center

                candidatePoints = new List<Point3D>(_vertices.Length);
                foreach (Face face in Faces)
                {

                    // Every face must have parametric surfaces, because the hull is built from
                    // their control points.
                    if (face.Parametric == null)
                        throw new EyeshotException(StringResources.GetString(923178036));

                    foreach (Surface srf in face.Parametric)
                    {
                        if (srf.controlHull == null)
                            srf.BuildControlHull();

                        // The centers of all surface control hulls are averaged into an
                        // approximate center, and all control points become hull candidates.
                        Point3D[] points = srf.controlHull.PointsAndBox(out var center, out _, out _);
                        baricenter += center;
                        ++nSrf;
                        candidatePoints.AddRange(points);
                    }
                }

                #endregion

                baricenter /= nSrf;

                for (i = 0; i < candidatePoints.Count; ++i)
                {
                    Vector3D diagonal = new Vector3D(baricenter, candidatePoints[i]);

                    // Each candidate is pushed away from the center by a factor of 1 +
                    // mergeTolerance. For example, with 0.01, a point 10 units away moves to 10.1.
                    candidatePoints[i] = baricenter + diagonal * (1 + mergeTolerance);
                }

                convexHullMesh = UtilityEx.ConvexHull(candidatePoints, 0d, false, true);
            }
        }

        /// <summary>
        /// Gets whether the specified edge index represents a tangent edge between two surfaces.
        /// </summary>
        /// <param name="edgeIndex">Index on the Edges collection.</param>
        /// <returns>True if tangency exists, False otherwise.</returns>
        public bool IsTangent(int edgeIndex)
        {
            // Tangency is tested only at the midpoint of the edge curve's domain.
            return AreFacesTangentAt(faceArray, edgeItems[edgeIndex], edgeItems[edgeIndex].Curve.Domain.Mid);
        }

        /// <summary>
        /// Gets whether the specified edge index represents a tangent edge between two surfaces.
        /// </summary>
        /// <param name="t">Uniform parameter on edge.</param>
        /// <param name="edgeIndex">Index on the Edges collection.</param>
        /// <returns>True if tangency exists, False otherwise.</returns>
        public bool IsTangentAt(double t, int edgeIndex)
        {
            // t is passed straight to PointAt of the edge curve, so it is read in that curve's own
            // domain.
            return AreFacesTangentAt(faceArray, edgeItems[edgeIndex], t);
        }

        private static bool AreFacesTangentAt(Face[] faces, Edge edge, double t)
        {
            // The first two entries of the edge's Parents are used as indices into the faces
            // array.
            Face face1 = faces[edge.Parents[0]];
            Face face2 = faces[edge.Parents[1]];

            Point3D p1 = edge.Curve.PointAt(t);

            Vector3D normal = face1.Normal(p1);
            Vector3D normal2 = face2.Normal(p1);

            // The edge counts as tangent when both face normals at the sampled point coincide.
            return Vector3D.AreCoincident(normal, normal2);
        }

        public override regenType RegenMode
        {
            get => base.RegenMode;
            set
            {
                // A full regeneration changes the geometry the hull was built from, so the cached
                // hull is dropped.
                if (value == regenType.RegenAndCompile)
                    convexHullMesh = null;

                base.RegenMode = value;
            }
        }


        /// <summary>
        /// Gets the region bounded by the underlying planar face surface curves.
        /// Null if looked-up face has no planar surface.
        /// </summary>
        /// <param name="index">Index on the Faces collection.</param>
        /// <returns>The region, or null.</returns>
        public Region GetPlanarFaceRegion(int index)
        {
            Face face = faceArray[index];
            // Only faces whose surface is a PlanarSurf yield a region; all other faces return
            // null.
            PlanarSurf planarSurf = face.Surface as PlanarSurf;

            // The region is built from the face's trim loops, oriented with the shared edges,
            // together with the face's plane.
            if (planarSurf != null)
                return new Region(face.GetOrientedTrimLoops(edgeItems, true), planarSurf.Plane);

            return null;
        }

        #endregion
    }
}
