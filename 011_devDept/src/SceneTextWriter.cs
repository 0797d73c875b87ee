/*
 * Serializes meshes, point sets and pictures as text blocks appended to fileWriterParams.output.
 * Each writer appends numeric sections to one StringBuilder and, in step, records each section's
 * float count in libraryGeometryParams in a fixed order. The body goes through removeLastComma,
 * which LZW-encodes it, and both lines are placed in resource templates before a literal closing
 * tag. Public entry points forward to private workers with a flag that picks the indexed or the
 * expanded layout. Material ids persist across calls through fileWriterParams.materialIndex. The
 * class also holds image data-URI helpers and the matching LZW encode and decode pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal static class SceneTextWriter
{
	public static Size3D DefaultBoxSize = new Size3D(350, 350, 350);

	/// <summary>
	/// Writes the vertex, per-vertex colour and normal arrays once, then one index triple per
	/// triangle.
	/// </summary>
	public static void WriteIndexedMesh(ExportTraversalParams fileWriterParams
		, Point3D[] vertexArray
		, Vector3D[] normalArray
		, IndexTriangle[] triangleArray
		, PointF[] textureCoords)
	{
		writeMesh(fileWriterParams, vertexArray, normalArray, triangleArray, textureCoords, true);
	}

	/// <summary>
	/// Expands each triangle into its three corner positions, colours and normals, so corners
	/// shared by triangles are written again and no index section is emitted.
	/// </summary>
	public static void WriteFlatMesh(ExportTraversalParams fileWriterParams
		, Point3D[] vertexArray
		, Vector3D[] normalArray
		, IndexTriangle[] triangleArray
		, PointF[] textureCoords)
	{
		writeMesh(fileWriterParams, vertexArray, normalArray, triangleArray, textureCoords, false);
	}

	private static void writeMesh(ExportTraversalParams fileWriterParams
		, Point3D[] vertexArray
		, Vector3D[] normalArray
		, IndexTriangle[] triangleArray
		, PointF[] textureCoords
		, bool writeVertexArray)
	{
		var sb = new System.Text.StringBuilder();
		var libraryGeometryParams = new System.Collections.Generic.List<int>();

		// These counters count triples, not single floats; the parameter list multiplies them by
		// 3, so 4 vertices give posFloatCount 4 and an entry of 12.
		int posFloatCount = 0;

		var positions = new System.Text.StringBuilder();
		int colorsFloatCount = 0;

		var colors = new System.Text.StringBuilder();
		int vertexIndexCount = 0;

		var vertexIndexData = new System.Text.StringBuilder();
		int normalFloatCount = 0;

		var normals = new System.Text.StringBuilder();
		int texcoordFloatCount = 0;

		var texcoords = new System.Text.StringBuilder();

		if (writeVertexArray)
		{
			int vertexArrayLength = vertexArray.Length;

			for (int v = 0; v < vertexArrayLength; v++)
			{
				var vertex = vertexArray[v];
				positions.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", vertex.X, vertex.Y, vertex.Z);
				posFloatCount++;

				// A colour is written only for a vertex that is a PointRGB, so the colour count
				// equals the position count only when every vertex is one.
				var pointRGB = vertex as PointRGB;
				if (pointRGB != null)
				{
					colors.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", convertRGB(pointRGB.R), convertRGB(pointRGB.G), convertRGB(pointRGB.B));
					colorsFloatCount++;
				}
			}

			int normalLength = normalArray.Length;

			for (int n = 0; n < normalLength; n++)
			{
				var normal = normalArray[n];
				normals.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", normal.X, normal.Y, normal.Z);
				normalFloatCount++;
			}
		}

		int triangleArrayLength = triangleArray.Length;

		for (int t = 0; t < triangleArrayLength; t++)
		{
			var triangle = triangleArray[t];

			if (writeVertexArray)
			{
				vertexIndexData.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", triangle.V1, triangle.V2, triangle.V3);
				vertexIndexCount++;
			}
			else
			{
				// In the expanded layout the corners are looked up through the triangle's vertex
				// indices and written in place.
				var v1 = vertexArray[triangle.V1];
				var v2 = vertexArray[triangle.V2];
				var v3 = vertexArray[triangle.V3];

				positions.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6} {7} {8} ",
					v1.X, v1.Y, v1.Z,
					v2.X, v2.Y, v2.Z,
					v3.X, v3.Y, v3.Z);

				posFloatCount += 3;

				// The first corner decides whether colours are written; the second and third are
				// cast directly, so they must then also be PointRGB or the cast throws
				// InvalidCastException.
				var pointRGB = v1 as PointRGB;

				if (pointRGB != null)
				{
					var c2 = (PointRGB)v2;
					var c3 = (PointRGB)v3;

					colors.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6} {7} {8} ",
						convertRGB(pointRGB.R), convertRGB(pointRGB.G), convertRGB(pointRGB.B),
						convertRGB(c2.R), convertRGB(c2.G), convertRGB(c2.B),
						convertRGB(c3.R), convertRGB(c3.G), convertRGB(c3.B));

					colorsFloatCount += 3;
				}

				// Triangles with normal indices give one normal per corner; others take
				// normalArray[t], one normal per triangle, so normalArray then needs an entry for
				// each triangle.
				if (triangle is ITriangleSupportsNormals tn)
				{
					var n1 = normalArray[tn.N1];
					var n2 = normalArray[tn.N2];
					var n3 = normalArray[tn.N3];

					normals.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6} {7} {8} ",
						n1.X, n1.Y, n1.Z,
						n2.X, n2.Y, n2.Z,
						n3.X, n3.Y, n3.Z);
				}
				else
				{
					var n1 = normalArray[t];

					normals.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ",
						n1.X, n1.Y, n1.Z);
				}

				normalFloatCount += 3;
			}

			// Texture coordinates are written per triangle in both layouts; with T1..T3, three UV
			// pairs go out and the count rises by 3, giving 3*2 = 6 floats in the parameter list.
			if (textureCoords != null && textureCoords.Length > 0)
			{
				if (triangle is ITriangleSupportsTextureCoords ttc)
				{
					PointF tex1 = textureCoords[ttc.T1];
					PointF tex2 = textureCoords[ttc.T2];
					PointF tex3 = textureCoords[ttc.T3];

					texcoords.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} ", tex1.X, tex1.Y, tex2.X, tex2.Y, tex3.X, tex3.Y);
				}
				else
				{
					// Without per-corner texture indices, the coordinate is taken by triangle
					// number, so textureCoords then needs one entry per triangle.
					PointF tex1 = textureCoords[t];
					texcoords.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} ", tex1.X, tex1.Y);
				}

				texcoordFloatCount += 3;
			}
		}

		// Reached with no positions when vertexArray is empty in the indexed layout, or when there
		// are no triangles in the expanded layout.
		if (posFloatCount == 0)
			throw new EyeshotException(StringResources.GetString(922897932));

		// Each Add records the float count of the section appended just before it, and empty
		// sections still add 0, so the slots keep their order: positions, colours, indices,
		// normals, texcoords, colour element, shininess, transparency, matrix.
		sb.Append(positions);
		libraryGeometryParams.Add(posFloatCount * 3);

		if (colorsFloatCount > 0)
		{
			sb.Append(colors);
			libraryGeometryParams.Add(colorsFloatCount * 3);
		}
		else
			libraryGeometryParams.Add(0);

		if (writeVertexArray)
		{
			sb.Append(vertexIndexData);
			libraryGeometryParams.Add(vertexIndexCount * 3);
		}
		else
			libraryGeometryParams.Add(0);

		sb.Append(normals);
		libraryGeometryParams.Add(normalFloatCount * 3);

		var color = fileWriterParams.GetColor();

		var material = fileWriterParams.GetMaterial();

		// Without texture coordinates a literal effect tag with a fixed id is written; otherwise
		// appendMaterialNode writes or reuses a numbered material.
		if (texcoordFloatCount == 0)
		{
			libraryGeometryParams.Add(0);
			fileWriterParams.output.AppendLine(@"<effect id=""material1_fx"">");
		}
		else
		{
			sb.Append(texcoords);
			libraryGeometryParams.Add(texcoordFloatCount * 2);

			// Creates a material and texture per each distinct Material dictionary item
			appendMaterialNode(material, fileWriterParams.materialIndex, fileWriterParams.output);
		}

		// An alpha map is embedded as a data URI between two resource strings; without one, a
		// literal fully opaque transparency element is written.
		if (material != null && material.AlphaMapImage != null)
		{
			string alphaMap = StringResources.GetString(922897865) + ToDataUri(material.AlphaMapImage, null) + StringResources.GetString(922897841);
			fileWriterParams.output.AppendLine(alphaMap);
		}
		else
			fileWriterParams.output.AppendLine(@"<transparent opaque=""A_ONE""> <color>1 1 1 1</color> </transparent>");

		int polygonCount;
		// getColorElement returns 3 floats without a material and 9 with one, and reports 1 or 3
		// triples.
		sb.Append(getColorElement(color, material, out polygonCount));
		libraryGeometryParams.Add(polygonCount * 3);

		if (material == null)
			libraryGeometryParams.Add(0);
		else
		{
			sb.Append(material.Shininess.ToString(CultureInfo.InvariantCulture) + " ");
			libraryGeometryParams.Add(1);
		}

		// Alpha is scaled to 0..1, so A = 128 gives about 0.502; this slot is written even when
		// there is no material.
		float transparency = ((float)color.A / 255f);
		sb.Append(transparency.ToString(CultureInfo.InvariantCulture) + " ");
		libraryGeometryParams.Add(1);

		sb.Append(getMatrixString(fileWriterParams.Transformation));
		libraryGeometryParams.Add(16);

		// For an expanded mesh of 2 triangles with no colours, texcoords or material, the
		// parameter line holds 18 0 0 18 0 3 0 1 16.
		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897804), removeLastComma(sb.ToString())));

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897778), string.Join(" ", libraryGeometryParams.ToArray())));

		fileWriterParams.output.AppendLine(@"</triangles></mesh></geometry>");
	}

	/// <summary>
	/// Ids follow the order in which materials are first seen, because each new id is the current
	/// key count: the first material gets 0 and the next distinct one gets 1. The material must not
	/// be null, since Dictionary.TryGetValue throws ArgumentNullException on a null key.
	/// </summary>
	private static void appendMaterialNode(Material material, Dictionary<Material, int> materialDictionary, StringBuilder sb)
	{
		int materialId;

		if (!materialDictionary.TryGetValue(material, out materialId))
		{
			materialId = materialDictionary.Keys.Count;

			string effectsTag;

			// With a texture image, the effect text embeds that image as a data URI; without one,
			// a shorter resource tail closes the tag.
			if (material.TextureImage != null)
			{
				effectsTag = StringResources.GetString(922897675) + materialId + StringResources.GetString(922897652) +
							 ToDataUri(material.TextureImage, null) + StringResources.GetString(922897841);
			}
			else
				effectsTag = StringResources.GetString(922897675) + materialId + StringResources.GetString(922897641);

			sb.AppendLine(effectsTag);

			materialDictionary[material] = materialId;
		}

		// The reference line is appended on every call, including repeats that reuse an existing
		// id.
		sb.AppendLine(StringResources.GetString(922897626) + materialId);
	}

	/// <summary>
	/// Takes flat arrays with three floats per vertex and three ints per triangle, and writes them
	/// in the indexed layout.
	/// </summary>
	public static void WriteIndexedFloatMesh(ExportTraversalParams fileWriterParams
		, float[] vertices
		, float[] normalValues
		, int[] triangles
		, byte[] vertexColors)
	{
		writeFloatMesh(fileWriterParams, vertices, normalValues, triangles, vertexColors, true);
	}

	public static void WriteFloatMesh(ExportTraversalParams fileWriterParams
		, float[] vertices
		, float[] normalValues
		, int[] triangles
		, byte[] vertexColors)
	{
		writeFloatMesh(fileWriterParams, vertices, normalValues, triangles, vertexColors, false);
	}

	/// <summary>
	/// Builds the same body and parameter layout as writeMesh from flat arrays. The texcoord slot
	/// is always 0, and the fixed effect tag is always written.
	/// </summary>
	private static void writeFloatMesh(ExportTraversalParams fileWriterParams
		, float[] vertices
		, float[] normalValues
		, int[] triangles
		, byte[] vertexColors
		, bool writeVertexArray)
	{
		var sb = new System.Text.StringBuilder();
		var libraryGeometryParams = new System.Collections.Generic.List<int>();

		int posFloatCount = 0;

		var positions = new System.Text.StringBuilder();
		int colorsFloatCount = 0;

		var colors = new System.Text.StringBuilder();
		int vertexIndexCount = 0;

		var vertexIndexData = new System.Text.StringBuilder();
		int normalFloatCount = 0;

		var normals = new System.Text.StringBuilder();

		if (writeVertexArray)
		{
			// Steps by three, so the array length must be a multiple of 3, or vertices[v + 2] runs
			// past the end.
			for (int v = 0; v < vertices.Length; v += 3)
			{
				positions.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", vertices[v], vertices[v + 1], vertices[v + 2]);
				posFloatCount++;

				// Colours are read at the same offsets as positions, so vertexColors needs at
				// least vertices.Length bytes, three per vertex.
				if (vertexColors != null)
				{
					colors.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", convertRGB(vertexColors[v]), convertRGB(vertexColors[v + 1]), convertRGB(vertexColors[v + 2]));
					colorsFloatCount++;
				}
			}

			for (int n = 0; n < normalValues.Length; n += 3)
			{
				normals.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", normalValues[n], normalValues[n + 1], normalValues[n + 2]);
				normalFloatCount++;
			}

			for (int t = 0; t < triangles.Length; t += 3)
			{
				vertexIndexData.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", triangles[t], triangles[t + 1], triangles[t + 2]);
				vertexIndexCount++;
			}
		}
		else
		{
			// This layout writes positions as they are given, without expanding them through
			// triangles, and reads normals at the vertex offsets, so normalValues needs the same
			// length as vertices.
			for (int v = 0; v < vertices.Length; v += 3)
			{
				positions.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", vertices[v], vertices[v + 1], vertices[v + 2]);
				posFloatCount++;

				if (vertexColors != null)
				{
					colors.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", convertRGB(vertexColors[v]), convertRGB(vertexColors[v + 1]), convertRGB(vertexColors[v + 2]));
					colorsFloatCount++;
				}

				normals.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", normalValues[v], normalValues[v + 1], normalValues[v + 2]);
				normalFloatCount++;
			}
		}

		if (posFloatCount == 0)
			throw new EyeshotException(StringResources.GetString(922897932));

		sb.Append(positions);
		libraryGeometryParams.Add(posFloatCount * 3);

		if (colorsFloatCount > 0)
		{
			sb.Append(colors);
			libraryGeometryParams.Add(colorsFloatCount * 3);
		}
		else
			libraryGeometryParams.Add(0);

		if (writeVertexArray)
		{
			sb.Append(vertexIndexData);
			libraryGeometryParams.Add(vertexIndexCount * 3);
		}
		else
			libraryGeometryParams.Add(0);

		sb.Append(normals);
		libraryGeometryParams.Add(normalFloatCount * 3);

		var color = fileWriterParams.GetColor();

		var material = fileWriterParams.GetMaterial();

		libraryGeometryParams.Add(0);
		fileWriterParams.output.AppendLine(@"<effect id=""material1_fx"">");

		if (material != null && material.AlphaMapImage != null)
		{
			string alphaMap = StringResources.GetString(922897865) + ToDataUri(material.AlphaMapImage, null) + StringResources.GetString(922897841);
			fileWriterParams.output.AppendLine(alphaMap);
		}
		else
			fileWriterParams.output.AppendLine(@"<transparent opaque=""A_ONE""> <color>1 1 1 1</color> </transparent>");

		int polygonCount;
		sb.Append(getColorElement(color, material, out polygonCount));
		libraryGeometryParams.Add(polygonCount * 3);

		if (material == null)
			libraryGeometryParams.Add(0);
		else
		{
			sb.Append(material.Shininess.ToString(CultureInfo.InvariantCulture) + " ");
			libraryGeometryParams.Add(1);
		}

		float transparency = ((float)color.A / 255f);
		sb.Append(transparency.ToString(CultureInfo.InvariantCulture) + " ");
		libraryGeometryParams.Add(1);

		sb.Append(getMatrixString(fileWriterParams.Transformation));
		libraryGeometryParams.Add(16);

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897804), removeLastComma(sb.ToString())));

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897778), string.Join(" ", libraryGeometryParams.ToArray())));

		fileWriterParams.output.AppendLine(@"</triangles></mesh></geometry>");
	}

	/// <summary>
	/// Writes width and height, the colour element, optional shininess and a placement matrix, with
	/// no transparency slot; without a material the parameter line is 2 3 0 16. The image map line
	/// is output before the body.
	/// </summary>
	public static void WritePicture(ExportTraversalParams fileWriterParams, Picture picture)
	{
		var sb = new System.Text.StringBuilder();
		var libraryGeometryParams = new System.Collections.Generic.List<int>();
		sb.AppendFormat(CultureInfo.InvariantCulture, "{0} ", picture.Width);
		sb.AppendFormat(CultureInfo.InvariantCulture, "{0} ", picture.Height);
		libraryGeometryParams.Add(2);

		var material = fileWriterParams.GetMaterial();

		int polygonCount;
		sb.Append(getColorElement(picture.Color, material, out polygonCount));
		libraryGeometryParams.Add(polygonCount * 3);

		if (material == null)
			libraryGeometryParams.Add(0);
		else
		{
			sb.Append(material.Shininess.ToString(CultureInfo.InvariantCulture) + " ");
			libraryGeometryParams.Add(1);
		}

		// Built from shifts of half the width along the picture plane's X axis and half the height
		// along its Y axis, together with an alignment from the world XY plane to the picture
		// plane; the writer's transformation is then applied on the left.
		var definitionPlaneTransformation = new Translation((picture.Plane.AxisX * picture.Width) / 2) * new Translation((picture.Plane.AxisY * picture.Height) / 2) * new Align3D(Plane.XY, picture.Plane);
		sb.Append(getMatrixString(fileWriterParams.Transformation * definitionPlaneTransformation));
		libraryGeometryParams.Add(16);

		string imageMap = StringResources.GetString(922897592) + ToDataUri(picture.Image, null) + StringResources.GetString(922897841);
		fileWriterParams.output.AppendLine(imageMap);

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897804), removeLastComma(sb.ToString())));
		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897778), string.Join(" ", libraryGeometryParams.ToArray())));
		fileWriterParams.output.AppendLine(@"</imagestrips></mesh></geometry>");
	}

	public static void WriteEntityPoints(ExportTraversalParams fileWriterParams, Entity e)
	{
		Color color = fileWriterParams.attributes.Color;

		var sb = new System.Text.StringBuilder();
		var libraryGeometryParams = new System.Collections.Generic.List<int>();

		var positions = new System.Text.StringBuilder();

		int verticesLength = e.Vertices.Length;
		for (int p = 0; p < verticesLength; p++)
		{
			var vertex = e.Vertices[p];
			positions.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", vertex.X, vertex.Y, vertex.Z);
		}

		sb.Append(positions);
		libraryGeometryParams.Add(verticesLength * 3);

		int polygonCount;
		sb.Append(getColorElement(color, out polygonCount));
		libraryGeometryParams.Add(polygonCount * 3);

		sb.Append(getMatrixString(fileWriterParams.Transformation));
		libraryGeometryParams.Add(16);

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897804), removeLastComma(sb.ToString())));

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897778), string.Join(" ", libraryGeometryParams.ToArray())));

		fileWriterParams.output.AppendLine(@"</jumped_indexed_lines></mesh></geometry>");
	}

	public static void WritePoints(ExportTraversalParams fileWriterParams, float[] vertices, byte[] vertexColor)
	{
		writePoints(fileWriterParams, null, vertices, vertexColor);
	}

	public static void WritePoints(ExportTraversalParams fileWriterParams, Point3D[] vertices)
	{
		writePoints(fileWriterParams, vertices, null, null);
	}

	/// <summary>
	/// Accepts either Point3D vertices, whose colours come from PointRGB, or flat floats with
	/// optional colour bytes; the other input is passed as null.
	/// </summary>
	private static void writePoints(ExportTraversalParams fileWriterParams, Point3D[] vertices, float[] vertexPositions, byte[] vertexColor)
	{
		var sb = new System.Text.StringBuilder();
		var libraryGeometryParams = new System.Collections.Generic.List<int>();

		int posFloatCount = 0;

		var positions = new System.Text.StringBuilder();

		int colorsFloatCount = 0;
		var colors = new System.Text.StringBuilder();
		bool isRGB;

		if (vertices != null)
		{
			posFloatCount = vertices.Length;

			if (posFloatCount > 0)
			{
				// The first vertex decides RGB, and each vertex is then cast, so every vertex must
				// be a PointRGB in that case. An empty array writes no positions and does not
				// throw, unlike the mesh writers.
				isRGB = vertices[0] is PointRGB;

				if (isRGB)
					colorsFloatCount = posFloatCount;

				for (int v = 0; v < posFloatCount; v++)
				{
					var vertex = vertices[v];
					positions.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", vertex.X, vertex.Y, vertex.Z);

					if (isRGB)
					{
						var pointRGB = (PointRGB)vertex;
						colors.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", convertRGB(pointRGB.R), convertRGB(pointRGB.G), convertRGB(pointRGB.B));
					}
				}
			}
		}
		else
		{
			// Every float is written, but the count is the length divided by 3, so 9 floats give 3
			// points and a parameter entry of 9.
			posFloatCount = vertexPositions.Length / 3;
			foreach (float t in vertexPositions)
				positions.AppendFormat(CultureInfo.InvariantCulture, "{0} ", t);

			if (vertexColor != null && vertexColor.Length > 0)
			{
				colorsFloatCount = posFloatCount;
				// Every colour byte is normalized and written, while the count assumes one triple
				// per point.
				foreach (byte t in vertexColor)
					colors.AppendFormat(CultureInfo.InvariantCulture, "{0} ", convertRGB(t));
			}
		}

		sb.Append(positions);
		libraryGeometryParams.Add(posFloatCount * 3);

		if (colorsFloatCount > 0)
		{
			sb.Append(colors);
			libraryGeometryParams.Add(colorsFloatCount * 3);
		}
		else
			libraryGeometryParams.Add(0);

		int colorCount;
		sb.Append(getColorElement(fileWriterParams.attributes.GetColor(), out colorCount));
		libraryGeometryParams.Add(colorCount * 3);

		// The line weight fills a single-float slot.
		sb.Append(fileWriterParams.attributes.LineWeight.ToString(CultureInfo.InvariantCulture) + " ");
		libraryGeometryParams.Add(1);

		sb.Append(getMatrixString(fileWriterParams.Transformation));
		libraryGeometryParams.Add(16);

		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897804), removeLastComma(sb.ToString())));
		fileWriterParams.output.AppendLine(string.Format(CultureInfo.InvariantCulture, StringResources.GetString(922897778), string.Join(" ", libraryGeometryParams.ToArray())));
		fileWriterParams.output.AppendLine(@"</multisegments></mesh></geometry>");
	}

	private static string getColorElement(Color color, out int countNumber)
	{
		return getColorElement(color, null, out countNumber);
	}

	/// <summary>
	/// Without a material only the diffuse RGB is written, which is one triple. With a material,
	/// Ambient and then Specular follow, giving 9 floats. Alpha is never included here.
	/// </summary>
	private static string getColorElement(Color color, Material material, out int countNumber)
	{
		if (material == null)
		{
			countNumber = 1;
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} ", convertRGB(color.R), convertRGB(color.G), convertRGB(color.B));
		}

		var grayLevel = material.Ambient;
		var specularLevel = material.Specular;
		countNumber = 3;

		return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6} {7} {8} ",
			convertRGB(color.R), convertRGB(color.G), convertRGB(color.B),
			convertRGB(grayLevel.R), convertRGB(grayLevel.G), convertRGB(grayLevel.B),
			convertRGB(specularLevel.R), convertRGB(specularLevel.G), convertRGB(specularLevel.B));
	}

	/// <summary>
	/// Maps 0..255 to 0..1, for example 51 to 0.2 and 255 to 1.
	/// </summary>
	private static float convertRGB(byte rgb)
	{
		return (((float)rgb) / 255f);
	}

	/// <summary>
	/// Writes Matrix[row, col] row by row, so the 16 values run across row 0 first, each followed
	/// by a space.
	/// </summary>
	private static string getMatrixString(Transformation transformation)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} {14} {15} ",
			 transformation.Matrix[0, 0], transformation.Matrix[0, 1], transformation.Matrix[0, 2], transformation.Matrix[0, 3],
			 transformation.Matrix[1, 0], transformation.Matrix[1, 1], transformation.Matrix[1, 2], transformation.Matrix[1, 3],
			 transformation.Matrix[2, 0], transformation.Matrix[2, 1], transformation.Matrix[2, 2], transformation.Matrix[2, 3],
			 transformation.Matrix[3, 0], transformation.Matrix[3, 1], transformation.Matrix[3, 2], transformation.Matrix[3, 3]);
	}

	public static string ToDataUriFromPath(string fullPath)
	{
		// Removes the dot from the extension, so photo.jpg gives jpg.
		string extension = System.IO.Path.GetExtension(fullPath).Replace(".", string.Empty);
		byte[] data = System.Array.Empty<byte>();

		data = Utility.LoadBitmapImageData(fullPath);

		return getImageDataString(data, extension);
	}

	/// <summary>
	/// The image is written as PNG bytes (see UtilityEx.ConvertImageToBytes).
	/// </summary>
	public static string ToDataUri(Image image, string extension)
	{
		return ToDataUri(UtilityEx.ConvertImageToBytes(image), extension);
	}

	public static string ToDataUri(byte[] image, string extension)
	{
		// A null or empty extension is replaced by the format that Utility.GetImageFormat detects
		// from the bytes themselves.
		if (string.IsNullOrEmpty(extension))
		{
			extension = Utility.GetImageFormat(image);
		}

		return getImageDataString(image, extension);
	}

	private static string getImageDataString(byte[] image, string extension)
	{
		// Joins a resource prefix, the extension, a resource separator and the Base64 form of the
		// bytes.
		return StringResources.GetString(922897328) + extension + StringResources.GetString(922897310) + Convert.ToBase64String(image);
	}

	/// <summary>
	/// Trims trailing commas, LZW-encodes the text and joins the codes with single spaces;
	/// LzwDecode with ' ' as separator gives back the trimmed text.
	/// </summary>
	private static string removeLastComma(string str)
	{
		str = str.TrimEnd(',');

		var output = LzwEncode(str);

		return string.Join(" ", output);
	}

	/// <summary>
	/// Starts with a table of the 256 single characters and emits the code of the longest known
	/// phrase each time a new one appears. For ABAB this gives 65 66 256, adding AB = 256 and BA =
	/// 257 along the way. An empty string returns an empty list, and a character above 255 is never
	/// in the table, so its lookup throws.
	/// </summary>
	public static System.Collections.Generic.List<int> LzwEncode(string s)
	{
		var dictionary = new Dictionary<string, int>();
		for (int i = 0; i < 256; i++)
			dictionary.Add(((char)i).ToString(CultureInfo.InvariantCulture), i);

		string current = string.Empty;

		var result = new System.Collections.Generic.List<int>();

		foreach (char c in s)
		{
			string combined = current + c;
			if (dictionary.ContainsKey(combined))
				current = combined;
			else
			{
				result.Add(dictionary[current]);
				dictionary.Add(combined, dictionary.Count);
				current = c.ToString(CultureInfo.InvariantCulture);
			}
		}

		// Flushes the phrase still pending after the last character, so its code is not lost.
		if (!string.IsNullOrEmpty(current))
			result.Add(dictionary[current]);

		return result;
	}

	public static string LzwDecode(string str, char separator)
	{
		return LzwDecode(str.Split(separator).Select(int.Parse).ToList());
	}

	/// <summary>
	/// Removes the first code from the list it is given, so the caller's list shrinks by one, and
	/// an empty list throws ArgumentOutOfRangeException.
	/// </summary>
	public static string LzwDecode(System.Collections.Generic.List<int> compressed)
	{
		var dictionary = new Dictionary<int, string>();

		for (int i = 0; i < 256; i++)
			dictionary.Add(i, ((char)i).ToString(CultureInfo.InvariantCulture));

		string w = dictionary[compressed[0]];
		compressed.RemoveAt(0);
		var decompressed = new System.Text.StringBuilder(w);

		foreach (int k in compressed)
		{
			string entry = null;
			if (dictionary.ContainsKey(k))
				entry = dictionary[k];
			else if (k == dictionary.Count)
				entry = w + w[0];

			decompressed.Append(entry);

			// new phrase add w+first of entry to the dictionary.
			dictionary.Add(dictionary.Count, w + entry[0]);

			w = entry;
		}

		return decompressed.ToString();
	}
}
