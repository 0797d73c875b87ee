/*
 * Merges the meshes of several parts into one set of index, vertex, normal and optional
 * texture-coordinate arrays, and draws them with a single indexed-triangle call. Draw rebuilds the
 * arrays from the stored list on each call, so later changes to that list appear on the next draw.
 * BuildBuffers makes two passes: the first sums sizes and records where each part starts, and the
 * second copies data into those slots and rebases triangle indices onto the merged vertex array.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MeshPartBatch
{
    private readonly List<MeshPart> parts;

    private readonly float? textureScale;

    public MeshPartBatch(List<MeshPart> parts, float? textureScale)
    {
        this.parts = parts;
        this.textureScale = textureScale;
    }

    public void Draw(RenderContextBase context, object data)
    {
        var buffers = BuildBuffers(parts.ToArray(), textureScale);
        VBOParamsBase vboParams;
        int[] indices = buffers.Item1;
        float[] vertices = buffers.Item2;
        float[] normals = buffers.Item3;
        float[] textureCoords = buffers.Item4;
        vboParams = null;
        // The textured parameters are used only when a scale is set and at least one part had
        // texture coordinates; otherwise any built coordinates are dropped.
        if (textureScale.HasValue && textureCoords != null)
        {
            vboParams = new VBOParamsTexture
            {
                indices = indices,
                vertices = vertices,
                normals = normals,
                TextureCoordinates = textureCoords
            };
        }
        else
        {
            vboParams = new VBOParams
            {
                indices = indices,
                vertices = vertices,
                normals = normals
            };
        }
        context.DrawIndexedTriangles(vboParams);
    }

    private static (int[], float[], float[], float[]) BuildBuffers(MeshPart[] parts, float? textureScale)
    {
        int pointCount = 0;
        int triangleCount = 0;
        // Used only as a flag: -1 means no part has texture coordinates, and 0 means at least one
        // does.
        int textureCount = -1;
        int partCount = parts.Length;
        int[] pointOffsets = new int[partCount];
        int[] triangleOffsets = new int[partCount];
        for (int i = 0; i < partCount; i++)
        {
            devDept.Eyeshot.Entities.FastMesh mesh = parts[i].ovd;
            pointOffsets[i] = pointCount;
            triangleOffsets[i] = triangleCount;
            pointCount += mesh.PointArray.Length;
            triangleCount += mesh.TriangleArray.Length;
            if (mesh.TextureCoordsArray != null)
            {
                if (textureCount == -1)
                {
                    textureCount = 0;
                }
            }
        }
        // Offsets and sizes count floats, three per vertex, so texture space is two floats per
        // vertex: 12 point floats give 8 texture floats.
        float[] vertices = new float[pointCount];
        float[] normals = new float[pointCount];
        int[] indices = new int[triangleCount];
        float[] textureCoords = ((textureCount != -1) ? new float[pointCount / 3 * 2] : null);
        int textureIndex = 0;
        for (int j = 0; j < partCount; j++)
        {
            MeshPart part = parts[j];
            float[] pointArray = part.ovd.PointArray;
            // A part without normals copies nothing and leaves zeros in its normal slots.
            float[] normalArray = part.ovd.NormalArray ?? new float[0];
            int pointLength = pointArray.Length;
            int pointOffset = pointOffsets[j];
            int normalLength = normalArray.Length;
            Array.Copy(pointArray, 0, vertices, pointOffset, pointLength);
            Array.Copy(normalArray, 0, normals, pointOffset, normalLength);
            // Texture coordinates are placed at each part's vertex position; parts without them
            // leave zeros.
            if (textureScale.HasValue && textureCount != -1 && part.ovd.TextureCoordsArray != null)
            {
                float[] textureCoordsArray = part.ovd.TextureCoordsArray;
                textureIndex = pointOffset / 3 * 2;
                // Each part's own UV scale is divided by the batch scale, and each pair is
                // extended to (u, v, 1) so the matrix can apply offset and rotation as well.
                float[,] transformationMatrix = Utility.GetTransformationMatrix(part.ovc.TextureScaleU / textureScale.Value, part.ovc.TextureScaleV / textureScale.Value, part.ovc.TextureOffsetU, part.ovc.TextureOffsetV, part.ovc.TextureRotationAngle);
                int k = 0;
                while (k < textureCoordsArray.Length)
                {
                    float[] transformed = Matrix.Multiply(transformationMatrix, new float[3]
                    {
                        textureCoordsArray[k++],
                        textureCoordsArray[k++],
                        1f
                    });
                    textureCoords[textureIndex++] = transformed[0];
                    textureCoords[textureIndex++] = transformed[1];
                }
            }
            int[] triangles = part.ovd.TriangleArray;
            int triangleLength = triangles.Length;
            // Triangle indices are local to each part, and adding the part's first vertex index
            // points them into the merged array. For example, pointOffset 12 gives vertexOffset 4,
            // so local index 0 becomes 4. The loop reads three entries per step.
            int vertexOffset = pointOffset / 3;
            int t = 0;
            while (t < triangleLength)
            {
                indices[triangleOffsets[j] + t] = triangles[t++] + vertexOffset;
                indices[triangleOffsets[j] + t] = triangles[t++] + vertexOffset;
                indices[triangleOffsets[j] + t] = triangles[t++] + vertexOffset;
            }
        }
        return (indices, vertices, normals, textureCoords);
    }
}
