/*
 * A smooth-nature mesh whose drawing goes through drawData: BuildVbo compiles indices, vertices
 * and normals into it as indexed triangles, and the draw override renders it as triangles.
 * NeedsCompile reports whether drawData still needs compiling.
 */
using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

internal sealed class SmoothMesh : sb
{
    public SmoothMesh(string name, double first, double second, Vector3D direction, sb.sc options)
        : base(name, Mesh.natureType.Smooth, first, second, direction, options)
    {
    }

    protected override void __ncd432f37787dbf35c0696d4b(DrawParams data)
    {
        data.RenderContext.Draw(drawData, primitiveType.Triangles);
    }

    internal void BuildVbo(
        CompileParams compParams,
        int[] indices,
        float[] vertices,
        float[] normals)
    {
        // The draw callback casts the stored data back to VBOParams.
        compParams.RenderContext.CompileVBO(drawData, (rc, data) => rc.DrawIndexedTriangles((VBOParams)data), new VBOParams
        {
            indices = indices,
            vertices = vertices,
            normals = normals,
            primitiveMode = primitiveType.Triangles
        }, false);
    }

    public override void Dispose()
    {
        // While fni is non-null, Dispose returns without releasing base resources.
        if (fni != null)
        {
            return;
        }

        base.Dispose();
    }

    public bool NeedsCompile()
    {
        return drawData.NeedToCompile();
    }
}
