/*
 * Implements the geometry, topology and drawing work of a single Brep face, whose Loops hold
 * OrientedEdge segments that index into an edge list the caller supplies. It measures how far
 * consecutive loop edges fail to meet, turns the face into a Mesh, into Surface copies or into
 * oriented 3D trim loops, and builds a closed silhouette outline from those loops. GetPlane and
 * ComputePlane detect a plane for flat faces and share one cache (plane, planeAlreadySet), which
 * GetTangentType reads directly. Drawing goes through DrawMesh, which can remap texture
 * coordinates, and the wrappers save and restore render-context colours or materials around it.
 * The remaining methods compare, remap, insert, replace and remove edges in the loops and trim
 * curves during plane splits and boolean work.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        public partial class Face : ISerializable, ICloneable
        {
            /// <summary>
            /// Returns the largest gap between the end of one oriented edge and the start of the
            /// next, over every loop and including the wrap from the last segment back to the
            /// first; the edges array is indexed by each segment's CurveIndex.
            /// </summary>
            public double GetError(Brep.Edge[] edges)
            {
                // Squared distances are never negative, so any real gap replaces this start value;
                // with no loops it survives, and the final square root of a negative number gives
                // NaN.
                double maxMetric2 = double.MinValue;

                for (int i = 0; i < Loops.Length; i++)
                {
                    Brep.Loop loop = Loops[i];
                    Brep.OrientedEdge oe1, oe2;
                    // Compares each segment with its successor, stopping one short of the end; the
                    // closing pair is handled after the loop.
                    for (int j = 0; j < loop.Segments.Length - 1; j++)
                    {
                        oe1 = loop.Segments[j];
                        oe2 = loop.Segments[j + 1];
                        double metric2 = Point3D.DistanceSquared(oe1.GetEndPoint(edges), oe2.GetStartPoint(edges));
                        if (metric2 > maxMetric2)
                        {
                            maxMetric2 = metric2;
                        }
                    }

                    // Closes the loop by comparing the last segment's end with the first segment's
                    // start, so each loop must have at least one segment or these indices go out
                    // of range.
                    oe1 = loop.Segments[loop.Segments.Length - 1];
                    oe2 = loop.Segments[0];
                    double metric2b = Point3D.DistanceSquared(oe1.GetEndPoint(edges), oe2.GetStartPoint(edges));
                    if (metric2b > maxMetric2)
                    {
                        maxMetric2 = metric2b;
                    }
                }

                // The square root is taken once, on the maximum only; e.g. gaps of 0.01 and 0.03
                // give squared values 0.0001 and 0.0009, the maximum 0.0009, and the result 0.03.
                return Math.Sqrt(maxMetric2);
            }

            /// <summary>
            /// Convert instance of Face class to an instance of Mesh class.
            /// </summary>
            /// <param name="meshNature">Nature of the mesh to be generated.</param>
            /// <param name="parent">An existing Entity. If null no attribute is assigned.</param>
            /// <param name="skipEdges">If true sharp edges of the mesh won't be detected.</param>
            /// <param name="texLength">Texture dimension on 3D surface.</param>
            /// <returns>An instance of Mesh class.</returns>
            public Mesh ConvertToMesh(Mesh.natureType meshNature = Mesh.natureType.Smooth, Entity parent = null, bool skipEdges = false, float texLength = 1)
            {
                // The mesh is built only from the existing tessellation, so a face that was never
                // tessellated cannot be converted.
                if (Tessellation == null)
                {
                    throw new EyeshotException(StringLookup.GetString(1159802739));
                }

                // Stays the returned result when the tessellation has no points, so an empty
                // tessellation yields an empty mesh of the requested nature rather than an error.
                Mesh result = new Mesh(0, 0, meshNature);

                if (Tessellation.PointArray.Length != 0)
                {
                    // The texture scales are divided by texLength while the offsets and rotation
                    // pass through unchanged; e.g. TextureScaleU 2 with texLength 4 gives a U
                    // scale of 0.5.
                    result = Utility.CreateMesh(
                        Tessellation.GetPoints(),
                        Tessellation.GetTriangles(),
                        meshNature,
                        TextureOffsetU,
                        TextureScaleU / texLength,
                        TextureOffsetV,
                        TextureScaleV / texLength,
                        TextureRotationAngle,
                        parent,
                        Color,
                        skipEdges,
                        MaterialName);

                    // On surfaces with a seam the tessellation has duplicated vertices along it;
                    // these are joined, and the extra flag is true only for conical and spherical
                    // surfaces.
                    if (Surface != null && Surface.HasSeam)
                    {
                        result.JoinEndPointsForClosedSurface(false, Surface is ConicalSurf || Surface is SphericalSurf, false);
                        // Both cached edge sets are dropped so that the ComputeEdges call below
                        // rebuilds them from the joined vertices instead of keeping data from
                        // before the join.
                        result.sharedEdges = null;
                        result.sharedEdgesForSilhouettesDraw = null; // must be recalculated skipping seams
                        result.ComputeEdges();
                    }

                    // Attributes are copied from the parent only when one is given; with a null
                    // parent the mesh keeps what CreateMesh assigned.
                    if (parent != null)
                    {
                        result.CopyAttributes(parent);
                    }
                }

                return result;
            }

            /// <summary>
            /// For each loop in Loops, returns the Composite Curve of Oriented trimmed curves on given surface.
            /// </summary>
            /// <param name="edges">Unordered Collection of edges.</param>
            /// <returns>An array of ICurve objects.</returns>
            public ICurve[] GetOrientedTrimLoops(IList<Edge> edges)
            {
                CompositeCurve compoCrv;
                int i, j;

                // One output slot per loop, in the same order as Loops, so the result index
                // matches the loop index; a loop with no segments leaves its slot null.
                int nloops = Loops.Length;
                ICurve[] curves = new ICurve[nloops];
                for (i = 0; i < nloops; i++)
                {
                    Loop loop = Loops[i];
                    // Each loop is assembled as a CompositeCurve of 3D edge curves, one for each
                    // segment.
                    compoCrv = new CompositeCurve();
                    { int cnt = loop.Segments.Length; for (j = 0; j < cnt; j++)
                        {
                            Brep.OrientedEdge orEdge = loop.Segments[j];

                            // The edge curve is cloned so the reversals below change only this
                            // copy and not the curve stored in the shared edge list.
                            var curve = (ICurve)edges[orEdge.CurveIndex].Curve.Clone();
                            // Tags the copy with its edge index so later consumers such as
                            // BuildOutline can relate each piece back to its edge.
                            curve.EdgeIndex = orEdge.CurveIndex;

                            if (!orEdge.Sense) // edge orientation is opposite of parametric orientation
                                curve.ReverseCurveDirection();
                            compoCrv.CurveList.Add(curve);
                        }
                    }

                    // Reversing both the list order and every curve turns the whole loop around; a
                    // segment already reversed for its own sense ends up in its stored direction
                    // again.
                    if (!loop.Sense) // boundary orientation is opposite of parametric orientation
                    {
                        compoCrv.CurveList.Reverse();
                        foreach (var curve in compoCrv.CurveList)
                            curve.ReverseCurveDirection();
                    }

                    // A loop with more than one curve is returned as the composite, a single-curve
                    // loop as that curve alone.
                    if (compoCrv.CurveList.Count > 1)
                        curves[i] = compoCrv;
                    else if (compoCrv.CurveList.Count == 1)
                        curves[i] = compoCrv.CurveList[0];
                }

                return curves;
            }

            /// <summary>
            /// Builds silhouette data for the face: all loop points in one shared array, an index
            /// array per loop, and closed line segments that carry the edge index of the curve they
            /// came from; returns null when the outer loop is too small to form a polygon.
            /// </summary>
            internal SilhouetteSegments BuildOutline(Edge[] unorderedCurves)
            {
                // Capacities are sized from the outer loop's segment count and the loop count;
                // they only pre-size the lists.
                List<Point3D> points = new List<Point3D>(Loops[0].Segments.Length);
                List<int[]> indices = new List<int[]>(Loops.Length);

                List<IndexLine> lines = new List<IndexLine>(points.Capacity);

                // The oriented trim loops give each loop its boundary in traversal order, which
                // the point and line order below relies on.
                var curves = GetOrientedTrimLoops(unorderedCurves);
                for (int loopIndex = 0; loopIndex < curves.Length; loopIndex++)
                {
                    // Each loop result is split back into its single curves so that every point
                    // can be tagged with the edge index of its own curve.
                    var individualCurves = curves[loopIndex].GetIndividualCurves();

                    List<Point3D> tmpPoints = new List<Point3D>(individualCurves.Length);
                    List<int> edgeIndices = new List<int>(individualCurves.Length);
                    foreach (var curve in individualCurves)
                    {
                        // The cast requires every trim curve to also be an Entity, because its
                        // Vertices supply the polyline points.
                        var tmpCurve = (Entity)curve;
                        // The last vertex of each curve is skipped because it coincides with the
                        // first vertex of the next curve in the loop, so shared corners are not
                        // duplicated.
                        int cntvert = tmpCurve.Vertices.Length; for (int j = 0; j < cntvert - 1; ++j)
                        {
                            tmpPoints.Add(tmpCurve.Vertices[j]);
                            edgeIndices.Add(curve.EdgeIndex);
                       }

                    }

                    // Fewer than three points cannot enclose an area; a degenerate outer loop
                    // aborts the whole outline, while a degenerate inner loop is only skipped.
                    if (tmpPoints.Count < 3)
                    {
                        if (loopIndex == 0) // outer boundary
                            return null;
                        continue;
                    }

                    int[] loopIndices = new int[tmpPoints.Count];
                    IndexLine[] tmpLines = new IndexLine[tmpPoints.Count];

                    // Indices continue from the points gathered so far, so each loop gets a
                    // consecutive block of global indices in the shared array.
                    int index1 = points.Count;

                    for (int i = 0; i < tmpPoints.Count; i++)
                    {
                        loopIndices[i] = index1;

                        // Each point links to the next, and the last links back to the block start
                        // to close the loop; e.g. with 4 points already stored and a loop of 3,
                        // the lines are 4-5, 5-6 and 6-4.
                        if (i < tmpPoints.Count - 1)
                            tmpLines[i] = new HiddenLinesView.SilhouetteEdge(index1, index1 + 1, edgeIndices[i]);
                        else
                            tmpLines[i] = new HiddenLinesView.SilhouetteEdge(index1, points.Count, edgeIndices[i]);

                        index1++;
                    }

                    points.AddRange(tmpPoints);
                    indices.Add(loopIndices);
                    lines.AddRange(tmpLines);
                }

                // Setting first loop with greater area.
                if (indices.Count > 1)
                {
                    // Both loops are projected onto the face plane so the containment test runs in
                    // 2D; the plane comes from the shared cache and may have been computed
                    // earlier.
                    var thisPlane = GetPlane(false);
                    Point2D[] tmpPts = new Point2D[indices[0].Length];
                    for (int i = 0; i < tmpPts.Length; i++)
                        tmpPts[i] = thisPlane.Project(points[indices[0][i]]);
                    // If the first point of the second loop is outside the first loop's polygon,
                    // the list order is reversed, which for two loops swaps them so the enclosing
                    // loop comes first.
                    if (!Utility.PointInPolygon(thisPlane.Project(points[indices[1][0]]), tmpPts))
                        indices.Reverse();
                }

                // The points, per-loop indices and closed segments are handed over together, and
                // the segments refer to points through the global indices built above.
                SilhouetteSegments info = new SilhouetteSegments(points.ToArray(), indices.ToArray());
                info.segs = lines.ToArray();
                return info;
            }

            /// <summary>
            /// Determines the Equation of Plane of only planar faces and stores it in plane property.
            /// </summary>
			/// <param name="skipNurbs">If true only planar surface is checked and Nurbs surfaces are skipped for performance.</param>
            internal Plane GetPlane(bool skipNurbs)
            {
                // The result is cached in plane and planeAlreadySet, which ComputePlane shares, so
                // whichever of the two methods runs first decides the value later calls return.
                if (!planeAlreadySet)
                {
                    // An exact type match, so a subclass of PlanarSurf does not take this branch.
                    if (Surface.GetType() == typeof(PlanarSurf))
                    {
                        plane = (Plane)((PlanarSurf)Surface).Plane.Clone();
                        // Negating AxisX while keeping AxisY reverses the plane normal, so the
                        // returned plane faces the same way as the face when Sense is false.
                        if (!Sense)
                            plane = new Plane(plane.Origin, -1.0 * plane.AxisX, plane.AxisY);
                    }
                    else if (!skipNurbs)
                    {
                        // Without parametric surfaces only a tabulated surface swept from a
                        // straight directrix can be treated as planar; every other case returns
                        // null without setting the cache flag, so it is evaluated again next time.
                        if (IsParametricEmpty())
                        {
                            TabulatedSurf tabSurf = Surface as TabulatedSurf;
                            if (tabSurf != null && Utility.IsLine(tabSurf.Directrix))
                            {
                                int direction = Sense ? 1 : -1;
                                // The plane is spanned by the directrix tangent, signed by the
                                // face sense, and the sweep direction, which is exactly the flat
                                // strip swept by a line.
                                plane = new Plane((Point3D)tabSurf.Directrix.StartPoint.Clone(), direction * tabSurf.Directrix.StartTangent, (Vector3D)tabSurf.Generatrix.Clone());
                            }
                            else
                                return null;
                        }
                        // surfaces
                        else if (Parametric[0].IsPlanar(1e-9, out Plane parametricPlane))
                            plane = parametricPlane;
                    }

                    // Set even when no branch produced a plane, so a call made with skipNurbs true
                    // on a non-planar surface caches a null result.
                    planeAlreadySet = true;
                }

                return plane;
            }

            /// <summary>
            /// Texture offset on 3D surface along U axis.
            /// </summary>
            public float TextureOffsetU { get; set; }

            /// <summary>
            /// Texture offset on 3D surface along V axis.
            /// </summary>
            public float TextureOffsetV { get; set; }

            /// <summary>
            /// Texture rotation on 3D surface.
            /// </summary>
            public float TextureRotationAngle { get; set; }

            /// <summary>
            /// Convert instance of Face class to an array of NurbsSurface class.
            /// </summary>
            /// <param name="parent">An existing Entity. If null no attribute is copied.</param>
            /// <returns>An array of NurbsSurface class.</returns>
            public Surface[] ConvertToSurface(Entity parent = null)
            {
                // The conversion works only from the parametric surfaces, so a face without them
                // cannot be converted.
                if (Parametric == null)
                {
                    throw new EyeshotException("Null surface.");
                }

                // One output surface per parametric surface; an empty array yields an empty
                // result.
                var cnt = Parametric.Length;
                var res = new Surface[cnt];

                for (var j = 0; j < cnt; j++)
                {
                    // Each surface is cloned, so changing the texture and attribute values below
                    // leaves the face's own parametric surfaces untouched.
                    Surface ns = (Surface)Parametric[j].Clone();
                    ns.TextureOffsetU = TextureOffsetU;
                    ns.TextureScaleU = TextureScaleU;
                    ns.TextureOffsetV = TextureOffsetV;
                    ns.TextureScaleV = TextureScaleV;
                    ns.TextureRotationAngle = TextureRotationAngle;
                    if (parent != null)
                    {
                        // The parent's attributes are copied first so that the face's own colour
                        // and material, when present, override them afterwards.
                        ns.CopyAttributes(parent);

                        // A face colour switches the surface to colour by entity, so the face
                        // colour is shown instead of a colour inherited from the parent.
                        if (Color != null)
                        {
                            ns.ColorMethod = colorMethodType.byEntity;
                            ns.Color = Color.Value;
                        }

                        if (MaterialName != null)
                            ns.MaterialName = MaterialName;
                    }
                    res[j] = ns;
                }

                return res;
            }

            /// <summary>
            /// Reverses normals orientation.
            /// </summary>
            public void Flip()
            {
                // The face sense, every loop sense and the U direction of each parametric surface
                // are all toggled together so the normal, the boundary direction and the surface
                // parameterisation stay consistent.
                Sense = !Sense;

                ReverseLoopsAndSurfaces();
            }

            internal void ReverseLoopsAndSurfaces()
            {
                // Only the loop sense flag is toggled; the segment order inside each loop is left
                // as it is.
                foreach (var loop in Loops)
                    loop.Sense = !loop.Sense;

                // Reversing U on each parametric surface reverses its normal to match the toggled
                // face sense.
                if (Parametric != null)
                    foreach (var surf in Parametric)
                        surf.ReverseU();
            }

            /// <summary>
            /// Populates the serialization info with the data of this face.
            /// </summary>
            /// <param name="info">Serialization info.</param>
            /// <param name="ctxt">Serialization context.</param>
            public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
            {
                // Only the loops, surface, sense, face data and the texture values are written,
                // each under a fixed key name.
                info.AddValue("Loops", Loops);
                info.AddValue("Surface", Surface);
                info.AddValue("Sense", Sense);
                info.AddValue("FaceData", FaceData);
                info.AddValue("TextureOffsetU", TextureOffsetU);
                info.AddValue("TextureOffsetV", TextureOffsetV);
                info.AddValue("TextureScaleU", TextureScaleU);
                info.AddValue("TextureScaleV", TextureScaleV);
                info.AddValue("TextureRotationAngle", TextureRotationAngle);
            }

            /// <summary>
            /// Draw exactly as Entity.Draw.
            /// </summary>
            /// <param name="data">Draw parameters.</param>
            /// <param name="textureLength">Texture length [0.0 - 1.0].</param>
            /// <remarks>only internal use</remarks>
            public void Draw(DrawParams data, float textureLength)
            {
                // A drawing tessellation, when set, takes precedence over the regular
                // tessellation.
                DrawMesh(data, drawTessellation ?? Tessellation, textureLength);
            }

            internal void DrawWithFaceColor(DrawParams data)
            {
                // The current wire colour and material values are captured first so they can be
                // put back after drawing; otherwise the face colour would remain active for
                // whatever is drawn next.
                var currentWireColor = data.RenderContext.CurrentWireColor;
                var currentMaterialDiffuse = data.RenderContext.CurrentMaterial.Diffuse;
                var currentBackMaterialDiffuse = data.RenderContext.CurrentBackMaterial.Diffuse;
                var currentMaterialAmbient = data.RenderContext.CurrentMaterial.Ambient;

                // Requires the face Color to be set, since its Value is read without a check.
                SetEntityColorForFace(data, Color.Value);

                // Drawn with texture length 1, so the texture scales are applied unchanged.
                DrawMesh(data, drawTessellation ?? Tessellation, 1);

                // The captured states are restored in the same group in which they were saved.
                data.RenderContext.SetColorWireframe(currentWireColor, false);
                data.RenderContext.SetMaterialFrontDiffuse(currentMaterialDiffuse, false);
                data.RenderContext.SetMaterialBackDiffuse(currentBackMaterialDiffuse, false);
                data.RenderContext.SetMaterialFrontAmbient(currentMaterialAmbient, false);
            }

            internal void DrawWithMaterial(DrawParams data, float textureLength)
            {
                // Only the Rendered display mode uses materials; every other mode falls back to
                // colour-based drawing.
                var render = data.Viewport.DisplayMode == displayType.Rendered;
                var hasEntribsMaterialName = !string.IsNullOrEmpty(MaterialName);

                if (render)
                {
                    // The material assigned for rendering takes precedence, and the render
                    // context's current material is the fallback when none is set.
                    var entityHqrMaterial = ((RenderParams)data).hqrData.Material ?? data.RenderContext.CurrentMaterial;
                    Material materialToUseForColoring = null;

                    if (hasEntribsMaterialName)
                        materialToUseForColoring = ((RenderParams)data).materials[MaterialName];
                    else
                    {
                        // if no entity material, Eyeshot tries to use entity color
                        materialToUseForColoring = (Material)entityHqrMaterial.Clone();
                        materialToUseForColoring.Diffuse = Color.Value;
                    }

                    // The coloured material is applied only for this face and the original is set
                    // back right after drawing, so later drawing keeps the entity material.
                    SetEntityMaterialForFace(data, materialToUseForColoring);

                    DrawMesh(data, Tessellation, textureLength);
                    SetEntityMaterialForFace(data, entityHqrMaterial);
                }
                else
                {
                    // Without a material name the face colour is used, which requires Color to be
                    // set; with a name the mesh is drawn with whatever state is already current.
                    if (!hasEntribsMaterialName)
                        DrawWithFaceColor(data);
                    else
                        DrawMesh(data, Tessellation, textureLength);
                }
            }

            void DrawMesh(DrawParams data, FastMesh tessellation, float textureLength)
            {
                VBOParamsTexture vboParams;

                // Texture data is sent only when the tessellation has texture coordinates;
                // otherwise plain positions, normals and indices are drawn.
                if (tessellation.TextureCoordsArray != null)
                {
                    vboParams = new VBOParamsTexture();
                    vboParams.indices = tessellation.TriangleArray;
                    vboParams.vertices = tessellation.PointArray;
                    vboParams.normals = tessellation.NormalArray;
                    // Texture coordinates go through the face's texture transform on every draw,
                    // while the tessellation's own array is left unchanged.
                    vboParams.TextureCoordinates = GetTransformedTextureCoords(tessellation, textureLength);
                    data.RenderContext.DrawIndexedTriangles(vboParams);
                }
                else
                {
                    VBOParams vboParamsNotex = new VBOParams();
                    vboParamsNotex.indices = tessellation.TriangleArray;
                    vboParamsNotex.vertices = tessellation.PointArray;
                    vboParamsNotex.normals = tessellation.NormalArray;                        
                    data.RenderContext.DrawIndexedTriangles(vboParamsNotex);
                }
            }

            float[] GetTransformedTextureCoords(FastMesh tessellation, float texLength)
            {
                // The coordinates are copied first so the transform works on a fresh array and the
                // tessellation keeps its original values.
                float[] array = new float[tessellation.TextureCoordsArray.Length];
                Array.Copy(tessellation.TextureCoordsArray, array, array.Length);
                // Scales are divided by texLength before building the transform; e.g.
                // TextureScaleV 1 with texLength 0.5 gives a V scale of 2.
                var transformMatrix = Utility.GetTransformationMatrix(TextureScaleU / texLength, TextureScaleV / texLength, TextureOffsetU, TextureOffsetV, TextureRotationAngle);
                // Coordinates are stored as interleaved U,V pairs, so the loop steps by two and
                // each pair is treated as a homogeneous point with third component 1.
                for (int i = 0; i < array.Length; i += 2)
                {
                    var floats = Matrix.Multiply3x(transformMatrix, new float[] { array[i], array[i + 1], 1 });
                    array[i] = floats[0];
                    array[i + 1] = floats[1];
                }
                return array;
            }

            /// <summary>
            /// XElement associated with Face.
            /// </summary>
            /// <returns>The XML element of the face.</returns>
            internal System.Xml.Linq.XElement ToXElement()
            {
                // Sense is written as a byte, 1 for true and 0 for false.
                System.Xml.Linq.XElement faceWithSurface = new System.Xml.Linq.XElement("Face", new System.Xml.Linq.XAttribute("Sense", Convert.ToByte(Sense)));
                System.Xml.Linq.XElement surfElem = new System.Xml.Linq.XElement("Surface");
                // The surface XML is nested inside a Surface element, and the loops follow under a
                // Loops element in their array order.
                surfElem.Add(Surface.GetXElement()); // surface
                faceWithSurface.Add(surfElem);

                System.Xml.Linq.XElement boundary = new System.Xml.Linq.XElement("Loops");
                foreach (var loop in Loops)
                    boundary.Add(loop.GetXElement());

                faceWithSurface.Add(boundary);

                return faceWithSurface;
            }

            internal bool IsParametricEmpty()
            {
                // Null and a zero-length array are both treated as having no parametric surfaces.
                return Parametric == null || Parametric.Length == 0;
            }

            /// <summary>
            /// Checks if faces are tangent.
            /// </summary>
            /// <param name="face">Face to compare with.</param>
            internal bool TryGetTangentType(Face face, out tangentType tangencyType, bool skipNurbs)
            {
                Face f1 = this;
                Plane p1 = null;
                Plane p2 = null;

                tangencyType = tangentType.none;

                // Both planes come from ComputePlane and so go through the shared cache; if either
                // face is not planar the answer is false with tangency none.
                p1 = f1.ComputePlane(skipNurbs);
                if (p1 == null) return false;

                p2 = face.ComputePlane(skipNurbs);
                if (p2 == null) return false;

                // Only coincident planes count; parallel or crossing planes leave tangency none
                // and return false.
                if (Plane.Intersection(p1, p2, 1e-9, out Segment3D intersectionSegment) == planeIntersectionType.Coincide)
                {
                    // Opposite normals on the same plane give oppositePlane, otherwise samePlane.
                    tangencyType = (Vector3D.AreOpposite(p1.AxisZ, p2.AxisZ)
                                      ? tangentType.oppositePlane
                                      : tangentType.samePlane);
                    return true; // not tangent but both surfaces are coming from the same plane
                }

                return false;
            }

            /// <summary>
            /// Checks if Faces are both tangent and one of them is surrounded by the other.
            /// </summary>
            internal tangentType GetTangentType(Face face)
            {
                // Passes the cached plane fields directly without computing them, so a plane
                // method should have run on both faces first; only the first parametric surface of
                // each face is used.
                return devDept.Eyeshot.Entities.Surface.IsInnerSkinParametric(Parametric[0], face.Parametric[0], plane, face.plane);
            }

            /// <summary>
            /// Checks if face is Planar or tabulated line or conical with half angle = 90
            /// </summary>
            /// <remarks>i.e. simple test, does not check if NurbsSurface really flat</remarks>
            public Plane IsPlanar()
            {
                // Delegates to ComputePlane with NURBS checks enabled; null means no plane was
                // found.
                return ComputePlane(false);
            }

            internal Plane ComputePlane(bool skipNurbs)
            {
                if (!planeAlreadySet)
                {
                    // Same exact-type PlanarSurf branch as in GetPlane, sharing the cached plane
                    // and flag.
                    if (Surface.GetType() == typeof(PlanarSurf))
                    {
                        plane = (Plane)((PlanarSurf)Surface).Plane.Clone();
                        if (!Sense)
                            plane = new Plane(plane.Origin, -1.0 * plane.AxisX, plane.AxisY);
                    }
                    else if (!skipNurbs)
                    {
                        // The NURBS-and-other branch tries, in order, tabulated, revolved, conical
                        // and NURBS surfaces.
                        TabulatedSurf tabSurf = Surface as TabulatedSurf;
                        if (tabSurf != null)
                        {
                            var generatrix = (Vector3D)tabSurf.Generatrix.Clone();
                            generatrix.Normalize();

                            // A tabulated surface is flat when its directrix is a line, or when
                            // the directrix is planar and the sweep direction is orthogonal to
                            // that plane's normal, so the sweep stays in the directrix plane.
                            if (Utility.IsLine(tabSurf.Directrix) || (tabSurf.Directrix.IsPlanar(Utility.CosineTolerance, out var auxPlaneTab) && Vector3D.AreOrthogonal(auxPlaneTab.AxisZ, generatrix)))
                            {
                                // The face sense only signs the first axis, which reverses the
                                // plane normal for a reversed face.
                                int curveIndex = Sense ? 1 : -1;

                                plane = new Plane(tabSurf.Directrix.StartPoint, curveIndex * tabSurf.Directrix.StartTangent, (Vector3D)tabSurf.Generatrix.Clone());
                            }
                        }
                        else
                        {
                            RevolvedSurf revSurf = Surface as RevolvedSurf;
                            if (revSurf != null)
                            {
                                // By operator precedence this is a line generatrix orthogonal to
                                // the revolution axis, or a planar generatrix whose plane normal
                                // is parallel to the axis; both sweep a flat region.
                                if (Utility.IsLine(revSurf.Generatrix) && Vector3D.AreOrthogonal(revSurf.Plane.AxisZ, revSurf.Generatrix.StartTangent) || (revSurf.Generatrix.IsPlanar(Utility.CosineTolerance, out var auxPlaneRev) && Vector3D.AreParallel(revSurf.Plane.AxisZ, auxPlaneRev.AxisZ)))
                                {
                                    var curveIndex = Sense ? 1 : -1;
                                    // The second axis is the cross product of the revolution axis
                                    // and the generatrix tangent, so the plane contains the
                                    // generatrix and the direction it is swept in.
                                    plane = new Plane(revSurf.Generatrix.StartPoint, curveIndex * revSurf.Generatrix.StartTangent, Vector3D.Cross(revSurf.Plane.AxisZ, revSurf.Generatrix.StartTangent));
                                }
                            }
                            else
                            {
                                ConicalSurf conSurf = Surface as ConicalSurf;
                                if (conSurf != null)
                                {
                                    // A half angle within tolerance of pi/2 opens the cone into a
                                    // flat plane.
                                    if (Math.Abs(conSurf.HalfAngle - (Math.PI / 2)) < Utility.CosineTolerance)
                                    {
                                        plane = (Plane)conSurf.Plane.Clone();
                                        if (!Sense)
                                            plane.Flip();
                                    }
                                }
                                else
                                {
                                    NurbsSurf nsurf = Surface as NurbsSurf;
                                    if (nsurf != null)
                                    {
                                        // The NURBS surface is tested for flatness with the cosine
                                        // tolerance, and the found plane is flipped for a reversed
                                        // face before it is cached.
                                        if (nsurf.IsPlanar(Utility.CosineTolerance, out Plane auxPlane))
                                        {
                                            if (!Sense)
                                                auxPlane.Flip();
                                            plane = auxPlane;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Set on every path, so a face found non-planar caches null and returns null on
                // later calls.
                planeAlreadySet = true;

                return plane;
            }

            /// <summary>
            /// Checks if the trimming curves of the two faces coincide and collects the matching edge indices.
            /// </summary>
            /// <param name="face">Face to compare with.</param>
            /// <param name="tol">Tolerance.</param>
            /// <param name="intersectedEdges">Edge indices of the other face mapped to the matching edge indices of this face.</param>
            /// <param name="error">True if the faces overlap.</param>
            /// <param name="onlyTrims">If true curves with opposite direction are matched.</param>
            internal bool IsInsideFace(
                Face face,
                double tol,
                ref Dictionary<int, int> intersectedEdges,
                out bool error, bool onlyTrims
                )
            {
                Face f1 = this;
                error = false;

                // A quick reject: if the control-point bounding boxes of the first parametric
                // surfaces do not overlap or touch within 0.01, the faces cannot share trims.
                f1.Parametric[0].ControlBoundingBox(out Point3D min1, out Point3D max1);
                face.Parametric[0].ControlBoundingBox(out Point3D min2, out Point3D max2);
                if (!Utility.DoOverlapOrTouch(min1, max1, min2, max2, 0.01))
                    return false;

                // different records structural mismatch: unequal loop counts, unequal outer loop
                // sizes or unequal trim counts; it decides below whether a matched trim ends the
                // search.
                bool different = f1.Loops.Length != face.Loops.Length;
                Loop outer1 = f1.Loops[0];
                Loop outer2 = face.Loops[0];
                if (outer1.Segments.Length != outer2.Segments.Length)
                    different = true;

                List<ICurve> trims1 = new List<ICurve>();
                // Trim curves of both faces are collected as clones, so removing matches from the
                // lists does not touch the faces' trimming regions.
                foreach (ICurve contour in f1.Parametric[0].Trimming.ContourList)
                {
                    foreach (TrimCurve trim in contour.GetIndividualCurves())
                        trims1.Add((ICurve)trim.Clone());
                }

                List<ICurve> trims2 = new List<ICurve>();
                foreach (ICurve contour in face.Parametric[0].Trimming.ContourList)
                {
                    foreach (TrimCurve trim in contour.GetIndividualCurves())
                        trims2.Add((ICurve)trim.Clone());
                }

                if (trims1.Count != trims2.Count)
                    different = true;

                // Each trim of this face is compared with the unmatched trims of the other face;
                // matched trims are removed from trims2, so the result is true only when every
                // trim of the other face was matched.
                for (int i = 0; i < trims1.Count; i++)
                {
                    ICurve edge1 = ((TrimCurve)trims1[i]).Edge;
                    int count = trims2.Count;
                    int j;
                    // Scans backwards so that RemoveAt(j) on a match does not shift the entries
                    // still to be visited.
                    for (j = count - 1; j >= 0; j--)
                    {
                        ICurve edge2 = ((TrimCurve)trims2[j]).Edge;
                        // The overlap is classified on the NURBS form of the two 3D edges, and
                        // only its direction class is used.
                        Curve.overlapType overlap = Curve.GetOverlapType(edge1.GetNurbsForm(), edge2.GetNurbsForm(), out Point3D _, out Point3D _, out bool _);
                        bool sameDirection = overlap == Curve.overlapType.coincident || overlap == Curve.overlapType.overlapping;
                        bool oppositeDirection = overlap == Curve.overlapType.coincidentOpposite || overlap == Curve.overlapType.overlappingOpposite;

                        // With onlyTrims false same-direction overlaps match, with onlyTrims true
                        // opposite-direction overlaps match.
                        if (!onlyTrims && sameDirection || onlyTrims && oppositeDirection)
                        {
                            // Maps the other face's edge index to this face's edge index; if that
                            // key already exists the first mapping is kept.
                            if (!intersectedEdges.ContainsKey(trims2[j].EdgeIndex))
                                intersectedEdges.Add(trims2[j].EdgeIndex, trims1[i].EdgeIndex);

                            trims2.RemoveAt(j);
                            error = true;

                            // When the faces have the same structure the scan moves on to the next
                            // trim of this face; a structural mismatch ends the check with false
                            // after recording the match.
                            if (!different)
                                break;

                            return false;
                        }

                        // For a non-matching trim, its start point projected into this face's
                        // parameter space lying strictly inside the trimmed region, not merely on
                        // its contour within tol, means the faces overlap and the check stops.
                        f1.Parametric[0].Project(edge2.StartPoint, out Point2D uv1);
                        Region region1 = f1.Parametric[0].Trimming;
                        if (region1.IsPointInside(uv1) && !region1.IsPointOnContour(new Point3D(uv1.X, uv1.Y, 0), tol))
                        {
                            error = true;
                            return false;
                        }
                    }

                    // j below zero means the scan found no match for this trim; if unmatched trims
                    // remain, the same strict inside test is run the other way, projecting this
                    // trim's start point onto the other face.
                    if (trims2.Count != 0 && j < 0)
                    {
                        face.Parametric[0].Project(edge1.StartPoint, out Point2D uv2);
                        Region region2 = face.Parametric[0].Trimming;
                        if (region2.IsPointInside(uv2) && !region2.IsPointOnContour(new Point3D(uv2.X, uv2.Y, 0), tol))
                        {
                            error = true;
                            return false;
                        }

                        // A trim without a partner marks the faces as structurally different, so
                        // any later match ends the check.
                        different = true;
                    }
                }

                // True only when every trim of the other face was matched and removed.
                return trims2.Count == 0;
            }

            /// <summary>
            /// unset from all curves belonging to face 'this' all flags FromBooleanIntersection in order to avoid a further
            /// undesired manipulation of intersected edges, in particular during intersection repeat by fromBooleanAlgo the next time it is called and faces are tangent
            /// </summary>
            /// <param name="intersectedEdges">all edge indices belonging to 'this' face that are intersected: edgeIndex could be bigger than the correct index</param>
            /// <param name="tol">Tolerance.</param>
            /// <param name="onlyTrims">Only curves whose FromBooleanIntersection flag equals this value get their edge index updated.</param>
            internal void RemapBooleanEdges(Dictionary<int, int> intersectedEdges, double tol, bool onlyTrims)
            {
                // Faces without parametric surfaces have no trim curves to remap, and null
                // surfaces in the array are skipped.
                Surface[] surface = Parametric;
                if (surface == null)
                    return;

                for (int i = 0; i < surface.Length; i++)
                {
                    if (surface[i] == null)
                        continue;

                    Region trimming = surface[i].Trimming;
                    for (int j = 0; j < trimming.ContourList.Count; j++)
                    {
                        var indivTrimLoop = trimming.ContourList[j].GetIndividualCurves();
                        for (int k = 0; k < indivTrimLoop.Length; k++)
                        {
                            // Only curves with a real edge index and a FromBooleanIntersection
                            // flag equal to onlyTrims are remapped, and only when their index is a
                            // key in intersectedEdges.
                            if (indivTrimLoop[k].EdgeIndex != -1 && (indivTrimLoop[k].FromBooleanIntersection == onlyTrims))
                            {
                                int newIndex;
                                //check if curve was intersected
                                if (intersectedEdges.TryGetValue(indivTrimLoop[k].EdgeIndex, out newIndex))
                                {
                                    //modify index with the one of the resulting edge of the intersection
                                    indivTrimLoop[k].EdgeIndex = newIndex;
                                }

                            }
                            else
                            {
                                ((TrimCurve)indivTrimLoop[k]).Edge.Length();
                            }
                            //unset flag 
                            ((TrimCurve)indivTrimLoop[k]).FromBooleanIntersection = false;                          
                        }
                    }
                }
            }

            internal int FindLoopIndexOfEdge(int edgeIndex)
            {
                // Returns the first loop in which at least one segment passes the filter built for
                // edgeIndex, or -1 when none does; the filter is created anew for each loop.
                for (int ii = 0; ii < Loops.Length; ii++)
                {
                    EdgeIndexFilter check = new EdgeIndexFilter();
                    check.TargetIndex = edgeIndex;

                    if (Loops[ii].Segments.Count(check.Matches) > 0)
                        return ii;
                }

                return -1;
            }

            /// <summary>
            /// Finds the first junction of a loop where the two neighbouring segments are farther
            /// apart than tol and one of them shares a point index with the given edge, trims those
            /// neighbours to the edge's endpoints, inserts the edge there and returns true; returns
            /// false when no such junction exists.
            /// </summary>
            internal bool InsertEdgeIntoLoop(List<Edge> edges, List<Point3D> points, int loopIndex, int edgeIndex, double tol)
            {
                // Works on a list copy so segments can be inserted and removed, and writes the
                // array back to the loop only on success.
                List<OrientedEdge> segs = Enumerable.ToList(Loops[loopIndex].Segments);

                // The forward branch walks the segments in array order, the reverse branch
                // backwards, since the loop sense sets which way the boundary runs.
                if (Loops[loopIndex].Sense)
                {
                    for (int i = 0; i < segs.Count; i++)
                    {
                        int index0, index1;
                        // The last segment pairs with the first, so the junction that closes the
                        // loop is checked too.
                        if (i == segs.Count - 1)
                        {
                            index0 = i;
                            index1 = 0;
                        }
                        else
                        {
                            index0 = i;
                            index1 = i + 1;
                        }

                        // i0 is the point index where segment index0 ends in loop direction and i1
                        // where segment index1 starts, each taken from the edge end chosen by the
                        // segment sense.
                        int i0 = segs[index0].Sense ? edges[segs[index0].CurveIndex].EndPointIndex : edges[segs[index0].CurveIndex].StartPointIndex;
                        int i1 = (segs[index1].Sense ? edges[segs[index1].CurveIndex].StartPointIndex : edges[segs[index1].CurveIndex].EndPointIndex);

                        // p0 and p1 are the geometric points at that same junction; the gap test
                        // uses geometry while the matching uses point indices.
                        Point3D p0 = segs[index0].Sense ? edges[segs[index0].CurveIndex].Curve.EndPoint : edges[segs[index0].CurveIndex].Curve.StartPoint;
                        Point3D p1 = segs[index1].Sense ? edges[segs[index1].CurveIndex].Curve.StartPoint : edges[segs[index1].CurveIndex].Curve.EndPoint;

                        int i2 = edges[edgeIndex].StartPointIndex;
                        int i3 = edges[edgeIndex].EndPointIndex;

                        // Compared squared to avoid a square root; e.g. tol 0.001 gives a
                        // threshold of 0.000001.
                        if (Point3D.DistanceSquared(p0, p1) > (tol * tol))
                        {
                            // The new edge must share a point index with at least one side of the
                            // gap to be inserted there.
                            if (i1 == i2 || i1 == i3 || i0 == i2 || i0 == i3)
                            {
                                // The edge is inserted with sense false, so it runs from i3 to i2;
                                // consecutive is set when the preceding segment does not already
                                // end at i3, and consecutive2 when the following segment does not
                                // already start at i2.
                                bool consecutive = !(i0 == i3);
                                bool consecutive2 = !(i1 == i2);

                                if (consecutive)
                                {
                                    Edge expandedEdge = null;
                                    // The preceding segment keeps its far end and has its near end
                                    // moved to i3; which stored end is kept depends on its sense.
                                    if (segs[index0].Sense)
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index0].CurveIndex, edges[segs[index0].CurveIndex].StartPointIndex, i3);
                                    }
                                    else
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index0].CurveIndex, i3, edges[segs[index0].CurveIndex].EndPointIndex);
                                    }

                                    // A null result from trimming leaves the stored edge
                                    // unchanged.
                                    if (expandedEdge != null)
                                        edges[segs[index0].CurveIndex] = expandedEdge;
                                }

                                if (consecutive2)
                                {
                                    Edge expandedEdge = null;

                                    // The following segment keeps its far end and has its near end
                                    // moved to i2.
                                    if (segs[index1].Sense)
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index1].CurveIndex, i2, edges[segs[index1].CurveIndex].EndPointIndex);
                                    }
                                    else
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index1].CurveIndex, edges[segs[index1].CurveIndex].StartPointIndex, i2);
                                    }

                                    if (expandedEdge != null)
                                        edges[segs[index1].CurveIndex] = expandedEdge;
                                }

                                // A neighbour trimmed to near-zero length is dropped from the loop
                                // and its Parents cleared; removing at index1 and then inserting
                                // at index1 leaves the position of index0 unchanged, even when
                                // index1 is 0 at the wrap.
                                if (edges[segs[index1].CurveIndex].Curve.Length() < Utility.CosineTolerance)
                                {
                                    edges[segs[index1].CurveIndex].Parents = null;
                                    segs.RemoveAt(index1);
                                }

                                segs.Insert(index1, new OrientedEdge(edgeIndex, false));

                                // After the insertion index0 still refers to the preceding
                                // segment, so its length is checked the same way.
                                if (edges[segs[index0].CurveIndex].Curve.Length() < Utility.CosineTolerance)
                                {
                                    edges[segs[index0].CurveIndex].Parents = null;
                                    segs.RemoveAt(index0);
                                }
                                Loops[loopIndex].Segments = segs.ToArray();
                                return true;
                            }
                        }
                    }
                }
                else//reverse
                {
                    // Walks backwards; segment index1 comes before index0 in the array, and at i 0
                    // the last segment is paired with it to close the loop.
                    for (int i = segs.Count - 1; i >= 0; i--)
                    {
                        int index0, index1;
                        if (i == 0)
                        {
                            index0 = i;
                            index1 = segs.Count - 1;
                        }
                        else
                        {
                            index0 = i;
                            index1 = i - 1;
                        }

                        // i0 is where segment index1 ends and i1 where segment index0 starts, each
                        // following its segment sense.
                        int i0 = segs[index1].Sense ? edges[segs[index1].CurveIndex].EndPointIndex : edges[segs[index1].CurveIndex].StartPointIndex;
                        int i1 = segs[index0].Sense ? edges[segs[index0].CurveIndex].StartPointIndex : edges[segs[index0].CurveIndex].EndPointIndex;

                        Point3D p0 = segs[index0].Sense ? edges[segs[index0].CurveIndex].Curve.StartPoint : edges[segs[index0].CurveIndex].Curve.EndPoint;
                        Point3D p1 = segs[index1].Sense ? edges[segs[index1].CurveIndex].Curve.EndPoint : edges[segs[index1].CurveIndex].Curve.StartPoint;

                        int i2 = edges[edgeIndex].StartPointIndex;
                        int i3 = edges[edgeIndex].EndPointIndex;

                        if (Point3D.DistanceSquared(p0, p1) > (tol * tol))
                        {
                            if (i0 == i2 || i0 == i3 || i1 == i2 || i1 == i3)
                            {
                                // sameSense is true when the new edge's start meets the end of
                                // index1 or its end meets the start of index0, so it can be
                                // inserted as stored; otherwise it is inserted reversed.
                                bool sameSense = (i0 == i2 || i1 == i3);

                                // consecutive asks whether index0 must be moved to the new edge's
                                // far end (i3 if sameSense, else i2), and consecutive2 whether
                                // index1 must be moved to its near end (i2 if sameSense, else i3).
                                bool consecutive = sameSense ? !(i1 == i3) : !(i1 == i2);
                                bool consecutive2 = sameSense ? !(i0 == i2) : !(i0 == i3);

                                if (consecutive)
                                {
                                    Edge expandedEdge = null;
                                    if (segs[index0].Sense)
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index0].CurveIndex, sameSense ? i3 : i2, edges[segs[index0].CurveIndex].EndPointIndex);
                                    }
                                    else
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index0].CurveIndex, edges[segs[index0].CurveIndex].StartPointIndex, sameSense ? i3 : i2);
                                    }

                                    if (expandedEdge != null)
                                        edges[segs[index0].CurveIndex] = expandedEdge;
                                }

                                if (consecutive2)
                                {
                                    Edge expandedEdge = null;

                                    if (segs[index1].Sense)
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index1].CurveIndex, edges[segs[index1].CurveIndex].StartPointIndex, !sameSense ? i3 : i2);
                                    }
                                    else
                                    {
                                        expandedEdge = TrimEdgeToPoints(edges, points, segs[index1].CurveIndex, !sameSense ? i3 : i2, edges[segs[index1].CurveIndex].EndPointIndex);
                                    }

                                    if (expandedEdge != null)
                                        edges[segs[index1].CurveIndex] = expandedEdge;
                                }

                                // If index1 becomes degenerate it is removed, and when it lay
                                // before index0 index0 is decremented so it still points to the
                                // same segment.
                                if (edges[segs[index1].CurveIndex].Curve.Length() < Utility.CosineTolerance)
                                {
                                    edges[segs[index1].CurveIndex].Parents = null;
                                    segs.RemoveAt(index1);
                                    if (index1 < index0)
                                        index0--;
                                }

                                // Inserting at index0 places the new edge between index1 and the
                                // former index0, which moves to index0 + 1.
                                segs.Insert(index0, new OrientedEdge(edgeIndex, sameSense));

                                // The former index0 segment, now one place later, is dropped if it
                                // became degenerate.
                                if (edges[segs[index0 + 1].CurveIndex].Curve.Length() < Utility.CosineTolerance)
                                {
                                    edges[segs[index0 + 1].CurveIndex].Parents = null;
                                    segs.RemoveAt(index0 + 1);
                                }
                                Loops[loopIndex].Segments = segs.ToArray();
                                return true;
                            }
                        }
                    }
                }

                // No junction with a gap and a shared point index was found, and the loop is left
                // unchanged.
                return false;
            }

            internal bool ReplaceEdgeInLoops(int oldIndex, int newIndex, bool invert)
            {
                // Every occurrence of oldIndex in every loop is replaced, and the segments are
                // overwritten in place.
                bool atLeastOne = false;
                foreach (var loop in Loops)
                {
                    for (int i = 0; i < loop.Segments.Length; i++)
                    {
                        if (loop.Segments[i].CurveIndex == oldIndex) //edge to split
                        {
                            // The new sense equals the old sense XOR invert; e.g. an old sense of
                            // true with invert true gives false, and with invert false it stays
                            // true.
                            bool newSense = !(invert == loop.Segments[i].Sense);
                            loop.Segments[i] = new OrientedEdge(newIndex, newSense);
                            atLeastOne = true;
                        }
                    }
                }

                return atLeastOne;
            }

            internal void RemoveEdgeFromLoops(int index)
            {
                foreach (var loop in Loops)
                {
                    // Iterates backwards so that RemoveAt does not skip the element that moves
                    // into the freed slot; every matching segment is removed.
                    List<OrientedEdge> segs = Enumerable.ToList(loop.Segments);
                    for (int j = segs.Count - 1; j >= 0; j--)
                    {
                        if (segs[j].CurveIndex == index)
                        {
                            segs.RemoveAt(j);
                        }
                    }

                    // The segment array is rebuilt for each loop, even when nothing was removed.
                    loop.Segments = segs.ToArray();
                }
            }

            /// <summary>
            /// Subdivide the topology of the face at the intersections with a plane defined by a point and a normal.
            /// </summary>
            /// <param name="plane">Cutting plane.</param>
            /// <param name="parent">The Brep that owns this face.</param>
            /// <returns>Returns the boolean failure type: None if ok.</returns>
            public booleanFailureType SubdivideBy(Plane plane, Brep parent)
            {
                // Fresh empty collections are created for each call, so no state carries over from
                // earlier subdivisions.
                Dictionary<int, List<int>> CurveVertGroups = new Dictionary<int, List<int>>();
                List<int> segs = new List<int>();
                var intersectedEdges = new Dictionary<int, int>();
                var subEdges = new Dictionary<int, int>();

                // Passes true, two null arguments and the empty collections to SplitByPlane, and
                // returns its failure type unchanged.
                return SplitByPlane(plane, parent, true, CurveVertGroups, segs, null, null, intersectedEdges, subEdges);
            }
        }
    }
}
