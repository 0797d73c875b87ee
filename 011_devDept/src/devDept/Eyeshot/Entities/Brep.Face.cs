/*
 * Operations on a single face of a boundary representation: converting it to a mesh or to
 * surfaces, rebuilding its trimming loops from the Brep's edge array, finding a supporting plane,
 * comparing its trim curves with another face's for Boolean work, and drawing it. Loop segments
 * and trim curves refer to edges by index, and those indices tie the face to the edge list passed
 * in by the caller. The face's Sense and each loop's Sense decide how curves are ordered and
 * whether planes and surfaces are flipped. GetFacePlane and GetPlane share one cached plane
 * (BooleanPlane with its HasBooleanPlane flag), which GetCoincidenceType then reads directly.
 * TryMatchTrimEdges fills an edge-index map of the same shape that RemapTrimEdgeIndices applies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Defines faces, trimming loops (outer and holes) and tessellation
	/// The Faces should be topologically closed, otherwise it won't be considered a Volume
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
        public partial class Face : ISerializable, ICloneable
        {
            /// <summary>
            /// How a face lies with respect to another face or solid.
            /// </summary>
            public enum FaceRelation
            {
                /// <summary>
                /// TryGetCoincidentType leaves its out value at None whenever it returns false, and
                /// otherwise yields only Opposite or Coincident.
                /// </summary>
                None,
                Same,
                Opposite,
                Coincident,
                CoincidentOpposite,
                Overlap,
                In,
                Outside,
                Adjacent,
                InvertedAdjacent,
                Equal,
                NoMatch,
                OppositeInside,
                SameInside,
                SameOverlap,
                Removed
            }

            /// <summary>
            /// Builds a mesh from the face's existing tessellation. The texture scales are divided
            /// by texLength before being passed on, so TextureScaleU 2 with texLength 4 gives a U
            /// scale of 0.5. The parent, if given, provides attributes and a fallback color.
            /// </summary>
            public Mesh ConvertToMesh(Mesh.natureType meshNature = Mesh.natureType.Smooth, Entity parent = null, bool skipEdges = false, float texLength = 1, Color? parentColor = null)
            {
                // The face must have been tessellated first; there is no fallback to the
                // parametric surfaces.
                if (this.Tessellation == null)
                {
                    throw new EyeshotException(Geometry.Utility.Tr(nameof(Tessellation)));
                }

                // Returned unchanged when the tessellation has no points, so the caller gets an
                // empty mesh rather than null.
                Mesh m = new Mesh(0, 0, meshNature);

                if (this.Tessellation.PointArray.Length > 0)
                {
                    // The face's own color and material name are passed along with the parent
                    // color, which tessellationToMesh receives as a separate argument.
                    m = Geometry.Utility.tessellationToMesh(this.Tessellation.GetPoints(), this.Tessellation.GetTriangles(), meshNature, TextureOffsetU, TextureScaleU / texLength, TextureOffsetV, TextureScaleV / texLength, TextureRotationAngle, parent, this.Color, skipEdges, this.MaterialName, parentColor);

                    // Strip from the mesh the extra column added for the seams (it add collisions with BooleanOperation).
                    if (this.Surface != null && this.Surface.HasSeam)
                    {
                        // Only surfaces reporting a seam are welded; the second argument is true
                        // just for conical and spherical surfaces.
                        m.WeldAtReferenceCenter(false, this.Surface is Geometry.ConicalSurf || this.Surface is Geometry.SphericalSurf, false);

                        // Clearing the adjacency cache and rebuilding the edges is needed
                        // because welding changed the vertex indices they referred to (a Mesh
                        // keeps no quad adjacency).
                        m.AdjacencyCounts = null; // To update triangle adjacency.
                        m.ComputeEdges();           // To update edges.
                    }

                    // Copied after the mesh is built, so the parent's attributes are applied on
                    // top of what the tessellation conversion set.
                    if (parent != null) { m.CopyAttributes(parent); }
                }

                return m;
            }

            /// <summary>
            /// Returns one curve per loop, in loop order, oriented by the segment and loop senses.
            /// A loop of several segments becomes a CompositeCurve, a loop of one segment becomes
            /// that curve itself, and a loop with no segments leaves a null entry. Each curve is a
            /// clone, so the Brep's edges are not changed, and each clone's EdgeIndex points back
            /// into edges.
            /// </summary>
            public ICurve[] GetOrientedTrimLoops(IList<Edge> edges, bool keepVertices = true)
            {
                int n = this.Loops.Length;
                ICurve[] trimLoops = new ICurve[n];

                for (int i = 0; i < n; i++)
                {
                    Loop l = this.Loops[i];

                    // The capacity is preset to the segment count because exactly one curve is
                    // added per segment.
                    CompositeCurve tmpLoop = new CompositeCurve();
                    int n2 = l.Segments.Length;
                    tmpLoop.CurveList.Capacity = n2;

                    for (int j = 0; j < n2; j++)
                    {
                        OrientedEdge segment = l.Segments[j];

                        // segment.CurveIndex must be a valid index into edges; the curve is cast
                        // to Entity so it can be cloned.
                        Entity entity = (Entity)(edges[segment.CurveIndex].Curve);
                        ICurve curve;

                        // keepVertices keeps the edge's tessellated vertices on the clone;
                        // BuildTrimmedBody relies on this because it reads Vertices from these
                        // curves.
                        if (keepVertices)
                        {
                            curve = (ICurve)entity.CloneWithTessellation();
                        }
                        else
                        {
                            curve = (ICurve)entity.Clone();
                        }

                        // Lets later steps trace each oriented curve back to its edge, for example
                        // BuildTrimmedBody tags every boundary segment with it.
                        curve.EdgeIndex = segment.CurveIndex;

                        // A segment with a false Sense uses its edge backwards, so the cloned
                        // curve goes through the invert helper.
                        if (!segment.Sense)
                        {
                            Geometry.Utility.InvertIfNurbsCurve(curve, keepVertices);
                        }

                        tmpLoop.CurveList.Add(curve);
                    }

                    // A reversed loop has its curve order flipped and each curve passed through
                    // the invert helper again. For a loop [A, B] where B was already inverted for
                    // its segment, this gives [B inverted, A inverted] before the second
                    // inversion, so the loop is traversed end to start.
                    if (!l.Sense)
                    {
                        tmpLoop.CurveList.Reverse();

                        foreach (ICurve item in tmpLoop.CurveList)
                        {
                            Geometry.Utility.InvertIfNurbsCurve(item, keepVertices);
                        }
                    }

                    // An empty loop falls through both branches and its slot stays null.
                    if (tmpLoop.CurveList.Count > 1)
                    {
                        trimLoops[i] = tmpLoop;
                    }
                    else if (tmpLoop.CurveList.Count == 1)
                    {
                        trimLoops[i] = tmpLoop.CurveList[0];
                    }
                }

                return trimLoops;
            }

            /// <summary>
            /// Turns the oriented trim loops into a MeshBuffer: one point list shared by all loops,
            /// one index array per loop, and a closed chain of boundary segments per loop tagged
            /// with edge indices. Returns null when the first loop gives fewer than three points;
            /// later loops that short are skipped.
            /// </summary>
            internal MeshBuffer BuildTrimmedBody(Edge[] edges)
            {
                List<Geometry.Point3D> pl = new List<Geometry.Point3D>(this.Loops[0].Segments.Length);
                List<int[]> indexBuffer = new List<int[]>(Loops.Length);
                List<Geometry.Point3D> tmpPoints;
                int pointsStartIndex;
                int originIndex;
                int j;
                List<int> faceGuids;
                List<Geometry.IndexLine> faceSegments = new List<Geometry.IndexLine>(pl.Capacity);

                // Called with keepVertices true, so every curve keeps its tessellated Vertices.
                ICurve[] loops = GetOrientedTrimLoops(edges);

                for (originIndex = 0; originIndex < loops.Length; originIndex++)
                {
                    ICurve[] curves = loops[originIndex].GetIndividualCurves();

                    tmpPoints = new List<Geometry.Point3D>(curves.Length);
                    faceGuids = new List<int>(curves.Length);

                    foreach (ICurve curve in curves)
                    {
                        Entity crv = (Entity)curve;
                        int curveVertCount = crv.Vertices.Length;

                        // The last vertex of each curve is skipped because it coincides with the
                        // first vertex of the next curve in the closed loop; for three curves of 4
                        // vertices each this collects 9 points.
                        for (j = 0; j < curveVertCount - 1; j++)
                        {
                            tmpPoints.Add(crv.Vertices[j]);
                            faceGuids.Add(curve.EdgeIndex);
                        }
                    }

                    // Fewer than three points cannot bound an area. A degenerate first loop makes
                    // the whole face unusable, while a degenerate later loop is just left out.
                    if (tmpPoints.Count < 3)
                    {
                        if (originIndex == 0)
                        {
                            return null;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // Each loop's points are appended to pl after the loops already collected, so
                    // its indices run from the current pl.Count upward.
                    int[] indexes = new int[tmpPoints.Count];
                    Geometry.IndexLine[] segments = new Geometry.IndexLine[tmpPoints.Count];

                    // pl.Count is read before this loop's points are added, so it is also the
                    // index of the loop's first point.
                    pointsStartIndex = pl.Count;

                    for (int k = 0; k < tmpPoints.Count; k++)
                    {
                        indexes[k] = pointsStartIndex;

                        if (k < tmpPoints.Count - 1)
                        {
                            segments[k] = new HiddenLinesView.ClassifiedEdge(pointsStartIndex, pointsStartIndex + 1, faceGuids[k]);
                        }
                        else
                        {
                            // The closing segment wraps back to pl.Count, which still equals the
                            // loop's first index because AddRange runs afterwards. For example,
                            // with 4 points already stored and a 3-point loop, the indexes are 4,
                            // 5, 6 and the segments are 4-5, 5-6, 6-4.
                            segments[k] = new HiddenLinesView.ClassifiedEdge(pointsStartIndex, pl.Count, faceGuids[k]);
                        }

                        pointsStartIndex++;
                    }

                    pl.AddRange(tmpPoints);
                    indexBuffer.Add(indexes);

                    faceSegments.AddRange(segments);
                }

                // With more than one loop, the first point of the second loop is tested against
                // the first loop, projected on the face plane. If it is not inside, the order of
                // all index arrays is reversed so that the loop enclosing the others comes first;
                // faceSegments keeps its original order.
                if (indexBuffer.Count > 1)
                {
                    Geometry.Plane workingPlane = this.GetFacePlane(false);

                    Geometry.Point2D[] projected = new Geometry.Point2D[indexBuffer[0].Length];

                    for (originIndex = 0; originIndex < projected.Length; originIndex++)
                    {
                        projected[originIndex] = workingPlane.Project(pl[indexBuffer[0][originIndex]]);
                    }

                    // Only the first vertex of the second loop is tested, so a single point
                    // decides the order.
                    if (!Geometry.Utility.PointInPolygon(workingPlane.Project(pl[indexBuffer[1][0]]), projected))
                    {
                        indexBuffer.Reverse();
                    }
                }

                return new MeshBuffer(pl.ToArray(), indexBuffer.ToArray()) { Edges = faceSegments.ToArray() };
            }

            /// <summary>
            /// Returns the plane used for Boolean work and caches it in BooleanPlane. An exact
            /// PlanarSurf always gives a plane. Other surfaces are examined only when surfaceOnly
            /// is false: with no parametric surfaces, only a tabulated surface with a straight
            /// directrix gives a plane; otherwise the first parametric surface is tested for
            /// planarity.
            /// </summary>
            internal Geometry.Plane GetFacePlane(bool surfaceOnly)
            {
                // The cache is shared with GetPlane: whichever method sets HasBooleanPlane first
                // fixes the result for later calls of both, whatever surfaceOnly those calls pass.
                if (!this.HasBooleanPlane)
                {
                    // The exact type is compared, so a type derived from PlanarSurf is not handled
                    // here.
                    if (this.Surface.GetType() == typeof(Geometry.PlanarSurf))
                    {
                        this.BooleanPlane = (Geometry.Plane)((Geometry.PlanarSurf)Surface).Plane.Clone();

                        if (!this.Sense)
                        {
                            // Negating AxisX while keeping AxisY makes the plane face the other
                            // way, matching a face whose Sense is reversed.
                            this.BooleanPlane = new Geometry.Plane(this.BooleanPlane.Origin, -1 * this.BooleanPlane.AxisX, this.BooleanPlane.AxisY);
                        }
                    }
                    else if (!surfaceOnly)
                    {
                        // The only path that returns without setting HasBooleanPlane, so an
                        // unresolved tabulated case is evaluated again on the next call.
                        if (this.IsParametricEmpty())
                        {
                            Geometry.TabulatedSurf tabulatedSurf = this.Surface as Geometry.TabulatedSurf;

                            // A straight directrix swept along the generatrix stays in one plane,
                            // spanned by the directrix tangent (flipped for a reversed face) and
                            // the generatrix.
                            if (tabulatedSurf != null && Geometry.UtilityEx.IsLine(tabulatedSurf.Directrix))
                            {
                                double multiplier = this.Sense ? 1 : -1;

                                this.BooleanPlane = new Geometry.Plane((Geometry.Point3D)tabulatedSurf.Directrix.StartPoint.Clone(), multiplier * tabulatedSurf.Directrix.StartTangent, (Geometry.Vector3D)tabulatedSurf.Generatrix.Clone());
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else if (this.Parametric[0].IsPlanar(1e-9, out Geometry.Plane p))
                        {
                            this.BooleanPlane = p;
                        }
                    }

                    // Set even when no plane was found, so the null or earlier value in
                    // BooleanPlane is returned from then on without recomputation.
                    this.HasBooleanPlane = true;
                }

                return this.BooleanPlane;
            }

            /// <summary>
            /// Texture scale along X direction.
            /// </summary>
            public float TextureScaleU
            {
                // The texture properties are plain wrappers over their cache fields;
                // ConvertToMesh, ConvertToSurface and ComputeTextureCoords all read them.
                get { return scaleCacheU; }
                set { scaleCacheU = value; }
            }

            /// <summary>
            /// Texture scale along Y direction.
            /// </summary>
            public float TextureScaleV
            {
                get { return scaleCacheV; }
                set { scaleCacheV = value; }
            }

            /// <summary>
            /// Texture offset along X direction.
            /// </summary>
            public float TextureOffsetU
            {
                get { return offsetCacheU; }
                set { offsetCacheU = value; }
            }

            /// <summary>
            /// Texture offset along Y direction.
            /// </summary>
            public float TextureOffsetV
            {
                get { return offsetCacheV; }
                set { offsetCacheV = value; }
            }

            /// <summary>
            /// Texture rotation angle.
            /// </summary>
            public float TextureRotationAngle
            {
                get { return rotationCache; }
                set { rotationCache = value; }
            }

            /// <summary>
            /// Returns one cloned surface per parametric surface, carrying the face's texture
            /// settings. Only when a parent is given are the parent's attributes copied and then
            /// overridden by the face's own color and material, if set.
            /// </summary>
            public Surface[] ConvertToSurface(Entity parent = null)
            {
                if (this.Parametric == null)
                {
                    throw new EyeshotException(Geometry.Utility.Tr(nameof(Tessellation)));
                }

                int n = Parametric.Length;
                Surface[] vs = new Surface[n];

                for (int i = 0; i < n; i++)
                {
                    // Cloned so that changing texture, color or material on the result leaves the
                    // face's surfaces unchanged.
                    Surface sb = (Surface)this.Parametric[i].Clone();

                    sb.TextureOffsetU = TextureOffsetU;
                    sb.TextureScaleU = TextureScaleU;
                    sb.TextureOffsetV = TextureOffsetV;
                    sb.TextureScaleV = TextureScaleV;
                    sb.TextureRotationAngle = TextureRotationAngle;

                    // Without a parent the clone keeps whatever color and material attributes
                    // Clone gave it.
                    if (parent != null)
                    {
                        sb.CopyAttributes(parent);

                        if (this.Color != null)
                        {
                            sb.ColorMethod = colorMethodType.byEntity;
                            sb.Color = this.Color.Value;
                        }

                        if (this.MaterialName != null)
                        {
                            sb.MaterialName = this.MaterialName;
                        }
                    }

                    vs[i] = sb;
                }

                return vs;
            }

            /// <summary>
            /// Change orientation of the face.
            /// </summary>
            public void Flip()
            {
                // Toggles the face's Sense in addition to the loop and surface reversal below;
                // ReverseOrientation alone leaves Sense unchanged.
                this.Sense = !this.Sense;

                this.ReverseOrientation();
            }

            /// <summary>
            /// Reverses every loop's Sense and the U direction of each parametric surface, which
            /// reverses the surface orientation while keeping the trims consistent with it.
            /// </summary>
            internal void ReverseOrientation()
            {
                foreach (Loop lo in Loops)
                {
                    lo.Sense = !lo.Sense;
                }

                if (Parametric != null)
                {
                    foreach (Surface surface in Parametric)
                    {
                        // Runs only when parametric surfaces exist; a face with tessellation alone
                        // just has its loop senses toggled.
                        surface.ReverseU();
                    }
                }
            }

            public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
            {
                // Each value is stored under these exact key strings, so anything reading the data
                // back must use the same names.
                info.AddValue("Loops", Loops);
                info.AddValue("Surface", this.Surface);
                info.AddValue("Sense", Sense);
                info.AddValue("FaceData", FaceData);
                info.AddValue("TextureOffsetU", TextureOffsetU);
                info.AddValue("TextureOffsetV", TextureOffsetV);
                info.AddValue("TextureScaleU", TextureScaleU);
                info.AddValue("TextureScaleV", TextureScaleV);
                info.AddValue("TextureRotationAngle", TextureRotationAngle);
                info.AddValue("MaterialName", MaterialName);
            }

            public void Draw(DrawParams data, float textureLength)
            {
                // A separate drawing tessellation takes precedence when present; otherwise the
                // main tessellation is drawn.
                DrawMesh(data, this.drawTessellation ?? this.Tessellation, textureLength);
            }

            internal void DrawWithFaceColor(DrawParams a)
            {
                // The wireframe color and three material colors are saved so they can be restored
                // after the face is drawn in its own color, leaving the render context as the
                // caller had it.
                Color oldWireColor = a.RenderContext.CurrentWireColor;
                Color oldFrontDiffuse = a.RenderContext.CurrentMaterial.Diffuse;
                Color oldBackDiffuse = a.RenderContext.CurrentBackMaterial.Diffuse;
                Color oldFrontAmbient = a.RenderContext.CurrentMaterial.Ambient;

                SetEntityColorForFace(a, Color.Value);

                this.DrawMesh(a, this.drawTessellation ?? this.Tessellation, 1f);

                // Restoring in this way means nothing drawn after this face inherits its color.
                a.RenderContext.SetColorWireframe(oldWireColor, false);
                a.RenderContext.SetMaterialFrontDiffuse(oldFrontDiffuse, false);
                a.RenderContext.SetMaterialBackDiffuse(oldBackDiffuse, false);
                a.RenderContext.SetMaterialFrontAmbient(oldFrontAmbient, false);
            }

            internal void DrawWithMaterial(DrawParams a, float textureLength)
            {
                // In rendered mode the face is drawn with a material, either its named one or a
                // copy of the current material tinted with the face color; in other modes it uses
                // the face color or, when a material name is set, the context's current state.
                // Without a material name Color.Value is read, so the face must have a color in
                // that case.
                bool cond1 = a.Viewport.DisplayMode == displayType.Rendered;
                bool cond2 = !String.IsNullOrEmpty(this.MaterialName);

                if (cond1)
                {
                    Material cm = ((RenderParams)a).hqrData.Material ?? a.RenderContext.CurrentMaterial;
                    Material m = null;

                    if (cond2)
                    {
                        // The material is looked up by name in the render parameters' material
                        // collection, so the name must be present there.
                        m = ((RenderParams)a).materials[this.MaterialName];
                    }
                    else
                    {
                        // Cloned so that setting the diffuse color does not alter the current
                        // material that is restored afterwards.
                        m = (Material)cm.Clone();
                        m.Diffuse = Color.Value;
                    }

                    SetEntityMaterialForFace(a, m);

                    // Draw as triangles in case the color is assigned at the body
                    // or the face level.
                    DrawMesh(a, Tessellation, textureLength);
                    // Puts back the material in use before this face, so later entities are
                    // unaffected.
                    SetEntityMaterialForFace(a, cm);
                }
                else
                {
                    // Both branches here draw Tessellation; unlike Draw, this method does not use
                    // drawTessellation.
                    if (!cond2)
                    {
                        this.DrawWithFaceColor(a);
                    }
                    else
                    {
                        // Draw as triangle in case the color is assigned 
                        // at the body or the face level.
                        this.DrawMesh(a, Tessellation, textureLength);
                    }
                }
            }

            /// <summary>
            /// Sends the mesh to the render context as indexed triangles, adding transformed
            /// texture coordinates when the mesh has them.
            /// </summary>
            private void DrawMesh(DrawParams a, FastMesh m, float textLength)
            {
                if (m.TextureCoordsArray != null)
                {
                    // The workspace is reached through the viewport to know whether hardware
                    // acceleration and shaders are in use; the flag passed on is true when either
                    // is missing.
                    IWorkspaceInternal p = (IWorkspaceInternal)((IViewportInternal)a.Viewport).parent;

                    VBOParamsTexture data = new VBOParamsTexture()
                    {
                        indices = m.TriangleArray
                        ,
                        vertices = m.PointArray
                        ,
                        normals = m.NormalArray
                        ,
                        TextureCoordinates = ComputeTextureCoords(m, !p.IsHardwareAccelerated || !p.UseShaders, textLength, a.RenderContext.IsDirect3D)
                    };

                    a.RenderContext.DrawIndexedTriangles(data);
                }
                else
                {
                    VBOParams data = new VBOParams()
                    {
                        indices = m.TriangleArray
                        ,
                        vertices = m.PointArray
                        ,
                        normals = m.NormalArray
                    };

                    a.RenderContext.DrawIndexedTriangles(data);
                }
            }

            private float[] ComputeTextureCoords(FastMesh m, bool useShaders, float textLength, bool isDirect3D)
            {
                // Works on a copy so the mesh's stored coordinates stay untouched and can be
                // transformed again on the next draw.
                float[] texCoord = new float[m.TextureCoordsArray.Length];

                Array.Copy(m.TextureCoordsArray, texCoord, texCoord.Length);

                // Compute texture coordinates
                float su = this.TextureScaleU;
                float sv = this.TextureScaleV;

                // When the flag is true the scales are divided by textLength, so scale 3 with
                // textLength 1.5 gives 2.
                if (useShaders)
                {
                    su /= textLength;
                    sv /= textLength;
                }

                // A 3x3 matrix built from scale, offset and rotation is applied to each coordinate
                // pair as the homogeneous vector (u, v, 1).
                float[,] matrix = Geometry.Utility.GetTransformationMatrix(su, sv, this.TextureOffsetU, this.TextureOffsetV, this.TextureRotationAngle);
                float[] textCoord;

                for (int i = 0; i < texCoord.Length; i += 2)
                {
                    // Compute offset & rotation for texture coordinates
                    textCoord = Geometry.Matrix.Multiply3x(matrix, new float[] { texCoord[i], texCoord[i + 1], 1 });

                    texCoord[i] = textCoord[0];
                    // For Direct3D the V axis is flipped, so a transformed v of 0.25 becomes 0.75.
                    texCoord[i + 1] = isDirect3D ? 1f - textCoord[1] : textCoord[1];
                }

                return texCoord;
            }

            internal bool IsParametricEmpty()
            {
                // True both for a null array and for an empty one.
                return (this.Parametric == null || this.Parametric.Length == 0);
            }

            /// <summary>
            /// Reports whether both faces have planes and those planes coincide within the
            /// planarity tolerance. It returns false, with None, when either face yields no plane
            /// from GetPlane.
            /// </summary>
            internal bool TryGetCoincidentType(Face f, out FaceRelation coincideType, bool surfaceOnly)
            {
                Face thisFace = this;
                Geometry.Plane thisPlane = null;
                Geometry.Plane otherPlane = null;

                coincideType = FaceRelation.None;

                // The planes must be evaluated even if Surface != PlanarSurf for cases like NurbsSurf.
                thisPlane = thisFace.GetPlane(surfaceOnly);

                if (thisPlane == null)
                {
                    return false;
                }

                otherPlane = f.GetPlane(surfaceOnly);

                if (otherPlane == null)
                {
                    return false;
                }

                // Only coincident planes count; parallel but distinct or intersecting planes fall
                // through to false.
                if (Geometry.Plane.Intersection(thisPlane, otherPlane, Geometry.Utility.PlanarityTolerance, out Geometry.Segment3D intersectionLine) == Geometry.planeIntersectionType.Coincide)
                {
                    // Opposite is chosen when the two plane normals point in opposite directions,
                    // otherwise Coincident.
                    coincideType = (Geometry.Vector3D.AreOpposite(thisPlane.AxisZ, otherPlane.AxisZ) ? FaceRelation.Opposite : FaceRelation.Coincident);

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Uses only the first parametric surface of each face, and reads the cached
            /// BooleanPlane values directly, so they are set only if GetPlane or GetFacePlane has
            /// already run for each face.
            /// </summary>
            internal FaceRelation GetCoincidenceType(Face other)
            {
                return Entities.Surface.CoincidentFacesMap(Parametric[0], other.Parametric[0], this.BooleanPlane, other.BooleanPlane);
            }

            /// <summary>
            /// Public entry that allows the non-planar surface checks, returning the face plane or
            /// null.
            /// </summary>
            public Geometry.Plane IsPlanar()
            {
                return GetPlane(false);
            }

            /// <summary>
            /// Like GetFacePlane, but recognizes more surface types as planar when surfaceOnly is
            /// false: extrusions, revolutions and flat cones that lie in one plane, and planar
            /// NURBS surfaces. It shares the same BooleanPlane cache.
            /// </summary>
            internal Geometry.Plane GetPlane(bool surfaceOnly)
            {
                if (!this.HasBooleanPlane)
                {
                    if (this.Surface.GetType() == typeof(Geometry.PlanarSurf))
                    {
                        this.BooleanPlane = (Geometry.Plane)((Geometry.PlanarSurf)Surface).Plane.Clone();

                        if (!this.Sense)
                        {
                            this.BooleanPlane = new Geometry.Plane(this.BooleanPlane.Origin, -1 * this.BooleanPlane.AxisX, this.BooleanPlane.AxisY);
                        }
                    }
                    else if (!surfaceOnly)
                    {
                        if (this.Surface is Geometry.TabulatedSurf tabulatedSurf)
                        {
                            Geometry.Vector3D generatrix = (Geometry.Vector3D)tabulatedSurf.Generatrix.Clone();
                            generatrix.Normalize();

                            // An extrusion lies in a plane if its directrix is straight, or if the
                            // directrix is planar and the generatrix lies in that plane, meaning
                            // it is orthogonal to the plane's normal.
                            if (Geometry.UtilityEx.IsLine(tabulatedSurf.Directrix) || (tabulatedSurf.Directrix.IsPlanar(Geometry.Utility.tol, out Geometry.Plane p2) && Geometry.Vector3D.AreOrthogonal(p2.AxisZ, generatrix)))
                            {
                                double multiplier = this.Sense ? 1 : -1;

                                this.BooleanPlane = new Geometry.Plane(tabulatedSurf.Directrix.StartPoint, multiplier * tabulatedSurf.Directrix.StartTangent, (Geometry.Vector3D)tabulatedSurf.Generatrix.Clone());
                            }
                        }
                        else if (this.Surface is Geometry.RevolvedSurf rs)
                        {
                            // A revolution is flat if a straight generatrix is orthogonal to the
                            // axis (a disk or ring), or if the generatrix lies in a plane
                            // perpendicular to the axis. The plane is built from the generatrix
                            // start, its tangent and the cross product of axis and tangent.
                            if ((Geometry.UtilityEx.IsLine(rs.Generatrix) && Geometry.Vector3D.AreOrthogonal(rs.Plane.AxisZ, rs.Generatrix.StartTangent)) || (rs.Generatrix.IsPlanar(Geometry.Utility.tol, out Geometry.Plane p1) && Geometry.Vector3D.AreParallel(rs.Plane.AxisZ, p1.AxisZ)))
                            {
                                double multiplier = this.Sense ? 1 : -1;

                                this.BooleanPlane = new Geometry.Plane(rs.Generatrix.StartPoint, multiplier * rs.Generatrix.StartTangent, Geometry.Vector3D.Cross(rs.Plane.AxisZ, rs.Generatrix.StartTangent));
                            }
                        }
                        else if (this.Surface is Geometry.ConicalSurf cs)
                        {
                            // A half angle of a right angle, within tolerance, makes the cone a
                            // flat plane.
                            if (Math.Abs(cs.HalfAngle - Math.PI / 2) < Geometry.Utility.tol)
                            {
                                this.BooleanPlane = (Geometry.Plane)cs.Plane.Clone();

                                if (!this.Sense)
                                {
                                    this.BooleanPlane.Flip();
                                }
                            }
                        }
                        else if (this.Surface is Geometry.NurbsSurf ns && ns.IsPlanar(Geometry.Utility.tol, out Geometry.Plane p))
                        {
                            // The plane returned by the NURBS planarity test is flipped for a
                            // reversed face, so its normal agrees with the face orientation.
                            if (!this.Sense)
                            {
                                p.Flip();
                            }

                            this.BooleanPlane = p;
                        }
                    }

                    // Set even when no case matched, so an unrecognized surface is not examined
                    // again and null stays cached.
                    this.HasBooleanPlane = true;
                }

                return this.BooleanPlane;
            }

#region BooleanOperation support
            /// <summary>
            /// Matches this face's trim curves against those of f, recording in Remap f's edge
            /// index against this face's edge index for each pair found. When opposite is false a
            /// pair must run in opposing directions; when true, in the same direction. It returns
            /// true only when every trim of f is consumed. Any mismatch in loop or trim counts
            /// makes the first match return false. For two four-sided faces sharing all four edges,
            /// each edge matches once, f's list empties, and Remap gets four entries.
            /// </summary>
            internal bool TryMatchTrimEdges(Face f, double tol, Dictionary<int, int> Remap, out bool coincidentContours, bool opposite)
            {
                Face thisFace = this;

                coincidentContours = false;

                Geometry.Point3D thisFaceBStart, thisFaceBEnd;
                thisFace.Parametric[0].ControlBoundingBox(out thisFaceBStart, out thisFaceBEnd);

                Geometry.Point3D otherFaceBStart, otherFaceBEnd;
                f.Parametric[0].ControlBoundingBox(out otherFaceBStart, out otherFaceBEnd);

                // The control-point boxes may be apart by up to twice the planarity tolerance on
                // each axis and still be considered touching.
                double acceptance = 2 * Geometry.Utility.PlanarityTolerance;

                // Check if bounding boxes of faces are too far away.
                if (!(Geometry.Utility.DoOverlapOrTouch(thisFaceBStart.X, thisFaceBEnd.X, otherFaceBStart.X, otherFaceBEnd.X, acceptance)
                    && Geometry.Utility.DoOverlapOrTouch(thisFaceBStart.Y, thisFaceBEnd.Y, otherFaceBStart.Y, otherFaceBEnd.Y, acceptance)
                    && Geometry.Utility.DoOverlapOrTouch(thisFaceBStart.Z, thisFaceBEnd.Z, otherFaceBStart.Z, otherFaceBEnd.Z, acceptance)))
                {
                    return false;
                }

                // Set when the faces differ in loop count, in outer-loop segment count or in trim
                // count; after it is set, any matching pair makes the method return false instead
                // of continuing.
                bool oneOfTwoBreakWithIllegalIntersection =
                    /* The loop of a non-intersecting face can't show up inside another face. */
                    thisFace.Loops.Length != f.Loops.Length;

                Loop l1 = thisFace.Loops[0];
                Loop l2 = f.Loops[0];

                if (l1.Segments.Length != l2.Segments.Length)
                {
                    oneOfTwoBreakWithIllegalIntersection = true;
                }

                // Trims are cloned and flattened into single curves so that matched ones can be
                // removed from otherTrims without touching the faces.
                List<ICurve> thisTrims = new List<ICurve>();

                foreach (ICurve c in thisFace.Parametric[0].Trimming.ContourList)
                {
                    foreach (TrimCurve z in c.GetIndividualCurves())
                    {
                        thisTrims.Add((ICurve)z.Clone());
                    }
                }

                List<ICurve> otherTrims = new List<ICurve>();

                foreach (ICurve c in f.Parametric[0].Trimming.ContourList)
                {
                    foreach (TrimCurve z in c.GetIndividualCurves())
                    {
                        otherTrims.Add((ICurve)z.Clone());
                    }
                }

                if (thisTrims.Count != otherTrims.Count)
                {
                    oneOfTwoBreakWithIllegalIntersection = true;
                }

                int i, j, x;
                Curve.CoincidenceResult result;
                Geometry.Point3D p1, p2;
                ICurve tmp1, tmp2;
                bool onlyOneIntersection;
                bool opposingOrientedContours, parallelOrientedContours;
                
                for (i = 0; i < thisTrims.Count; i++)
                {
                    tmp1 = ((TrimCurve)thisTrims[i]).Edge;
                    x = otherTrims.Count;

                    // Scanning backwards lets RemoveAt drop the matched item without shifting the
                    // entries still to be visited.
                    for (j = x - 1; j >= 0; j--) // backwards for RemoveAt
                    {
                        tmp2 = ((TrimCurve)otherTrims[j]).Edge;

                        // Only the overlapping and parallel or opposite results count as a match
                        // here; the Equal results that AreTrimsCoincident also accepts are not
                        // included.
                        result = Curve.ComputeOverlap(tmp1.GetNurbsForm(), tmp2.GetNurbsForm(), out p1, out p2, out onlyOneIntersection, 1);
                        opposingOrientedContours = result == Curve.CoincidenceResult.Opposite || result == Curve.CoincidenceResult.OppositeOverlap;
                        parallelOrientedContours = result == Curve.CoincidenceResult.Parallel || result == Curve.CoincidenceResult.ParallelOverlap;
                        
                        // the contours lie on the same plane, are overlapping
                        // and check if they're the same for faceB
                        if ((!opposite && opposingOrientedContours) || (opposite && parallelOrientedContours))
                        {
                            // If f's edge index is already mapped, the first mapping is kept.
                            if (!Remap.ContainsKey(otherTrims[j].EdgeIndex))
                            {
                                Remap.Add(otherTrims[j].EdgeIndex, thisTrims[i].EdgeIndex);
                            }

                            // When this contour is found in the other contour list, remove both.
                            otherTrims.RemoveAt(j);

                            // at least 1 contour found
                            coincidentContours = true;

                            // A break leaves j at the removed position, zero or more, which the
                            // check after the scan relies on.
                            if (!oneOfTwoBreakWithIllegalIntersection)
                            {
                                break; // ok
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (opposite)
                        {
                            // check if the current other contour's start or mid point is inside thisFace and not at its border
                            if (IsAnyPointInsideTrim(thisFace, tmp2, ref coincidentContours, tol))
                            {
                                // In the same-direction mode, a curve of f that reaches into this
                                // face's interior, or a curve of this face inside f, means the
                                // faces overlap rather than just sharing edges.
                                return false;
                            }

                            // check if the current contour's start or mid point is inside the other face and not at its border
                            if (IsAnyPointInsideTrim(f, tmp1, ref coincidentContours, tol))
                            {
                                return false;
                            }
                        }
                    }

                    // other face with all loops but only one intersecting is illegal
                    if (otherTrims.Count != 0 && j < 0)
                    {
                        // check point only for the boundary that didn't intersect.
                        f.Parametric[0].Project(tmp1.StartPoint, out Geometry.Point2D projPoint);
                        // This part runs only when the scan ended without a break (j below zero)
                        // while trims of f remain, meaning the current curve of this face found no
                        // partner. The start of its edge is projected into f's parameter space.
                        Region faceTrim = f.Parametric[0].Trimming;

                        // the point is not on the edge of the curve (inside or on it)
                        if (faceTrim.IsPointInside(new Geometry.Point3D(projPoint.X, projPoint.Y, 0)) && !faceTrim.IsPointOnContour(new Geometry.Point3D(projPoint.X, projPoint.Y, 0), tol))
                        {
                            // A start point strictly inside f's trimmed region, not on its border,
                            // means the faces overlap; this is reported through coincidentContours
                            // with a false result.
                            coincidentContours = true;

                            return false;
                        }

                        // An unmatched curve lying outside or on f's border makes any later match
                        // fail as well.
                        oneOfTwoBreakWithIllegalIntersection = true;
                    }
                }

                // At the end if there are some trimming contours left, face was split in parts
                // but could have still one outer loop, return true.
                if (otherTrims.Count == 0)
                {
                    // Any trim of f left unmatched gives false, even when some pairs were recorded
                    // in Remap.
                    return true;
                }

				return false;
            }

            /// <summary>
            /// Returns true when every trim curve of this face overlaps some trim curve of f with
            /// the required orientation: opposing when isOpposite is false, same direction when
            /// true. Unlike TryMatchTrimEdges, matched curves of f are not removed, so several
            /// curves of this face may match the same one, and counts are not compared. A face with
            /// no trim curves gives true once the box test passes.
            /// </summary>
            internal bool AreTrimsCoincident(Face f, double tolerance, bool isOpposite)
            {
                Face thisFace = this;

                Geometry.Point3D thisFaceBStart;
                Geometry.Point3D thisFaceBEnd;

                thisFace.Parametric[0].ControlBoundingBox(out thisFaceBStart, out thisFaceBEnd);

                Geometry.Point3D otherFaceBStart;
                Geometry.Point3D otherFaceBEnd;

                f.Parametric[0].ControlBoundingBox(out otherFaceBStart, out otherFaceBEnd);

                // Same box test as in TryMatchTrimEdges: boxes apart by more than twice the
                // planarity tolerance on any axis mean no coincidence.
                double acceptance = 2 * Geometry.Utility.PlanarityTolerance;

                // Check if bounding boxes of faces are too far away.
                if (!(Geometry.Utility.DoOverlapOrTouch(thisFaceBStart.X, thisFaceBEnd.X, otherFaceBStart.X, otherFaceBEnd.X, acceptance)
                    && Geometry.Utility.DoOverlapOrTouch(thisFaceBStart.Y, thisFaceBEnd.Y, otherFaceBStart.Y, otherFaceBEnd.Y, acceptance)
                    && Geometry.Utility.DoOverlapOrTouch(thisFaceBStart.Z, thisFaceBEnd.Z, otherFaceBStart.Z, otherFaceBEnd.Z, acceptance)))
                {
                    return false;
                }

                // Trims from outer and inner contours are flattened into single cloned curves.
                List<TrimCurve> thisTrims = thisFace.Parametric[0].Trimming.ContourList
                    .SelectMany(x => x.GetIndividualCurves())
                    .Select(x => (TrimCurve)((TrimCurve)x).Clone())
                    .ToList();

                List<TrimCurve> otherTrims = f.Parametric[0].Trimming.ContourList
                    .SelectMany(
                    // internal contour curves are also added individually
                    x => x.GetIndividualCurves()
                    )
                    .Select(x => (TrimCurve)((TrimCurve)x).Clone())
                    .ToList();

                // assume that extrusions won't have curves overlapping
                bool pointInside = true;
                Curve.CoincidenceResult result;

                foreach (TrimCurve thisContour in thisTrims)
                {
                    bool anyMatch = false;

                    foreach (TrimCurve otherContour in otherTrims)
                    {
                        result = Curve.ComputeOverlap(thisContour.Edge.GetNurbsForm(), otherContour.Edge.GetNurbsForm(), out Geometry.Point3D dummy1, out Geometry.Point3D dummy2, out bool dummy3, 1);

                        // Overlap, partial overlap and equality all count here, each in both
                        // orientations.
                        bool opposingOrientedContours = result == Curve.CoincidenceResult.Opposite || result == Curve.CoincidenceResult.OppositeOverlap || result == Curve.CoincidenceResult.OppositeEqual;
                        bool parallelOrientedContours = result == Curve.CoincidenceResult.Parallel || result == Curve.CoincidenceResult.ParallelOverlap || result == Curve.CoincidenceResult.ParallelEqual;

                        // the contours lie on the same plane, are overlapping and check if they're the same for faceB
                        if (
                        (!isOpposite && opposingOrientedContours) ||
                        (isOpposite && parallelOrientedContours)
                        )
                        {
                            anyMatch = true;
                            break;
                        }
                    }

                    // One curve without a partner is enough to decide false, so the scan stops
                    // there.
                    if (!anyMatch)
                    {
                        pointInside = false;
                        break;
                    }
                }

                if (pointInside)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Projects the start point and the mid-domain point of otherContour into the parameter
            /// space of thisFace's first surface. It returns true, and sets coincidentContours, as
            /// soon as one of them lies inside the trimmed region and not on its contour within
            /// tol.
            /// </summary>
            private static bool IsAnyPointInsideTrim(Face thisFace, ICurve otherContour, ref bool coincidentContours, double tol)
            {
                // Two sample points are used so that a curve whose start lies on the border can
                // still be caught through its middle.
                Geometry.Point2D[] points = new Geometry.Point2D[2];
                thisFace.Parametric[0].Project(otherContour.StartPoint, out points[0]);
                thisFace.Parametric[0].Project(otherContour.PointAt(otherContour.Domain.Mid), out points[1]);
                Region faceTrim = thisFace.Parametric[0].Trimming;

                foreach (Geometry.Point2D p in points)
                {
                    // the point is not on the edge of the curve (inside or on it)
                    if (faceTrim.IsPointInside(new Geometry.Point3D(p.X, p.Y)) && !faceTrim.IsPointOnContour(new Geometry.Point3D(p.X, p.Y), tol))
                    {
                        // Only set to true here; a false result leaves the caller's flag as it
                        // was.
                        coincidentContours = true;

                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Rewrites trim-curve edge indices on every parametric surface through remap. Only
            /// curves with an index other than -1 whose FromBooleanIntersection equals the given
            /// flag are changed, and only when remap has an entry for them. Null surfaces are
            /// skipped.
            /// </summary>
            internal void RemapTrimEdgeIndices(Dictionary<int, int> remap, double tessTol, bool fromBooleanIntersection)
            {
                Surface[] thisParam = this.Parametric;

                if (thisParam == null)
                {
                    return;
                }                

                for (int k = 0; k < thisParam.Length; k++)
                {
                    if (thisParam[k] == null)
                    {
                        continue;
                    }

                    Region thisRegion = thisParam[k].Trimming;

                    for (int i = 0; i < thisRegion.ContourList.Count; i++)
                    {
                        ICurve[] contours = thisRegion.ContourList[i].GetIndividualCurves();                        

                        for (int j = 0; j < contours.Length; j++)
                        {
                            // After each curve is visited its FromBooleanIntersection is cleared,
                            // so a later call with the flag true finds none of these curves,
                            // whether they were remapped or not.
                            if (contours[j].EdgeIndex != -1 && contours[j].FromBooleanIntersection == fromBooleanIntersection)
                            {
                                if (remap.TryGetValue(contours[j].EdgeIndex, out int n))
                                {
                                    // The trim curves are rewritten directly, so the face's
                                    // trimming region itself carries the new indices.
                                    contours[j].EdgeIndex = n;
                                }
                            }
                            else
                            {
                                ((TrimCurve)contours[j]).Edge.Length();
                            }

                            ((TrimCurve)contours[j]).FromBooleanIntersection = false;
                        }
                    }
                }
            }
        #endregion

            /// <summary>
            /// Returns the index of the first loop that has a segment using the given edge index,
            /// or -1 when no loop does.
            /// </summary>
            internal int FindLoopIndexWithEdge(int edgeIndex)
            {
                for (int i = 0; i < this.Loops.Length; i++)
                {
                    // Count over the segments is compared with zero, so any single matching
                    // segment selects the loop.
                    if (this.Loops[i].Segments.Count(segment => segment.CurveIndex == edgeIndex) > 0)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }
    }
}
