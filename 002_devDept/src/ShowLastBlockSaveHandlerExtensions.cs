/*
 * Serializes meshes, pictures, vertex entities and point sets as text elements on the traversal
 * context's output. Each writer builds a '|'-separated string of float groups and a parallel list
 * of per-section value counts. It then writes the LZW-compressed string as a Header element, the
 * counts as a Data element, and a closing tag. Images are squared to a power-of-two side and
 * embedded as base64 data URIs. The compressor and decompressor both seed their tables with the
 * 256 single-byte characters, so codes from one decode with the other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

internal static class ShowLastBlockSaveHandlerExtensions
{
	public static Size3D DefaultSize = new Size3D(350, 350, 350);

	/// <summary>
	/// Indexed form: each vertex and each normal is written once, and every triangle is written as
	/// a triple of vertex indices.
	/// </summary>
	public static void WriteMesh(RenderTraversalParams context, Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, PointF[] textureCoords)
	{
		WriteMeshCore(context, vertices, normals, triangles, textureCoords, true);
	}

	/// <summary>
	/// Unindexed form: every triangle writes its three vertices, colours and normals in full, so
	/// shared vertices repeat and no indices are emitted.
	/// </summary>
	public static void WriteMeshFaces(RenderTraversalParams context, Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, PointF[] textureCoords)
	{
		WriteMeshCore(context, vertices, normals, triangles, textureCoords, false);
	}

	/// <summary>
	/// Sections are gathered in separate builders because optional ones are appended only when
	/// present. The header still gets one slot per section in a fixed order: points, point colours,
	/// indices, normals, texture, entity colour, shininess, transparency, matrix. Counts are kept
	/// in triples and multiplied out later, e.g. 4 indexed vertices give a header entry of 12.
	/// </summary>
	private static void WriteMeshCore(RenderTraversalParams context, Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, PointF[] textureCoords, bool indexed)
	{
		var culture = CultureInfo.InvariantCulture;

		StringBuilder data = new StringBuilder();
		List<int> header = new List<int>();

		StringBuilder pointsBuilder = new StringBuilder();
		int pointsValueCount = 0;
		StringBuilder pointColorsBuilder = new StringBuilder();
		int pointColorsValueCount = 0;
		StringBuilder indicesBuilder = new StringBuilder();
		int indicesValueCount = 0;
		StringBuilder normalsBuilder = new StringBuilder();
		int normalsValueCount = 0;
		StringBuilder textureBuilder = new StringBuilder();
		int textureValueCount = 0;

		if (indexed)
		{
			// Points
			for (int i = 0; i < vertices.Length; i++)
			{
				var p = vertices[i];
				pointsBuilder.AppendFormat(culture, "{0},{1},{2}|", p.X, p.Y, p.Z);
				pointsValueCount++;

				// Only PointRGB vertices add a colour triple, with each channel scaled to 0–1.
				PointRGB rgb = p as PointRGB;
				if (rgb != null)
				{
					pointColorsBuilder.AppendFormat(culture, "{0},{1},{2}|",
						GetColorPartValue(rgb.R), GetColorPartValue(rgb.G), GetColorPartValue(rgb.B));
					pointColorsValueCount++;
				}
			}

			// Normals
			for (int i = 0; i < normals.Length; i++)
			{
				var n = normals[i];
				normalsBuilder.AppendFormat(culture, "{0},{1},{2}|", n.X, n.Y, n.Z);
				normalsValueCount++;
			}
		}

		// Texture coordinates are handled per triangle in both modes, so even the indexed form
		// writes three coordinate pairs per triangle.
		for (int i = 0; i < triangles.Length; i++)
		{
			IndexTriangle tri = triangles[i];

			if (indexed)
			{
				indicesBuilder.AppendFormat(culture, "{0},{1},{2}|", tri.V1, tri.V2, tri.V3);
				indicesValueCount++;
			}
			else
			{
				Point3D p1 = vertices[tri.V1];
				Point3D p2 = vertices[tri.V2];
				Point3D p3 = vertices[tri.V3];

				pointsBuilder.AppendFormat(culture, "{0},{1},{2},{3},{4},{5},{6},{7},{8}|",
					p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);
				pointsValueCount += 3;

				// If the first vertex is PointRGB, the other two are cast to PointRGB, so a
				// triangle carries colour on all three vertices or on none.
				PointRGB c1 = p1 as PointRGB;
				if (c1 != null)
				{
					PointRGB c2 = (PointRGB)p2;
					PointRGB c3 = (PointRGB)p3;

					pointColorsBuilder.AppendFormat(culture, "{0},{1},{2},{3},{4},{5},{6},{7},{8}|",
						GetColorPartValue(c1.R), GetColorPartValue(c1.G), GetColorPartValue(c1.B),
						GetColorPartValue(c2.R), GetColorPartValue(c2.G), GetColorPartValue(c2.B),
						GetColorPartValue(c3.R), GetColorPartValue(c3.G), GetColorPartValue(c3.B));
					pointColorsValueCount += 3;
				}

				// A triangle with its own normal indices gets three separate normals. Otherwise
				// normals[i] serves as the triangle's normal for all three corners, so normals
				// needs one entry per triangle.
				ITriangleSupportsNormals withNormals = tri as ITriangleSupportsNormals;
				if (withNormals != null)
				{
					Vector3D n1 = normals[withNormals.N1];
					Vector3D n2 = normals[withNormals.N2];
					Vector3D n3 = normals[withNormals.N3];

					normalsBuilder.AppendFormat(culture, "{0},{1},{2},{3},{4},{5},{6},{7},{8}|",
						n1.X, n1.Y, n1.Z, n2.X, n2.Y, n2.Z, n3.X, n3.Y, n3.Z);
				}
				else
				{
					Vector3D n = normals[i];
					normalsBuilder.AppendFormat(culture, "{0},{1},{2},{0},{1},{2},{0},{1},{2}|", n.X, n.Y, n.Z);
				}

				normalsValueCount += 3;
			}

			// Texture coordinates come from the triangle's T1–T3 indices when it has them, else
			// textureCoords[i] is repeated three times; texture counts are pairs, hence the factor
			// 2 later.
			if (textureCoords != null && textureCoords.Length != 0)
			{
				ITriangleSupportsTextureCoords withTextureCoords = tri as ITriangleSupportsTextureCoords;
				if (withTextureCoords != null)
				{
					PointF t1 = textureCoords[withTextureCoords.T1];
					PointF t2 = textureCoords[withTextureCoords.T2];
					PointF t3 = textureCoords[withTextureCoords.T3];

					textureBuilder.AppendFormat(culture, "{0},{1},{2},{3},{4},{5}|",
						t1.X, t1.Y, t2.X, t2.Y, t3.X, t3.Y);
				}
				else
				{
					PointF t = textureCoords[i];
					textureBuilder.AppendFormat(culture, "{0},{1},{0},{1},{0},{1}|", t.X, t.Y);
				}

				textureValueCount += 3;
			}
		}

		// Reached when the indexed form has no vertices or the unindexed form has no triangles.
		if (pointsValueCount == 0)
		{
			throw new devDept.Eyeshot.EyeshotException("The mesh has no vertices.");
		}

		data.Append(pointsBuilder);
		header.Add(pointsValueCount * 3);

		// Color(s)
		if (pointColorsValueCount > 0)
		{
			data.Append(pointColorsBuilder);
			header.Add(pointColorsValueCount * 3);
		}
		else
		{
			// A zero still fills the colour slot, keeping every later header entry at its fixed
			// position.
			header.Add(0);
		}

		// Indices
		if (indexed)
		{
			data.Append(indicesBuilder);
			header.Add(indicesValueCount * 3);
		}
		else
		{
			header.Add(0);
		}

		// Normals
		data.Append(normalsBuilder);
		header.Add(normalsValueCount * 3);

		Color color = context.GetColor();
		Material material = context.GetMaterial();

		// Texture
		if (textureValueCount == 0)
		{
			// Without texture coordinates an empty Texture element is written. With them, a
			// material image is encoded only when the context is not yet visited, so a revisited
			// context writes no Texture element. "none" marks the case where the material has no
			// image.
			header.Add(0);
			context.Output.AppendLine("<Texture value=\"\"/>");
		}
		else
		{
			data.Append(textureBuilder);
			header.Add(textureValueCount * 2);

			if (material != null && material.TextureImage != null)
			{
				string texture = "<Texture value=\"" + EncodeImage(material.TextureImage, null) + "\"/>";

				if (!context.GetIsVisited())
				{
					context.Output.AppendLine(texture);
				}
			}
			else
			{
				context.Output.AppendLine("<Texture value=\"none\"/>");
			}
		}

		// Alpha map
		if (material != null && material.AlphaMapImage != null)
		{
			// As with the texture, an already visited context skips the alpha map element; the
			// empty value is written only when there is no alpha map image.
			string alphaMap = "<AlphaMap value=\"" + EncodeImage(material.AlphaMapImage, null) + "\"/>";

			if (!context.GetIsVisited())
			{
				context.Output.AppendLine(alphaMap);
			}
		}
		else
		{
			context.Output.AppendLine("<AlphaMap value=\"\"/>");
		}

		// Entity color
		data.Append(GetColor(color, material, out int colorValueCount));
		// GetColor gives one RGB triple without a material, and three (colour, ambient, specular)
		// with one.
		header.Add(colorValueCount * 3);

		// Shininess
		if (material == null)
		{
			header.Add(0);
		}
		else
		{
			data.Append(material.Shininess.ToString(culture) + "|");
			header.Add(1);
		}

		// Transparency
		float alpha = color.A / 255f;
		// Alpha is scaled to 0–1 from the context colour, e.g. A=51 gives 0.2.
		data.Append(alpha.ToString(culture) + "|");
		header.Add(1);

		// Matrix
		data.Append(GetMatrix(context.Transformation));
		// The transformation always contributes 16 values.
		header.Add(16);

		// Output Header and data
		context.Output.AppendLine(@"<Header value=""" + GetStringOfIntegerHeaderValue(data.ToString()) + @"""/>");
		// The compressed float text goes into the Header attribute, and the plain section counts
		// go into the Data attribute.
		context.Output.AppendLine(@"<Data value=""" + string.Join(",", header.ToArray()) + @"""/>");

		context.Output.AppendLine("</Mesh>");
	}

	/// <summary>
	/// Writes width and height, entity colour, optional shininess and a placement matrix, then
	/// always embeds the picture image with no visited check.
	/// </summary>
	public static void WritePicture(RenderTraversalParams context, Picture picture)
	{
		var culture = CultureInfo.InvariantCulture;

		StringBuilder data = new StringBuilder();
		List<int> header = new List<int>();

		// Size
		data.AppendFormat(culture, "{0}|", picture.Width);
		data.AppendFormat(culture, "{0}|", picture.Height);
		header.Add(2);

		Material material = context.GetMaterial();

		// Entity color
		data.Append(GetColor(picture.Color, material, out int colorValueCount));
		header.Add(colorValueCount * 3);

		// Shininess
		if (material == null)
		{
			header.Add(0);
		}
		else
		{
			data.Append(material.Shininess.ToString(culture) + "|");
			header.Add(1);
		}

		// Matrix
		Transformation transformation = new Translation(picture.Plane.AxisX * picture.Width / 2.0) *
			new Translation(picture.Plane.AxisY * picture.Height / 2.0) *
			new Align3D(Plane.XY, picture.Plane);

		// The combined transform maps XY onto the picture plane, then shifts half the width along
		// that plane's X axis and half the height along its Y axis, and finally applies the
		// context transform.
		data.Append(GetMatrix(context.Transformation * transformation));
		header.Add(16);

		// Texture
		string texture = "<Texture value=\"" + EncodeImage(picture.Image, null) + "\"/>";
		context.Output.AppendLine(texture);

		// Output Header and data
		context.Output.AppendLine(@"<Header value=""" + GetStringOfIntegerHeaderValue(data.ToString()) + @"""/>");
		context.Output.AppendLine(@"<Data value=""" + string.Join(",", header.ToArray()) + @"""/>");

		context.Output.AppendLine("</Picture>");
	}

	/// <summary>
	/// Writes the vertices, the attribute colour as one triple and the context matrix, with no
	/// shininess or transparency slots.
	/// </summary>
	public static void WriteEntity(RenderTraversalParams context, Entity current)
	{
		var culture = CultureInfo.InvariantCulture;

		Color color = context.Attributes.Color;

		StringBuilder data = new StringBuilder();
		List<int> header = new List<int>();

		// Points
		StringBuilder pointsBuilder = new StringBuilder();
		int pointsValueCount = 0;
		int count = current.Vertices.Length;
		for (int i = 0; i < count; i++)
		{
			var point = current.Vertices[i];
			pointsBuilder.AppendFormat(culture, "{0},{1},{2}|", point.X, point.Y, point.Z);
			pointsValueCount++;
		}

		data.Append(pointsBuilder);
		header.Add(pointsValueCount * 3);

		// Entity color
		data.Append(GetColor(color, out int lineRGBValueCount));
		header.Add(lineRGBValueCount * 3);

		// Matrix
		data.Append(GetMatrix(context.Transformation));
		header.Add(16);

		// Output Header and data
		context.Output.AppendLine(@"<Header value=""" + GetStringOfIntegerHeaderValue(data.ToString()) + @"""/>");
		context.Output.AppendLine(@"<Data value=""" + string.Join(",", header.ToArray()) + @"""/>");

		context.Output.AppendLine("</Block>");
	}

	public static void WritePointBuffer(RenderTraversalParams context, float[] coordinates, byte[] savedColors)
	{
		WritePointData(context, null, coordinates, savedColors);
	}

	public static void WritePoints(RenderTraversalParams context, Point3D[] positions)
	{
		WritePointData(context, positions, null, null);
	}

	/// <summary>
	/// Takes either Point3D positions or a flat coordinate buffer with optional byte colours. Both
	/// paths fill the same header slots: points, point colours, entity colour, line weight, matrix.
	/// </summary>
	private static void WritePointData(RenderTraversalParams context, Point3D[] positions, float[] coordinates, byte[] savedColors)
	{
		var culture = CultureInfo.InvariantCulture;

		StringBuilder data = new StringBuilder();

		List<int> header = new List<int>();
		int pointsValueCount = 0;
		StringBuilder pointsBuilder = new StringBuilder();

		StringBuilder pointColorsBuilder = new StringBuilder();
		int pointColorsValueCount = 0;

		if (positions != null)
		{
			pointsValueCount = positions.Length;

			if (pointsValueCount > 0)
			{
				// Whether colours are written is decided by the first point alone; every point is
				// then cast to PointRGB.
				bool colors = positions[0] is PointRGB;

				if (colors) pointColorsValueCount = pointsValueCount;

				// Points
				for (int i = 0; i < pointsValueCount; i++)
				{
					var p = positions[i];
					pointsBuilder.AppendFormat(culture, "{0},{1},{2}|",
						p.X.ToString(culture), p.Y.ToString(culture),
						p.Z.ToString(culture));

					if (colors)
					{
						var p3 = (PointRGB)p;

						pointColorsBuilder.AppendFormat(culture, "{0},{1},{2}|",
							GetColorPartValue(p3.R), GetColorPartValue(p3.G), GetColorPartValue(p3.B));
					}
				}
			}
		}
		else
		{
			// Point positions
			pointsValueCount = coordinates.Length / 3;
			// Buffer values are written one per '|' rather than as comma-joined triples, e.g.
			// {1,2,3,4,5,6} gives "1|2|3|4|5|6|", 2 points and a header entry of 6.
			foreach (var coordinate in coordinates)
			{
				pointsBuilder.AppendFormat(culture, "{0}|", coordinate);
			}

			if (savedColors != null && savedColors.Length != 0)
			{
				// The colour count is taken from the point count, not from the byte count, so the
				// buffer is expected to hold three bytes per point.
				pointColorsValueCount = pointsValueCount;

				foreach (var value in savedColors)
				{
					pointColorsBuilder.AppendFormat(culture, "{0}|", GetColorPartValue(value));
				}
			}
		}

		data.Append(pointsBuilder);
		header.Add(pointsValueCount * 3);

		// Color(s)
		if (pointColorsValueCount > 0)
		{
			data.Append(pointColorsBuilder);
			header.Add(pointColorsValueCount * 3);
		}
		else
		{
			header.Add(0);
		}

		// Entity color
		data.Append(GetColor(context.Attributes.GetColor(), out int lineRGBValueCount));
		header.Add(lineRGBValueCount * 3);

		// Line weight
		data.Append(context.Attributes.LineWeight.ToString(CultureInfo.InvariantCulture) + "|");
		header.Add(1);

		// Matrix
		data.Append(GetMatrix(context.Transformation));
		header.Add(16);

		// Output Header and data
		context.Output.AppendLine(@"<Header value=""" + GetStringOfIntegerHeaderValue(data.ToString()) + @"""/>");
		context.Output.AppendLine(@"<Data value=""" + string.Join(",", header.ToArray()) + @"""/>");

		context.Output.AppendLine("</Block>");
	}

	private static string GetColor(Color color, out int colorValueCount)
	{
		return GetColor(color, null, out colorValueCount);
	}

	/// <summary>
	/// With a material, the colour is followed by the material's ambient and specular colours,
	/// giving three triples; the alpha channels are not written.
	/// </summary>
	private static string GetColor(Color color, Material material, out int colorValueCount)
	{
		if (material == null)
		{
			colorValueCount = 1;

			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}|",
					GetColorPartValue(color.R), GetColorPartValue(color.G), GetColorPartValue(color.B));
		}
		else
		{
			var ambient = material.Ambient;
			var specular = material.Specular;

			colorValueCount = 3;

			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8}|",
				GetColorPartValue(color.R), GetColorPartValue(color.G), GetColorPartValue(color.B),
				GetColorPartValue(ambient.R), GetColorPartValue(ambient.G), GetColorPartValue(ambient.B),
				GetColorPartValue(specular.R), GetColorPartValue(specular.G), GetColorPartValue(specular.B));
		}
	}

	/// <summary>
	/// Maps a byte to 0–1, e.g. 128 → about 0.502.
	/// </summary>
	private static float GetColorPartValue(Byte value)
	{
		return value / 255.0f;
	}

	/// <summary>
	/// Emits Matrix[row, col] row by row as one '|'-terminated group.
	/// </summary>
	private static string GetMatrix(Transformation transform)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15}|",
				transform.Matrix[0, 0], transform.Matrix[0, 1], transform.Matrix[0, 2], transform.Matrix[0, 3],
				transform.Matrix[1, 0], transform.Matrix[1, 1], transform.Matrix[1, 2], transform.Matrix[1, 3],
				transform.Matrix[2, 0], transform.Matrix[2, 1], transform.Matrix[2, 2], transform.Matrix[2, 3],
				transform.Matrix[3, 0], transform.Matrix[3, 1], transform.Matrix[3, 2], transform.Matrix[3, 3]);
	}

	/// <summary>
	/// The path's extension, without its dot, becomes the data URI's image type, and the bitmap is
	/// saved in its own raw format.
	/// </summary>
	public static string EncodeImageFile(string path)
	{
		string extension = Path.GetExtension(path).Replace(".", string.Empty);

		using (Bitmap bitmap = new Bitmap(path))
		{
			return EncodeImage(bitmap, extension);
		}
	}

	/// <summary>
	/// With no extension, the raw format picks both the URI type and the save format, and in-memory
	/// bitmaps are saved as BMP. An unrecognised format keeps the raw format and leaves the type
	/// empty.
	/// </summary>
	public static string EncodeImage(Image image, string extension)
	{
		ImageFormat format = image.RawFormat;

		if (string.IsNullOrEmpty(extension))
		{
			if (ImageFormat.Jpeg.Equals(format))
			{
				extension = "jpeg";
				format = ImageFormat.Jpeg;
			}
			else if (ImageFormat.Png.Equals(format))
			{
				extension = "png";
				format = ImageFormat.Png;
			}
			else if (ImageFormat.Gif.Equals(format))
			{
				extension = "gif";
				format = ImageFormat.Gif;
			}
			else if (ImageFormat.Bmp.Equals(format) || ImageFormat.MemoryBmp.Equals(format))
			{
				extension = "bmp";
				format = ImageFormat.Bmp;
			}
			else if (ImageFormat.Emf.Equals(format))
			{
				extension = "emf";
				format = ImageFormat.Emf;
			}
			else if (ImageFormat.Exif.Equals(format))
			{
				extension = "exif";
				format = ImageFormat.Exif;
			}
			else if (ImageFormat.Icon.Equals(format))
			{
				extension = "icon";
				format = ImageFormat.Icon;
			}
			else if (ImageFormat.Tiff.Equals(format))
			{
				extension = "tiff";
				format = ImageFormat.Tiff;
			}
			else if (ImageFormat.Wmf.Equals(format))
			{
				extension = "wmf";
				format = ImageFormat.Wmf;
			}
			else
			{
				extension = string.Empty;
			}
		}

		// The image is copied into a Bitmap and squared to a power-of-two side before it is saved,
		// so the embedded bytes can differ in size from the source.
		using (Bitmap bitmap = ResizeToPowerOfTwo(new Bitmap(image)))
		{
			using (MemoryStream stream = new MemoryStream())
			{
				bitmap.Save(stream, format);
				return EncodeBytes(stream.ToArray(), extension);
			}
		}
	}

	private static string EncodeBytes(byte[] bytes, string extension)
	{
		return "data:image/" + extension + ";base64," + Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Uses the larger side rounded down to a power of two, e.g. 300×200 → 256×256. A square
	/// power-of-two image is returned as is, while 256×128 is stretched to 256×256.
	/// </summary>
	private static Bitmap ResizeToPowerOfTwo(Bitmap bitmap)
	{
		System.Drawing.Size size = bitmap.Size;
		int side = FloorPowerOfTwo(size.Width > size.Height ? size.Width : size.Height);

		if (size.Width != side || size.Height != side)
		{
			return UtilityEx.ResizeBitmap(bitmap, new System.Drawing.Size(side, side));
		}

		return bitmap;
	}

	/// <summary>
	/// Floors log2 of the value, e.g. 300 → log2 ≈ 8.23 → 8 → 256.
	/// </summary>
	private static int FloorPowerOfTwo(int value)
	{
		double exponent = Math.Floor(Math.Log(value, 2.0));
		return (int)Math.Pow(2.0, exponent);
	}

	/// <summary>
	/// Strips trailing commas, LZW-compresses the text and joins the resulting codes with commas.
	/// </summary>
	private static string GetStringOfIntegerHeaderValue(string headerValue)
	{
		// Removing last ','
		headerValue = headerValue.TrimEnd(',');

		List<int> compressedValue = CompressLzw(headerValue);

		return string.Join(",", compressedValue);
	}

	/// <summary>
	/// The longest known prefix is emitted as its code, and that prefix plus the next character
	/// becomes a new code from 256 up. For example, "aaa" emits 97 for "a", adds "aa" as 256, then
	/// emits 256, giving [97, 256]. Only characters 0–255 have starting codes, and empty input
	/// gives an empty list.
	/// </summary>
	public static List<int> CompressLzw(string headerValue)
	{
		var dictionary = new Dictionary<string, int>();

		for (int i = 0; i < 256; i++)
			dictionary.Add(((char)i).ToString(CultureInfo.InvariantCulture), i);

		string current = string.Empty;

		var compressedValue = new List<int>();

		// last character entry
		string searchKey;

		foreach (var c in headerValue)
		{
			searchKey = current + c;

			if (dictionary.ContainsKey(searchKey))
				current = searchKey;
			else
			{
				compressedValue.Add(dictionary[current]);

				dictionary.Add(searchKey, dictionary.Count);
				current = c.ToString(CultureInfo.InvariantCulture);
			}
		}

		if (!string.IsNullOrEmpty(current))
			compressedValue.Add(dictionary[current]);

		return compressedValue;
	}

	/// <summary>
	/// With ',' as the separator this reverses GetStringOfIntegerHeaderValue: each field is parsed
	/// as an int code.
	/// </summary>
	public static string DecompressLzwText(string compressed, char separator)
	{
		return DecompressLzw(compressed.Split(separator).Select(int.Parse).ToList());
	}

	/// <summary>
	/// Rebuilds the table while decoding, adding the previous string plus the first character of
	/// each new entry. A code equal to the table size is not yet known and stands for the previous
	/// string plus its own first character, e.g. [97, 256] → "a", then "aa", giving "aaa". The
	/// first code is removed from the caller's list, which must not be empty.
	/// </summary>
	public static string DecompressLzw(List<int> compressedValue)
	{
		var dict = new Dictionary<int, string>();

		for (int i = 0; i < 256; i++)
		{
			dict.Add(i, ((char) i).ToString());
		}

		string current = dict[compressedValue[0]];
		compressedValue.RemoveAt(0);

		StringBuilder result = new StringBuilder(current);

		string entry;
		foreach (int c in compressedValue)
		{
			entry = null;

			if (dict.ContainsKey(c))
				entry = dict[c];
			else if (c == dict.Count)
				entry = current + current[0];

			result.Append(entry);

			dict.Add(dict.Count, current + entry[0]);

			current = entry;
		}

		return result.ToString();
	}
}
