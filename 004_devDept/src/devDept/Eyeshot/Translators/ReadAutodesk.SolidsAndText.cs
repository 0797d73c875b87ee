/*
 * Converts entities read through the Teigha database into Eyeshot entities. Four-corner solids
 * become lines or meshes, and B-rep bodies become NURBS surfaces, a block of them, or an entity
 * built through the BrepBuilderFiller module. Dimension and MText strings are stripped of their
 * formatting codes. Each reader builds the geometry first and then passes it to
 * ApplyEntityProperties, which copies the layer, color, line weight, linetype, XData and material.
 * ApplyDimensionText chains ParseTextRuns and CleanTextFormatting, and the B-rep readers share
 * GetBrepFromEntity, which also returns the body's own transformation for use after conversion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Teigha.Core;
using Teigha.TD;

namespace devDept.Eyeshot.Translators
{
    public partial class ReadAutodesk : ReadFileAsyncWithDrawings
    {
        /// <summary>
        /// Applies the common properties (visibility, layer, line weight, color, linetype, XData and material) to the given entity.
        /// </summary>        
        internal void ApplyEntityProperties(Entity entity, ReadAutodesk.EntityProperties properties, ReadAutodesk.ReadEntityData data)
        {
            entity.Visible = properties.GetVisible();
            // The raw layer name is written into data.testLayer even when the entity itself falls
            // back to the first entry of Layers because that name is unknown.
            entity.LayerName = data.testLayer.Name = properties.GetLayer();
            if (!this.Layers.Contains(entity.LayerName)) { entity.LayerName = Layers[0].Name; }

            // Only the ByLayer and ByBlock weights are inherited, with ByBlock mapped to byParent;
            // any other value is converted to a numeric weight by
            // WriteDatabase.ReadDatabaseLineWeight and stored on the entity.
            if (properties.GetLineWeight() == OdDb.LineWeight.kLnWtByLayer)
            {
                entity.LineWeightMethod = colorMethodType.byLayer;
            }
            else if (properties.GetLineWeight() == OdDb.LineWeight.kLnWtByBlock)
            {
                entity.LineWeightMethod = colorMethodType.byParent;
            }
            else
            {
                entity.LineWeightMethod = colorMethodType.byEntity;
                entity.LineWeight = (float)WriteDatabase.ReadDatabaseLineWeight(properties.GetLineWeight());
            }

            if (properties.GetColor().isByBlock())
            {
                entity.ColorMethod = colorMethodType.byParent;
            }
            else if (properties.GetColor().isByLayer())
            {
                entity.ColorMethod = colorMethodType.byLayer;
            }
            else
            {
                entity.ColorMethod = colorMethodType.byEntity;
                var color = properties.GetColor();
                var transparency = properties.GetTransparency();
                // The alpha channel comes from the entity's transparency rather than from the
                // color, so an explicit color carries both its RGB values and its transparency.
                entity.Color = Color.FromArgb(transparency.alpha(), color.red(), color.green(), color.blue());
            }

            // The upper-cased name is used for the fixed comparisons, while the imported-linetype
            // check uses the original spelling. When no branch matches, LineTypeMethod and
            // LineTypeName keep whatever values they already had.
            string linetype = properties.GetLinetype().ToUpper();
            if (linetype == StringResolver.GetString(-328815449))
            {
                entity.LineTypeMethod = colorMethodType.byParent;
            }
            else if (linetype == StringResolver.GetString(-328815447))
            {
                entity.LineTypeMethod = colorMethodType.byLayer;
            }
            else if (linetype == "CONTINUOUS")
            {
                entity.LineTypeMethod = colorMethodType.byEntity;
                entity.LineTypeName = null;
            }
            else if (data.importedLinetypes.Contains(properties.GetLinetype()))
            {
                entity.LineTypeMethod = colorMethodType.byEntity;
                entity.LineTypeName = properties.GetLinetype();
            }

            entity.LineTypeScale = (float)properties.GetLinetypeScale();

            if (properties.GetXData() != null)   // Load XData if any
            {
                // The result-buffer chain is walked with next(), and each restype is stored as a
                // short code paired with its converted value. An empty chain leaves XData null
                // rather than an empty list.
                OdResBuf rb = properties.GetXDataForApp("");
                entity.XData = new List<KeyValuePair<short, object>>();
                while (rb != null)
                {
                    int type = rb.restype();
                    entity.XData.Add(new KeyValuePair<short, object>(Convert.ToInt16(type), EntityConversions.GetResBufValue(rb, type)));
                    rb = rb.next();
                }
                if (entity.XData.Count == 0)
                    entity.XData = null;
            }

            // Material               
            if (!properties.GetMaterial().Equals(StringResolver.GetString(-328815625)) && !properties.GetMaterial().Equals(StringResolver.GetString(-328815623)) && !properties.GetMaterial().Equals(StringResolver.GetString(-328815637)))
            {
                // The material name is copied unless it equals one of the three reserved names
                // above, in which case MaterialName is left untouched.
                entity.MaterialName = properties.GetMaterial();
            }
        }

        /// <summary>
        /// Keeps the first occurrence of each point in input order, comparing with ==. Returns true
        /// only when at least one duplicate was dropped; otherwise uniquePoints stays null. The
        /// array must hold at least one point. Example: A, B, A, B yields A, B and returns true,
        /// while A, B, C, D returns false.
        /// </summary>
        private bool TryRemoveDuplicatePoints(Point3D[] points, out Point3D[] uniquePoints)
        {
            uniquePoints = null;

            List<Point3D> unique = new List<Point3D>(2); unique.Add(points[0]);
            for (int i = 1; i < points.Length; ++i)
            {
                int matches = 0;
                for (int j = 0; j < unique.Count; ++j)
                {
                    if (points[i] == unique[j])
                    {
                        ++matches;
                    }

                }
                if (matches == 0)
                {
                    unique.Add(points[i]);
                }
            }

            if (unique.Count == points.Length)
            {
                return false;
            }

            uniquePoints = unique.ToArray();
            return true;
        }

        /// <summary>
        /// Turns a four-corner solid into a Line, a two-triangle mesh, or an extruded mesh. The
        /// corners are read in index order 0 to 3, but the extrusion outline runs 0, 1, 3, 2. So
        /// segments 0-1 and 2-3 form one pair of opposite edges, and segments 0-2 and 1-3 form the
        /// other pair.
        /// </summary>
        private Entity ReadSolidEntity(OdDbEntity entity, ReadEntityData data, StringBuilder log)
        {
            OdDbSolid solid = entity as OdDbSolid;

            Mesh mesh;
            
            mesh = new Mesh();
            mesh.Vertices = new Point3D[4];
            for (short k = 0; k < 4; k++)
            {
                OdGePoint3d gePoint = new OdGePoint3d();
                solid.getPointAt(k, gePoint);
                mesh.Vertices[k] = new Point3D(ToCoordinates3d(gePoint));
            }

            Point3D[] distinctPoints;
            // Only exactly two distinct corners produce a Line. One, three or four distinct
            // corners all continue to the mesh path below with the original four vertices.
            if (TryRemoveDuplicatePoints(mesh.Vertices, out distinctPoints) && distinctPoints.Length == 2)
            {
                errorLog.AppendLine(String.Format("Solid has only two different vertices. Converted to line {0}.", GetHandleString(entity)));
                Line line = new Line(distinctPoints[0], distinctPoints[1]);
                ApplyEntityProperties(line, solid, data);
                return line;
            }

            Vector3D normal = new Vector3D(VectorToCoordinates(solid.normal()));

            // This plane through corner 0 with the solid's normal is used both to flatten the
            // corners into 2D and to lift intersection points back into 3D.
            Plane plane = new Plane(mesh.Vertices[0], normal);
            int vertexCount = mesh.Vertices.Length;
            Point3D[] flatPoints = mesh.Vertices;
            bool isFlat = true;
            // When the normal is already along world Z, the corners are used as they are and
            // lifted points take corner 0's Z. Otherwise Align3D maps the plane onto XY, so the 2D
            // casts below drop the out-of-plane coordinate.
            if (!Vector3D.AreParallel(plane.AxisZ, Vector3D.AxisZ))
            {
                isFlat = false;
                Align3D align = new Align3D(plane, Plane.XY);
                flatPoints = new Point3D[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    flatPoints[i] = (Transformation)align * mesh.Vertices[i];
                }
            }

            Segment2D diagonal1 = new Segment2D((Point2D)flatPoints[0], (Point2D)flatPoints[2]);
            Segment2D diagonal2 = new Segment2D((Point2D)flatPoints[1], (Point2D)flatPoints[3]);
            Point2D intersection;

            // If edges 0-2 and 1-3 cross, the quad is twisted into a bow-tie. The crossing point
            // becomes vertex 4, and the shape is split into triangles 0-1-4 and 2-3-4.
            if (Segment2D.Intersection(diagonal1, diagonal2, out intersection))
            {

                Point3D center;

                // This fallback is the start of segment 1-3 in flattened coordinates at Z 0. It is
                // kept only when lifting the intersection throws.
                center = new Point3D(diagonal2.P0.X, diagonal2.P0.Y, 0.0);

                try {
                    center = isFlat ? new Point3D(intersection.X, intersection.Y, mesh.Vertices[0].Z) : plane.PointAt(intersection);
                } catch (Exception) { }

                mesh.Vertices =
                    new Point3D[] { mesh.Vertices[0], mesh.Vertices[1], mesh.Vertices[2], mesh.Vertices[3], center };
                mesh.Triangles =
                    new IndexTriangle[]
                    { new IndexTriangle(0, 1, 4), new IndexTriangle(2, 3, 4) };            //////////index rectification: inclusion of new intersection point
            }
            else
            {
                // The other pair of opposite edges, 0-1 and 2-3, is tested next. If they cross,
                // the crossing becomes vertex 4 with triangles 0-2-4 and 1-3-4.
                Segment2D side1 = new Segment2D((Point2D)flatPoints[0], (Point2D)flatPoints[1]);
                diagonal2 = new Segment2D((Point2D)flatPoints[2], (Point2D)flatPoints[3]);
                if (Segment2D.Intersection(side1, diagonal2, out intersection))
                {
                    Point3D crossing = isFlat ? new Point3D(intersection.X, intersection.Y, mesh.Vertices[0].Z) : plane.PointAt(intersection);

                    mesh.Vertices =
                        new Point3D[] { mesh.Vertices[0], mesh.Vertices[1], mesh.Vertices[2], mesh.Vertices[3], crossing };
                    mesh.Triangles =
                        new IndexTriangle[]
                        { new IndexTriangle(0, 2, 4), new IndexTriangle(1, 3, 4) };                                 //////////index rectification: inclusion of new intersection point
                }
                else
                {
                    // A plain, untwisted quad is extruded when it has positive thickness and
                    // ExtrudeByThickness is on. The outline repeats vertex 0 so that the path is
                    // closed.
                    if (solid.thickness() > 0.0 && this.ExtrudeByThickness)
                    {
                        // The region lies on the same plane used for flattening, and the extruded
                        // mesh replaces the four-vertex mesh entirely.
                        double tolerance = GetEntityTolerance(entity);
                        Point3D[] point3DArray =
                            new Point3D[] { mesh.Vertices[0], mesh.Vertices[1], mesh.Vertices[3], mesh.Vertices[2],
                                            mesh.Vertices[0] };
                        devDept.Eyeshot.Entities.Region region = new devDept.Eyeshot.Entities.Region(new LinearPath(point3DArray), plane);
                        mesh = region.ExtrudeAsMesh((double)solid.thickness(), tolerance, Mesh.natureType.ColorPlain);
                    }
                    else
                    {
                        // Without extrusion, the quad is split along 0-3 into triangles 0-1-3 and
                        // 0-3-2. If any corner tests inside either of those triangles, the split
                        // moves to the 1-2 diagonal, giving triangles 1-3-2 and 0-1-2.
                        bool flag = false;
                        foreach (Point3D point3D in flatPoints)
                        {
                            if (Geometry.Utility.PointInTriangle(point3D.X, point3D.Y, flatPoints[0].X, flatPoints[0].Y, flatPoints[1].X,
                                    flatPoints[1].Y, flatPoints[3].X, flatPoints[3].Y) || Geometry.Utility.PointInTriangle(point3D.X, point3D.Y,
                                    flatPoints[0].X, flatPoints[0].Y, flatPoints[3].X, flatPoints[3].Y, flatPoints[2].X, flatPoints[2].Y))
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            mesh.Triangles = new IndexTriangle[] { new IndexTriangle(0, 1, 3), new IndexTriangle(0, 3, 2) };
                        }
                        else
                        {
                            mesh.Triangles = new IndexTriangle[] { new IndexTriangle(1, 3, 2), new IndexTriangle(0, 1, 2) };
                        }
                    }
                }
            }
            // Properties are applied to whichever mesh ends up in use, including one replaced by
            // extrusion.
            ApplyEntityProperties(mesh, solid, data);
            return mesh;
        }

        /// <summary>
        /// Splits format at the first &lt;&gt; into a prefix and a suffix, and takes the first run
        /// and first width factor that ParseTextRuns produces from text. The three strings are
        /// stored after CleanTextFormatting. Example: format "R&lt;&gt; mm" gives prefix "R" and
        /// suffix " mm", while a format without &lt;&gt; sets neither. text must not be null, and
        /// an empty text leaves TextOverride and WidthFactor unchanged.
        /// </summary>
        internal static void ApplyDimensionText(Eyeshot.Entities.Dimension dimension, string text, string format)
        {
            string prefix = string.Empty;
            string suffix = string.Empty;
            if (!string.IsNullOrEmpty(format) && (format.Contains("<>")))
            {
                // The split limit of 2 leaves any later <> inside the suffix.
                string[] strArrays = format.Split(new string[] { "<>" }, 2, StringSplitOptions.None);
                prefix = strArrays[0];
                suffix = strArrays[1];
            }
            if (prefix.Length > 0)
            {
                dimension.TextPrefix = ReadAutodesk.CleanTextFormatting(prefix);
            }
            if (text.Length > 0)
            {
                double[] widthFactors;
                List<string> runs;
                ReadAutodesk.ParseTextRuns(text, out runs, out widthFactors);
                if (runs != null && runs.Count > 0)
                {
                    text = runs[0];
                }
                // When the text has no \W code, the first width factor is the -1 that
                // AppendRepeatedLast supplies for an empty list, and that value is what gets
                // stored.
                if (widthFactors != null && widthFactors.Length != 0)
                {
                    dimension.WidthFactor = widthFactors[0];
                }
                dimension.TextOverride = ReadAutodesk.CleanTextFormatting(text);
            }
            if (suffix.Length > 0)
            {
                dimension.TextSuffix = ReadAutodesk.CleanTextFormatting(suffix);
            }
        }

        /// <summary>
        /// Replaces the %% codes d, c and p, in either case, with the degree, diameter and
        /// plus-minus characters, and removes the %%u and %%o underline and overline toggles.
        /// </summary>
        internal static string CleanTextFormatting(string text)
        {
            if (text.Contains("%%d"))
            {
                text = text.Replace("%%d", "\u00B0");
            }
            if (text.Contains("%%D"))
            {
                text = text.Replace("%%D", "\u00B0");
            }
            if (text.Contains("%%c"))
            {
                text = text.Replace("%%c", "\u2205");
            }
            if (text.Contains("%%C"))
            {
                text = text.Replace("%%C", "\u2205");
            }
            if (text.Contains("%%p"))
            {
                text = text.Replace("%%p", "\u00B1");
            }
            if (text.Contains("%%P"))
            {
                text = text.Replace("%%P", "\u00B1");
            }
            if (text.Contains(StringResolver.GetString(-328814691)))
            {
                text = text.Replace(StringResolver.GetString(-328814691), StringResolver.GetString(-328814717));
            }
            if (text.Contains("%%u"))
            {
                text = text.Replace("%%u", string.Empty);
            }
            if (text.Contains("%%U"))
            {
                text = text.Replace("%%U", string.Empty);
            }
            if (text.Contains("%%o"))
            {
                text = text.Replace("%%o", string.Empty);
            }
            if (text.Contains("%%O"))
            {
                text = text.Replace("%%O", string.Empty);
            }
            // Only the first remaining %% is examined for a three-digit code, and at least three
            // characters must follow it. Example: "%%131" has index 0 and length 5, so code "131"
            // is parsed and every "%%131" becomes U+2206. Code 223 becomes U+00DF, and other
            // numbers are left as typed.
            int index = text.IndexOf("%%");
            if (index != -1 && text.Length > index + 4)
            {
                string code = text.Substring(index + 2, 3);
                int number;
                if (int.TryParse(code, out number))
                {
                    if (number == 131)
                    {
                        text = text.Replace(string.Concat("%%", code), "\u2206");
                    }
                    else if (number == 223)
                    {
                        text = text.Replace(string.Concat("%%", code), "\u00DF");
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Strips MText formatting in a single pass. Braces are dropped, and a backslash followed
        /// by A, C, F, f, H, Q, S, T or W turns inCode on, so every character up to the next
        /// semicolon is skipped. The pairs \L, \l, \O and \o are removed as two characters. All
        /// remaining text goes into one run, and one width value is gathered per paragraph.
        /// </summary>
        internal static void ParseTextRuns(string text, out List<string> runs, out double[] widthFactors)
        {
            int i;
            char chr;
            bool inCode = false;
            runs = new List<string>();
            List<double> widths = new List<double>();
            // pendingCount counts paragraphs still waiting for a width and starts at 1 for the
            // first paragraph. firstWidth stays true until a \W or \P has been met.
            int pendingCount = 1;
            bool firstWidth = true;
            string plainText = string.Empty;
            for (i = 0; i < text.Length; i++)
            {
                chr = text[i];
                switch (chr)
                {
                    case '{':
                        continue;
                    case '}':
                        continue;
                    case '\\':
                        if (i < text.Length - 1)
                        {
                            chr = text[i + 1];
                            switch (chr)
                            {
                                case 'A':
                                    inCode = true;
                                    break;
                                case 'C':
                                    inCode = true;
                                    break;
                                case 'F':
                                case 'f':
                                    inCode = true;
                                    break;
                                case 'H':
                                    inCode = true;
                                    break;
                                case 'L':
                                case 'l':
                                    i++;
                                    continue;
                                case 'O':
                                case 'o':
                                    i++;
                                    continue;
                                case 'P':
                                    // \P counts one more paragraph for the width list, but the
                                    // pair is not stripped: inCode stays false, so the backslash
                                    // and the P are both appended below.
                                    firstWidth = false;
                                    pendingCount++;
                                    break;
                                case 'Q':
                                    inCode = true;
                                    break;
                                case 'S':
                                    inCode = true;
                                    break;
                                case 'T':
                                    inCode = true;
                                    break;
                                case 'W':
                                    {
                                        inCode = true;
                                        // The value runs from after \W to the next semicolon, with
                                        // any trailing x removed and a cap of 10; for example,
                                        // \W0.8x; yields 0.8. Before the value is stored, each
                                        // paragraph counted since the last width, except the
                                        // current one, gets a copy of the last stored width, or -1
                                        // if none exists yet.
                                        int start = i + 2;
                                        if (start < text.Length)
                                        {
                                            string token = text.Substring(start, text.IndexOf(';', start) - start);
                                            if (!firstWidth)
                                            {
                                                pendingCount--;
                                                ReadAutodesk.AppendRepeatedLast(widths, pendingCount);
                                            }
                                            pendingCount = 0;
                                            firstWidth = false;
                                            if (token[token.Length - 1] == 'x')
                                            {
                                                token = token.Substring(0, token.Length - 1);
                                            }
                                            double width = Geometry.Utility.DoubleParse(token);
                                            widths.Add((width > 10 ? 10 : width));
                                        }
                                        break;
                                    }
                                case 'p':
                                    {
                                        if (i != 0 && text[i - 1] == '\\')
                                        {
                                            continue;
                                        }
                                        // Paragraph settings after \p are skipped up to the next
                                        // semicolon. i moves to just before it, and inCode makes
                                        // the semicolon itself be consumed as the end of the code.
                                        int skip = text.IndexOf(';', i) - (i + 1);
                                        i = i + skip;
                                        inCode = true;
                                        continue;
                                    }
                            }
                        }
                        break;
                    case ';':
                        // A semicolon that closes a code is dropped, while a semicolon in plain
                        // text is kept.
                        if (inCode)
                        {
                            inCode = false;
                            continue;
                        }
                        break;
                }

                if (!inCode)
                {
                    if (text[i] != '~')
                    {
                        string current = plainText;
                        chr = text[i];
                        plainText = string.Concat(current, chr.ToString());
                    }
                    else
                    {
                        // ~ becomes a space, and backslashes just before it are trimmed, so \~
                        // also yields a single space.
                        plainText = string.Concat(plainText.TrimEnd(new char[] { '\\' }), " ");
                    }
                }
            }
            // Paragraphs still pending at the end take the last width. Example: \W0.8;A\PB gives
            // widths 0.8 and 0.8, and text with no \W, such as "AB", gives a single -1.
            ReadAutodesk.AppendRepeatedLast(widths, pendingCount);
            runs.Add(plainText);
            if (widths.Count <= 0)
            {
                widthFactors = null;
                return;
            }
            else
            {
                widthFactors = widths.ToArray();
                return;
            }
        }

        /// <summary>
        /// Compares pattern character by character starting at index. It returns false unless at
        /// least one character of text follows the end of the pattern.
        /// </summary>
        private static bool IsMatchAt(int index, string text, string pattern)
        {
            if (text.Length - index <= pattern.Length)
            {
                return false;
            }
            for (int i = 0; i < pattern.Length; i++)
            {
                if (text[index + i] != pattern[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds count copies of the last value, or of -1 when the list is empty. A count of zero or
        /// less adds nothing.
        /// </summary>
        private static void AppendRepeatedLast(List<double> values, int count)
        {
            double last;
            if (count > 0)
            {
                last = -1;
                if (values.Count > 0)
                {
                    last = values.Last();
                }
                for (int i = 0; i < count; i++)
                {
                    values.Add(last);
                }
            }
        }

        /// <summary>
        /// Rotates plane about its own Z axis, through its origin, by the XY angle of the
        /// start-to-end direction after normalising it into 0..2π. Angles strictly between 3π/4 and
        /// 7π/4 get an extra half turn. Example: an angle of π rotates by 2π, and -π/2 normalises
        /// to 3π/2 and rotates by 5π/2.
        /// </summary>
        private static void RotatePlaneToDirection(Plane plane, Point3D start, Point3D end, Point3D point)
        {
            double angle = Vector3D.Subtract(end, start).AngleInXY;
            if (angle < 0)
            {
                angle = angle + Math.Ceiling(-angle / Utility.TwoPI) * Utility.TwoPI;
            }
            if (angle > Utility.TwoPI)
            {
                angle = angle - Math.Floor(angle / Utility.TwoPI) * Utility.TwoPI;
            }
            if (angle > 2.356194490192345 && angle < 5.497787143782138)
            {
                plane.Rotate(angle + Math.PI, plane.AxisZ, plane.Origin);
                return;
            }
            if (angle != 0) plane.Rotate(angle, plane.AxisZ, plane.Origin);
        }

        /// <summary>
        /// Builds a plane at the world origin whose X and Y axes are the object coordinate system
        /// axes that Transformation.AutocadOCS derives from the given normal.
        /// </summary>
        internal static Plane CreateOcsPlane(double[] normal)
        {
            Vector3D xAxis;
            Vector3D yAxis;
            Transformation.AutocadOCS(new Vector3D(normal), out xAxis, out yAxis);
            return new Plane(Point3D.Origin, xAxis, yAxis);
        }

        /// <summary>
        /// Walks the B-rep's complexes, shells and faces with nested traversers, turning each face
        /// into trimmed NURBS surfaces moved by the body's own transformation. Two or more surfaces
        /// go into a new block with an unused name, which is registered in data.importedBlocks and
        /// returned as a reference at the origin with unit scale. A single surface is returned
        /// directly, and no surfaces gives null.
        /// </summary>
        private Entity ReadBrepEntity(OdDbEntity entity, ReadEntityData data)
        {
            BlockEx blok = new BlockEx(UtilityEx.GetUnusedBlockName<BlockEx>(StringResolver.GetString(-328814991), data.importedBlocks, false));

            OdGeNurbSurface pNurbSurf;

            OdBrBrep pBrep = GetBrepFromEntity(entity, out bool hasTransform, out Transformation localTransform);

            try
            {
                OdBrBrepComplexTraverser complexIter = new OdBrBrepComplexTraverser();

                complexIter.setBrep(pBrep);

                while (!complexIter.done())
                {
                    OdBrComplex complex = complexIter.getComplex();
                    OdBrComplexShellTraverser shellIter = new OdBrComplexShellTraverser();
                    shellIter.setComplex(complex);
                    while (!shellIter.done())
                    {
                        OdBrShell shell = shellIter.getShell();
                        OdBrShellFaceTraverser faceIter = new OdBrShellFaceTraverser();
                        faceIter.setShell(shell);
                        while (!faceIter.done())
                        {
                            OdBrFace odBrFace = faceIter.getFace();

                            List<ICurve> verticesLoop = new List<ICurve>();
                            CollectLoopCurves(odBrFace, verticesLoop, Simplify, errorLog, GetHandleString(entity));

                            // If the first collected loop curve is not closed, all loop curves are
                            // discarded and the face is converted with an empty loop list. The
                            // list must contain at least one curve.
                            if (!verticesLoop[0].IsClosed) { verticesLoop = new List<ICurve>(); }

                            pNurbSurf = new OdGeNurbSurface();
                            odBrFace.getSurfaceAsNurb(pNurbSurf);

                            Surface[] srf = ToNurbsSurfaces(pNurbSurf, verticesLoop);

                            if (srf != null)
                            {
                                foreach (var item in srf)
                                {
                                    if (hasTransform)
                                    {
                                        item.TransformBy(localTransform);
                                    }
                                }

                                blok.Entities.AddRange(srf);
                            }

                            faceIter.next();
                        }
                        shellIter.next();
                    }
                    complexIter.next();
                }

                if (blok.Entities.Count > 1)
                {
                    data.importedBlocks.Add(blok);
                    BlockReferenceEx bkr = new BlockReferenceEx(0, 0, 0, blok.Name, 1, 1, 1, 0);
                    ApplyEntityProperties(bkr, entity, data);
                    return bkr;
                }
                else if (blok.Entities.Count == 1)
                {
                    ApplyEntityProperties(blok.Entities[0], entity, data);
                    return blok.Entities[0];
                }


            }
            finally
            {
                // The brep is disposed on every path out of the traversal, including exceptions.
                if (pBrep != null)
                {
                    pBrep.Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Fills a new brep from a 3D solid, body, region or surface; any other entity kind returns
        /// the brep unfilled. The 4x4 matrix is copied element by element, and transformation stays
        /// null when getTransformation reports none.
        /// </summary>
        private static OdBrBrep GetBrepFromEntity(OdDbEntity entity, out bool hasTransform, out Transformation transformation)
        {
            OdBrBrep odBrBrep = new OdBrBrep();
            if (entity.isKindOf(OdDb3dSolid.desc()))
            {
                ((OdDb3dSolid)entity).brep(odBrBrep);
            }
            else if (entity.isKindOf(OdDbBody.desc()))
            {
                ((OdDbBody)entity).brep(odBrBrep);
            }
            else if (entity.isKindOf(OdDbRegion.desc()))
            {
                ((OdDbRegion)entity).brep(odBrBrep);
            }
            else if (entity.isKindOf(OdDbSurface.desc()))
            {
                ((OdDbSurface)entity).brep(odBrBrep);
            }
            transformation = null;
            OdGeMatrix3d odGeMatrix3d = new OdGeMatrix3d();
            hasTransform = odBrBrep.getTransformation(odGeMatrix3d);
            if (hasTransform)
            {
                transformation = new Transformation();
                for (int i = 0; i < 4; i++)
                {
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        transformation[i2, i] = odGeMatrix3d[i2, i];
                    }
                }
            }
            return odBrBrep;
        }

        /// <summary>
        /// Loads the BrepBuilderFiller module and lets it fill BrepBuilderInitialData from the
        /// brep, with the database supplying materials and colors. BuildBrep then creates the
        /// entity from that data. A result other than eOk throws OdError, and the finally blocks
        /// still dispose the helper and the module.
        /// </summary>
        private Entity ReadBrepWithFiller(OdDbEntity entity, ReadEntityData data)
        {
            Entity result = null;

            OdBrBrep pBrep = GetBrepFromEntity(entity, out bool applyInvTrans, out Transformation invTrans);

            OdRxModule pBrepModule = Teigha.Core.Globals.odrxDynamicLinker().loadModule("BrepBuilderFiller.tx");
            OdDbDatabase pAcDbDatabase = data.database;
            try
            {
                OdBrepBuilderFillerModule pFillerModule =
                    new OdBrepBuilderFillerModule(OdRxModule.getCPtr(pBrepModule).Handle, false);

                BrepBuilderInitialData initialData = new BrepBuilderInitialData();
                OdBrepBuilderFillerParams fillerParams = new OdBrepBuilderFillerParams();
                OdBaseMaterialAndColorHelper helper = new OdBaseMaterialAndColorHelper(pAcDbDatabase, pAcDbDatabase);
                try
                {
                    OdResult odResult = pFillerModule.getDataFrom(pBrep, helper, fillerParams, initialData);

                    if (odResult != OdResult.eOk)
                    {
                        throw new OdError(odResult);
                    }

                    result = BuildBrep(initialData);
                }
                finally
                {
                    ((IDisposable)helper).Dispose();
                }
            }
            finally
            {
                ((IDisposable)pBrepModule)?.Dispose();
            }

            // The body transformation is applied after building, so the entity is placed where the
            // brep's own matrix puts it.
            if (applyInvTrans)
            {
                result.TransformBy(invTrans);
            }

            ApplyEntityProperties(result, entity, data);

            return result;
        }

        /// <summary>
        /// Maps a Teigha curve to a Line, an EllipticalArc or Arc, or a NURBS Curve. Any other
        /// curve type returns null.
        /// </summary>
        private static ICurve ConvertCurve(OdGeCurve3d geCurve, bool simplify)
        {
            switch (geCurve.type())
            {
                case OdGe.EntityId.kLineSeg3d:
                {
                    OdGeLineSeg3d line = new OdGeLineSeg3d();
                    line.Assign(geCurve);

                    return new Line(ToPoint3D(line.startPoint()), ToPoint3D(line.endPoint()));
                }
                case OdGe.EntityId.kEllipArc3d:
                {
                    OdGeEllipArc3d ellipse = new OdGeEllipArc3d();
                    ellipse.Assign(geCurve);

                    OdGePlane oGePlane = new OdGePlane();
                    ellipse.getPlane(oGePlane);

                    EllipticalArc elliptical = new EllipticalArc(ToPlane(oGePlane), ToPoint3D(ellipse.center()), ellipse.majorRadius(), ellipse.minorRadius(), ellipse.startAng(), ellipse.endAng());
                    ICurve cur = elliptical;
                    // With simplify on, a circular elliptical arc becomes an Arc on the same
                    // plane, centered at that plane's Point2D.Origin, using the ellipse's X radius
                    // and domain.
                    if (simplify && elliptical.IsCircle)
                        cur = new Arc(elliptical.Plane, Point2D.Origin, elliptical.RadiusX, elliptical.Domain.Low, elliptical.Domain.High);

                    return cur;
                }
                case OdGe.EntityId.kNurbCurve3d:
                {
                    OdGeNurbCurve3d nurb = new OdGeNurbCurve3d();
                    nurb.Assign(geCurve);

                    bool isRational = nurb.isRational();
                    int numKnots = nurb.numKnots();

                    Point4D[] points = new Point4D[nurb.numControlPoints()];

                    // Control points are stored in homogeneous form, each multiplied by its
                    // weight. Example: point (1, 2, 0) with weight 0.5 becomes (0.5, 1, 0, 0.5).
                    // Non-rational curves use a weight of 1.
                    for (int i = 0; i < points.Length; ++i)
                    {
                        var cp = ToCoordinates3d(nurb.controlPointAt(i));
                        var weight = isRational ? nurb.weightAt(i) : 1.0;
                        points[i] = new Point4D(cp[0] * weight, cp[1] * weight, cp[2] * weight, weight);
                    }

                    // The array named weights holds the knot values and is passed to Curve as its
                    // knot vector.
                    var weights = new double[numKnots];
                    for (int i = 0; i < numKnots; ++i)
                    {
                        weights[i] = nurb.knotAt(i);
                    }

                    Curve curve = new Curve(nurb.degree(), weights, points, true);
                    ICurve retCurve = curve;
                    if (simplify)
                    {
                        // Promote replaces the curve only when it returns a non-null result.
                        var promo = curve.Promote();
                        if (promo != null) retCurve = promo;
                    }

                    OdGePoint3d start = new OdGePoint3d();
                    OdGePoint3d end = new OdGePoint3d();

                    // When the source curve reports both end points, the result is cut to the part
                    // between them. If SubCurve fails, the uncut curve is returned.
                    if (geCurve.hasStartPoint(start) && geCurve.hasEndPoint(end))
                    {
                        ICurve subCurve;
                        if (retCurve.SubCurve(new Point3D(ToCoordinates3d(start)), new Point3D(ToCoordinates3d(end)), out subCurve))
                            retCurve = subCurve;
                    }

                    return retCurve;
                }
                default:
                    return null;
            }
        }
    }

}
