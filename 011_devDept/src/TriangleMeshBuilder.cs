using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

#region TriangleMeshBuilder
/// <summary>
/// Merges several meshes into one indexed triangle list with shared vertex, normal and optional
/// texture arrays.
/// </summary>
internal sealed class TriangleMeshBuilder
{
	private readonly List<ColorItem> items;
	private readonly float? textureScale;

	public TriangleMeshBuilder(List<ColorItem> items, float? textureScale)
	{
		this.items = items;
		this.textureScale = textureScale;
	}

	public void Draw(RenderContextBase context, object data)
	{
		VBOParamsBase vboParams = BuildVbo();
		context.DrawIndexedTriangles(vboParams);
	}

	public VBOParamsBase BuildVbo()
	{
		(int[] indices, float[] vertices, float[] normals, float[] textureCoords) = BuildArrays(items.ToArray());

		if (textureCoords != null)
		{
			return new VBOParamsTexture
			{
				indices = indices,
				vertices = vertices,
				normals = normals,
				TextureCoordinates = textureCoords,
				primitiveMode = primitiveType.TriangleList
			};
		}
		else
		{
			return new VBOParams()
			{
				indices = indices,
				vertices = vertices,
				normals = normals,
				primitiveMode = primitiveType.TriangleList,
			};
		}
	}

	(int[] indices, float[] vertices, float[] normals, float[] textureCoords) BuildArrays(ColorItem[] source)
	{
		// First pass records each mesh's start offset in the merged arrays; the second pass copies
		// into those offsets.
		int count = source.Length;

		int pointCount = 0;
		int[] pointOffsets = new int[count];
		int triangleCount = 0;
		int[] triangleOffsets = new int[count];
		// -1 means no mesh has texture coordinates, so the texture array stays null and a plain
		// buffer is built.
		int textureCount = -1;
		for (int n = 0; n < count; n++)
		{
			FastMesh mesh = source[n].SourceMesh;
			pointOffsets[n] = pointCount;
			triangleOffsets[n] = triangleCount;

			pointCount += mesh.PointArray.Length;
			triangleCount += mesh.TriangleArray.Length;
			if (mesh.TextureCoordsArray != null)
			{
				if (textureCount == -1)
					textureCount = 0;
			}
		}

		int[] triangles;
		float[] allVertices = new float[pointCount];
		// Normals are sized by the point count; a mesh without normals leaves its slots zero.
		float[] allNormals = new float[pointCount];
		int[] allIndices = new int[triangleCount];
		float[] allTextureCoords = (textureCount != -1) ? new float[pointCount / 3 * 2] : null;
		int textureIndex = 0;
		for (int v = 0; v < count; v++)
		{
			ColorItem item = source[v];

			float[] points = item.SourceMesh.PointArray;
			float[] itemNormals = item.SourceMesh.NormalArray ?? new float[] { };

			int pointLength = points.Length;
			int pointOffset = pointOffsets[v];
			int normalLength = itemNormals.Length;
			Array.Copy(points, 0, allVertices, pointOffset, pointLength);
			Array.Copy(itemNormals, 0, allNormals, pointOffset, normalLength);

			if (textureCount != -1 && item.SourceMesh.TextureCoordsArray != null)
			{
				float[] coords = item.SourceMesh.TextureCoordsArray;
				textureIndex = pointOffset / 3 * 2;

				float scaleU = item.SourceFace.TextureScaleU;
				float scaleV = item.SourceFace.TextureScaleV;
				if (textureScale != null)
				{
					// A global texture scale divides the per-material scale; a value of 2 halves
					// both U and V scales.
					scaleU /= textureScale.Value;
					scaleV /= textureScale.Value;
				}

				float[,] transform = Utility.GetTransformationMatrix(scaleU, scaleV, item.SourceFace.TextureOffsetU, item.SourceFace.TextureOffsetV, item.SourceFace.TextureRotationAngle);
				int c = 0;
				while (c < coords.Length)
				{
					float[] mapped = Matrix.Multiply(transform, new float[] { coords[c++], coords[c++], 1f });
					allTextureCoords[textureIndex++] = mapped[0];
					// V is flipped to 1 - v after the transform.
					allTextureCoords[textureIndex++] = 1 - mapped[1];
				}
			}

			triangles = item.SourceMesh.TriangleArray;

			int triangleLength = triangles.Length;
			// Points are stored as x,y,z floats, so a float offset of 30 is a vertex offset of 10;
			// indices are shifted by it.
			int vertexOffset = pointOffset / 3;
			int t = 0;
			while (t < triangleLength)
			{
				allIndices[triangleOffsets[v] + t] = triangles[t++] + vertexOffset;
				allIndices[triangleOffsets[v] + t] = triangles[t++] + vertexOffset;
				allIndices[triangleOffsets[v] + t] = triangles[t++] + vertexOffset;
			}
		}

		return (allIndices, allVertices, allNormals, allTextureCoords);
	}
}
#endregion //TriangleMeshBuilder
