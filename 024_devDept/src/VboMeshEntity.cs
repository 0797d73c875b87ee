/*
 * Mesh entity that compiles index, vertex and normal arrays into a vertex buffer object through
 * the render context and draws from it. CompileMesh initialises the graphics data and passes
 * CompileVBO a VBOParams holding the arrays together with DrawEntityCallback, which casts its
 * parameters argument to VBOParamsBase and draws indexed triangles from it.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

#nullable disable
internal sealed class VboMeshEntity : MeshEntityBase
{
    public VboMeshEntity(string name, double firstValue, double secondValue, Vector3D direction, MeshEntityBase.MeshOptions options)
      : base(name, (Mesh.natureType) 5, firstValue, secondValue, direction, options)
    {
    }

    protected override void DrawContent(DrawParams data) => data.RenderContext.Draw(this.drawData, (primitiveType) 0);

    internal void CompileMesh(CompileParams data, int[] indices, float[] vertices, float[] normals)
    {
        this.InitGraphicsData(data.RenderContext);
        data.RenderContext.CompileVBO(this.drawData, new DrawEntityCallBack(this.DrawEntityCallback), (object) new VBOParams()
        {
            indices = indices,
            vertices = vertices,
            normals = normals,
            primitiveMode = (primitiveType) 4
        }, false);
    }

    internal void DrawEntityCallback(RenderContextBase context, object parameters) => context.DrawIndexedTriangles((VBOParamsBase) parameters);

    /// <summary>
    /// When sharedSource is set, disposal is skipped entirely, so this instance releases nothing
    /// held by the base.
    /// </summary>
    public override void Dispose()
    {
        if (this.sharedSource != null)
            return;
        base.Dispose();
    }

    public bool NeedsCompile() => this.drawData.NeedToCompile();
}
