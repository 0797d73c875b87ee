/*
 * Builds display meshes from point and index-triangle arrays, gathers per-type entity counts and
 * text reports for a drawing, groups entities by type, draws debug bounding boxes and compares
 * curves for equivalence or linear overlap. CreateMesh picks the triangle class and the normal
 * source from the mesh nature, and leaves per-vertex normals and texture coordinates to SetNormals
 * and SetTextureCoords. The statistics path runs from the string-returning GetEntitiesStats
 * through the counting overload into the recursive CountEntity, then formats the results with
 * AppendTypeCounts and AppendCollectionSection. GetEntitiesByType follows the same recursive
 * pattern through CollectEntityByType, expanding block references into their block's entities.
 * CompareCurves forwards to CompareCoincidentCurves and keeps only its integer result and the
 * reversed flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Linq;
using System.Text;

namespace devDept.Geometry
{
    public partial class UtilityEx : Utility
    {
        #region Eyeshot utilities
        /// <summary>
        /// Creates a Mesh whose vertices copy points and whose triangles reuse each index triple
        /// for vertex, normal and texture slots alike, so normals and texture coordinates line up
        /// one to one with vertices. For every smooth or rich nature, each element of points must
        /// be a PointNormalUv, because SetNormals and SetTextureCoords cast to it. ent, when given,
        /// supplies the fallback color and the attributes copied at the end. col, when given, sets
        /// the color of every colored triangle.
        /// </summary>
        internal static Mesh CreateMesh(Point3D[] points, IndexTriangle[] triangles, Mesh.natureType meshType, float initU, float incU, float initV, float incV, Entity ent, Color? col, bool noEdges)
        {
            // A null entity counts as having no material. When a rich nature is downgraded here,
            // no texture coordinates are set further down.
            if (ent ==null || ent.MaterialName==null)
            {
                // Overrides nature when material isn't defined since rich types are only supported together with materials.
                switch (meshType)
                {
                    case Mesh.natureType.RichPlain:
                        meshType = Mesh.natureType.Plain;
                        break;
                    case Mesh.natureType.RichSmooth:
                        meshType = Mesh.natureType.Smooth;
                        break;
                }
            }

            // Create triangles
            Mesh mesh = new Mesh(meshType);

            // Vertices
            var pointsCount = points.Length;
            mesh.adix = new Point3D[pointsCount];
            for (var i = 0; i < pointsCount; i++)
            {
                var v = points[i];
                // Multicolor natures store PointRGB vertices that all start beige. Every other
                // nature stores plain Point3D copies of the input coordinates.
                if (meshType == Mesh.natureType.MulticolorPlain || meshType == Mesh.natureType.MulticolorSmooth)
                    mesh.adix[i] = new PointRGB(v[0], v[1], v[2], Color.Beige.R, Color.Beige.G, Color.Beige.B);
                else
                    mesh.adix[i] = new Point3D(v[0], v[1], v[2]);
            }

            // Triangles
            var triangleCount = triangles.Length;
            mesh.Triangles = new IndexTriangle[triangleCount];
            for (var i = 0; i < triangleCount; i++)
            {
                var t = triangles[i];
                // Smooth and rich triangle classes repeat the vertex indices as normal and texture
                // indices, which matches the per-vertex Normals and TextureCoords arrays filled
                // below.
                switch (meshType)
                {
                    case Mesh.natureType.Plain:
                    case Mesh.natureType.MulticolorPlain:
                        mesh.Triangles[i] = new IndexTriangle(t[0], t[1], t[2]);
                        break;
                    case Mesh.natureType.ColorPlain:
                        // Color priority is the explicit col first, then the entity color when its
                        // ColorMethod is byEntity, and otherwise black (0, 0, 0).
                        if (col != null)
                            mesh.Triangles[i] = new ColorTriangle(t[0], t[1], t[2],
                                                                  col.Value.R,
                                                                  col.Value.G,
                                                                  col.Value.B);
                        else
                        {
                            if (ent != null && ent.ColorMethod == colorMethodType.byEntity)
                                mesh.Triangles[i] = new ColorTriangle(t[0], t[1], t[2],
                                                                      ent.Color.R,
                                                                      ent.Color.G,
                                                                      ent.Color.B);
                            else
                                mesh.Triangles[i] = new ColorTriangle(t[0], t[1], t[2],
                                                                      0, 0, 0);
                        }
                        break;
                    case Mesh.natureType.RichPlain:
                        mesh.Triangles[i] = new RichTriangle(t[0], t[1], t[2], t[0], t[1], t[2]);
                        break;
                    case Mesh.natureType.Smooth:
                    case Mesh.natureType.MulticolorSmooth:
                        mesh.Triangles[i] = new SmoothTriangle(t[0], t[1], t[2], t[0], t[1], t[2]);
                        break;
                    case Mesh.natureType.ColorSmooth:
                        // Same color priority as ColorPlain, applied to smooth colored triangles.
                        if (col != null)
                            mesh.Triangles[i] = new ColorSmoothTriangle(t[0], t[1], t[2],
                                                                        t[0], t[1], t[2],
                                                                        col.Value.R,
                                                                        col.Value.G,
                                                                        col.Value.B);
                        else
                        {
                            if (ent != null && ent.ColorMethod == colorMethodType.byEntity)
                                mesh.Triangles[i] = new ColorSmoothTriangle(t[0], t[1], t[2],
                                                                            t[0], t[1], t[2],
                                                                            ent.Color.R,
                                                                            ent.Color.G,
                                                                            ent.Color.B);
                            else
                                mesh.Triangles[i] = new ColorSmoothTriangle(t[0], t[1], t[2],
                                                                            t[0], t[1], t[2],
                                                                            0, 0, 0);
                        }
                        break;
                    case Mesh.natureType.RichSmooth:
                        mesh.Triangles[i] = new RichSmoothTriangle
                           (t[0], t[1], t[2], t[0], t[1], t[2], t[0], t[1], t[2]);
                        break;
                }
            }

            // Normals
            switch (meshType)
            {
                // Plain natures get their normals from Mesh.UpdateNormals. Smooth natures take the
                // normal carried by each input point. Rich natures also get texture coordinates.
                case Mesh.natureType.Plain:
                case Mesh.natureType.ColorPlain:
                case Mesh.natureType.MulticolorPlain:
                    {
                        mesh.UpdateNormals();
                        break;
                    }
                case Mesh.natureType.Smooth:
                case Mesh.natureType.ColorSmooth:
                case Mesh.natureType.MulticolorSmooth:
                    SetNormals(mesh, points);
                    break;
                case Mesh.natureType.RichSmooth:
                    SetNormals(mesh, points);
                    SetTextureCoords(mesh, points, initU, incU, initV, incV);
                    break;
                case Mesh.natureType.RichPlain:
                    mesh.UpdateNormals();
                    SetTextureCoords(mesh, points, initU, incU, initV, incV);
                    break;
            }

            mesh.EdgeStyle = Mesh.edgeStyleType.Free;

            // Edge computation is skipped when noEdges is true. The edge style is set to Free in
            // either case.
            if (!noEdges)
                mesh.ComputeEdges();

            // Attributes are copied only after the geometry is built. Without an entity, the mesh
            // keeps its default attributes.
            if (ent != null)
                mesh.CopyAttributes(ent);

            // The bounding box is refreshed once the vertices are final.
            mesh.UpdateBoundingBox(null);

            mesh.RegenMode = regenType.CompileOnly;

            return mesh;
        }

        #region UpdateMeshNormals
        /// <summary>
        /// Copies the normal of each PointNormalUv input into Normals, one per vertex in the same
        /// order. An input point of any other reference type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private static void SetNormals(Mesh mesh, Point3D[] points)
        {
            var pointsCount = points.Length;
            mesh.Normals = new Vector3D[pointsCount];
            for (var i = 0; i < pointsCount; i++)
                mesh.Normals[i] = ((PointNormalUv) points[i]).Normal;
        }

        /// <summary>
        /// Fills one texture coordinate per vertex by scaling and offsetting the point's U and V: u
        /// = initU + U * incU and v = initV + V * incV. Example: initU = 0, incU = 0.5, initV = 1,
        /// incV = 2 with U = 4 and V = 3 gives (2, 7).
        /// </summary>
        private static void SetTextureCoords(Mesh mesh, Point3D[] points, float initU, float incU, float initV, float incV)
        {
            var pointsCount = points.Length;
            mesh.TextureCoords = new PointF[pointsCount];
            for (var i = 0; i < pointsCount; i++)
            {
                var pnt = (PointNormalUv) points[i];
                mesh.TextureCoords[i] = new PointF(initU + (float)pnt.U * incU, initV + (float)pnt.V * incV);
            }
        }
        #endregion
        #endregion

        #region Drawing utilities
        /// <summary>
        /// Counts entityList through CountEntity into a per-type table and three running totals.
        /// Block references expand into their block's entities, which add vertices and triangles
        /// but not entity or type counts. When blocksDetails is supplied, each regenerated block
        /// gets its own table, and its entities are counted as top-level ones. blocksDetails.Add
        /// throws if the dictionary passed in already holds that block.
        /// </summary>
        public static Dictionary<Type, int> GetEntitiesStats(IList<Entity> entityList, BlockKeyedCollection blocks,
                                                             out int entitiesCount, out int verticesCount,
                                                             out int trianglesCount,
                                                             Dictionary<Block, Dictionary<Type, int>> blocksDetails = null)
        {
            var dic = new Dictionary<Type, int>();
            // The out values start at zero because CountEntity only adds to them through ref.
            entitiesCount = verticesCount = trianglesCount = 0;
            foreach (var item in entityList)
                CountEntity(item, blocks, dic, ref entitiesCount, ref verticesCount, ref trianglesCount);

            // The table is rebuilt in order of namespace-qualified type name, so the report lists
            // types in that order; for example devDept.Eyeshot.Entities.Line comes before
            // devDept.Eyeshot.Entities.Mesh.
            dic = dic.OrderBy(a => a.Key.ToString()).ToDictionary(a => a.Key, a => a.Value);

            if (blocksDetails != null)
            {
                foreach (var block in blocks)
                {
                    // Blocks not marked regenerated get no entry, so the detailed report can show
                    // fewer block tables than its header count.
                    if (block.regenerated)
                    {
                        var d = new Dictionary<Type, int>();

                        // These per-block totals exist only to satisfy CountEntity's ref
                        // parameters and are then discarded.
                        int bEnt1, bVer1, bTri1;
                        bEnt1 = bVer1 = bTri1 = 0;

                        foreach (var ent in block.Entities)
                            CountEntity(ent, blocks, d, ref bEnt1, ref bVer1, ref bTri1);

                        d = d.OrderBy(a => a.Key.ToString()).ToDictionary(a => a.Key, a => a.Value);
                        blocksDetails.Add(block, d);
                    }
                }
            }

            return dic;
        }

        [Obsolete("Use the method that accepts all the master collections instead.")]
        public static string GetEntitiesStats(IList<Entity> entityList, BlockKeyedCollection blocks, bool showTotals, bool showBlocksDetails = false)
        {
            // Passes null for layers, materials, text styles, line types and hatch patterns and
            // turns collection listing off, so none of those null collections is read.
            return GetEntitiesStats(entityList, null, blocks, null, null, null, null, showTotals, showBlocksDetails, false);
        }

        /// <summary>
        /// Gets description of entities, and eventually blocks details and totals.
        /// </summary>
        public static string GetEntitiesStats(IList<Entity> entityList, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials, TextStyleKeyedCollection textStyles, LineTypeKeyedCollection lineTypes, HatchPatternKeyedCollection hatchPatterns, bool showTotals, bool showBlocksDetails = false, bool showCollectionsItems = false)
        {
            // The block table is allocated only when details are requested. A null value makes the
            // counting overload skip per-block counting.
            var blocksDetails = showBlocksDetails ? new Dictionary<Block, Dictionary<Type, int>>() : null;

            int entitiesCount, verticesCount, trianglesCount;
            var dic = GetEntitiesStats(entityList, blocks, out entitiesCount, out verticesCount, out trianglesCount, blocksDetails);

            // Report layout: separator, sorted type counts, optional totals, closing separator,
            // then the optional collection listings and per-block tables. A tab separates each
            // label from its number.
            var separator = "____________________";

            var sb = new StringBuilder();

            sb.AppendLine(separator);
            AppendTypeCounts(dic, sb);

            if (showTotals)
            {
                sb.AppendLine(separator);
                sb.AppendLine("TOTALS");
                sb.AppendLine(string.Format("{0}\t{1}", "Total entities", entitiesCount));
                sb.AppendLine(string.Format("{0}\t{1}", "Total vertices", verticesCount));
                sb.AppendLine(string.Format("{0}\t{1}", "Total triangles", trianglesCount));
            }

            // Append rather than AppendLine, so the closing separator has no trailing newline
            // unless a later section starts one.
            sb.Append(separator);

            // Requires every collection argument to be non-null. Each layer line shows its color,
            // an optional material and line type, and its line weight.
            if (showCollectionsItems)
            {
                sb.AppendLine();
                AppendCollectionSection("Materials", materials, sb, separator);
                AppendCollectionSection("TextStyles", textStyles, sb, separator);
                AppendCollectionSection("LineTypes", lineTypes, sb, separator);
                AppendCollectionSection("HatchPatterns", hatchPatterns, sb, separator);

                sb.AppendLine();
                sb.AppendLine(string.Format("Layers: {0}", layers.Count));
                sb.AppendLine(separator);
                foreach (var layer in layers)
                {
                    var layerStr = string.Format("{0} [Color: {1}]", layer.Name, layer.Color);

                    if (!string.IsNullOrEmpty(layer.MaterialName))
                        layerStr = layerStr + " [Mat: " + layer.MaterialName;

                    if (!string.IsNullOrEmpty(layer.LineTypeName))
                        layerStr = layerStr + " [LineType: " + layer.LineTypeName;

                    layerStr = string.Format("{0} [LineWeight: {1}]", layerStr, layer.LineWeight);

                    sb.AppendLine(layerStr);
                }

                // Blocks are listed here by name only when the detailed block tables below are not
                // printed, so they never appear twice.
                if (!showBlocksDetails)
                    AppendCollectionSection("Blocks", blocks, sb, separator);
            }

            if (showBlocksDetails)
            {
                sb.AppendLine();
                sb.AppendLine();
                // The header shows blocks.Count, while the loop below prints only the regenerated
                // blocks collected earlier.
                sb.AppendLine(string.Format("Blocks: {0}", blocks.Count));
                sb.AppendLine(separator);

                if (blocksDetails != null)
                {
                    foreach (var kvp in blocksDetails)
                    {
                        sb.AppendLine("Block: " + kvp.Key.Name);

                        AppendTypeCounts(kvp.Value, sb);

                        sb.AppendLine(separator);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes a blank line, a "Name: count" header, the separator and then one key per line. A
        /// null key prints as an empty line.
        /// </summary>
        private static void AppendCollectionSection<T>(string collectionName, EyeshotKeyedCollection<T> collection, StringBuilder sb, string separator)
            where T : IKeyedCollectionItem<T>
        {
            sb.AppendLine();
            sb.AppendLine(string.Format("{0}: {1}", collectionName, collection.Count));
            sb.AppendLine(separator);

            foreach (var item in collection)
                sb.AppendLine(item.GetKey() ?? string.Empty);
        }

        /// <summary>
        /// Prints each type by the text after its last dot, followed by a tab and its count; for
        /// example devDept.Eyeshot.Entities.Mesh prints as Mesh.
        /// </summary>
        private static void AppendTypeCounts(Dictionary<Type, int> dic, StringBuilder sb)
        {
            foreach (var kvp in dic)
                sb.AppendLine(string.Format("{0}\t{1}", kvp.Key.ToString().Split('.').Last(), kvp.Value));
        }

        /// <summary>
        /// Adds one entity to the counts. isBlockDef marks entities reached through a block
        /// reference: they skip entitiesCount and dic, yet their vertices and triangles still add
        /// to the totals. Nested references recurse with isBlockDef still true. Example: a
        /// reference to a block holding two Quads adds 1 entity, 1 BlockReference type count and 4
        /// triangles, plus the vertices of the reference and of both quads.
        /// </summary>
        private static void CountEntity(Entity ent, BlockKeyedCollection blocks, Dictionary<Type, int> dic, ref int entitiesCount, ref int verticesCount, ref int trianglesCount, bool isBlockDef = false)
        {
            var ta = ent.GetType();

            if (!isBlockDef)
            {
                entitiesCount++;

                if (dic.ContainsKey(ta))
                    dic[ta] += 1;
                else
                    dic.Add(ta, 1);
            }

            // if it's a blockreference need to explode it to get advanced counts
            if (blocks != null)
            {
                // Block names match ignoring case, and only the first matching block is expanded.
                var blk = ent as BlockReference;
                if (blk != null)
                {
                    foreach (var kvp in blocks)
                    {
                        if (kvp.Name.Equals(blk.BlockName, StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var blockEnt in kvp.Entities)
                                CountEntity(blockEnt, blocks, dic, ref entitiesCount, ref verticesCount, ref trianglesCount, true);

                            break;
                        }
                    }
                }
            }

            // vertices
            if (ent.Vertices != null)
                verticesCount += ent.Vertices.Length;

            // indices triangles do not exist or getting them would generates a cluttered code, grab predefined ones
            if (ent is Triangle)
                trianglesCount += 1;
            else if (ent is Quad)
                trianglesCount += 2;
            else
            {
                // Joint, Bar, Mesh and Region add the length of their stored triangle array, or
                // nothing when it is null. Any other entity kind adds no triangles.
                var joint = ent as Joint;
                if (joint != null)
                {
                    if (joint.Triangles != null)
                        trianglesCount += joint.Triangles.Length;
                }
                else
                {
                    var bar = ent as Bar;
                    if (bar != null)
                    {
                        if (bar.Triangles != null)
                            trianglesCount += bar.Triangles.Length;
                    }
                    else
                    {
                        var mesh = ent as Mesh;
                        if (mesh != null)
                        {
                            if (mesh.Triangles != null)
                                trianglesCount += mesh.Triangles.Length;
                        }
                        else
                        {
                            var region = ent as devDept.Eyeshot.Entities.Region;
                            if (region != null)
                            {
                                if (region.Triangles != null)
                                    trianglesCount += region.Triangles.Length;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds ent to the list for its exact runtime type and recurses into block references. A
        /// non-empty includedTypes filter is applied first, so an excluded BlockReference is not
        /// expanded either. Unlike in CountEntity, entities inside blocks are collected and counted
        /// like top-level ones.
        /// </summary>
        private static void CollectEntityByType(Entity ent, Dictionary<string, Block> blocks, Dictionary<Type, IList<Entity>> dicEntities, ref int entitiesCount, List<Type> includedTypes)
        {
            var ta = ent.GetType();

            if (includedTypes != null && includedTypes.Count > 0)
            {
                if (!includedTypes.Contains(ta))
                    return;
            }

            entitiesCount++;

            if (dicEntities.ContainsKey(ta))
            {
                dicEntities[ta].Add(ent);
            }
            else
            {
                var list = new List<Entity> { ent };
                dicEntities.Add(ta, list);
            }

            // if it's a blockreference need to explode it to get advanced counts
            if (blocks != null)
            {
                // Only exact BlockReference instances expand, because the test compares types
                // rather than using is. The dictionary key must equal BlockName under
                // case-sensitive string equality, and only the first match expands.
                if (ta == typeof(BlockReference))
                {
                    var blk = (BlockReference)ent;
                    foreach (var kvp in blocks)
                    {
                        if (kvp.Key.Equals(blk.BlockName))
                        {
                            foreach (var blockEnt in kvp.Value.Entities)
                                CollectEntityByType(blockEnt, blocks, dicEntities, ref entitiesCount, includedTypes);

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups entityList and the contents of referenced blocks by runtime type. The entity
        /// count is tallied but not returned. With blocks null, references stay unexpanded. With
        /// includedTypes null or empty, every type is kept.
        /// </summary>
        public static Dictionary<Type, IList<Entity>> GetEntitiesByType(IList<Entity> entityList, Dictionary<string, Block> blocks, List<Type> includedTypes = null)
        {
            var dicEntities = new Dictionary<Type, IList<Entity>>();
            var entitiesCount = 0;

            foreach (var entity in entityList)
                CollectEntityByType(entity, blocks, dicEntities, ref entitiesCount, includedTypes);

            return dicEntities;
        }

        #region DrawDebugBBox

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only in builds
        /// that define DRAW_BBOXES. In other builds the calls disappear, and so does the evaluation
        /// of their arguments.
        /// </summary>
        [Conditional("DRAW_BBOXES")]
        public static void DrawBoundingBox(RenderContextBase context, Point3D min, Point3D max)
        {
            // Returns without drawing when either corner is missing.
            if (min == null || max == null)
                return;

            var corners = GetBoundingBoxCorners(min, max);

            // Draws the first four and the last four corners as closed loops, then passes corner i
            // with corner i + 4 in pairs to DrawLines for the four connecting edges.
            context.DrawLineLoop(corners[0], corners[1], corners[2], corners[3]);
            context.DrawLineLoop(corners[4], corners[5], corners[6], corners[7]);
            context.DrawLines(corners[0], corners[4], corners[1], corners[5],
                                corners[2], corners[6], corners[3], corners[7]);
        }
        #endregion
        #endregion

        /// <summary>
        /// Points, radii and sweep lengths are compared against 1e-12 absolute. Only pairs of
        /// the same curve kind are compared.
        /// </summary>
        internal static bool AreCurvesEquivalent(ICurve curve1, ICurve curve2, bool oppositeDirection)
        {
            // Mixed kinds, and curve kinds other than Line, Arc, Circle, EllipticalArc and
            // Ellipse, fall through to false. oppositeDirection selects which orientation must
            // hold, so a pair that matches only in the other orientation also returns false.
            var ccTol = 1.0e-12;

            if (curve1 is Line && curve2 is Line)
            {
                var line1 = (Line)curve1;
                var line2 = (Line)curve2;

                // Opposite direction means swapped endpoints: line1's start equals line2's end and
                // line1's end equals line2's start.
                if (oppositeDirection && Point3D.AreEqual(line1.Vertices[0], line2.Vertices[1], ccTol) && Point3D.AreEqual(line1.Vertices[1], line2.Vertices[0], ccTol))
                    return true;
                if (!oppositeDirection && Point3D.AreEqual(line1.Vertices[0], line2.Vertices[0], ccTol) && Point3D.AreEqual(line1.Vertices[1], line2.Vertices[1], ccTol))
                    return true;
            }
            else if (curve1 is Arc && curve2 is Arc)
            {
                var arc1 = (Arc) curve1;
                var arc2 = (Arc)curve2;

                // Both arcs must share center, radius and sweep length. The radius test uses
                // strict < while the sweep test uses <=.
                if (Point3D.AreEqual(arc1.Center, arc2.Center, ccTol) && Math.Abs(arc1.Radius - arc2.Radius) < 1.0e-12 &&
                    Math.Abs(arc1.angle.Length - arc2.angle.Length) <= 1.0e-12)
                {
                    // Reversed arcs need arc1's start to meet arc2's end and the plane normals to
                    // be opposite. Same-direction arcs need matching starts and coincident
                    // normals.
                    if (oppositeDirection && Point3D.AreEqual(arc1.StartPoint, arc2.EndPoint, ccTol) &&
                        Vector3D.AreOpposite(arc1.Plane.AxisZ, arc2.Plane.AxisZ))
                    {
                        return true;
                    }

                    if (!oppositeDirection && Point3D.AreEqual(arc1.StartPoint, arc2.StartPoint, ccTol) &&
                        Vector3D.AreCoincident(arc1.Plane.AxisZ, arc2.Plane.AxisZ))
                    {
                        return true;
                    }
                }
            }
            else if (curve1 is Circle && curve2 is Circle)
            {
                var circle1 = (Circle)curve1;
                var circle2 = (Circle)curve2;

                // Circles have no distinct end, so start points are compared directly in both
                // modes, and only the orientation of the normals separates same from opposite.
                if (Point3D.AreEqual(circle1.Center, circle2.Center, ccTol) && Math.Abs(circle1.Radius - circle2.Radius) < 1.0e-12 &&
                    Point3D.AreEqual(circle1.StartPoint, circle2.StartPoint, ccTol))
                {
                    if (oppositeDirection && Vector3D.AreOpposite(circle1.Plane.AxisZ, circle2.Plane.AxisZ))
                        return true;
                    if (!oppositeDirection && Vector3D.AreCoincident(circle1.Plane.AxisZ, circle2.Plane.AxisZ))
                        return true;
                }
            }
            else if (curve1 is EllipticalArc && curve2 is EllipticalArc)
            {
                var ellipticalArc1 = (EllipticalArc)curve1;
                var ellipticalArc2 = (EllipticalArc)curve2;

                // Radii may match directly with parallel X axes, or swapped with one X axis
                // parallel to the other's Y axis, so an ellipse described with exchanged axes
                // still matches. Example: RadiusX 2 and RadiusY 1 matches RadiusX 1 and RadiusY 2
                // when the second arc's Y axis lies along the first one's X axis.
                if (Point3D.AreEqual(ellipticalArc1.Center, ellipticalArc2.Center, ccTol) &&
                    Math.Abs(ellipticalArc1.angle.Length - ellipticalArc2.angle.Length) <= 1.0e-12 &&
                    ((Math.Abs(ellipticalArc1.RadiusX - ellipticalArc2.RadiusX) < 1.0e-12 && Math.Abs(ellipticalArc1.RadiusY - ellipticalArc2.RadiusY) < 1.0e-12 && Vector3D.AreParallel(ellipticalArc1.Plane.AxisX, ellipticalArc2.Plane.AxisX)) ||
                     (Math.Abs(ellipticalArc1.RadiusY - ellipticalArc2.RadiusX) < 1.0e-12 && Math.Abs(ellipticalArc1.RadiusX - ellipticalArc2.RadiusY) < 1.0e-12 && Vector3D.AreParallel(ellipticalArc1.Plane.AxisX, ellipticalArc2.Plane.AxisY))))
                {
                    if (oppositeDirection && Point3D.AreEqual(ellipticalArc1.StartPoint, ellipticalArc2.EndPoint, ccTol) &&
                        Vector3D.AreOpposite(ellipticalArc1.Plane.AxisZ, ellipticalArc2.Plane.AxisZ))
                    {
                        return true;
                    }

                    if (!oppositeDirection && Point3D.AreEqual(ellipticalArc1.StartPoint, ellipticalArc2.StartPoint, ccTol) &&
                        Vector3D.AreCoincident(ellipticalArc1.Plane.AxisZ, ellipticalArc2.Plane.AxisZ))
                    {
                        return true;
                    }
                }
            }
            else if (curve1 is Ellipse && curve2 is Ellipse)
            {
                var ellipse1 = (Ellipse)curve1;
                var ellipse2 = (Ellipse)curve2;

                // Full ellipses compare center and start point first, then the radii in either
                // axis assignment as for elliptical arcs, and finally the orientation of the
                // normals.
                if (Point3D.AreEqual(ellipse1.Center, ellipse2.Center, ccTol) &&
                    Point3D.AreEqual(ellipse1.StartPoint, ellipse2.StartPoint, ccTol))
                {
                    if ((Math.Abs(ellipse1.RadiusX - ellipse2.RadiusX) < 1.0e-12 && Math.Abs(ellipse1.RadiusY - ellipse2.RadiusY) < 1.0e-12 && Vector3D.AreParallel(ellipse1.Plane.AxisX, ellipse2.Plane.AxisX)) ||
                         (Math.Abs(ellipse1.RadiusY - ellipse2.RadiusX) < 1.0e-12 && Math.Abs(ellipse1.RadiusX - ellipse2.RadiusY) < 1.0e-12 && Vector3D.AreParallel(ellipse1.Plane.AxisX, ellipse2.Plane.AxisY)))
                    {
                        if (oppositeDirection && Vector3D.AreOpposite(ellipse1.Plane.AxisZ, ellipse2.Plane.AxisZ))
                            return true;
                        if (!oppositeDirection && Vector3D.AreCoincident(ellipse1.Plane.AxisZ, ellipse2.Plane.AxisZ))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Classifies how two straight curves overlap within tol. The first curve must be longer
        /// than tol, and both curves must be linear within tol * 0.001 and collinear; otherwise the
        /// result is None. Each end point is then tested for lying within tol of its projection
        /// onto the other segment.
        /// </summary>
        internal static OverlapResult CompareLinearCurves(ICurve icurve0, ICurve icurve1, double tol)
        {
            if (icurve0.IsPoint || icurve0.Length() <= tol)
            {
                return OverlapResult.None;
            }

            Segment3D seg0, seg1;
            if (icurve0.IsLinear(tol * 0.001, out seg0) && icurve1.IsLinear(tol * 0.001, out seg1) && Segment3D.AreCollinear(seg0, seg1))
            {
                // projections of each segment's end points onto the other segment
                var seg0_P0 = seg1.PointAt(seg1.ClosestPointTo(seg0.P0));
                var seg0_P1 = seg1.PointAt(seg1.ClosestPointTo(seg0.P1));

                var seg1_P0 = seg0.PointAt(seg0.ClosestPointTo(seg1.P0));
                var seg1_P1 = seg0.PointAt(seg0.ClosestPointTo(seg1.P1));

                var p0Inside = Point3D.Distance(seg0.P0, seg0_P0) < tol;
                var p1Inside = Point3D.Distance(seg0.P1, seg0_P1) < tol;
                var q0Inside = Point3D.Distance(seg1.P0, seg1_P0) < tol;
                var q1Inside = Point3D.Distance(seg1.P1, seg1_P1) < tol;

                // All four end points lie on the other segment, so the two segments share their
                // extent.
                if (p0Inside & p1Inside & q0Inside & q1Inside)
                    return OverlapResult.Coincident;

                // When one end of each segment lies on the other, the result is Partial only if
                // the projections of those two ends are more than tol apart. Ends meeting within
                // tol mean the segments merely touch, and that case ends as None.
                if (p0Inside)
                {
                    if (p1Inside)
                        return OverlapResult.FirstInsideSecond;

                    if (q0Inside)
                    {
                        if (q1Inside)
                            return OverlapResult.SecondInsideFirst;

                        if (!(Point3D.Distance(seg0_P0, seg1_P0) < tol))
                            return OverlapResult.Partial;
                    }

                    if (q1Inside && !(Point3D.Distance(seg0_P0, seg1_P1) < tol))
                        return OverlapResult.Partial;
                }

                if (p1Inside)
                {
                    if (q0Inside)
                    {
                        if (q1Inside)
                            return OverlapResult.SecondInsideFirst;

                        if (!(Point3D.Distance(seg0_P1, seg1_P0) < tol))
                            return OverlapResult.Partial;
                    }

                    if (q1Inside && !(Point3D.Distance(seg0_P1, seg1_P1) < tol))
                        return OverlapResult.Partial;
                }

                // Neither end of the first segment lies on the second, but both ends of the second
                // lie on the first.
                if (q0Inside & q1Inside)
                    return OverlapResult.SecondInsideFirst;

                return OverlapResult.None; // collinear but disjointed
            }

            return OverlapResult.None; // non linear or disjointed curves
        }

        /// <summary>
        /// Calls CompareCoincidentCurves, discards its two parameters and t, and returns only its
        /// integer result while passing reversed through.
        /// </summary>
        internal static int CompareCurves(ICurve icurve0, ICurve icurve1, double tol, ref bool reversed)
        {
            double param1, param0, t;

            return CompareCoincidentCurves(icurve0, icurve1, tol, ref reversed, out param1, out param0, out t);
        }
    }
}
