/*
 * Turns Eyeshot geometry (meshes, pictures, entity vertices and point sets) into text lines
 * appended to the render parameters' name builder. Each export method builds one flat numeric data
 * string and a parallel list of section sizes in that method's own fixed order, always ending with
 * the 4x4 transformation. It then LZW-compresses the data and appends a data line, a sizes line
 * and a closing line. Sizes hold value counts, with 0 for an absent optional section, so a reader
 * can split the data back into its sections. Texture and alpha images are squared to a power of
 * two and embedded as base64 data URIs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using System.IO.Compression;

internal static class SceneExporter
{
	public static Size3D DefaultBoxSize = new Size3D(350, 350, 350);

	/// <summary>
	/// Selects the indexed layout: points and normals are written once, in array order, and each
	/// triangle is written as an index triple into them.
	/// </summary>
	public static void ExportIndexedLines(RenderParams2 renderParams, Point3D[] points, Vector3D[] normals, IndexTriangle[] triangles, System.Drawing.PointF[] textureCoords) { ExportMesh(renderParams, points, normals, triangles, textureCoords, true); }
	/// <summary>
	/// Selects the expanded layout: every triangle writes its three corner points, normals and
	/// colors in full, with no index section.
	/// </summary>
	public static void ExportIndexedTriangles(RenderParams2 renderParams, Point3D[] points, Vector3D[] normals, IndexTriangle[] triangles, System.Drawing.PointF[] textureCoords) { ExportMesh(renderParams, points, normals, triangles, textureCoords, false); }

	/// <summary>
	/// Points and normals must be non-null in both modes. Counts are kept in entries (points,
	/// triangles, texture corners) and multiplied by values per entry only when the sizes list is
	/// built.
	/// </summary>
	private static void ExportMesh(RenderParams2 renderParams, Point3D[] points, Vector3D[] normals, IndexTriangle[] triangles, System.Drawing.PointF[] textureCoords, bool indexed)
	{
		StringBuilder data = new StringBuilder();
		List<int> sizes = new List<int>();
		int vertexCount = 0;
		int colorCount = 0;
		StringBuilder vertices = new StringBuilder();
		StringBuilder colors = new StringBuilder();
		int texCoordCount = 0;
		int normalCount = 0;
		StringBuilder texCoords = new StringBuilder();
		int indexCount = 0;
		StringBuilder indices = new StringBuilder();

		StringBuilder normalData = new StringBuilder();

		// Because points and normals keep their array order here, the V1..V3 indices written below
		// refer to them directly.
		if (indexed)
		{
			int i = 0;

			int count = points.Length;
			for (i = 0; i < count; i++)
			{
				Point3D point = points[i];
				vertices.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), point.X, point.Y, point.Z);
				vertexCount++;
				PointRGB colorPoint = point as PointRGB;
				// Only points that are PointRGB add a color, so colorCount can be lower than
				// vertexCount when the array mixes point types.
				if (colorPoint != null)
				{
					colors.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), ToUnit(colorPoint.R), ToUnit(colorPoint.G), ToUnit(colorPoint.B));
					colorCount++;
				}
			}

			count = normals.Length;
			for (i = 0; i < count; i++)
			{
				Vector3D normal = normals[i];
				normalData.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), normal.X, normal.Y, normal.Z);
				normalCount++;
			}
		}

		int triangleCount = triangles.Length;
		for (int t = 0; t < triangleCount; t++)
		{
			IndexTriangle triangle = triangles[t];
			if (indexed)
			{
				indices.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), triangle.V1, triangle.V2, triangle.V3);
				indexCount++;
			}
			else
			{
				// Shared points are repeated once per use. For example, two triangles sharing an
				// edge write 6 vertices, so vertexCount is 6 and the sizes entry is 18.
				Point3D p1 = points[triangle.V1];
				Point3D p2 = points[triangle.V2];
				Point3D p3 = points[triangle.V3];

				vertices.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900315), p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);
				vertexCount += 3;
				PointRGB c1 = p1 as PointRGB;
				if (c1 != null)
				{
					// color is supported, given that the points are of type PointRGB
					PointRGB c2 = (PointRGB)p2;
					// Only the first corner is type-tested; the other two are cast directly, so
					// all three corners are expected to be PointRGB once the first one is.
					PointRGB c3 = (PointRGB)p3;

					colors.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900315),
						ToUnit(c1.R), ToUnit(c1.G), ToUnit(c1.B),
					ToUnit(c2.R), ToUnit(c2.G), ToUnit(c2.B),
					ToUnit(c3.R), ToUnit(c3.G), ToUnit(c3.B));
					colorCount += 3;
				}

				// Triangles that carry their own normal indices get one normal per corner. Other
				// triangles use normals[t], one entry per triangle number, so the normals array
				// must have at least as many entries as there are triangles.
				if (triangle is ITriangleSupportsNormals)
				{
					ITriangleSupportsNormals normalTriangle = (ITriangleSupportsNormals)triangle;
					Vector3D n1 = normals[normalTriangle.N1];
					Vector3D n2 = normals[normalTriangle.N2];
					Vector3D n3 = normals[normalTriangle.N3];
					normalData.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900315), n1.X, n1.Y, n1.Z, n2.X, n2.Y, n2.Z, n3.X, n3.Y, n3.Z);
				}
				else
				{
					// constant normals
					Vector3D normal = normals[t];
					normalData.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965901302), normal.X, normal.Y, normal.Z);
				}

				// Both branches count three normals per triangle, so the sizes entry for one
				// triangle is 9.
				normalCount += 3;
			}

			// Texture coordinates are collected in both modes, but only when a non-empty array is
			// given. Otherwise the section's size is 0.
			if (textureCoords != null && textureCoords.Length != 0)
			{
				if (triangle is ITriangleSupportsTextureCoords)
				{
					ITriangleSupportsTextureCoords textureTriangle = (ITriangleSupportsTextureCoords)triangle;
					// T1..T3 index the texture coordinate array per corner. In the else branch,
					// textureCoords[t] is picked by triangle number.
					PointF t1 = textureCoords[textureTriangle.T1];
					PointF t2 = textureCoords[textureTriangle.T2];
					PointF t3 = textureCoords[textureTriangle.T3];
					texCoords.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965901217),
						t1.X, t1.Y,
						t2.X, t2.Y,
						t3.X, t3.Y);
				}
				else
				{
					// constant texture coordinates
					PointF texCoord = textureCoords[t];
					texCoords.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965901184), texCoord.X, texCoord.Y);
				}

				// Counts three corners per triangle. The sizes entry multiplies this by 2 for the
				// U and V values.
				texCoordCount += 3;
			}
		}

		// This is reached with an empty points array in indexed mode or an empty triangles array
		// in expanded mode.
		if (vertexCount == 0)
		{
			throw new EyeshotException(StringResolver.Lookup(965901167));
		}

		// The data sections and the sizes entries must be appended in the same order, because only
		// the sizes mark where each section ends. The list always gets nine entries. For one
		// expanded triangle with no colors, texture or material, it is 9,0,0,9,0,3,0,1,16.
		data.Append(vertices);
		sizes.Add(vertexCount * 3);

		if (colorCount > 0)
		{
			// colors
			data.Append(colors);
			sizes.Add(colorCount * 3);
		}
		else
		{
			// no colors
			sizes.Add(0);
		}

		if (indexed)
		{
			data.Append(indices);
			sizes.Add(indexCount * 3);
		}
		else
		{
			// no indices
			sizes.Add(0);
		}

		// normals
		data.Append(normalData);
		sizes.Add(normalCount * 3);

		Color color = renderParams.ResolveColor();
		// A null material reduces the color section to one triple and sets the shininess size to
		// 0.
		Material material = renderParams.ResolveMaterial();

		// Texture and alpha-map lines go into the name builder before the data line. This gives
		// the order: texture line, alpha line, data, sizes, closing line.
		if (texCoordCount == 0)
		{
			// no texture coordinates
			sizes.Add(0);

			//no texture
			renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965901144));
		}
		else
		{
			// texture coordinates
			data.Append(texCoords);
			sizes.Add(texCoordCount * 2);

			// Without a resolved material the texture coordinates are written with the no-texture line.
			if (material != null && material.TextureImage != null)
			{
				string texture = StringResolver.Lookup(965901090) + EncodeImageDataUri(material.TextureImage, null) + StringResolver.Lookup(965901065);
				// When GetFlagged returns true, the encoded texture is built but not appended, so
				// this mesh gets no texture line at all.
				if (!renderParams.GetFlagged())
					renderParams.nameBuilder.AppendLine(texture);
			}
			else
			{
				// no texture image
				renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965901058));
			}
		}

		// The alpha map line is decided independently of texture coordinates. It depends only on
		// the resolved material.
		if (material != null && material.AlphaMapImage != null)
		{
			string alphaMap = StringResolver.Lookup(965901037) + EncodeImageDataUri(material.AlphaMapImage, null) + StringResolver.Lookup(965901065);
			if (!renderParams.GetFlagged())
				renderParams.nameBuilder.AppendLine(alphaMap);
		}
		else
		{
			// no alpha map image
			renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965901045));
		}

		// color of 3 floats
		int colorParts;
		// colorParts is 1 without a material and 3 with one, giving a sizes entry of 3 or 9.
		data.Append(FormatColor(color, material, out colorParts));
		sizes.Add(colorParts * 3);

		// shininess is supported
		if (material == null)
		{
			// no shininess
			sizes.Add(0);
		}
		else
		{
			data.Append(material.Shininess.ToString(CultureInfo.InvariantCulture) + StringResolver.Lookup(966162395));
			sizes.Add(1);
		}

		// alpha
		float alpha = (float)color.A / 255.0f;
		data.Append(alpha.ToString(CultureInfo.InvariantCulture) + StringResolver.Lookup(966162395));
		sizes.Add(1);


		data.Append(FormatMatrix(renderParams.Transformation));
		sizes.Add(16);

		// The data line carries the LZW codes, and the sizes line carries the section counts
		// joined with the same separator.
		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965901009), CompressData(data.ToString())));
		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965900987), string.Join(StringResolver.Lookup(966162395), sizes.ToArray())));
		renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965900934));
	}

	/// <summary>
	/// Writes a textured quad description. Its sizes list has four entries: 2 for width and height,
	/// 3 or 9 for color, 0 or 1 for shininess, and 16 for the matrix. Unlike ExportMesh, the
	/// texture line is written without checking GetFlagged.
	/// </summary>
	public static void ExportPicture(RenderParams2 renderParams, Picture picture)
	{
		StringBuilder data = new StringBuilder();

		List<int> sizes = new List<int>();

		data.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(966221174), picture.Width);
		data.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(966221174), picture.Height);
		sizes.Add(2);

		Material material = renderParams.ResolveMaterial();

		// color of 3 floats
		int colorParts;
		data.Append(FormatColor(picture.Color, material, out colorParts));
		sizes.Add(colorParts * 3);

		if (material == null)
		{
			// no shininess
			sizes.Add(0);
		}
		else
		{
			data.Append(material.Shininess.ToString(CultureInfo.InvariantCulture) + StringResolver.Lookup(966162395));
			sizes.Add(1);
		}

		// Combines alignment from the world XY plane onto the picture plane with offsets of half
		// the width along the plane's X axis and half the height along its Y axis. For example, a
		// 200 by 100 picture is offset by 100 and 50.
		Transformation placement = new Translation(picture.Plane.AxisX * picture.Width / 2)
			* new Translation(picture.Plane.AxisY * picture.Height / 2)
			* new Align3D(Plane.XY, picture.Plane);

		data.Append(FormatMatrix(renderParams.Transformation * placement));
		sizes.Add(16);

		string texture = StringResolver.Lookup(965901090) + EncodeImageDataUri(picture.Image, null) + StringResolver.Lookup(965901065);
		renderParams.nameBuilder.AppendLine(texture);
		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965901009), CompressData(data.ToString())));
		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965900987), string.Join(StringResolver.Lookup(966162395), sizes.ToArray())));
		renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965900882));
	}

	/// <summary>
	/// Writes only the entity's vertices, a single color triple from the graphics attributes and
	/// the matrix. Its sizes list is always vertexCount*3, 3, 16.
	/// </summary>
	public static void ExportEntityVertices(RenderParams2 renderParams, Entity entity)
	{
		Color color = renderParams.graphicsAttributes.Color;
		StringBuilder data = new StringBuilder();
		List<int> sizes = new List<int>();
		int colorParts;

		StringBuilder vertices = new StringBuilder();
		int vertexCount = 0;
		int count = entity.Vertices.Length;
		for (int i = 0; i < count; i++)
		{
			Point3D vertex = entity.Vertices[i];
			vertices.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), vertex.X, vertex.Y, vertex.Z);
			vertexCount++;
		}
		data.Append(vertices);
		sizes.Add(vertexCount * 3);

		// color of 3 floats
		data.Append(FormatColor(color, out colorParts));
		sizes.Add(colorParts * 3);

		// matrix of 16
		data.Append(FormatMatrix(renderParams.Transformation));
		sizes.Add(16);

		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965901009), CompressData(data.ToString())));
		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965900987), string.Join(StringResolver.Lookup(966162395), sizes.ToArray())));
		renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965900818));
	}

	/// <summary>
	/// Flat input: coordinates hold x, y, z triples, and colorBytes hold one byte per channel.
	/// </summary>
	public static void ExportPoints(RenderParams2 renderParams, float[] coordinates, byte[] colorBytes)
	{
		ExportPointsCore(renderParams, null, coordinates, colorBytes);
	}

	public static void ExportPoints(RenderParams2 renderParams, Point3D[] points)
	{
		ExportPointsCore(renderParams, points, null, null);
	}

	/// <summary>
	/// Exactly one source is used. A non-null points array wins; otherwise coordinates is read and
	/// must be non-null. Its sizes list has five entries: vertices, vertex colors or 0, color
	/// triple, line weight and matrix.
	/// </summary>
	private static void ExportPointsCore(RenderParams2 renderParams, Point3D[] points, float[] coordinates, byte[] colorBytes)
	{
		List<int> sizes = new List<int>();
		int vertexCount = 0;
		StringBuilder data = new StringBuilder();
		int colorCount;

		// vertices
		StringBuilder vertices = new StringBuilder();
		vertexCount = 0;
		StringBuilder colors = new StringBuilder();
		colorCount = 0;

		if (points != null)
		{
			vertexCount = points.Length;
			if (vertexCount > 0)
			{
				// Only the first point decides whether colors are written. Every point is then
				// cast to PointRGB, so the array is expected to be uniformly typed.
				bool hasColors = points[0] is PointRGB;

				if (hasColors)
					colorCount = vertexCount;

				for (int i = 0; i < vertexCount; i++)
				{
					Point3D point = points[i];
					vertices.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), point.X, point.Y, point.Z);

					if (hasColors)
					{
						PointRGB colorPoint = (PointRGB)point;
						colors.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296), ToUnit(colorPoint.R), ToUnit(colorPoint.G), ToUnit(colorPoint.B));
					}
				}
			}
		}
		else
		{
			// Nine floats give vertexCount 3 and a sizes entry of 9. Each float is appended on its
			// own with the single-value format.
			vertexCount = coordinates.Length / 3;

			foreach (float coordinate in coordinates)
				vertices.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(966221174), coordinate);


			if (colorBytes != null && colorBytes.Length != 0)
			{
				// Every vertex is counted as colored, so three color bytes per vertex are
				// expected.
				colorCount = vertexCount;

				foreach (byte colorByte in colorBytes)
					colors.AppendFormat(CultureInfo.InvariantCulture, StringResolver.Lookup(966221174), ToUnit(colorByte));
			}
		}

		// No Normals in gl lines

		data.Append(vertices);
		sizes.Add(vertexCount * 3);

		if (colorCount > 0)
		{
			// vertex colors
			data.Append(colors);
			sizes.Add(colorCount * 3);
		}
		else
		{
			// no vertex colors
			sizes.Add(0);
		}

		// color of 3 floats
		int colorParts;
		// No material is passed here, so the color section is a single triple. It is followed by
		// one line-weight value.
		data.Append(FormatColor(renderParams.graphicsAttributes.GetColor(), out colorParts));
		sizes.Add(colorParts * 3);

		// lineweight is supported
		data.Append((renderParams.graphicsAttributes.LineWeight).ToString(CultureInfo.InvariantCulture) + StringResolver.Lookup(966162395));
		sizes.Add(1);


		data.Append(FormatMatrix(renderParams.Transformation));
		sizes.Add(16);

		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965901009), CompressData(data.ToString())));
		renderParams.nameBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965900987), string.Join(StringResolver.Lookup(966162395), sizes.ToArray())));
		renderParams.nameBuilder.AppendLine(StringResolver.Lookup(965899713));
	}

	/// <summary>
	/// Passing a null material selects the single-triple form.
	/// </summary>
	private static string FormatColor(Color color, out int parts)
	{
		return FormatColor(color, null, out parts);
	}

	/// <summary>
	/// With a material, three triples are written: the given color, then the material's ambient,
	/// then its specular. parts counts triples, and callers multiply it by 3 for the sizes entry.
	/// </summary>
	private static string FormatColor(Color color, Material material, out int parts)
	{
		if (material == null)
		{
			parts = 1;

			return string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965900296),
				ToUnit(color.R), ToUnit(color.G), ToUnit(color.B));
		}

		Color ambient = material.Ambient;
		Color specular = material.Specular;

		parts = 3;

		return string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965900315),
			ToUnit(color.R), ToUnit(color.G), ToUnit(color.B),
			ToUnit(ambient.R), ToUnit(ambient.G), ToUnit(ambient.B),
			ToUnit(specular.R), ToUnit(specular.G), ToUnit(specular.B));
	}

	/// <summary>
	/// Maps a 0 to 255 channel onto 0 to 1. For example, 255 gives 1.0 and 128 gives about 0.50196.
	/// </summary>
	private static float ToUnit(byte value)
	{
		return value / 255.0f;
	}

	/// <summary>
	/// Writes all 16 entries row by row: row 0 columns 0 to 3, then row 1, and so on.
	/// </summary>
	private static string FormatMatrix(Transformation transformation)
	{
		return string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(965899702),
			transformation.Matrix[0, 0], transformation.Matrix[0, 1], transformation.Matrix[0, 2], transformation.Matrix[0, 3],
			transformation.Matrix[1, 0], transformation.Matrix[1, 1], transformation.Matrix[1, 2], transformation.Matrix[1, 3],
			transformation.Matrix[2, 0], transformation.Matrix[2, 1], transformation.Matrix[2, 2], transformation.Matrix[2, 3],
			transformation.Matrix[3, 0], transformation.Matrix[3, 1], transformation.Matrix[3, 2], transformation.Matrix[3, 3]);
	}

	/// <summary>
	/// The extension, with the looked-up text removed, is passed through, so the raw format of the
	/// loaded bitmap is used for saving. The bitmap is disposed once the URI is built.
	/// </summary>
	public static string EncodeImageDataUri(string fileName)
	{
		string extension = Path.GetExtension(fileName).Replace(StringResolver.Lookup(966134216), string.Empty);
		using (Bitmap bm = new Bitmap(fileName))
			return EncodeImageDataUri(bm, extension);
	}

	/// <summary>
	/// When no extension is given, the image's raw format sets both the extension text and the save
	/// format. An unrecognised format keeps its raw format with an empty extension. MemoryBmp,
	/// reported by bitmaps created in memory, is saved as Bmp.
	/// </summary>
	public static string EncodeImageDataUri(Image image, string extension)
	{
		ImageFormat format = image.RawFormat;

		if (string.IsNullOrEmpty(extension))
		{
			if (ImageFormat.Jpeg.Equals(format))
			{
				extension = StringResolver.Lookup(965899587);
				format = ImageFormat.Jpeg;
			}
			else if (ImageFormat.Png.Equals(format))
			{
				extension = StringResolver.Lookup(965899614);
				format = ImageFormat.Png;
			}
			else if (ImageFormat.Gif.Equals(format))
			{
				extension = StringResolver.Lookup(965899560);
				format = ImageFormat.Gif;
			}
			else if (ImageFormat.Bmp.Equals(format) || ImageFormat.MemoryBmp.Equals(format))
			{
				extension = StringResolver.Lookup(965899554);
				format = ImageFormat.Bmp;
			}
			else if (ImageFormat.Emf.Equals(format))
			{
				extension = StringResolver.Lookup(965899580);
				format = ImageFormat.Emf;
			}
			else if (ImageFormat.Exif.Equals(format))
			{
				extension = StringResolver.Lookup(965899574);
				format = ImageFormat.Exif;
			}
			else if (ImageFormat.Icon.Equals(format))
			{
				extension = StringResolver.Lookup(965899521);
				format = ImageFormat.Icon;
			}
			else if (ImageFormat.Tiff.Equals(format))
			{
				extension = StringResolver.Lookup(965899547);
				format = ImageFormat.Tiff;
			}
			else if (ImageFormat.Wmf.Equals(format))
			{
				extension = StringResolver.Lookup(965899542);
				format = ImageFormat.Wmf;
			}
			else
			{
				extension = string.Empty;
			}
		}

		// The image is first copied into a new Bitmap, and the squared result is what gets saved.
		// When no resize is needed, the copy itself is returned and disposed here.
		using (Bitmap bm = ResizeToPowerOfTwo(new Bitmap(image)))
		{
			MemoryStream stream = new MemoryStream();

			try
			{
				bm.Save(stream, format);

				// ToArray copies the bytes before the finally block disposes the stream.
				return BuildDataUri(stream.ToArray(), extension);
			}
			finally
			{
				stream.Dispose();
			}
		}
	}

	private static string BuildDataUri(byte[] bytes, string extension)
	{
		// The result is a prefix, then the extension, then a separator, then the base64 image
		// bytes.
		return StringResolver.Lookup(965899488) + extension + StringResolver.Lookup(965899506) + Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Always yields a square whose side is the largest power of two not above the longer edge. For
	/// example, 300x200 becomes 256x256, 512x256 becomes 512x512, and 512x512 is returned
	/// unchanged.
	/// </summary>
	private static Bitmap ResizeToPowerOfTwo(Bitmap bitmap)
	{
		Size size = bitmap.Size;
		int side = FloorPowerOfTwo(size.Width > size.Height ? size.Width : size.Height);
		if (size.Width != side || size.Height != side)
			return UtilityEx.ResizeBitmapHighQuality(bitmap, new Size(side, side));
		return bitmap;
	}

	private static int FloorPowerOfTwo(int value)
	{
		// Takes the floor of the base-2 logarithm. For example, 1000 gives log2 of about 9.97,
		// floored to 9, which returns 512.
		double exponent = Math.Floor(Math.Log(value, 2));
		return (int)Math.Pow(2, exponent);
	}

	private static string CompressData(string text)
	{
		// Trailing commas left by the per-value formats are trimmed before compression.
		text = text.TrimEnd(new[] { ',' });

		List<int> codes = LzwCompress(text);

		return string.Join(StringResolver.Lookup(966162395), codes);
	}

	/// <summary>
	/// The dictionary starts with one-character strings for codes 0 to 255, and each new phrase
	/// gets the next code, equal to the dictionary's count. Tracing "ABAB": emit 65 and add
	/// "AB"=256, emit 66 and add "BA"=257, then the final "AB" emits 256, giving 65,66,256.
	/// </summary>
	public static List<int> LzwCompress(string text)
	{
		Dictionary<string, int> byteLookup = new Dictionary<string, int>();
		for (int i = 0; i < 256; i++)
			byteLookup.Add(((char)i).ToString(CultureInfo.InvariantCulture), i);

		string current = string.Empty;
		List<int> codes = new List<int>();

		foreach (char ch in text)
		{
			string candidate = current + ch;
			if (byteLookup.ContainsKey(candidate))
				current = candidate;
			else
			{
				codes.Add(byteLookup[current]);
				byteLookup.Add(candidate, byteLookup.Count);
				current = ch.ToString(CultureInfo.InvariantCulture);
			}
		}

		// Flushes the last pending phrase. Empty text gives an empty list.
		if (!string.IsNullOrEmpty(current))
			codes.Add(byteLookup[current]);

		return codes;
	}

	public static string LzwDecompress(string text, char separator)
	{
		// Parses every separated piece as an integer code before decoding.
		return LzwDecompress(text.Split(separator).Select(int.Parse).ToList());
	}

	/// <summary>
	/// Rebuilds the same dictionary while reading codes. The first code is removed from the
	/// caller's list. A code equal to the dictionary's count is not yet known, so it is built as
	/// previous plus previous[0].
	/// </summary>
	public static string LzwDecompress(List<int> codes)
	{
		Dictionary<int, string> dictionary = new Dictionary<int, string>();
		for (int i = 0; i < 256; i++)
			dictionary.Add(i, ((char)i).ToString(CultureInfo.InvariantCulture));

		string previous = dictionary[codes[0]];
		codes.RemoveAt(0);

		StringBuilder sb = new StringBuilder(previous);

		string entry;
		foreach (int code in codes)
		{
			entry = null;
			if (dictionary.ContainsKey(code))
				entry = dictionary[code];
			else if (code == dictionary.Count)
				entry = previous + previous[0];

			sb.Append(entry);
			// Each step adds previous plus the first character of the current entry. Decoding
			// 65,66,256 adds "AB"=256 after reading "B", so code 256 then resolves and the output
			// is "ABAB".
			dictionary.Add(dictionary.Count, previous + entry[0]);
			previous = entry;
		}

		return sb.ToString();
	}
}
