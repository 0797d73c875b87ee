/*
 * Flattens points, polylines, line segments, quads and indexed triangle meshes into interleaved
 * float arrays, with one fixed-size record per output vertex. Each builder sizes its array from
 * the input count before it writes anything. It then walks the input and hands each vertex to the
 * Add and Append helpers, which write a position, normal, colour or texture coordinate and advance
 * a write cursor passed by ref. So the record layout depends only on which helpers are called and
 * in what order, and code that reads an array must expect that same layout. Colours are scaled
 * from bytes to 0..1 floats by the ToFloatColor overloads.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Collections.Concurrent;

namespace devDept.Graphics
{
	/// <summary>
	/// Has no fields: all state lives in the arrays and the ref cursors that callers pass in, so
	/// the methods keep nothing between calls.
	/// </summary>
	public class DXUtils
	{
		/// <summary>
		/// Divides each 0..255 channel by 255, so 255 maps to 1.0 and 128 to about 0.502; the
		/// colour's own alpha is carried across.
		/// </summary>
		internal static SharpDX.Mathematics.Interop.RawColor4 ToFloatColor(Color controlColor)
		{
			return new SharpDX.Mathematics.Interop.RawColor4((float)(controlColor.R)/0xFF,
				(float)(controlColor.G)/0xFF,
				(float)(controlColor.B)/0xFF,
				(float)(controlColor.A)/0xFF);
		}

		/// <summary>
		/// Uses the same scaling as the Color overload, but alpha is fixed at 1, so the result is
		/// always opaque.
		/// </summary>
		internal static SharpDX.Mathematics.Interop.RawColor4 ToFloatColor(byte r, byte g, byte b)
		{
			return new SharpDX.Mathematics.Interop.RawColor4((float)(r)/0xFF,
				(float)(g)/0xFF,
				(float)(b)/0xFF, 1);
		}
		/// <summary>
		/// Takes alpha separately from the colour bytes; the multicolor triangle builders use it to
		/// give every vertex the same alpha.
		/// </summary>
		internal static SharpDX.Mathematics.Interop.RawColor4 ToFloatColor(byte r, byte g, byte b, byte a)
		{
			return new SharpDX.Mathematics.Interop.RawColor4((float)(r)/0xFF,
				(float)(g)/0xFF,
				(float)(b)/0xFF,
				(float)(a)/0xFF);
		}
		/// <summary>
		/// Shortcut for the ranged overload over the whole list, as an open strip that does not
		/// repeat the first point.
		/// </summary>
		internal static float[] GetPoint2DData(IList<Point2D> points)
		{
			return GetPoint2DData(points, 0, points.Count, false);
		}
		internal static float[] GetPoint3DData(IList<Point3D> points)
		{
			return GetPoint3DData(points, 0, points.Count, false);
		}
		/// <summary>
		/// Shortcut over the whole list without closing; the records have the 7-float layout of
		/// GetPointRGBData.
		/// </summary>
		internal static float[] GetPointRGBDataList(IList<PointRGB> points)
		{
			return GetPointRGBDataList(points, 0, points.Count, false);
		}
		/// <summary>
		/// Writes count points starting at index first as x, y, 0 triples; points[first] through
		/// points[first+count-1] must exist. When closed, one extra triple repeats the first point
		/// so a line strip returns to its start: count 3 closed gives 12 floats, and the last three
		/// equal the first three.
		/// </summary>
		internal static float[] GetPoint2DData(IList<Point2D> points, int first, int count, bool closed)
		{
			float[] data = new float[(closed ? (count + 1) : count) * 3];

			int i = 0;
			int j = first;
			for (int l = 0; l < count; l++)
			{
				// Only the first two converted coordinates are used; z is forced to 0 on the lines
				// below.
				float[] coords = ConvertToFloatArray(points[j++].ToArray());
				data[i++] = coords[0];
				data[i++] = coords[1];
				data[i++] = 0;
			}

			if (closed)
			{
				// Copies from data[0..1], the first point already written, rather than reading
				// points[first] again.
				data[i++] = data[0];
				data[i++] = data[1];
				data[i] = 0;
			}
			return data;
		}
		/// <summary>
		/// Same layout as the 2D version but keeps the third coordinate, so ToArray must return at
		/// least three values for each point.
		/// </summary>
		internal static float[] GetPoint3DData(IList<Point3D> points, int first, int count, bool closed)
		{
			int i;
			float[] data = new float[(closed ? (count + 1) : count) * 3];
			i = 0;
			int j = first;
			for (int l = 0; l < count; l++)
			{
				float[] coords = ConvertToFloatArray(((Point2D)points[j++]).ToArray());
				data[i++] = coords[0];
				data[i++] = coords[1];
				data[i++] = coords[2];
			}

			if (closed)
			{
				data[i++] = data[0];
				data[i++] = data[1];
				data[i] = data[2];
			}
			return data;
		}
		/// <summary>
		/// Builds the open 7-float records through GetPointRGBData, then for a closed strip grows
		/// the array by one record and copies the first record into it.
		/// </summary>
		internal static float[] GetPointRGBDataList(IList<PointRGB> points, int first, int count, bool closed)
		{
			int i = closed ? (count + 1) : count;
			float[] data = GetPointRGBData(points, first, count);

			if (closed)
			{
				// Array.Resize allocates a larger array and copies the old values, so data has
				// room for count+1 records; l is the start of the last one, e.g. count 4 gives 35
				// slots and l = 28.
				Array.Resize(ref data, i * 7);
				int l = i * 7 - 7;
				data[l++] = data[0];
				data[l++] = data[1];
				data[l++] = data[2];
				data[l++] = data[3];
				data[l++] = data[4];
				data[l++] = data[5];
				data[l] = data[6];
			}
			return data;
		}
		/// <summary>
		/// Each vertex becomes x, y, z, r, g, b, 1, with its colour bytes scaled to 0..1 by
		/// AppendPointRGB; count 0 yields an empty array.
		/// </summary>
		public static float[] GetPointRGBData(IList<PointRGB> vertices, int first, int count)
		{
			int i = first;
			float[] data = new float[count*7];
			int j = 0;
			for (int l = 0; l < count; l++)
			{
				AppendPointRGB(data, vertices[i++], ref j);
			}
			return data;
		}
		/// <summary>
		/// Takes a Point3D list, but each element is cast to PointRGB so its colour bytes can be
		/// read.
		/// </summary>
		public static float[] GetPointRGBData(IList<Point3D> vertices, int first, int count)
		{
			int i = first;
			float[] data = new float[count*7];
			int j = 0;
			for (int l = 0; l < count; l++)
			{
				AppendPointRGB(data,(PointRGB)vertices[i++], ref j);
			}
			return data;
		}
		/// <summary>
		/// Vertex i and normal i are paired by the same index, giving six floats per vertex
		/// (position, then normal); both arrays must reach first+count.
		/// </summary>
		public static float[] GetPointWithNormalsData(Point3D[] vertices, Vector3D[] normals, int first, int count)
		{
			int i = first;
			float[] data = new float[count * 6];
			int j = 0;
			for (int l = 0; l < count; l++)
			{
				AppendPoint3D(data, vertices[i], ref j);
				AppendVector3D(data, normals[i], ref j);

				++i;
			}
			return data;
		}
		/// <summary>
		/// Chooses the layout once from the first triangle. If texture coordinates are given and
		/// its T1 is not -1, every triangle gets 8 floats per corner (position, normal, flipped
		/// UV); otherwise it gets 6 (position, normal). Later triangles are not checked. Each
		/// corner uses its own N index, so normals can differ per corner. An empty list returns
		/// null, not an empty array.
		/// </summary>
		public static float[] GetRichSmoothTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<PointF> texCoords, IList<IndexTriangle> triangles)
		{
			RichSmoothTriangle triangle;
			float[] data = null;
			int i, j;
			int count = triangles.Count;
			RichSmoothTriangle first;
			int l = 0;

			if (count > 0)
			{
				first = (RichSmoothTriangle)triangles[0];
				if (texCoords != null && first.T1 != -1)
				{
					// The size is count*3 corners times 8 floats, e.g. 10 triangles give 240
					// floats.
					data = new float[count*3*(3 + 3 + 2)];

					for (i = 0; i < triangles.Count; i++)
					{
						triangle = (RichSmoothTriangle)triangles[i];
						AddTriangleData(data, vertices[triangle.V1], vertices[triangle.V2], vertices[triangle.V3], normals[triangle.N1], normals[triangle.N2], normals[triangle.N3], texCoords[triangle.T1], texCoords[triangle.T2], texCoords[triangle.T3], ref l);
					}
				}
				else
				{
					data = new float[count*3*(3 + 3)];

					for (j = 0; j < triangles.Count; j++)
					{
						// Reuses the variable first as the loop's current triangle; here it no
						// longer refers to triangles[0].
						first = (RichSmoothTriangle)triangles[j];
						AddTriangleData(data, vertices[first.V1], vertices[first.V2], vertices[first.V3], normals[first.N1], normals[first.N2], normals[first.N3], ref l);
					}
				}
			}
			return data;
		}
		/// <summary>
		/// Texture coordinates come from each vertex's own U and V rather than from a separate
		/// list: (U, V, 1) is multiplied by the matrix built from the scale, offset and rotation
		/// arguments, and the first two results are kept. Normals also come from the vertices, so
		/// every vertex a triangle names must be a PointNormalUv. The array is always allocated, so
		/// an empty list gives a zero-length array.
		/// </summary>
		public static float[] GetRichSmoothTriangleData(IList<Point3D> vertices, IList<IndexTriangle> triangles, float scaleU, float scaleV, float offsetU, float offsetV, float rotateUV)
		{
			int i;
			PointNormalUv v1, v2, v3;
			float[,] transform;
			IndexTriangle triangle;

			int count = triangles.Count;

			float[] tempCoordsV1, tempCoordsV2, tempCoordsV3;
			int l = 0;

			float[] data = new float[count*3*(3 + 3 + 2)];

			transform = Utility.GetTransformationMatrix(scaleU, scaleV, offsetU, offsetV, rotateUV);

			for (i = 0; i < count; i++)
			{
				triangle = triangles[i];

				v1 = (PointNormalUv)vertices[triangle.V1];
				// The trailing 1 makes the vector homogeneous so the offset part of the matrix
				// applies; AppendTexCoord later flips the resulting V.
				tempCoordsV1 = Matrix.Multiply(transform, new float[] { (float)v1.U, (float)v1.V, 1 });
				PointF pu1 = new PointF(tempCoordsV1[0], tempCoordsV1[1]);

				v2 = (PointNormalUv)vertices[triangle.V2];
				tempCoordsV2 = Matrix.Multiply(transform, new float[] { (float)v2.U, (float)v2.V, 1 });
				PointF pu2 = new PointF(tempCoordsV2[0], tempCoordsV2[1]);

				v3 = (PointNormalUv)vertices[triangle.V3];
				tempCoordsV3 = Matrix.Multiply(transform, new float[] { (float)v3.U, (float)v3.V, 1 });
				PointF pu3 = new PointF(tempCoordsV3[0], tempCoordsV3[1]);

				AddTriangleData(data, v1, v2, v3, v1.Normal, v2.Normal, v3.Normal, pu1, pu2, pu3, ref l);
			}
			return data;
		}
		/// <summary>
		/// Applies the same per-vertex UV transform as GetRichSmoothTriangleData, but writes each
		/// triangle in the order v1, v3, v2, which reverses its winding; normals are left as
		/// stored. Unlike that overload, an empty list returns null here.
		/// </summary>
		public static float[] GetRichSmoothInvTriangleData(IList<Point3D> vertices, IList<IndexTriangle> triangles, float scaleU, float scaleV, float offsetU, float offsetV, float rotateUV)
		{
			int i;
			PointNormalUv v1, v2, v3;
			float[] data = null;
			float[,] transform;
			IndexTriangle triangle;

			int count = triangles.Count;

			float[] tempCoordsV1, tempCoordsV2, tempCoordsV3;

			int l = 0;

			if (count>0)
			{
				data = new float[count * 3 * (3 + 3 + 2)];

				transform = Utility.GetTransformationMatrix(scaleU, scaleV, offsetU, offsetV, rotateUV);

				for (i = 0; i < triangles.Count; i++)
				{
					triangle = triangles[i];

					v1 = (PointNormalUv) vertices[triangle.V1];
					tempCoordsV1 = Matrix.Multiply(transform, new float[] {(float) v1.U, (float) v1.V, 1});
					PointF pu1 = new PointF(tempCoordsV1[0], tempCoordsV1[1]);

					v2 = (PointNormalUv) vertices[triangle.V2];
					tempCoordsV2 = Matrix.Multiply(transform, new float[] {(float) v2.U, (float) v2.V, 1});
					PointF pu2 = new PointF(tempCoordsV2[0], tempCoordsV2[1]);

					v3 = (PointNormalUv) vertices[triangle.V3];
					tempCoordsV3 = Matrix.Multiply(transform, new float[] {(float) v3.U, (float) v3.V, 1});
					PointF pu3 = new PointF(tempCoordsV3[0], tempCoordsV3[1]);

					// Swapping the second and third corners flips which side counts as the front
					// while the positions stay the same.
					AddTriangleData(data, v1, v3, v2, v1.Normal, v3.Normal, v2.Normal, pu1, pu3, pu2, ref l);
				}
			}
			return data;
		}
		/// <summary>
		/// Flat-shaded counterpart of GetRichSmoothTriangleData: normals are indexed by triangle
		/// position, one per face, and copied to all three corners. The texture decision again
		/// rests on triangles[0] alone, and an empty list returns null.
		/// </summary>
		public static float[] GetRichPlainTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<PointF> texCoords, IList<IndexTriangle> triangles)
		{
			RichTriangle triangle;
			float[] data;
			int i, j;
			int count = triangles.Count;

			RichTriangle first;

			int l = 0;

			data = null;
			if (count > 0)
			{
				first = (RichTriangle)triangles[0];
				if (texCoords != null && first.T1 != -1)
				{
					data = new float[count*3*(3 + 3 + 2)];

					for (i = 0; i < count; i++)
					{
						triangle = (RichTriangle)triangles[i];
						AddTriangleData(data, vertices[triangle.V1], vertices[triangle.V2], vertices[triangle.V3], normals[i], texCoords[triangle.T1], texCoords[triangle.T2], texCoords[triangle.T3], ref l);
					}
				}
				else
				{
					data = new float[count*3*(3 + 3)];

					for (j = 0; j < triangles.Count; j++)
					{
						first = (RichTriangle)triangles[j];
						AddTriangleData(data, vertices[first.V1], vertices[first.V2], vertices[first.V3], normals[j], ref l);
					}
				}
			}

			return data;
		}
		/// <summary>
		/// Writes ten floats per corner: the position, the normal picked by that corner's N index,
		/// then the vertex's own RGB with the given alpha. For example, alpha 128 gives about 0.502
		/// at every corner. Vertices are cast to PointRGB so their colour bytes can be read.
		/// </summary>
		public static float[] GetMulticolorSmoothTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<IndexTriangle> triangles, byte alpha)
		{
			float[] data = new float[triangles.Count*3*(3 + 3 + 4)];
			int i = 0;

			for (int j = 0; j < triangles.Count; j++)
			{
				SmoothTriangle triangle = (SmoothTriangle)triangles[j];
				AddTriangleDataRGB(data, (PointRGB)vertices[triangle.V1], (PointRGB)vertices[triangle.V2], (PointRGB)vertices[triangle.V3], normals[triangle.N1], normals[triangle.N2], normals[triangle.N3], ref i, alpha);
			}
			return data;
		}
		/// <summary>
		/// Each corner's colour is the colorMap entry at the vertex's ColorIndex, converted to int.
		/// It is always opaque, because the three-byte ToFloatColor drops the entry's alpha.
		/// Normals come from the vertices, giving position, normal and RGBA in 10 floats per
		/// corner.
		/// </summary>
		public static float[] GetCurvatureMapTriangleData(IList<Point3D> vertices, IList<IndexTriangle> triangles, Color[] colorMap)
		{
			float[] data = new float[triangles.Count * 3 * (3 + 3 + 4)];
			int k = 0;

			for (int i = 0; i < triangles.Count; i++)
			{
				IndexTriangle triangle = triangles[i];
				AddTriangleDataRGB(data, (PointNormalUv)vertices[triangle.V1],
					(PointNormalUv)vertices[triangle.V2],
					(PointNormalUv)vertices[triangle.V3], colorMap, ref k);
			}

			return data;
		}
		/// <summary>
		/// Writes the corners as v1, v3, v2 to reverse the winding, with normals and colours
		/// unchanged.
		/// </summary>
		public static float[] GetCurvatureMapInvTriangleData(IList<Point3D> vertices, IList<IndexTriangle> triangles, Color[] colorMap)
		{
			float[] data = new float[triangles.Count*3*(3 + 3 + 4)];
			int k = 0;

			for (int i = 0; i < triangles.Count; i++)
			{
				IndexTriangle triangle = triangles[i];
				AddTriangleDataRGB(data, (PointNormalUv)vertices[triangle.V1], (PointNormalUv)vertices[triangle.V3], (PointNormalUv)vertices[triangle.V2], colorMap, ref k);
			}

			return data;
		}
		/// <summary>
		/// Like GetMulticolorSmoothTriangleData, but takes normals[j] once per triangle and repeats
		/// it at all three corners.
		/// </summary>
		public static float[] GetMulticolorPlainTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<IndexTriangle> triangles, byte alpha)
		{
			float[] data = new float[triangles.Count * 3 * (3 + 3 + 4)];

			int i = 0;

			for (int j = 0; j < triangles.Count; j++)
			{
				IndexTriangle triangle = triangles[j];
				AddTriangleDataRGB(data, (PointRGB)vertices[triangle.V1], (PointRGB)vertices[triangle.V2], (PointRGB)vertices[triangle.V3], normals[j], ref i, alpha);
			}

			return data;
		}

		/// <summary>
		/// The typed foreach casts each element to ColorSmoothTriangle, so any other triangle type
		/// throws InvalidCastException. The triangle's single R, G, B becomes an opaque colour
		/// shared by its three corners, while the normals vary per corner.
		/// </summary>
		public static float[] GetColorSmoothTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<IndexTriangle> triangles)
		{
			int count = 0;
			float[] data = new float[triangles.Count * 3 * (3 + 3 + 4)];

			foreach (ColorSmoothTriangle tri in triangles)
			{
				AddTriangleData(data,
				vertices[tri.V1],
				vertices[tri.V2],
				vertices[tri.V3],
				normals[tri.N1],
				normals[tri.N2],
				normals[tri.N3],
				tri.R, tri.G, tri.B,
				ref count);
			}

			return data;
		}

		/// <summary>
		/// Uses one normal per triangle (normals[i]) and one opaque colour per triangle, each
		/// repeated at the three corners.
		/// </summary>
		public static float[] GetColorPlainTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<IndexTriangle> triangles)
		{
			float[] data = new float[triangles.Count * 3 * (3 + 3 + 4)];
			int count = 0;

			for (int i = 0; i < triangles.Count; i++)
			{
				ColorTriangle triangle = (ColorTriangle)triangles[i];

				AddTriangleData(data,
				vertices[triangle.V1],
				vertices[triangle.V2],
				vertices[triangle.V3],
				normals[i],
				triangle.R, triangle.G, triangle.B,
				ref count);
			}

			return data;
		}

		/// <summary>
		/// Writes six floats per corner; any element that is not a SmoothTriangle makes the foreach
		/// cast throw.
		/// </summary>
		public static float[] GetSmoothTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<IndexTriangle> triangles)
		{
			int count = 0;
			float[] data = new float[triangles.Count*3*(3 + 3)];

			foreach (SmoothTriangle tri in triangles)
			{
				AddTriangleData(data, vertices[tri.V1], vertices[tri.V2], vertices[tri.V3], normals[tri.N1], normals[tri.N2], normals[tri.N3], ref count);
			}

			return data;
		}
		/// <summary>
		/// Reads normals from each vertex's Nx, Ny, Nz fields instead of from a normals list,
		/// giving 18 floats per triangle.
		/// </summary>
		public static float[] GetSurfaceTriangleData(IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			float[] data;
			PointNormalUv v1, v2, v3;

			int count = 0;
			data = new float[triangles.Count*3*(3 + 3)];

			foreach (var tri in triangles)
			{
				v1 = (PointNormalUv)vertices[tri.V1];
				v2 = (PointNormalUv)vertices[tri.V2];
				v3 = (PointNormalUv)vertices[tri.V3];

				AddTriangleData(data, v1, v2, v3, ref count);
			}

			return data;
		}
		/// <summary>
		/// Keeps the corner order but negates every normal, whereas the Inv builders above reverse
		/// the winding and keep the normals.
		/// </summary>
		public static float[] GetSurfaceTriangleInvData(IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			float[] data;
			PointNormalUv v1, v2, v3;

			int count = 0;
			data = new float[triangles.Count*3*(3 + 3)];

			foreach (var tri in triangles)
			{
				v1 = (PointNormalUv)vertices[tri.V1];
				v2 = (PointNormalUv)vertices[tri.V2];
				v3 = (PointNormalUv)vertices[tri.V3];
				AddTriangleInvData(data, v1, v2, v3, ref count);
			}

			return data;
		}
		/// <summary>
		/// Faceted output: normals[i] is the normal of triangle i and is written at all three
		/// corners.
		/// </summary>
		public static float[] GetPlainTriangleData(IList<Point3D> vertices, IList<Vector3D> normals, IList<IndexTriangle> triangles)
		{
			int i;
			IndexTriangle t;

			int count = triangles.Count;
			float[] data;

			int j = 0;

			data = new float[count*3*(3 + 3)];
			for (i = 0; i < count; i++)
			{
				t = triangles[i];
				AddTriangleData(data, vertices[t.V1], vertices[t.V2], vertices[t.V3], normals[i], ref j);
			}

			return data;
		}
		/// <summary>
		/// Writes positions only, nine floats per triangle, with no normals.
		/// </summary>
		public static float[] GetPlainTriangleData(IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			int i;
			IndexTriangle triangle;

			int count = triangles.Count;

			float[] data;
			int j = 0;

			data = new float[count * 3 * 3];
			for (i = 0; i < count; i++)
			{
				triangle = triangles[i];
				AddTriangleData(data, vertices[triangle.V1], vertices[triangle.V2], vertices[triangle.V3], ref j);
			}

			return data;
		}
		/// <summary>
		/// Face-normal variant that passes the same normal for all three corners.
		/// </summary>
		public static void AddTriangleDataRGB(float[] data, PointRGB v1, PointRGB v2, PointRGB v3, Vector3D normal, ref int count, byte alpha)
		{
			AddTriangleDataRGB(data, v1, v2, v3, normal, normal, normal, ref count, alpha);
		}
		/// <summary>
		/// Writes 30 floats starting at count: for each corner its position, normal and RGBA, with
		/// RGB from the vertex and alpha from the argument; count ends 30 past where it started.
		/// </summary>
		public static void AddTriangleDataRGB(float[] data, PointRGB v1, PointRGB v2, PointRGB v3, Vector3D n1, Vector3D n2, Vector3D n3, ref int count, byte alpha)
		{
			AppendPoint3D(data, v1, ref count);
			AppendVector3D(data, n1, ref count);
			AppendRgba(data, ToFloatColor(v1.R, v1.G, v1.B, alpha), ref count);
			AppendPoint3D(data, v2, ref count);
			AppendVector3D(data, n2, ref count);
			AppendRgba(data, ToFloatColor(v2.R, v2.G, v2.B, alpha), ref count);
			AppendPoint3D(data, v3, ref count);
			AppendVector3D(data, n3, ref count);
			AppendRgba(data, ToFloatColor(v3.R, v3.G, v3.B, alpha), ref count);
		}
		public static void AddTriangleDataRGB(float[] data, PointNormalUv v1, PointNormalUv v2, PointNormalUv v3, Color[] colorMap, ref int count)
		{
			AppendCurvatureVertex(data, v1, colorMap, ref count);
			AppendCurvatureVertex(data, v2, colorMap, ref count);
			AppendCurvatureVertex(data, v3, colorMap, ref count);
		}
		/// <summary>
		/// Shared by both curvature builders; colorMap must have an entry at every ColorIndex that
		/// is used.
		/// </summary>
		private static void AppendCurvatureVertex(float[] data, PointNormalUv vertex, Color[] colorMap, ref int index)
		{
			AppendPoint3D(data, vertex, ref index);
			AppendVector3D(data, vertex.Normal, ref index);
			Color color = colorMap[(int)vertex.ColorIndex];
			AppendRgba(data, ToFloatColor(color.R, color.G, color.B), ref index);
		}
		/// <summary>
		/// Flat-colour variant: one normal and one colour for the whole triangle.
		/// </summary>
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D normal, byte r, byte g, byte b, ref int count)
		{
			AddTriangleData(data, v1, v2, v3, normal, normal, normal, r, g, b, ref count);
		}
		/// <summary>
		/// Converts the colour once and reuses the same opaque RGBA at all three corners.
		/// </summary>
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D n1, Vector3D n2, Vector3D n3, byte r, byte g, byte b, ref int count)
		{
			var color = ToFloatColor(r, g, b);

			AppendPoint3D(data, v1, ref count);
			AppendVector3D(data, n1, ref count);
			AppendRgba(data, color, ref count);
			AppendPoint3D(data, v2, ref count);
			AppendVector3D(data, n2, ref count);
			AppendRgba(data, color, ref count);
			AppendPoint3D(data, v3, ref count);
			AppendVector3D(data, n3, ref count);
			AppendRgba(data, color, ref count);
		}
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D normal, ref int count)
		{
			AddTriangleData(data, v1, v2, v3, normal, normal, normal, ref count);
		}
		/// <summary>
		/// Forwards to AddTriangleDataWithoutNormals, which writes 9 floats per triangle.
		/// </summary>
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, ref int count)
		{
			AddTriangleDataWithoutNormals(data, v1, v2, v3, ref count);
		}
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D normal, PointF t1, PointF t2, PointF t3, ref int count)
		{
			AddTriangleData(data, v1, v2, v3, normal, normal, normal, t1, t2, t3, ref count);
		}
		/// <summary>
		/// Writes 24 floats per triangle; AppendTexCoord stores 1 - V, so the texture's vertical
		/// axis is flipped.
		/// </summary>
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D n1, Vector3D n2, Vector3D n3, PointF t1, PointF t2, PointF t3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendVector3D(data, n1, ref count);
			AppendTexCoord(data, t1, ref count);
			AppendPoint3D(data, v2, ref count);
			AppendVector3D(data, n2, ref count);
			AppendTexCoord(data, t2, ref count);
			AppendPoint3D(data, v3, ref count);
			AppendVector3D(data, n3, ref count);
			AppendTexCoord(data, t3, ref count);
		}
		/// <summary>
		/// Writes seven floats per corner: the position, the normal, and one scalar stored as
		/// given, with no flip or scaling.
		/// </summary>
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D n1, Vector3D n2, Vector3D n3, float t1, float t2, float t3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendVector3D(data, n1, ref count);
			data[count++] = t1;
			AppendPoint3D(data, v2, ref count);
			AppendVector3D(data, n2, ref count);
			data[count++] = t2;
			AppendPoint3D(data, v3, ref count);
			AppendVector3D(data, n3, ref count);
			data[count++] = t3;
		}
		/// <summary>
		/// Colours keep their own alpha through AppendColor, whereas the byte overloads force them
		/// opaque.
		/// </summary>
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D n1, Vector3D n2, Vector3D n3, System.Drawing.Color col1, System.Drawing.Color col2, System.Drawing.Color col3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendVector3D(data, n1, ref count);
			AppendColor(data, col1, ref count);
			AppendPoint3D(data, v2, ref count);
			AppendVector3D(data, n2, ref count);
			AppendColor(data, col2, ref count);
			AppendPoint3D(data, v3, ref count);
			AppendVector3D(data, n3, ref count);
			AppendColor(data, col3, ref count);
		}
		public static void AddTriangleData(float[] data, Point3D v1, Point3D v2, Point3D v3, Vector3D n1, Vector3D n2, Vector3D n3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendVector3D(data, n1, ref count);
			AppendPoint3D(data, v2, ref count);
			AppendVector3D(data, n2, ref count);
			AppendPoint3D(data, v3, ref count);
			AppendVector3D(data, n3, ref count);
		}
		public static void AddTriangleDataWithoutNormals(float[] data, Point3D v1, Point3D v2, Point3D v3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendPoint3D(data, v2, ref count);
			AppendPoint3D(data, v3, ref count);
		}
		public static void AddTriangleData(float[] data, PointNormalUv v1, PointNormalUv v2, PointNormalUv v3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendXyz(data, v1.Nx, v1.Ny, v1.Nz, ref count);

			AppendPoint3D(data, v2, ref count);
			AppendXyz(data, v2.Nx, v2.Ny, v2.Nz, ref count);

			AppendPoint3D(data, v3, ref count);
			AppendXyz(data, v3.Nx, v3.Ny, v3.Nz, ref count);
		}
		public static void AddTriangleInvData(float[] data, PointNormalUv v1, PointNormalUv v2, PointNormalUv v3, ref int count)
		{
			AppendPoint3D(data, v1, ref count);
			AppendXyz(data, -v1.Nx, -v1.Ny, -v1.Nz, ref count);

			AppendPoint3D(data, v2, ref count);
			AppendXyz(data, -v2.Nx, -v2.Ny, -v2.Nz, ref count);

			AppendPoint3D(data, v3, ref count);
			AppendXyz(data, -v3.Nx, -v3.Ny, -v3.Nz, ref count);
		}
		/// <summary>
		/// Writes the triangle's three vertex indices into an int index buffer and advances the
		/// cursor by 3.
		/// </summary>
		internal static void AppendIndexTriangle(int[] indices, IndexTriangle triangle, ref int index)
		{
			indices[index++] = triangle.V1;
			indices[index++] = triangle.V2;
			indices[index++] = triangle.V3;
		}
		/// <summary>
		/// Each Append helper advances index by exactly the number of values it writes, which keeps
		/// the records aligned; narrowing from double to float can round large coordinates.
		/// </summary>
		internal static void AppendPoint3D(float[] data, Point3D point, ref int index)
		{
			data[index++] = (float)point.X;
			data[index++] = (float)point.Y;
			data[index++] = (float)point.Z;
		}
		/// <summary>
		/// Scales the colour bytes to 0..1 and fixes alpha at 1.0, giving 7 floats per point.
		/// </summary>
		internal static void AppendPointRGB(float[] data, PointRGB point, ref int index)
		{
			data[index++] = (float)point.X;
			data[index++] = (float)point.Y;
			data[index++] = (float)point.Z;
			data[index++] = point.R / (float)255;
			data[index++] = point.G / (float)255;
			data[index++] = point.B / (float)255;
			data[index++] = 1.0f;
		}
		internal static void AppendPoint2D(float[] data, Point2D point, ref int index)
		{
			data[index++] = (float)point.X;
			data[index++] = (float)point.Y;
		}
		/// <summary>
		/// Stores V as 1 - V, so a stored 0.25 becomes 0.75; U is unchanged.
		/// </summary>
		internal static void AppendTexCoord(float[] data, PointF texCoord, ref int index)
		{
			data[index++] = texCoord.X;
			data[index++] = 1 - texCoord.Y;
		}
		internal static void AppendVector3D(float[] data, Vector3D vector, ref int index)
		{
			data[index++] = (float)vector.X;
			data[index++] = (float)vector.Y;
			data[index++] = (float)vector.Z;
		}
		internal static void AppendXyz(float[] data, double x, double y, double z, ref int index)
		{
			data[index++] = (float)x;
			data[index++] = (float)y;
			data[index++] = (float)z;
		}
		/// <summary>
		/// Expands a System.Drawing colour to four 0..1 floats, keeping its own alpha.
		/// </summary>
		internal static void AppendColor(float[] data, Color color, ref int index)
		{
			var rgba = ToFloatColor(color);
			data[index++] = rgba.R;
			data[index++] = rgba.G;
			data[index++] = rgba.B;
			data[index++] = rgba.A;
		}
		internal static void AppendRgba(float[] data, SharpDX.Mathematics.Interop.RawColor4 color, ref int index)
		{
			data[index++] = color.R;
			data[index++] = color.G;
			data[index++] = color.B;
			data[index++] = color.A;
		}
		/// <summary>
		/// Uses one normal per quad: normals are indexed by quad number starting at first &gt;&gt;
		/// 2 (first / 4), while four consecutive vertices are read per step. For first 8, the first
		/// normal used is normals[2]. Each vertex gets its position and its quad's normal, 6 floats
		/// in all, so count must be a multiple of 4 to fit the count*6 array.
		/// </summary>
		internal static float[] GetQuadPointNormalData(Point3D[] vertices, Vector3D[] normals, int first, int count)
		{
			float[] data = new float[count * (3 + 3)];
			int i = first;
			int j = first >> 2;
			int l;

			int m = 0;
			l = 0;
			while (l < count)
			{
				// vertice 1
				AppendPoint3D(data, vertices[i++], ref m);
				AppendVector3D(data, normals[j], ref m);

				// vertice 2
				AppendPoint3D(data, vertices[i++], ref m);
				AppendVector3D(data, normals[j], ref m);

				// vertice 3
				AppendPoint3D(data, vertices[i++], ref m);
				AppendVector3D(data, normals[j], ref m);

				// vertice 4
				AppendPoint3D(data, vertices[i++], ref m);
				AppendVector3D(data, normals[j], ref m);

				l += 4;
				++j;
			}

			return data;
		}
		/// <summary>
		/// Each line contributes its two endpoints, six floats in all; pointCount reports the
		/// number of vertices written, two per line.
		/// </summary>
		internal static float[] GetLineVertexData(IList<IndexLine> lines, Point3D[] vertices, out int pointCount)
		{
			int i;
			float[] data;
			Point3D p1;
			int j;
			int l = lines.Count;
			int pointsPerLine = 2;

			data = new float[l * (pointsPerLine * 3)];

			i = 0;
			for (j = 0; j < lines.Count; j++)
			{
				p1 = vertices[lines[j].V1];

				data[i++] = (float)p1.X;
				data[i++] = (float)p1.Y;
				data[i++] = (float)p1.Z;

				p1 = vertices[lines[j].V2];

				data[i++] = (float)p1.X;
				data[i++] = (float)p1.Y;
				data[i++] = (float)p1.Z;
			}

			pointCount = l * pointsPerLine;
			return data;
		}
		/// <summary>
		/// vertices is a packed x, y, z float array, so vertex index V starts at 3*V; a line with
		/// V1 = 5 reads floats 15 to 17.
		/// </summary>
		internal static float[] GetLineVertexDataFromArray(IList<IndexLine> lines, float[] vertices, out int pointCount)
		{
			int i;
			float[] data;
			int j, l;
			int lineCount = lines.Count;
			int pointsPerLine = 2;

			data = new float[lineCount * (pointsPerLine * 3)];

			i = 0;
			for (l = 0; l < lines.Count; l++)
			{
				j = 3 * lines[l].V1;
				data[i++] = vertices[j];
				data[i++] = vertices[j + 1];
				data[i++] = vertices[j + 2];

				j = 3 * lines[l].V2;
				data[i++] = vertices[j];
				data[i++] = vertices[j + 1];
				data[i++] = vertices[j + 2];
			}

			pointCount = lineCount * pointsPerLine;
			return data;
		}
		/// <summary>
		/// Like GetLineVertexData, but each endpoint's coordinates come from the
		/// PointWithDisplacement methods evaluated with offset and coord; every vertex a line names
		/// must be of that type.
		/// </summary>
		internal static float[] GetDisplacedLineData(IList<IndexLine> lines, Point3D[] vertices, double offset, int coord, out int pointCount)
		{
			int i;
			float[] data;
			PointWithDisplacement p1;
			int j;
			int l = lines.Count;
			int k = 2;

			data = new float[l * (k * 3)];

			i = 0;
			for (j = 0; j < lines.Count; j++)
			{
				p1 = (PointWithDisplacement)vertices[lines[j].V1];

				data[i++] = p1.DisplacementX(offset, coord);
				data[i++] = p1.DisplacementY(offset, coord);
				data[i++] = p1.DisplacementZ(offset, coord);

				p1 = (PointWithDisplacement)vertices[lines[j].V2];

				data[i++] = p1.DisplacementX(offset, coord);
				data[i++] = p1.DisplacementY(offset, coord);
				data[i++] = p1.DisplacementZ(offset, coord);
			}

			pointCount = l * k;
			return data;
		}
		/// <summary>
		/// Writes one displaced x, y, z triple for every vertex in the array; pointCount equals
		/// vertices.Length.
		/// </summary>
		internal static float[] GetDisplacedPointData(Point3D[] vertices, double offset, int coord, out int pointCount)
		{
			int j = vertices.Length;
			float[] data = new float[j * 3];

			int i = 0;
			for (int k = 0; k < j; k++)
			{
				PointWithDisplacement p1 = (PointWithDisplacement)vertices[k];
				data[i++] = p1.DisplacementX(offset, coord);
				data[i++] = p1.DisplacementY(offset, coord);
				data[i++] = p1.DisplacementZ(offset, coord);
			}

			pointCount = j;
			return data;
		}
		/// <summary>
		/// Writes ten floats per vertex: the displaced position, the normal, then one RGBA
		/// converted once from color and shared by all vertices. normals must be at least as long
		/// as vertices.
		/// </summary>
		internal static float[] GetDisplacedVertexData(Point3D[] vertices, Vector3D[] normals, Color color, double offset, int coord, out int pointCount)
		{
			float[] data = new float[vertices.Length * 10];
			int j = 0;
			var colorPoint = ToFloatColor(color);

			for (int k = 0; k < vertices.Length; k++)
			{
				PointWithDisplacement newp = (PointWithDisplacement)vertices[k];
				data[j++] = newp.DisplacementX(offset, coord);
				data[j++] = newp.DisplacementY(offset, coord);
				data[j++] = newp.DisplacementZ(offset, coord);

				Vector3D newn = normals[k];
				data[j++] = (float)newn.X;
				data[j++] = (float)newn.Y;
				data[j++] = (float)newn.Z;

				var rgba = colorPoint;
				data[j++] = rgba.R;
				data[j++] = rgba.G;
				data[j++] = rgba.B;
				data[j++] = rgba.A;
			}

			pointCount = vertices.Length;
			return data;
		}
		/// <summary>
		/// Same layout, but colors[k] gives each vertex its own RGBA, so colors must be at least as
		/// long as vertices.
		/// </summary>
		internal static float[] GetDisplacedVertexData(Point3D[] vertices, Vector3D[] normals, Color[] colors, double offset, int coord, out int pointCount)
		{
			float[] data = new float[vertices.Length * 10];
			int j = 0;

			for (int k = 0; k < vertices.Length; k++)
			{
				var color = ToFloatColor(colors[k]);
				PointWithDisplacement newp = (PointWithDisplacement)vertices[k];
				data[j++] = newp.DisplacementX(offset, coord);
				data[j++] = newp.DisplacementY(offset, coord);
				data[j++] = newp.DisplacementZ(offset, coord);

				Vector3D newn = normals[k];
				data[j++] = (float)newn.X;
				data[j++] = (float)newn.Y;
				data[j++] = (float)newn.Z;

				data[j++] = color.R;
				data[j++] = color.G;
				data[j++] = color.B;
				data[j++] = color.A;
			}

			pointCount = vertices.Length;
			return data;
		}
		/// <summary>
		/// Writes six floats per vertex, the displaced position and the normal, with no colour.
		/// </summary>
		internal static float[] GetDisplacedVertexData(PointWithDisplacement[] vertices, Vector3D[] normals, double offset, int coord, out int pointCount)
		{
			float[] data = new float[vertices.Length * (3 + 3)];
			int j = 0;

			for (int k = 0; k < vertices.Length; k++)
			{
				PointWithDisplacement newp = vertices[k];
				data[j++] = newp.DisplacementX(offset, coord);
				data[j++] = newp.DisplacementY(offset, coord);
				data[j++] = newp.DisplacementZ(offset, coord);

				Vector3D newn = normals[k];
				data[j++] = (float)newn.X;
				data[j++] = (float)newn.Y;
				data[j++] = (float)newn.Z;
			}

			pointCount = vertices.Length;
			return data;
		}
		/// <summary>
		/// Writes seven floats per vertex; the seventh is faceMatIndex[k], stored as given.
		/// </summary>
		internal static float[] GetDisplacedVertexData(PointWithDisplacement[] vertices, Vector3D[] normals, float[] faceMatIndex, double offset, int coord, out int pointCount)
		{
			float[] data = new float[vertices.Length * (3 + 3 + 1)];
			int j = 0;

			for (int k = 0; k < vertices.Length; k++)
			{
				PointWithDisplacement newp = vertices[k];
				data[j++] = newp.DisplacementX(offset, coord);
				data[j++] = newp.DisplacementY(offset, coord);
				data[j++] = newp.DisplacementZ(offset, coord);

				Vector3D newn = normals[k];
				data[j++] = (float)newn.X;
				data[j++] = (float)newn.Y;
				data[j++] = (float)newn.Z;

				data[j++] = faceMatIndex[k];
			}

			pointCount = vertices.Length;
			return data;
		}

		#region helper methods
		/// <summary>
		/// Element-wise narrowing copy; the output length equals the input length.
		/// </summary>
		public static float[] ConvertToFloatArray(double[] array)
		{
			float[] data = new float[ array.Length ];

			for (int i = 0; i < array.Length; ++i)
				data[ i ] = (float)array[ i ];

			return data;
		}
		/// <summary>
		/// Element-wise widening copy; every float value fits exactly in a double.
		/// </summary>
		public static double[] ConvertToDoubleArray(float[] array)
		{
			double[] data = new double[array.Length];

			for (int i = 0; i < array.Length; ++i)
				data[i] = (float)array[i];

			return data;
		}

		/// <summary>
		/// Convert a handle value to ulong.
		/// In x64 it does a double conversion, in x86 it does a direct conversion.
		/// </summary>
		/// <param name="value">Handle value to convert from.</param>
		/// <returns>Resultant ulong.</returns>
		[CLSCompliant(false)]
		internal static ulong GetHandleValue(IntPtr value)
		{
			// Casting through long or int first keeps the raw bits: on 32-bit, a handle of
			// 0x80000000 is negative as an int and becomes 2147483648 through uint instead of
			// being sign-extended to a 64-bit value.
			if (IntPtr.Size == 8)
			{
				// 64-bit
				return (ulong)(long)value;
			}

			// 32-bit
			return (uint)(int)value;
		}
		#endregion
	}
}
