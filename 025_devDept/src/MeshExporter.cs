/*
 * Serializes meshes, pictures, entity vertices and point clouds as text lines on
 * RenderContext.Output. Each writer builds one flat list of numbers in a fixed section order and
 * LZW-compresses it through CompressValues. It then writes the compressed line, a strides line
 * giving how many numbers each section contributes (0 for an absent section), and a closing line.
 * FormatColor, FormatTransformation and ToUnit supply the shared tail sections, and texture or
 * alpha images are embedded as base64 data URIs after FitToPowerOfTwo squares them. A reader must
 * walk the strides in the same order to split the list apart.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using devDept.Geometry;
using devDept.Graphics;

internal static class MeshExporter
{
    public static Size3D DefaultBoxSize = new Size3D(350, 350, 350);

    public static void WriteFullMesh(RenderContext Self, Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, System.Drawing.PointF[] textureCoords)
    {
        WriteMesh(Self, vertices, normals, triangles, textureCoords, true);
    }
    public static void WriteIndexedMesh(RenderContext Self, Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, System.Drawing.PointF[] textureCoords)
    {
        WriteMesh(Self, vertices, normals, triangles, textureCoords, false);
    }
    /// <summary>
    /// With isDynamic true, vertices and normals are written once each and triangles as index
    /// triples. With false, every triangle is expanded into its three corner positions, so shared
    /// vertices repeat and no index section is written. Strides always come in this order:
    /// positions, per-vertex colors, triangle indices, normals, texture coordinates, material
    /// colors, shininess, opacity, transform. Example, dynamic with 4 plain vertices, 4 normals, 2
    /// triangles, no texture and no material: 12,0,6,12,0,3,0,1,16.
    /// </summary>
    private static void WriteMesh(RenderContext Self, Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, System.Drawing.PointF[] textureCoords, bool isDynamic)
    {
        var mesh = new System.Text.StringBuilder();
        var strides = new System.Collections.Generic.List<int>();

        var meshVerticesSB = new StringBuilder();
        int meshVerticesCount = 0;

        var meshColorsSB = new StringBuilder();
        int meshColorsCount = 0;

        var meshTrianglesSB = new StringBuilder();
        int meshTrianglesCount = 0;

        var meshNormalsSB = new StringBuilder();
        int meshNormalsCount = 0;

        var meshTextureCoordsSB = new StringBuilder();
        int meshTextureCoordsCount = 0;

        if (isDynamic)
        {
            var l = vertices.Length;
            for (var j = 0; j < l; j++)
            {
                var v = vertices[j];
                meshVerticesSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), v.X, v.Y, v.Z);
                meshVerticesCount++;

                // In dynamic mode only vertices that are PointRGB add a color, so the color
                // section can be shorter than the position section.
                if (v is PointRGB c)
                {
                    meshColorsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), MeshExporter.ToUnit(c.R), MeshExporter.ToUnit(c.G), MeshExporter.ToUnit(c.B));
                    meshColorsCount++;
                }
            }

            l = normals.Length;
            for (var j = 0; j < l; j++)
            {
                var n = normals[j];
                meshNormalsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), n.X, n.Y, n.Z);
                meshNormalsCount++;
            }
        }

        var l2 = triangles.Length;
        for (var i = 0; i < l2; i++)
        {
            var t = triangles[i];
            if (isDynamic)
            {
                meshTrianglesSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), t.V1, t.V2, t.V3);
                meshTrianglesCount++;
            }
            else
            {
                var v1 = vertices[t.V1];
                var v2 = vertices[t.V2];
                var v3 = vertices[t.V3];

                meshVerticesSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914053), v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z, v3.X, v3.Y, v3.Z);
                meshVerticesCount += 3;


                // When the first corner is a PointRGB the other two must be PointRGB as well,
                // since they are cast directly.
                if (v1 is PointRGB c1)
                {
                    var c2 = (PointRGB)v2;
                    var c3 = (PointRGB)v3;

                    meshColorsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914053), MeshExporter.ToUnit(c1.R), MeshExporter.ToUnit(c1.G), MeshExporter.ToUnit(c1.B), MeshExporter.ToUnit(c2.R), MeshExporter.ToUnit(c2.G), MeshExporter.ToUnit(c2.B), MeshExporter.ToUnit(c3.R), MeshExporter.ToUnit(c3.G), MeshExporter.ToUnit(c3.B));
                    meshColorsCount += 3;
                }

                // A triangle carrying its own normal indices uses three normals; otherwise the
                // normal at the triangle's position i is used. The count grows by 3 either way, so
                // the normals stride matches the expanded vertices.
                if (t is ITriangleSupportsNormals tn)
                {
                    var n1 = normals[tn.N1];
                    var n2 = normals[tn.N2];
                    var n3 = normals[tn.N3];

                    meshNormalsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914053), n1.X, n1.Y, n1.Z, n2.X, n2.Y, n2.Z, n3.X, n3.Y, n3.Z);
                }
                else
                {
                    var n = normals[i];
                    meshNormalsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914104), n.X, n.Y, n.Z);
                }
                meshNormalsCount += 3;
            }

            // Texture coordinates are added per triangle in both modes, through the triangle's own
            // indices or else by triangle position i. The count grows by 3 and each coordinate
            // contributes 2 numbers to the stride.
            if (textureCoords != null && textureCoords.Length > 0)
            {
                if (t is ITriangleSupportsTextureCoords tt)
                {
                    var t1 = textureCoords[tt.T1];
                    var t2 = textureCoords[tt.T2];
                    var t3 = textureCoords[tt.T3];

                    meshTextureCoordsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914131), t1.X, t1.Y, t2.X, t2.Y, t3.X, t3.Y);
                }
                else
                {
                    var tc = textureCoords[i];
                    meshTextureCoordsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914162), tc.X, tc.Y);
                }
                meshTextureCoordsCount += 3;
            }
        }

        // Empty input, or expanded mode with no triangles, leaves no positions and raises
        // EyeshotException before anything is written to Output.
        if (meshVerticesCount == 0)
            throw new devDept.Eyeshot.EyeshotException(StringLookup.GetString(1159914193));

        mesh.Append(meshVerticesSB);
        strides.Add(meshVerticesCount * 3);

        if (meshColorsCount > 0)
        {
            mesh.Append(meshColorsSB);
            strides.Add(meshColorsCount * 3);
        }
        else
            strides.Add(0);

        if (isDynamic)
        {
            mesh.Append(meshTrianglesSB);
            strides.Add(meshTrianglesCount * 3);
        }
        else
            strides.Add(0);

        mesh.Append(meshNormalsSB);
        strides.Add(meshNormalsCount * 3);

        var color = Self.GetCurrentColor();
        var mt = Self.GetCurrentMaterial();

        // The texture line is written before the data line. It is a fixed line when there are no
        // texture coordinates, a data URI line when the material has a texture image, and a
        // different fixed line otherwise.
        if (meshTextureCoordsCount == 0)
        {
            strides.Add(0);

            Self.Output.AppendLine(StringLookup.GetString(1159913738));
        }
        else
        {
            mesh.Append(meshTextureCoordsSB);
            strides.Add(meshTextureCoordsCount * 2);

            if (mt != null && mt.TextureImage != null)
            {
                var line = StringLookup.GetString(1159913772) + CreateTextureUri(mt.TextureImage, null) + StringLookup.GetString(1159913787);
                Self.Output.AppendLine(line);
            }
            else
                Self.Output.AppendLine(StringLookup.GetString(1159913804));
        }

        // An alpha-map line always follows: the material's alpha image as a data URI, or a fixed
        // line.
        if (mt != null && mt.AlphaMapImage != null)
        {
            var line = StringLookup.GetString(1159913815) + CreateTextureUri(mt.AlphaMapImage, null) + StringLookup.GetString(1159913787);
            Self.Output.AppendLine(line);
        }
        else
            Self.Output.AppendLine(StringLookup.GetString(1159913855));

        // FormatColor gives 3 numbers without a material and 9 with one, so this stride is 3 or 9.
        mesh.Append(FormatColor(color, mt, out int colorStride));
        strides.Add(colorStride * 3);

        // Shininess takes one number only when a material is set; the stride 0 keeps its slot in
        // the strides line for readers.
        if (mt == null)
        {
            strides.Add(0);
        }
        else
        {
            mesh.Append(mt.Shininess.ToString(CultureInfo.InvariantCulture) + StringLookup.GetString(1159775992));
            strides.Add(1);
        }

        //opacity
        var a = color.A / 255f;
        // Alpha 0–255 becomes 0–1; for example, 128 gives about 0.502.
        mesh.Append(a.ToString(CultureInfo.InvariantCulture) + StringLookup.GetString(1159775992));
        strides.Add(1);

        mesh.Append(MeshExporter.FormatTransformation(Self.Transformation));
        strides.Add(16);

        // The data line, the strides line and the closing line are written in this order, after
        // the image lines above.
        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913859), CompressValues(mesh.ToString())));
        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913893), string.Join(StringLookup.GetString(1159775992), strides.ToArray())));
        Self.Output.AppendLine(StringLookup.GetString(1159913928));
    }

    public static void WriteFloatMeshFull(RenderContext Self, float[] vertices, float[] normals, int[] triangles, byte[] colors)
    {
        WriteFloatMesh(Self, vertices, normals, triangles, colors, true);
    }
    public static void WriteFloatMeshIndexed(RenderContext Self, float[] vertices, float[] normals, int[] triangles, byte[] colors)
    {
        WriteFloatMesh(Self, vertices, normals, triangles, colors, false);
    }
    /// <summary>
    /// Flat-array form of WriteMesh: every three floats are one vertex or normal, and every three
    /// ints are one triangle. Colors are read at the same offset j as vertices, so they need three
    /// bytes per vertex. Expanded mode ignores triangles and expects vertices already laid out per
    /// corner. It reads normals at the same offsets, so normals must be at least as long as
    /// vertices.
    /// </summary>
    private static void WriteFloatMesh(RenderContext Self, float[] vertices, float[] normals, int[] triangles, byte[] colors, bool isDynamic)
    {
        var mesh = new System.Text.StringBuilder();
        var strides = new System.Collections.Generic.List<int>();

        var meshVerticesSB = new StringBuilder();
        int meshVerticesCount = 0;

        var meshColorsSB = new StringBuilder();
        int meshColorsCount = 0;

        var meshTrianglesSB = new StringBuilder();
        int meshTrianglesCount = 0;

        var meshNormalsSB = new StringBuilder();
        int meshNormalsCount = 0;

        if (isDynamic)
        {
            for (int j = 0, l = vertices.Length; j < l; j += 3)
            {
                meshVerticesSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), vertices[j], vertices[j + 1], vertices[j + 2]);
                meshVerticesCount++;

                if (colors != null)
                {
                    meshColorsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), MeshExporter.ToUnit(colors[j]), MeshExporter.ToUnit(colors[j + 1]), MeshExporter.ToUnit(colors[j + 2]));
                    meshColorsCount++;
                }
            }

            for (int j = 0, l = normals.Length; j < l; j += 3)
            {
                meshNormalsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), normals[j], normals[j + 1], normals[j + 2]);
                meshNormalsCount++;
            }
        }

        if (isDynamic)
        {
            for (int j = 0, l = triangles.Length; j < l; j += 3)
            {
                meshTrianglesSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), triangles[j], triangles[j + 1], triangles[j + 2]);
                meshTrianglesCount++;
            }
        }
        else
        {
            for (int j = 0, l = vertices.Length; j < l; j += 3)
            {
                meshVerticesSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), vertices[j], vertices[j + 1], vertices[j + 2]);
                meshVerticesCount++;

                if (colors != null)
                {
                    meshColorsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), MeshExporter.ToUnit(colors[j]), MeshExporter.ToUnit(colors[j + 1]), MeshExporter.ToUnit(colors[j + 2]));
                    meshColorsCount++;
                }

                meshNormalsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), normals[j], normals[j + 1], normals[j + 2]);
                meshNormalsCount++;
            }
        }

        if (meshVerticesCount == 0)
            throw new devDept.Eyeshot.EyeshotException(StringLookup.GetString(1159914193));

        mesh.Append(meshVerticesSB);
        strides.Add(meshVerticesCount * 3);

        if (meshColorsCount > 0)
        {
            mesh.Append(meshColorsSB);
            strides.Add(meshColorsCount * 3);
        }
        else
            strides.Add(0);

        if (isDynamic)
        {
            mesh.Append(meshTrianglesSB);
            strides.Add(meshTrianglesCount * 3);
        }
        else
            strides.Add(0);

        mesh.Append(meshNormalsSB);
        strides.Add(meshNormalsCount * 3);


        var color = Self.GetCurrentColor();
        var mt = Self.GetCurrentMaterial();

        // Texture coordinates are never written here, so the texture stride is 0 and only the
        // fixed no-texture line is emitted.
        strides.Add(0);

        Self.Output.AppendLine(StringLookup.GetString(1159913738));

        if (mt != null && mt.AlphaMapImage != null)
        {
            var line = StringLookup.GetString(1159913815) + CreateTextureUri(mt.AlphaMapImage, null) + StringLookup.GetString(1159913787);
            Self.Output.AppendLine(line);
        }
        else
            Self.Output.AppendLine(StringLookup.GetString(1159913855));

        mesh.Append(FormatColor(color, mt, out int colorStride));
        strides.Add(colorStride * 3);

        if (mt == null)
        {
            strides.Add(0);
        }
        else
        {
            mesh.Append(mt.Shininess.ToString(CultureInfo.InvariantCulture) + StringLookup.GetString(1159775992));
            strides.Add(1);
        }

        //opacity
        var a = color.A / 255f;
        mesh.Append(a.ToString(CultureInfo.InvariantCulture) + StringLookup.GetString(1159775992));
        strides.Add(1);

        mesh.Append(MeshExporter.FormatTransformation(Self.Transformation));
        strides.Add(16);

        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913859), CompressValues(mesh.ToString())));
        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913893), string.Join(StringLookup.GetString(1159775992), strides.ToArray())));
        Self.Output.AppendLine(StringLookup.GetString(1159913928));
    }

    /// <summary>
    /// Writes a textured rectangle. Its strides are 2 for width and height, 3 or 9 for colors, 0 or
    /// 1 for shininess and 16 for the transform. Unlike the mesh writers, it always writes the
    /// picture's image line, writes no alpha line and uses its own closing line.
    /// </summary>
    public static void WritePicture(RenderContext Self, devDept.Eyeshot.Entities.Picture pic)
    {
        var attributes = new System.Text.StringBuilder();
        var strides = new System.Collections.Generic.List<int>();

        attributes.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159837440), pic.Width);
        attributes.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159837440), pic.Height);
        strides.Add(2);

        var mt = Self.GetCurrentMaterial();

        attributes.Append(MeshExporter.FormatColor(pic.Color, mt, out int colorStride));
        strides.Add(colorStride * 3);

        if (mt == null)
        {
            strides.Add(0);
        }
        else
        {
            attributes.Append(mt.Shininess.ToString(CultureInfo.InvariantCulture) + StringLookup.GetString(1159775992));
            strides.Add(1);
        }

        // Combines an alignment from the XY plane to the picture's plane with shifts of half the
        // width along the plane's X axis and half the height along its Y axis; a 200 by 100
        // picture is shifted by 100 and 50. The render context's own transformation is then
        // multiplied in front.
        var t = new Translation(pic.Plane.AxisX * pic.Width / 2) * new Translation(pic.Plane.AxisY * pic.Height / 2) * new Align3D(Plane.XY, pic.Plane);
        attributes.Append(FormatTransformation(Self.Transformation * t));
        strides.Add(16);

        var line = StringLookup.GetString(1159913772) + CreateTextureUri(pic.Image, null) + StringLookup.GetString(1159913787);
        Self.Output.AppendLine(line);

        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913859), CompressValues(attributes.ToString())));
        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913893), string.Join(StringLookup.GetString(1159775992), strides.ToArray())));
        Self.Output.AppendLine(StringLookup.GetString(1159913500));
    }

    /// <summary>
    /// Writes the entity's vertices, then the pen color, then the transform, so the strides are
    /// vertex count times 3, then 3, then 16. There is no per-vertex color or line weight section.
    /// </summary>
    public static void WriteEntityVertices(RenderContext Self, devDept.Eyeshot.Entities.Entity curve)
    {
        var color = Self.Pen.Color;
        var pointAttributes = new System.Text.StringBuilder();
        var strides = new System.Collections.Generic.List<int>();
        var positions = new StringBuilder();
        var vertices = curve.Vertices;
        var positionsCount = 0;
        var l = vertices.Length;
        for (var j = 0; j < l; j++)
        {
            var v = vertices[j];
            positions.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), v.X, v.Y, v.Z);
            positionsCount++;
        }

        pointAttributes.Append(positions);
        strides.Add(positionsCount * 3);

        pointAttributes.Append(FormatColor(color, out int colorStride));
        strides.Add(colorStride * 3);

        pointAttributes.Append(FormatTransformation(Self.Transformation));
        strides.Add(16);

        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913859), CompressValues(pointAttributes.ToString())));
        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913893), string.Join(StringLookup.GetString(1159775992), strides.ToArray())));
        Self.Output.AppendLine(StringLookup.GetString(1159913564));
    }

    /// <summary>
    /// Draws a set of 3D points defined by array.
    /// </summary>
    /// <param name="vertices">The first 3 values defines the X, Y and Z components of the first vertex, the second 3 values defines the X, Y and Z components of the second vertex, ...</param>
    /// <param name="colors">The first 3 values defines the R, G and B components of the first vertex' color, the second 3 values defines the R, G and B components of the second vertex' color, ...</param>
    public static void WritePointCloud(RenderContext Self, float[] vertices, byte[] colors)
    {
        WritePoints(Self, null, vertices, colors);
    }

    /// <summary>
    /// Draws a set of 3D points.
    /// </summary>
    /// <param name="points">The points.</param>
    public static void WritePointCloud(RenderContext Self, Point3D[] points)
    {
        WritePoints(Self, points, null, null);
    }

    /// <summary>
    /// Only one input source is read: points when non-null, otherwise the flat float array. Strides
    /// are positions, per-point colors or 0, pen color 3, line weight 1 and transform 16.
    /// </summary>
    private static void WritePoints(RenderContext Self, Point3D[] points, float[] vertices, byte[] colors)
    {
        var polypoint = new StringBuilder();
        var strides = new System.Collections.Generic.List<int>();

        var positionsSB = new StringBuilder();
        var positionsCount = 0;

        var colorsSB = new StringBuilder();
        var colorsCount = 0;

        if (points != null)
        {
            positionsCount = points.Length;

            if (positionsCount > 0)
            {
                // The first point alone decides whether colors are written; when it is a PointRGB
                // every other point is cast too and must also be one.
                var hasColors = points[0] is PointRGB;
                if (hasColors)
                    colorsCount = positionsCount;

                for (var j = 0; j < positionsCount; j++)
                {
                    var position = points[j];
                    positionsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), position.X, position.Y, position.Z);

                    if (hasColors)
                    {
                        var c = (PointRGB)position;
                        colorsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), MeshExporter.ToUnit(c.R), MeshExporter.ToUnit(c.G), MeshExporter.ToUnit(c.B));
                    }
                }
            }
        }
        else
        {
            // Each float is written on its own, and the position count is the length divided by 3
            // with integer division; 12 floats give 4 positions.
            positionsCount = vertices.Length / 3;
            foreach (var p in vertices)
                positionsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159837440), p);

            if (colors != null && colors.Length > 0)
            {
                // Colors are taken as three bytes per position, so their count comes from the
                // positions rather than from the colors array.
                colorsCount = positionsCount;

                foreach (var c in colors)
                    colorsSB.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159837440), MeshExporter.ToUnit(c));
            }
        }

        polypoint.Append(positionsSB);
        strides.Add(positionsCount * 3);

        if (colorsCount > 0)
        {
            polypoint.Append(colorsSB);
            strides.Add(colorsCount * 3);
        }
        else
            strides.Add(0);

        polypoint.Append(MeshExporter.FormatColor(Self.Pen.GetColor(), out int colorStride));
        strides.Add(colorStride * 3);

        polypoint.Append(Self.Pen.LineWeight.ToString(CultureInfo.InvariantCulture) + StringLookup.GetString(1159775992));
        strides.Add(1);

        polypoint.Append(FormatTransformation(Self.Transformation));
        strides.Add(16);

        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913859), CompressValues(polypoint.ToString())));
        Self.Output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913893), string.Join(StringLookup.GetString(1159775992), strides.ToArray())));
        Self.Output.AppendLine(StringLookup.GetString(1159913587));
    }

    private static string FormatColor(System.Drawing.Color color, out int strides)
    {
        return FormatColor(color, null, out strides);
    }

    /// <summary>
    /// Without a material, writes the color's RGB as 3 units and sets strides to 1. With one,
    /// writes the color, then the material's ambient RGB, then its specular RGB, 9 units in all,
    /// and sets strides to 3. Callers multiply strides by 3 to get the number count.
    /// </summary>
    private static string FormatColor(System.Drawing.Color color, devDept.Eyeshot.Material mt, out int strides)
    {
        if (mt == null)
        {
            strides = 1;
            return string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159914042), MeshExporter.ToUnit(color.R), MeshExporter.ToUnit(color.G), MeshExporter.ToUnit(color.B));
        }
        else
        {
            var ambientColor = mt.Ambient;
            var specularColor = mt.Specular;

            strides = 3;
            return string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159914053), MeshExporter.ToUnit(color.R), MeshExporter.ToUnit(color.G), MeshExporter.ToUnit(color.B), MeshExporter.ToUnit(ambientColor.R), MeshExporter.ToUnit(ambientColor.G), MeshExporter.ToUnit(ambientColor.B), MeshExporter.ToUnit(specularColor.R), MeshExporter.ToUnit(specularColor.G), MeshExporter.ToUnit(specularColor.B));
        }
    }

    /// <summary>
    /// Maps a byte to the range 0–1; 255 gives 1 and 51 gives 0.2.
    /// </summary>
    private static float ToUnit(byte b)
    {
        return b / 255.0f;
    }

    /// <summary>
    /// Emits the 4 by 4 matrix row by row, Matrix[0,0] through Matrix[3,3], which is why callers
    /// add a stride of 16.
    /// </summary>
    private static string FormatTransformation(Transformation transformation)
    {
        return string.Format(CultureInfo.InvariantCulture, StringLookup.GetString(1159913656),
                transformation.Matrix[0, 0], transformation.Matrix[0, 1], transformation.Matrix[0, 2], transformation.Matrix[0, 3],
                transformation.Matrix[1, 0], transformation.Matrix[1, 1], transformation.Matrix[1, 2], transformation.Matrix[1, 3],
                transformation.Matrix[2, 0], transformation.Matrix[2, 1], transformation.Matrix[2, 2], transformation.Matrix[2, 3],
                transformation.Matrix[3, 0], transformation.Matrix[3, 1], transformation.Matrix[3, 2], transformation.Matrix[3, 3]
    );
    }

    /// <summary>
    /// The extension, with a looked-up string removed, becomes the image type. If LoadImageBytes
    /// returns null, the URI is built from an empty array and FitToPowerOfTwo is skipped.
    /// </summary>
    public static string CreateTextureUri(string imagePath)
    {
        var imageType = System.IO.Path.GetExtension(imagePath).Replace(StringLookup.GetString(1159769408), string.Empty);

        byte[] textureImage = new byte[] { };
        var bytes = devDept.Geometry.Utility.LoadImageBytes(imagePath);
        if (bytes != null)
        {
            textureImage = MeshExporter.FitToPowerOfTwo(bytes);
        }

        return MeshExporter.BuildDataUri(textureImage, imageType);
    }
    /// <summary>
    /// When no extension is given it is inferred from the bytes; every call in this class passes
    /// null here.
    /// </summary>
    public static string CreateTextureUri(byte[] bytes, string formatExtension)
    {
        if (string.IsNullOrEmpty(formatExtension))
            formatExtension = Utility.GetImageExtension(bytes);

        bytes = MeshExporter.FitToPowerOfTwo(bytes);
        return MeshExporter.BuildDataUri(bytes, formatExtension);
    }

    private static string BuildDataUri(byte[] imageBytes, string imageType)
    {
        return StringLookup.GetString(1159921421) + imageType + StringLookup.GetString(1159921439) + System.Convert.ToBase64String(imageBytes);
    }

    /// <summary>
    /// Takes the larger side, floors it to a power of two and resizes the image to that square
    /// unless it already is one. For 300 by 200, the larger side 300 floors to 256 and the result
    /// is 256 by 256; a 512 by 512 image is returned unchanged.
    /// </summary>
    private static byte[] FitToPowerOfTwo(byte[] bytes)
    {
        var imageSize = Utility.GetImageSize(bytes);

        var max = imageSize.Width > imageSize.Height ? imageSize.Width : imageSize.Height;
        var size = FloorPowerOfTwo(max);

        if (imageSize.Width != size || imageSize.Height != size)
        {
            return Utility.ResizeImage(bytes, size, size);
        }

        return bytes;
    }

    private static int FloorPowerOfTwo(int n)
    {
        // The floor of the base-2 logarithm gives the exponent: for 300, log2 is about 8.23, so
        // the result is 2^8 = 256.
        var val = Math.Floor(Math.Log(n, 2));
        return (int)Math.Pow(2, val);
    }

    private static string CompressValues(string text)
    {
        // Trailing commas are dropped before compression, and the codes are joined with the same
        // looked-up separator the writers put after single numbers.
        var values = EncodeLzw(text.TrimEnd(','));

        return string.Join(StringLookup.GetString(1159775992), values);
    }

    /// <summary>
    /// Standard LZW: the dictionary starts with the 256 single characters 0–255, so input
    /// characters must be below 256, and each new phrase gets the next code from 256 upward. The
    /// longest known phrase is extended one character at a time; when the extension is unknown, the
    /// phrase's code is emitted and the extension added. For "1,1,1" the output is 49, 44, 256, 49,
    /// where 256 stands for "1,". Empty input gives an empty list.
    /// </summary>
    public static System.Collections.Generic.List<int> EncodeLzw(string uncompressed)
    {
        var dictionary = new System.Collections.Generic.Dictionary<string, int>();
        for (var i = 0; i < 256; i++)
            dictionary.Add(((char)i).ToString(CultureInfo.InvariantCulture), i);

        var phrase = string.Empty;
        var compressed = new System.Collections.Generic.List<int>();

        foreach (var character in uncompressed)
        {
            var cs = character.ToString(CultureInfo.InvariantCulture);
            var phraseChar = phrase + cs;
            if (dictionary.ContainsKey(phraseChar))
                phrase = phraseChar;
            else
            {
                compressed.Add(dictionary[phrase]);
                dictionary.Add(phraseChar, dictionary.Count);
                phrase = cs;
            }
        }

        // Flushes the last pending phrase; this is skipped only when the input was empty.
        if (!string.IsNullOrEmpty(phrase))
            compressed.Add(dictionary[phrase]);
        return compressed;
    }

    /// <summary>
    /// Parses separator-delimited codes; any piece that is not an integer makes int.Parse throw.
    /// </summary>
    public static string DecodeLzw(string compressed, char separator)
    {
        return DecodeLzw(compressed.Split(separator).Select(int.Parse).ToList());
    }

    /// <summary>
    /// Rebuilds the dictionary in step with the encoder, adding one entry per code after the first,
    /// so the codes line up with EncodeLzw's. The first code is removed from the caller's list, so
    /// the list passed in is changed, and an empty list throws on compressed[0]. Decoding 49, 44,
    /// 256, 49 gives "1", ",", "1,", "1", that is "1,1,1".
    /// </summary>
    public static string DecodeLzw(System.Collections.Generic.List<int> compressed)
    {
        var dictionary = new System.Collections.Generic.Dictionary<int, string>();
        for (var i = 0; i < 256; i++)
            dictionary.Add(i, ((char)i).ToString());

        var phrase = dictionary[compressed[0]];
        compressed.RemoveAt(0);
        var uncompressed = new StringBuilder(phrase);

        foreach (var code in compressed)
        {
            string entry = null;
            // A code equal to the next unassigned one means the encoder used a phrase it had just
            // added. That phrase must be the previous phrase plus its own first character.
            if (dictionary.ContainsKey(code))
                entry = dictionary[code];
            else if (code == dictionary.Count)
                entry = phrase + phrase[0];

            uncompressed.Append(entry);

            // Each step adds the previous phrase plus the first character of the current entry,
            // the same entry the encoder added one step earlier.
            dictionary.Add(dictionary.Count, phrase + entry[0]);
            phrase = entry;
        }

        return uncompressed.ToString();
    }
}
