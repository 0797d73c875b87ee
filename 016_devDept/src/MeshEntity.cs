/*
 * A mesh entity whose geometry is uploaded into a vertex buffer and then drawn from it.
 * CompileMesh prepares the graphics data and compiles indices, vertices and normals as an indexed
 * triangle buffer with DrawIndexedCallback as its draw routine. DrawEntity then draws that
 * compiled buffer.
 */
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot;

internal sealed class CompiledMeshEntity : hw
{
    public CompiledMeshEntity(string name, double width, double height, Vector3D normal, hx schedule) : base(name, (devDept.Eyeshot.Entities.Mesh.natureType)5, width, height, normal, schedule)
    {
    }

    protected override void DrawEntity(devDept.Eyeshot.DrawParams a)
    {
        a.RenderContext.Draw(drawData);
    }

    internal void CompileMesh(devDept.Eyeshot.CompileParams a, int[] b, float[] c, float[] d)
	{
        InitGraphicsData(a.RenderContext);
        // The draw callback receives the buffer parameters as an object and casts them back to
        // draw indexed triangles.
        a.RenderContext.CompileVBO(drawData, DrawIndexedCallback, new devDept.Graphics.VBOParams { indices = b, vertices = c, normals = d, primitiveMode = devDept.Graphics.primitiveType.Triangles }, false);
	}

    internal void DrawIndexedCallback( devDept.Graphics.RenderContextBase a,  object b)
    {
        a.DrawIndexedTriangles( ( devDept.Graphics.VBOParamsBase )b);
    }


    public override void Dispose()
    {
        // Base disposal runs only while bra is null.
        if ( bra != null )
          return;
        base.Dispose();
    }


    public bool NeedsCompile()
    {

        // Reports whether drawData still needs compiling.
        return this.drawData.NeedToCompile()  ;
    }

}
