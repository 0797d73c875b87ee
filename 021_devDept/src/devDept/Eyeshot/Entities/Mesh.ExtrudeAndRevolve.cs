/*
 * Builds and reshapes triangle meshes by sweeping point sets: extrusion along a vector and
 * revolution around an axis. The sweeps work both on new meshes made from 2D profiles with
 * optional hole loops and on an existing open mesh, whose free edges become side walls. Each sweep
 * stores copies of a point set at successive levels with a fixed stride, so every vertex index is
 * level * stride + position, and AddQuadTriangles stitches each edge between two levels into two
 * triangles. Loops swept on their own are concatenated by CombineBuffers, which re-indexes their
 * triangles. The file also generates spheres and tori, merges and combines meshes, trims or slices
 * vertices by planes, and allocates triangle arrays typed by mesh nature.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
	public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
    {
        /// <summary>
        /// Builds a new mesh of type M whose surface is the side walls swept by the profile and by
        /// each hole loop along extrusionVector; no cap triangles are added here. The outer profile
        /// is swept straight into the entity's buffers. When holes is non-null, each hole is swept
        /// on its own and all loops are concatenated with no shared vertices, so the loops stay
        /// unconnected. An empty holes list still passes through CombineBuffers with only the outer
        /// buffer.
        /// </summary>
        static M CreateExtruded<T, M>(IList<T> profile, IList<IList<T>> holes, bool useXYplane, Plane plane, Vector3D extrusionVector, natureType meshNature, bool isNurbs)
            where T : Point2D
            where M : Mesh, new()
        {
            M entity = new M();
            entity.SetNature(meshNature, edgeStyleType.Sharp);
            entity.RegenMode = regenType.RegenAndCompile;

            // outer loop
            ExtrudeProfileSelect(useXYplane, plane, profile, extrusionVector, out entity.vertices, out entity._triangles, meshNature);

            if (holes != null)
            {
                // Slot 0 holds the outer loop's buffers, so hole i lands in slot i + 1, and
                // CombineBuffers keeps that order in the merged vertex array.
                Point3D[][] pnts = new Point3D[holes.Count + 1][];
                IndexTriangle[][] trims = new IndexTriangle[holes.Count + 1][];
                pnts[0] = entity.vertices;
                trims[0] = entity._triangles;
                for (int i = 0; i < holes.Count; i++)
                {
                    ExtrudeProfileSelect(useXYplane, plane, holes[i], extrusionVector, out pnts[i + 1], out trims[i + 1], meshNature);
                }
                // With zero common vertices the merge is plain concatenation: the triangle indices
                // of hole k are shifted by the total vertex count of the loops before it.
                CombineBuffers(0, pnts, trims, out entity.vertices, out entity._triangles);
            }

            return entity;
        }

        /// <summary>
        /// Chooses how profile points reach 3D. With useXYplane the list is reinterpreted as 3D
        /// points through an as-cast; otherwise the 2D points are first mapped onto plane.
        /// Closedness is tested on the profile as given, and ExtrudeProfile then leaves out the
        /// repeated last point of a closed profile.
        /// </summary>
        static void ExtrudeProfileSelect<T>(bool useXYplane, Plane plane, IList<T> profile, Vector3D extrusionVector, out Point3D[] vertices, out IndexTriangle[] triangles, natureType meshNature)
          where T : Point2D
        {
            if (useXYplane)
                ExtrudeProfile(profile as IList<Point3D>, extrusionVector, Utility.IsClosedProfile(profile), out vertices, out triangles, meshNature);
            else
                ExtrudeProjectedProfile(plane, (IList<Point2D>)profile, extrusionVector, Utility.IsClosedProfile(profile), out vertices, out triangles, meshNature);
        }

        /// <summary>
        /// Maps the 2D profile onto plane with Utility.GetPointsOnPlane and extrudes the resulting
        /// 3D points. isClosed comes from the caller because the check is made on the original 2D
        /// list.
        /// </summary>
        static void ExtrudeProjectedProfile(Plane plane, IList<Point2D> profile, Vector3D extrusionVector, bool isClosed, out Point3D[] vertices, out IndexTriangle[] triangles, natureType meshNature)
        {
            IList<Point3D> points = (IList<Point3D>)Utility.GetPointsOnPlane(plane, profile);

            ExtrudeProfile(points, extrusionVector, isClosed, out vertices, out triangles, meshNature);
        }

        /// <summary>Extrudes a Mesh along the extruding vector.</summary>
        /// <param name="amount">Vector defining the amount and direction of the mesh extrusion.</param>
        public void ExtrudePlanar(Vector3D amount)
        {
            // Only an open, non-lightweight mesh is extruded; a closed or lightweight mesh raises
            // an EyeshotException before anything changes.
            if (IsClosed)
                throw new EyeshotException(StringResolver.Lookup(965881045));

            if (LightWeight)
                throw new EyeshotException(StringResolver.Lookup(965880987));

            // The public overloads always ask for a reversed top copy of the faces and for
            // automatic orientation of the result.
            ExtrudeBy(amount, true, true);
        }

        /// <summary>Extrudes a Mesh along the extruding vector.</summary>
        /// <param name="dx">X component of the extruding vector.</param>
        /// <param name="dy">Y component of the extruding vector.</param>
        /// <param name="dz">Z component of the extruding vector.</param>
        public void ExtrudePlanar(double dx, double dy, double dz)
        {
            ExtrudePlanar(new Vector3D(dx, dy, dz));
        }

        internal void ExtrudeBy(double dx, double dy, double dz, bool useImprovedNormals, bool autoFlipNormals)
        {
            ExtrudeBy(new Vector3D(dx, dy, dz), useImprovedNormals, autoFlipNormals);
        }

        /// <summary>Extrudes a Mesh along the extruding vector.</summary>
        /// <param name="amount">Vector defining the amount and direction of the mesh extrusion.</param>
        /// <param name="useImprovedNormals">Sets whether or not to use improved normals.</param>
        internal void ExtrudeBy(Vector3D amount, bool useImprovedNormals, bool autoFlipNormals)
        {
            // vertsCount serves two purposes: it is the stride between the original vertices and
            // their moved copies, and it is the offset that turns a bottom index into its top
            // index.
            int vertsCount = vertices.Length;

            IndexTriangle t;

            // Each edge returned here becomes one wall quad, that is two triangles, joining the
            // edge to its moved copy.
            IndexLine[] il = GetFreeEdges(_triangles, true);

            int trFrom, i, j;
            int trimsCount = _triangles.Length;

            // extends Vertices
            int noTrims = useImprovedNormals ? 2 : 1;
            // The triangle count is the original faces, plus their reversed copies when
            // useImprovedNormals is set, plus two per free edge. Example: a quad of 2 triangles
            // with 4 free edges gives 2 * 2 + 4 * 2 = 12 triangles and 4 * 2 = 8 vertices.
            int triCount = trimsCount * noTrims + il.Length * 2;

            // After doubling, indices 0 to vertsCount - 1 stay the original points and vertsCount
            // to 2 * vertsCount - 1 hold the same points moved by amount, in the same order.
            Array.Resize(ref vertices, vertsCount * 2);
            for (j = vertsCount; j < vertsCount * 2; j++)
            {
                vertices[j] = UtilityEx.CreateMeshPoint(_meshNature, vertices[j - vertsCount].X + amount.X, vertices[j - vertsCount].Y + amount.Y, vertices[j - vertsCount].Z + amount.Z);
            }

            // extends Triangles array
            Array.Resize(ref _triangles, triCount);
            // New triangles are written after the existing ones, which keep their slots and
            // indices.
            trFrom = trimsCount;

            // Extrusion sides
            foreach (IndexLine l in il)
                AddQuadTriangles(this._triangles, _meshNature, l.V1, l.V2, 0, 1, vertsCount, ref trFrom);

            // The top cap copies each original triangle onto the moved vertices in the order V1,
            // V3, V2, which reverses its winding so the cap faces opposite to the bottom faces.
            // Without improved normals no cap is added, and the array was sized with no spare
            // slots for one.
            if (useImprovedNormals)
            {
                for (i = 0; i < trimsCount; i++)
                {
                    t = _triangles[i];
                    _triangles[trFrom++] = UtilityEx.InstantiateTriangle(_meshNature, ((IndexLine)t).V1 + vertsCount, t.V3 + vertsCount, ((IndexLine)t).V2 + vertsCount);
                }
            }

            // A single facing test against the extrusion direction decides whether every triangle
            // is flipped, so the bottom, walls and cap change orientation together.
            if (autoFlipNormals)
            {
                // decide if triangles are oriented with normals outside or inside.

                if (UtilityEx.IsFacingPlaneNormal(_triangles, vertices, amount))
                    FlipNormal();
            }

            // Cached normals and edges no longer match the new topology, so they are cleared for
            // regeneration. A Free edge style is turned into Sharp, and the entity is marked for
            // regen and compile.
            _normals = null;
            _edges = null;
            if (EdgeStyle == edgeStyleType.Free)
                _edgeStyle = edgeStyleType.Sharp;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Sweeps a polyline into side walls only: one ring of profile points at the start and one
        /// ring moved by extrusionVector, with stride noProfVertices between them. A closed profile
        /// repeats its first point at the end, so that duplicate is not stored and the last segment
        /// wraps to index 0 instead. Example: a closed square of 5 points gives 4 stored points, 8
        /// vertices and (5 - 1) * 2 = 8 triangles.
        /// </summary>
        internal static void ExtrudeProfile(IList<Point3D> profile, Vector3D extrusionVector, bool isClosedProfile, out Point3D[] vertices, out IndexTriangle[] triangles, natureType meshNature)
        {
            int noProfVertices = isClosedProfile ? profile.Count - 1 : profile.Count;
            vertices = new Point3D[noProfVertices * 2];
            int i, j;
            // extrusion begin polygon
            for (i = 0; i < noProfVertices; i++)
            {
                // The start ring takes the profile entries directly, while the end ring is created
                // through CreateMeshPoint for the mesh nature.
                vertices[i] = profile[i];
            }
            // extrusion ending polygon
            for (j = 0; j < noProfVertices; j++)
            {
                vertices[j + noProfVertices] = UtilityEx.CreateMeshPoint(meshNature, profile[j].X + extrusionVector.X, profile[j].Y + extrusionVector.Y, profile[j].Z + extrusionVector.Z);
            }

            // triangular side faces
            int trCount = 0;
            // There is one segment per consecutive pair of profile points and two triangles per
            // segment.
            int noSideFaces = (profile.Count - 1) * 2;
            triangles = new IndexTriangle[noSideFaces];
            int curLevel, nextLevel;
            for (j = 0; j < profile.Count - 1; j++)
            {
                // The modulo matters only for a closed profile. For the square above, j = 3 gives
                // curLevel 3 and nextLevel 0, which closes the loop. For an open profile j never
                // reaches the last point, so no wrap occurs.
                curLevel = j % noProfVertices;
                nextLevel = (curLevel + 1) % noProfVertices;

                // Levels are passed as 1 then 0. For curLevel 0 and nextLevel 1 with 4 points the
                // triangles are (4, 1, 5) and (4, 0, 1); swapping the two levels would reverse
                // their winding.
                AddQuadTriangles(triangles, meshNature, curLevel, nextLevel, 1, 0, noProfVertices, ref trCount);
            }
        }

        /// <summary>
        /// Concatenates several vertex/triangle buffers into one. The last commonVertices points of
        /// each buffer are treated as the same points as the first commonVertices of the next
        /// buffer, so they are stored once. The triangle indices of every buffer after the first
        /// are shifted in place, so the triangle objects passed in are changed and are shared with
        /// the result.
        /// </summary>
        static void CombineBuffers(int commonVertices, IList<IList<Point3D>> pnts, IList<IList<IndexTriangle>> trims, out Point3D[] vertices, out IndexTriangle[] triangles)
        {
            int vertexCount = pnts[0].Count;
            int j, k, l, m;
            int triCount = trims[0].Count;

            // The offset for buffer j is the running vertex count minus commonVertices, so its
            // first points land on the slots of the previous buffer's last points. Example:
            // buffers of 8 and 6 vertices with commonVertices 2 give an offset of 6 for the second
            // buffer and 8 - 2 + 6 = 12 vertices in all.
            for (j = 1; j < pnts.Count; j++)
            {
                vertexCount -= commonVertices;

                foreach (IndexTriangle t in trims[j])
                {
                    ((IndexLine)t).V1 = ((IndexLine)t).V1 + vertexCount;
                    ((IndexLine)t).V2 = ((IndexLine)t).V2 + vertexCount;
                    t.V3 = t.V3 + vertexCount;
                }

                vertexCount += pnts[j].Count;

                triCount += trims[j].Count;
            }

            vertices = new Point3D[vertexCount];
            triangles = new IndexTriangle[triCount];

            // triCount is reset here and from this point counts written vertices, while m counts
            // written triangles.
            triCount = 0;
            m = 0;
            for (j = 0; j < pnts.Count; j++)
            {
                // Each buffer contributes all but its last commonVertices points. In the example
                // this writes indices 0 to 5 from the first buffer and 6 to 9 from the second.
                for (k = 0; k < pnts[j].Count - commonVertices; k++)
                {
                    vertices[triCount++] = pnts[j][k];
                }
                for (l = 0; l < trims[j].Count; l++)
                {
                    triangles[m++] = trims[j][l];
                }
            }
            // The last buffer has no successor to supply its trailing shared points, so they are
            // appended here, filling indices 10 and 11 in the example. With commonVertices 0 this
            // loop does nothing.
            for (k = pnts[pnts.Count - 1].Count - commonVertices; k < pnts[pnts.Count - 1].Count; k++)
            {
                vertices[triCount++] = pnts[pnts.Count - 1][k];
            }
        }

        /// <summary>Revolves a Mesh around the extruding axis.</summary>
        /// <param name="startAngle">Revolution starting angle in degrees.</param>
        /// <param name="deltaAngle">Mesh revolution amount in degrees.</param>
        /// <param name="axis">Rotation axis.</param>
        /// <param name="center">Rotation center.</param>
        /// <param name="slices">Number of slices generating the revolution. The higher the number of slices the more accurate the mesh.</param>
        public void RevolvePlanar(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, natureType natureType)
        {   
            // Uses the same guards as ExtrudePlanar. The whole current vertex set is then revolved
            // as the profile, with a reversed copy of the faces placed at the end of the sweep.
            if (IsClosed)
                throw new EyeshotException(StringResolver.Lookup(965881045));

            if (LightWeight)
                throw new EyeshotException(StringResolver.Lookup(965880987));

            RevolveBody(vertices, startAngle, deltaAngle, axis, center, slices, true, natureType);
        }

        /// <summary>
        /// Returns a new list with the first point appended after the last, so A, B, C becomes A,
        /// B, C, A; the input list is not modified. An empty profile throws on the profile[0]
        /// access.
        /// </summary>
        static IList<T> CloseProfile<T>(IList<T> profile) where T : Point2D
        {
            List<T> coll = new List<T>(profile.Count + 1);
            for (int i = 0; i < profile.Count; i++)
                coll.Add(profile[i]);
            coll.Add(profile[0]);
            return coll;
        }

        /// <summary>
        /// Revolve counterpart of CreateExtruded. The outer profile and each hole loop are revolved
        /// separately with the same angles, axis, center and side count, then concatenated with no
        /// shared vertices.
        /// </summary>
        static M CreateRevolved<T, M>(Plane plane, IList<T> profile, IList<IList<T>> holes, bool useXYplane, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int sides, natureType meshNature)
            where T : Point2D
            where M : Mesh, new()
        {
            M entity = new M();
            entity.SetNature(meshNature, edgeStyleType.Sharp);
            entity.RegenMode = regenType.RegenAndCompile;

            // outer loop
            RevolveProfileSelect(useXYplane, plane, profile, startAngle, deltaAngle, axis, center, sides, out entity.vertices, out entity._triangles, meshNature);

            if (holes != null)
            {
                Point3D[][] pnts = new Point3D[holes.Count + 1][];
                IndexTriangle[][] trims = new IndexTriangle[holes.Count + 1][];
                pnts[0] = entity.vertices;
                trims[0] = entity._triangles;
                for (int i = 0; i < holes.Count; i++)
                {
                    RevolveProfileSelect(useXYplane, plane, holes[i], startAngle, deltaAngle, axis, center, sides, out pnts[i + 1], out trims[i + 1], meshNature);
                }
                CombineBuffers(0, pnts, trims, out entity.vertices, out entity._triangles);
            }

            return entity;
        }


        /// <summary>
        /// Uses the same dispatch as ExtrudeProfileSelect: an as-cast to 3D points with useXYplane,
        /// otherwise a mapping onto plane. The closed test again runs on the profile as given.
        /// </summary>
        static void RevolveProfileSelect<T>(bool useXYplane, Plane plane, IList<T> profile, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int sides, out Point3D[] vertices, out IndexTriangle[] triangles, natureType meshNature)
          where T : Point2D
        {
            bool isClosedProfile = Utility.IsClosedProfile(profile);

            if (useXYplane)
                RevolveProfile(profile as IList<Point3D>, startAngle, deltaAngle, axis, center, sides, isClosedProfile, meshNature, out vertices, out triangles);
            else
                RevolveProfile((IList<Point3D>)Utility.GetPointsOnPlane(plane, (IList<Point2D>)profile), startAngle, deltaAngle, axis, center, sides, isClosedProfile, meshNature, out vertices, out triangles);
        }


        /// <summary>
        /// Revolves an existing mesh. All vertices are rotated into sides + 1 levels, each free
        /// edge is swept into sides quads, and the original faces stay at level 0 with a reversed
        /// copy at the last level. trCount is read before the vertex array is replaced, so the
        /// original faces keep their indices. Example: 4 vertices, 2 triangles and 4 free edges
        /// with 8 sides give 4 * 9 = 36 vertices and 2 * 2 + 4 * 8 * 2 = 68 triangles.
        /// </summary>
        void RevolveBody(IList<Point3D> profile, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int sides, bool rotateNormalsInFinalMesh, natureType natureType)
        {
            int noProfVertices = profile.Count;
            int i, j;
            int trCount = _triangles != null ? _triangles.Length : 0;
            int sidesPlusOne = sides + 1;

            // outer loop of mesh
            vertices = ComputeRevolvePoints(profile, startAngle, deltaAngle, axis, center, sides, noProfVertices, sidesPlusOne, natureType, true);

            // triangular faces
            IndexTriangle t;
            // Free edges are taken from the original triangles, whose indices still address level
            // 0 of the new vertex array.
            IndexLine[] il = GetFreeEdges(_triangles, true);

            int noTrims = rotateNormalsInFinalMesh ? 2 : 1;
            int triCount = trCount * noTrims + il.Length * sides * 2;

            Array.Resize(ref _triangles, triCount);

            int trFrom = trCount;
            foreach (IndexLine l in il)
            {
                // Slice i connects level i to level i + 1. With stride noProfVertices, the quad of
                // edge (V1, V2) uses V1 + i * stride and V2 + (i + 1) * stride.
                for (i = 0; i < sides; i++)
                    AddQuadTriangles(this._triangles, natureType, l.V1, l.V2, i, i + 1, noProfVertices, ref trFrom);
            }

            if (rotateNormalsInFinalMesh)
            {
                // The end cap copies each original triangle to the last level, at offset sides *
                // noProfVertices, with V2 and V3 swapped so it faces opposite to the start faces.
                for (j = 0; j < trCount; j++)
                {
                    t = _triangles[j];
                    _triangles[trFrom++] = UtilityEx.InstantiateTriangle(natureType, ((IndexLine)t).V1 + sides * noProfVertices, t.V3 + sides * noProfVertices, ((IndexLine)t).V2 + sides * noProfVertices);
                }
                // When IsFarthestPointNegative holds for the result against the axis and center,
                // every triangle is flipped together.
                if (rotateNormalsInFinalMesh && UtilityEx.IsFarthestPointNegative(_triangles, vertices, vertices.Length, axis, center, true))
                    FlipNormal();
            }

            // The caches no longer match and are cleared. Unlike ExtrudeBy, this method leaves the
            // edge style unchanged.
            _normals = null;
            _edges = null;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Builds a revolved surface from a profile polyline. A deltaAngle whose magnitude reaches
        /// 2π counts as a full turn: the level at the end angle would repeat level 0, so only sides
        /// levels are stored and the last slice wraps back to level 0. Otherwise sides + 1 levels
        /// are stored. Example: a closed profile of 5 points (4 stored) with 6 sides on a full turn
        /// gives 24 vertices and (5 - 1) * 6 * 2 = 48 triangles.
        /// </summary>
        internal static void RevolveProfile(IList<Point3D> profile, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int sides, bool isClosedProfile, natureType meshNature, out Point3D[] vertices, out IndexTriangle[] triangles)
        {
            bool isClosedTurn = Math.Abs(deltaAngle) >= 2 * Math.PI;

            int i, j;
            int noProfVertices = isClosedProfile ? profile.Count - 1 : profile.Count;
            int sidesPlusOne = isClosedTurn ? sides : sides + 1;

            vertices = ComputeRevolvePoints(profile, startAngle, deltaAngle, axis, center, sides, noProfVertices, sidesPlusOne, meshNature, false);

            // triangular faces
            int ip, vCount = 0;
            int noTriangles = (profile.Count - 1) * sides * 2;
            triangles = new IndexTriangle[noTriangles];

            int curLevel, nextLevel, vFrom;

            // In both cases ip runs from 0 to sides - 1: on a full turn j = sidesPlusOne = sides,
            // otherwise j = sides + 1 - 1.
            for (j = isClosedTurn ? sidesPlusOne : sidesPlusOne - 1, ip = 0; ip < j; ip++)
            {
                // The modulo wraps only on a full turn, where ip = sides - 1 gives nextLevel 0.
                nextLevel = (ip + 1) % sidesPlusOne;

                for (i = 0; i < profile.Count - 1; i++)
                {
                    // As in ExtrudeProfile, the modulo closes a closed profile's last segment back
                    // to point 0. Here vFrom is the first point of the segment and curLevel holds
                    // the second point, not a level.
                    vFrom = i % noProfVertices;
                    curLevel = (vFrom + 1) % noProfVertices;

                    AddQuadTriangles(triangles, meshNature, vFrom, curLevel, ip, nextLevel, noProfVertices, ref vCount);
                }
            }
        }

        /// <summary>
        /// Places noProfVertices profile points at sidesPlusOne angular positions around the axis
        /// through center, with level j at index j * noProfVertices + i. The angle range comes from
        /// Utility.FixRevAngle and the step is its length divided by sides, so when sidesPlusOne
        /// equals sides the end angle itself is never generated. Each point turns in its own frame:
        /// its projection on the axis, the unit radial direction to it, and the axis crossed with
        /// that direction.
        /// </summary>
        internal static Point3D[] ComputeRevolvePoints(IList<Point3D> profile, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int sides, int noProfVertices, int sidesPlusOne, natureType nature, bool isFinalMesh)
        {
            Interval interval = Utility.FixRevAngle(startAngle, deltaAngle);

            int j;
            int i;
            Point3D[] vertices;
            vertices = new Point3D[noProfVertices * sidesPlusOne];

            // profile in first position
            for (j = 0; j < noProfVertices; j++)
            {
                // Level 0 starts as the profile itself and is overwritten below unless horIndex
                // skips it.
                vertices[j] = profile[j];
            }

            // axis × v is a unit vector only when both are unit and perpendicular, which keeps
            // each level at distance R from the axis; the unit axis also fixes the second point of
            // the axis line.
            axis.Normalize();
            double[] cosT = new double[sidesPlusOne];
            double[] sinT = new double[sidesPlusOne];
            double a = interval.Low;
            
            // Example: an interval of length π/2 with 4 sides gives a step of π/8 and the angles
            // Low, Low + π/8, and so on up to Low + π/2, for 5 levels.
            double deltaRad = interval.Length / sides;
            for (j = 0; j < sidesPlusOne; j++)
            {
                cosT[j] = Math.Cos(a);
                sinT[j] = Math.Sin(a);
                a += deltaRad;
            }

            Segment3D axisLine = new Segment3D(center, center + axis);
            // For a final mesh starting at angle 0, level 0 would reproduce the original points,
            // so it is skipped and they keep their exact positions. Otherwise level 0 is
            // recomputed at interval.Low.
            int horIndex = isFinalMesh && interval.Low == 0.0 ? 1 : 0;
            Vector3D v;
            double R;
            Vector3D vHorizz = new Vector3D();
            Point3D proj;

            for (i = 0; i < noProfVertices; i++)
            {
                Point3D p = vertices[i];
                proj = p.ProjectTo(axisLine);
                v = Vector3D.Subtract(p, proj);
                R = v.Length;
                // A point on the axis has no radial direction; a zero v keeps all of its levels at
                // the projection.
                if (R > 0)
                    v.Normalize();
                else
                    v.Zero();

                vHorizz = Vector3D.Cross(axis, v);
                for (j = horIndex; j < sidesPlusOne; j++)
                {
                    int pos = j * noProfVertices + i;
                    // Position = projection + R(cos θ · v + sin θ · vHorizz). A point 2 from the
                    // axis at θ = π/2 lands at projection + 2·vHorizz.
                    vertices[pos] = UtilityEx.CreateMeshPoint(nature, proj.X + R * cosT[j] * v.X + R * sinT[j] * vHorizz.X,
                        proj.Y + R * cosT[j] * v.Y + R * sinT[j] * vHorizz.Y, proj.Z + R * cosT[j] * v.Z + R * sinT[j] * vHorizz.Z);
                }
            }

            return vertices;
        }

        /// <summary>
        /// Writes two triangles for the quad between edge (v1, v2) on level m and the same edge on
        /// level mPlus1, where level k adds k * noProfVertices to an index. The triangles are
        /// (v1@m, v2@mPlus1, v2@m) and (v1@m, v1@mPlus1, v2@mPlus1); swapping m and mPlus1 reverses
        /// the winding of both. vCount is the next free slot and advances by two, so the array must
        /// already have room.
        /// </summary>
        internal static void AddQuadTriangles(IndexTriangle[] trims, natureType natureType, int v1, int v2, int m, int mPlus1, int noProfVertices, ref int vCount)
        {
            trims[vCount++] = UtilityEx.InstantiateTriangle(natureType, v1 + m * noProfVertices, v2 + mPlus1 * noProfVertices, v2 + m * noProfVertices);
            trims[vCount++] = UtilityEx.InstantiateTriangle(natureType, v1 + m * noProfVertices, v1 + mPlus1 * noProfVertices, v2 + mPlus1 * noProfVertices);
        }

        /// <summary>Creates a sphere of specified radius. The number of slices, and the number of stacks define the resolution.</summary>
        public static Mesh CreateSphere(double radius, int slices, int stacks)
        {
            return CreateSphere<Mesh>(radius, slices, stacks);
        }

        /// <summary>Creates a sphere of specified radius. The number of slices, and the number of stacks define the resolution.</summary>
        public static Mesh CreateSphere(double radius, int slices, int stacks, natureType meshNature)
        {
            return CreateSphere<Mesh>(radius, slices, stacks, meshNature);
        }

        /// <summary>Creates a sphere of specified radius. The number of slices, and the number of stacks define the resolution.</summary>
        public static T CreateSphere<T>(double radius, int slices, int stacks)
           where T : Mesh, new()
        {
            // Smooth nature is the default when none is given.
            return CreateSphere<T>(radius, slices, stacks, natureType.Smooth);
        }

        /// <summary>Creates a sphere of specified radius. The number of slices, and the number of stacks define the resolution.</summary>
        public static T CreateSphere<T>(double radius, int slices, int stacks, natureType meshNature)
           where T : Mesh, new()
        {
            // Edges are set to none. A false from BuildSphere, meaning a parameter out of range,
            // is raised as an Exception.
            T mesh = new T();
            mesh.SetNature(meshNature, edgeStyleType.None);
            if (!mesh.BuildSphere(radius, slices, stacks))
                throw new Exception(StringResolver.Lookup(965874343));
            return mesh;
        }

        internal bool BuildSphere(double radius, int slices, int stacks)
        {
            // Radii below 1e-9, fewer than 3 slices or fewer than 2 stacks are rejected before the
            // mesh is touched.
            if (radius < 1e-9 || slices < 3 || stacks < 2)
                return false;

            // Plain natures get no normals from GenerateSphere; they are built with UpdateNormals
            // once the buffers are set.
            bool computeNormals = true;
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.RichPlain:
                case natureType.MulticolorPlain: computeNormals = false; break;
            }
            UtilityEx.GenerateSphere(_meshNature, radius, slices, stacks, computeNormals, false, out vertices, out _triangles, out _normals, out _);
            if (!computeNormals)
                UpdateNormals();
            UpdateBoundingBox(null);
            // The buffers are already built, so only compilation is requested.
            RegenMode = regenType.CompileOnly;
            return true;
        }

        /// <summary>
        /// Merges every non-null mesh into the first non-null one, which is modified and returned;
        /// the merged result is then welded. An empty array, or one holding only nulls, returns
        /// null.
        /// </summary>
        static T JoinMeshes<T>(T[] meshes) where T : Mesh, new()
        {
            T mainMesh = default(T);
            foreach (T m in meshes)
                if (m != null)
                {
                    if (mainMesh == null)
                    {
                        mainMesh = m;
                    }
                    else
                        mainMesh.MergeWith(m, false, false);
                }

            if (mainMesh != null)
                mainMesh.Weld();

            return mainMesh;
        }

        /// <summary>
        /// Clamps vertex pairs against each non-null plane in array order, pairing vertex i with
        /// vertex i + span for i in [lowerLimit, upperLimit). With two rings of n vertices and span
        /// n, each bottom point is paired with its top point. The bounding box is regenerated when
        /// missing because its diagonal is passed on as the tolerance scale for each trim.
        /// </summary>
        static void TrimVerticesByPlanes(Mesh m, Plane[] planes, int lowerLimit, int upperLimit, int span)
        {
            if (m.BoxMin == null || m.BoxMax == null)
                m.Regen(0);
            int i;
            double diag = m.BoxSize.Diagonal;

            foreach (Plane plane in planes)
            {
                if (plane != null)
                {
                    for (i = lowerLimit; i < upperLimit; i++)
                        TrimSegmentByPlane(m.Vertices, plane, i, i + span, diag);
                }
            }
        }

        /// <summary>
        /// Trims the segment p[indexOne]–p[indexTwo] in place so that its part on the positive side
        /// of plane is cut away. When the segment crosses the plane and the first point lies on the
        /// negative side or on the plane, the second point moves to the crossing; otherwise the
        /// first point moves. Without a crossing, the endpoint with the larger signed distance
        /// becomes a clone of the other. The return value tells whether the segment crossed.
        /// </summary>
        private static bool TrimSegmentByPlane(Point3D[] p, Plane plane, int indexOne, int indexTwo, double diag)
        {
            double distPointOneToPlane = plane.DistanceTo(p[indexOne]);
            Point3D pInters;
            bool intersected = new Segment3D(p[indexOne], p[indexTwo]).IntersectWith(plane, out pInters);
            if (intersected)
            {
                if (distPointOneToPlane < 0 || Utility.AreEqual(distPointOneToPlane, 0, diag))
                    p[indexTwo] = pInters;
                else
                    p[indexOne] = pInters;
            }
            else if ((plane.DistanceTo(p[indexTwo])) > distPointOneToPlane)
                // No intersection and one point is in another's extension, so the vertex with negative distance is set equal to the vertex with positive distance.
                p[indexTwo] = (Point3D)p[indexOne].Clone();
            else
                p[indexOne] = (Point3D)p[indexTwo].Clone();
            return intersected;
        }

        /// <summary>
        /// Slices the mesh once per non-null plane, in array order, with CutMode.Slice.
        /// </summary>
        private static void SliceWithPlanes(Mesh m, Plane[] planes)
        {
            foreach (Plane p in planes)
            {
                if (p != null)
                    m.CutWithMode(p, CutMode.Slice);
            }
        }

        /// <summary>
        /// Collects the vertex and triangle arrays of the meshes and merges them through
        /// CombineBuffers into a new Mesh of meshNature. The triangles of every mesh after the
        /// first are re-indexed in place and shared with the result, so those meshes' triangles
        /// then hold the merged indices.
        /// </summary>
        internal static Mesh CombineMeshes(Mesh[] meshes, int commonVertices, natureType meshNature)
        {
            Point3D[][] pnts = new Point3D[meshes.Length][];
            IndexTriangle[][] trims = new IndexTriangle[meshes.Length][];
            int i;
            for (i = 0; i < pnts.Length; i++)
            {
                pnts[i] = meshes[i].vertices;
                trims[i] = meshes[i]._triangles;
            }
            Mesh entity = new Mesh(meshNature);
            CombineBuffers(commonVertices, pnts, trims, out entity.vertices, out entity._triangles);
            return entity;
        }

        /// <summary>
        /// Works like the non-generic overload, but creates a T and sets its nature with sharp
        /// edges.
        /// </summary>
        internal static T CombineMeshes<T>(Mesh[] meshes, int commonVertices, natureType meshNature)
            where T : Mesh, new()
        {
            Point3D[][] pnts = new Point3D[meshes.Length][];
            IndexTriangle[][] trims = new IndexTriangle[meshes.Length][];
            int i;
            for (i = 0; i < pnts.Length; i++)
            {
                pnts[i] = meshes[i].vertices;
                trims[i] = meshes[i]._triangles;
            }
            T entity = new T();
            entity.SetNature(meshNature, edgeStyleType.Sharp);
            CombineBuffers(commonVertices, pnts, trims, out entity.vertices, out entity._triangles);
            return entity;
        }

        /// <summary>
        /// Moves m by the displacement a curve describes. A Line translates it by end minus start,
        /// and an Arc rotates it by the arc angle about its plane's Z axis through its center; any
        /// other curve leaves m unchanged.
        /// </summary>
        static void MoveAlongCurve(Mesh m, ICurve c)
        {
            if (c is Line)
            {
                Line l = (Line)c;
                m.Translate(Vector3D.Subtract(l.EndPoint, l.StartPoint));
            }
            else if (c is Arc)
            {
                Arc l = (Arc)c;
                m.Rotate(l.AngleInRadians, l.Plane.AxisZ, l.Center);
            }
        }

        /// <summary>Creates a torus of given parameters. The number of rings, and the number of sides define the resolution.</summary>
        /// <param name="majorRadius">Major radius of the torus.</param>
        /// <param name="minorRadius">Minor radius of the torus.</param>
        /// <param name="sides">Number of sides. Subdivisions around cross-sections.</param>
        /// <param name="rings">Number of rings. Subdivisions around main diameter.</param>
        public static Mesh CreateTorus(double majorRadius, double minorRadius, int sides, int rings)
        {
            return CreateTorus<Mesh>(majorRadius, minorRadius, sides, rings);
        }

        /// <summary>Creates a torus of given parameters. The number of rings, and the number of sides define the resolution.</summary>
        /// <param name="majorRadius">Major radius of the torus.</param>
        /// <param name="minorRadius">Minor radius of the torus.</param>
        /// <param name="sides">Number of sides. Subdivisions around cross-sections.</param>
        /// <param name="rings">Number of rings. Subdivisions around main diameter.</param>
        public static T CreateTorus<T>(double majorRadius, double minorRadius, int sides, int rings)
           where T : Mesh, new()
        {
            // Smooth nature is the default when none is given.
            return CreateTorus<T>(majorRadius, minorRadius, sides, rings, natureType.Smooth);
        }

        /// <summary>Creates a torus of given parameters. The number of rings, and the number of sides define the resolution.</summary>
        /// <param name="majorRadius">Major radius of the torus.</param>
        /// <param name="minorRadius">Minor radius of the torus.</param>
        /// <param name="sides">Number of sides. Subdivisions around cross-sections.</param>
        /// <param name="rings">Number of rings. Subdivisions around main diameter.</param>
        public static Mesh CreateTorus(double majorRadius, double minorRadius, int sides, int rings, natureType meshNature)
        {
            return CreateTorus<Mesh>(majorRadius, minorRadius, sides, rings, meshNature);
        }
        
        /// <summary>Creates a torus of given parameters. The number of rings, and the number of sides define the resolution.</summary>
        /// <param name="majorRadius">Major radius of the torus.</param>
        /// <param name="minorRadius">Minor radius of the torus.</param>
        /// <param name="sides">Number of sides. Subdivisions around cross-sections.</param>
        /// <param name="rings">Number of rings. Subdivisions around main diameter.</param>
        public static T CreateTorus<T>(double majorRadius, double minorRadius, int sides, int rings, natureType meshNature)
           where T : Mesh, new()
        {
            T mesh = new T();
            mesh.SetNature(meshNature, edgeStyleType.None);

            // Builds a plain torus: no twist, one full turn, clockwise ring order and no center
            // points.
            if (!mesh.BuildTorus(majorRadius, minorRadius, sides, rings, 0, 1, true, false))
                throw new Exception(StringResolver.Lookup(965874343));

            return mesh;
        }

        /// <summary>
        /// Builds a torus on this mesh or, with twists, a helical tube. rings * turn is the number
        /// of ring levels around the major circle, and twists is the total rise along Z over one
        /// full turn, spread evenly over the rings. When twisting, only the first ring is computed
        /// directly and AppendTorusRings derives the others. reverse adds two center points and fan
        /// caps at both ends. Returns false without changes for radii below 1e-9, fewer than 3
        /// sides or fewer than 2 rings.
        /// </summary>
        internal bool BuildTorus(double majorRadius, double minorRadius, int sides, int rings, double twists, double turn, bool clockWise, bool reverse)
        {
            if (minorRadius < 1E-9 || majorRadius < 1E-9 || sides < 3 || rings < 2)
                return false;

            int i, ring, side, ringTmp, sideTmp, trmTmpDim;

            // Plain natures get no stored normals here; UpdateNormals builds them at the end.
            bool normalsCanBeComputed = true;
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.RichPlain:
                case natureType.MulticolorPlain:
                    normalsCanBeComputed = false; break;
            }

            // when twisted and the number of levels is an integer, a further level is added
            double minorRadiiStackheight = rings * turn;
            // hirsh is the number of stored ring levels and lorsh the number of whole level steps.
            // Example: 16 rings with turn 1 give 16 and 16. With a twist, one more level closes
            // the helix above the first ring instead of wrapping to it, giving 17.
            int hirsh = (int)Math.Ceiling(minorRadiiStackheight);
            int lorsh = (int)Math.Floor(minorRadiiStackheight);
            if (twists != 0 && hirsh == lorsh)
                hirsh++;

            // The vertex index is level * sides + side. The two extra slots for reverse hold the
            // center points at hirsh * sides and hirsh * sides + 1.
            int numVertices = hirsh * sides;
            if (reverse)
                numVertices += 2;

            vertices = new Point3D[numVertices];
            if (normalsCanBeComputed)
                _normals = new Vector3D[vertices.Length];

            double[] cosPhi = new double[rings];
            double[] sinPhi = new double[rings];

            double[] cosTheta = new double[sides];
            double[] sinTheta = new double[sides];

            // Clockwise makes the ring angle step negative, reversing the direction of travel
            // around the major circle.
            double sign = 1;
            if (clockWise)
                sign = -1;

            double nt = 0;
            double api = sign * 2 * Math.PI / rings;

            for (ring = 0; ring < rings; ring++)
            {
                cosPhi[ring] = Math.Cos(nt);
                sinPhi[ring] = Math.Sin(nt);
                nt += api;
            }

            nt = 0;
            double api2 = 2 * Math.PI / sides;

            for (side = 0; side < sides; side++)
            {
                cosTheta[side] = Math.Cos(nt);
                sinTheta[side] = Math.Sin(nt);
                nt += api2;
            }

            // Without a twist, all lorsh rings are placed directly from the cos/sin tables; with a
            // twist only ring 0 is, at angle 0.
            trmTmpDim = lorsh;
            if (twists != 0)
                trmTmpDim = 1;

            i = 0;
            for (ringTmp = 0; ringTmp < trmTmpDim; ringTmp++)
            {
                for (sideTmp = 0; sideTmp < sides; sideTmp++)
                {
                    UtilityEx.SetSpherePoint(_meshNature, majorRadius, minorRadius, i, cosPhi[ringTmp % rings], sinPhi[ringTmp % rings], cosTheta[sideTmp], sinTheta[sideTmp], normalsCanBeComputed, vertices, _normals);

                    // points
                    nt += api2;
                    i++;
                }
            }

            // the last points calculated with a proper twist to close the mesh if twists != 0
            if (twists != 0)
                AppendTorusRings(minorRadiiStackheight, rings, hirsh, sides, api, twists, majorRadius, reverse, normalsCanBeComputed, clockWise);

            // faces
            int noTrms = lorsh * sides * 2;
            if (reverse)
                noTrms += 2 * sides;

            // Default torus: 16 rings and 8 sides give 128 vertices and 16 * 8 * 2 = 256
            // triangles. With a twist, hirsh is lorsh + 1, so the band loop alone yields lorsh *
            // sides * 2. Without a twist and with a whole span, hirsh - 1 bands plus the closing
            // band give the same number. reverse adds 2 * sides fan triangles on top of that.
            _triangles = new IndexTriangle[noTrms];

            int n3, n4, n1, n2, trimCount = 0;
            i = 0;
            // Each band joins level n1 to level n1 + 1 with two triangles per side: (i, i + 1, i +
            // sides + 1) and (i, i + sides + 1, i + sides). On the last side, indices that run one
            // past the ring wrap back by sides; with 8 sides and i = 7 this gives (7, 0, 8) and
            // (7, 8, 15).
            for (n1 = 0; n1 < hirsh - 1; n1++)
            {
                for (sideTmp = 0; sideTmp < sides; sideTmp++)
                {
                    n3 = i;
                    n2 = i + 1;
                    n4 = i + sides + 1;

                    if (sideTmp == sides - 1)
                    {
                        n2 -= sides;
                        n4 -= sides;
                    }
                    _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, n3, n2, n4, n3, n2, n4);

                    n2 = i + sides + 1;
                    n4 = i + sides;
                    if (sideTmp == sides - 1)
                        n2 -= sides;
                    _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, n3, n2, n4, n3, n2, n4);

                    i++;
                }
            }

            // Without a twist, the last level is joined back to level 0, with the modulo by
            // vertices.Length mapping i + sides to the matching side of ring 0. Example: 16 rings
            // of 8 sides, with i = 120, give (120, 121, 1) and (120, 1, 0).
            if (twists == 0)
            {
                for (side = 0; side < sides; side++)
                {
                    n3 = i;
                    n2 = i + 1;
                    n4 = (i + sides) % vertices.Length + 1;

                    if (side == sides - 1)
                    {
                        n2 -= sides;
                        n4 -= sides;
                    }
                    _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, n3, n2, n4, n3, n2, n4);

                    n4 = (i + sides) % vertices.Length;
                    n2 = n4 + 1;
                    if (side == sides - 1)
                        n2 -= sides;

                    _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, n3, n2, n4, n3, n2, n4);

                    i++;
                }
            }

            // Fan caps close the tube ends: ring 0 fans to center point nA and the last ring fans
            // to nB, with opposite index order on the two ends. With sharp edges, the borders of
            // both caps, 2 * sides lines, become the mesh edges.
            if (reverse)
            {
                // indexes of the center points
                int nA = hirsh * sides;
                for (int ii = 0; ii < sides; ii++)
                    _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, (ii + 1) % sides, ii, nA, nA, nA, nA);

                int nB = nA + 1;
                int count = (hirsh - 1) * sides;
                for (int l = count; l < count + sides - 1; l++)
                    _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, l, l + 1, nB, nB, nB, nB);
                _triangles[trimCount++] = UtilityEx.CreateTriangle(_meshNature, count + sides - 1, count, nB, nB, nB, nB);

                if (_edgeStyle == edgeStyleType.Sharp)
                {
                    _edges = new IndexLine[2 * sides];
                    for (i = 0; i < sides; i++)
                        _edges[i] = new IndexLine((i + 1) % sides, i);
                    int ttt = sides;
                    for (int index = count; index < count + sides - 1; index++)
                        _edges[ttt++] = new IndexLine(index, index + 1);
                    _edges[ttt++] = new IndexLine(count + sides - 1, count);
                }
            }

            // A counterclockwise twisted tube has its winding reversed by swapping V1 and V2 of
            // every triangle, and N1 and N2 as well when the triangles are smooth. The type of the
            // first triangle decides which branch runs for all of them.
            if (!clockWise && twists != 0)
            {
                if (_triangles[0] is SmoothTriangle)
                {
                    foreach (IndexTriangle tr in Triangles)
                    {
                        SmoothTriangle trm = (SmoothTriangle)tr;
                        i = trm.V1;
                        trm.V1 = trm.V2;
                        trm.V2 = i;
                        int tmp = trm.N1;
                        trm.N1 = trm.N2;
                        trm.N2 = tmp;
                    }
                }
                else
                {
                    foreach (IndexTriangle tr in Triangles)
                    {
                        IndexLine trm = (IndexLine)tr;

                        i = trm.V1;
                        trm.V1 = trm.V2;
                        trm.V2 = i;
                    }
                }
            }

            if (!normalsCanBeComputed)
                UpdateNormals();

            UpdateBoundingBox(null);
            // The buffers are complete, so only compilation is requested, as in BuildSphere.
            RegenMode = regenType.CompileOnly;
            return true;
        }

        /// <summary>
        /// Fills the ring levels of a twisted tube from ring 0. Ring 0 is first tilted about the X
        /// axis by the helix angle atan(twists / (2π majorRadius)), signed like the ring step. Each
        /// level k is then ring 0 rotated about Z by k ring steps and raised by k * twists / rings.
        /// Example: 10 rings, 8 sides, twists 2 and turn 1 give 11 levels rising 0.2 each; the last
        /// level is a full turn round and 2 above ring 0. Normals receive the rotations only.
        /// </summary>
        void AppendTorusRings(double ringSpan, int rings, int levels, int sides, double angleStep, double twists, double majorRadius, bool reverse, bool normalsCanBeComputed, bool clockWise)
        {
            int p, j;

            // every level is raised by the same amount, the last one by the fractional part of the span only
            double transl = twists / rings;
            double transl2 = transl;
            double inti = 1;
            double fraction = ringSpan - Math.Floor(ringSpan);
            // in this case the last twist angle is reduced, otherwise it can merge (or get too close) with the first row of points
            if (fraction > 1E-9)
            {
                transl2 = fraction * transl;
                inti = fraction;
            }
            double lastAngle = inti * angleStep;

            double rot = Math.Atan(twists / (2 * Math.PI * majorRadius)) * Math.Sign(angleStep);

            double trasZ = 0;
            double revolAngle = 0;

            // transposition of the points of the first level to twist it to the proper angle
            // transformation of the starting points
            Transformation trasfRotZ = new Transformation();
            trasfRotZ.Rotation(rot, Vector3D.AxisX);

            // The tilt is applied in place to ring 0, so every level copied from it inherits the
            // tilt.
            for (p = 0; p < sides; p++)
                vertices[p] = (trasfRotZ * vertices[p]);
            if (normalsCanBeComputed)
            {
                for (p = 0; p < sides; p++)
                    _normals[p] = trasfRotZ * _normals[p];
            }

            // i starts after ring 0. Each level is built from the tilted ring 0 entries, indices 0
            // to sides - 1, not from the previous level.
            int i = sides;
            for (int k = 1; k < levels - 1; k++)
            {
                revolAngle += angleStep;
                trasZ += transl;

                // transformation matrix of every level of the mesh
                Transformation trasfRotZLevel = new Transformation();

                // transposition of the points
                trasfRotZLevel.Rotation(revolAngle, Vector3D.AxisZ);

                Transformation trsfMatrixTrasl = new Translation(0, 0, trasZ) * trasfRotZLevel;

                for (j = 0; j < sides; j++)
                {
                    vertices[i] = (trsfMatrixTrasl * vertices[j]);
                    if (normalsCanBeComputed)
                        _normals[i] = trasfRotZLevel * _normals[j];
                    i++;
                }
            }
            // the last level has reduced angle and translation
            trasZ += transl2;
            revolAngle += lastAngle;

            // transformation matrix of every level of the mesh
            Transformation trsfMatrix = new Transformation();

            // transposition of the points
            trsfMatrix.Rotation(revolAngle, Vector3D.AxisZ);

            Transformation trsfMatrixTraslFin = new Translation(0, 0, trasZ) * trsfMatrix;

            for (p = 0; p < sides; p++)
            {
                vertices[i] = (trsfMatrixTraslFin) * vertices[p];
                if (normalsCanBeComputed)
                    _normals[i] = trsfMatrix * _normals[p];
                i++;
            }

            // add points at center
            if (reverse)
            {
                UtilityEx.SetSpherePoint(_meshNature, majorRadius, 0.0, i, 1.0, 0.0, 0.0, 1.0, false, vertices, _normals);
                UtilityEx.SetSpherePoint(_meshNature, majorRadius, 0.0, i + 1, Math.Cos(revolAngle), Math.Sin(revolAngle), 0.0, 1.0, false, vertices, _normals);
                vertices[i + 1].Z = trasZ;

                if (normalsCanBeComputed)
                {
                    _normals[i] = new Vector3D(0, 1, 0);
                    _normals[i] = trasfRotZ * _normals[i];
                    _normals[i + 1] = trsfMatrix * _normals[i];
                    _normals[i + 1] = _normals[i + 1] * (-1);
                }
            }
        }

        /// <summary>
        /// Allocates an empty triangle array whose element type matches the mesh nature; storing a
        /// triangle of an unrelated type in it later throws an ArrayTypeMismatchException. Plain
        /// and MulticolorPlain share IndexTriangle, and Smooth and MulticolorSmooth share
        /// SmoothTriangle. Any other nature returns null.
        /// </summary>
        internal static IndexTriangle[] CreateTriangleArray(natureType mNature, int trianglesNo)
        {
            if (mNature == Entities.Mesh.natureType.Plain || mNature == Entities.Mesh.natureType.MulticolorPlain)
                return new IndexTriangle[trianglesNo];

            if (mNature == Entities.Mesh.natureType.ColorPlain)
                return new ColorTriangle[trianglesNo];

            if (mNature == Entities.Mesh.natureType.RichPlain)
                return new RichTriangle[trianglesNo];

            if (mNature == Entities.Mesh.natureType.Smooth || mNature == Entities.Mesh.natureType.MulticolorSmooth)
                return new SmoothTriangle[trianglesNo];

            if (mNature == Entities.Mesh.natureType.ColorSmooth)
                return new ColorSmoothTriangle[trianglesNo];

            if (mNature == Entities.Mesh.natureType.RichSmooth)
                return new RichSmoothTriangle[trianglesNo];

            return null;
        }
    }
}
