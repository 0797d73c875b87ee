/// <summary>
/// Mesh entity that keeps its render data in drawData. BuildIndexedBuffers sets up that graphics
/// data and compiles a VBO from index, vertex and normal arrays, registering DrawIndexedCallback to
/// draw them as indexed triangles. Draw then replays drawData, and NeedsCompile forwards drawData's
/// own check for whether a compile is due.
/// </summary>
internal sealed class SurfaceMeshEntity : MeshEntityBase {
    public SurfaceMeshEntity(string name, double width, double height, devDept.Geometry.Vector3D direction, MeshEntityBase.Settings settings) : base(name, (devDept.Eyeshot.Entities.Mesh.natureType)5, width, height, direction, settings) {
    }
    protected override void Draw(devDept.Eyeshot.DrawParams data) {
        ((devDept.Graphics.GraphicsEnvironmentParams)data).RenderContext.Draw(drawData, (devDept.Graphics.primitiveType)0, default(System.Nullable<uint>), default(System.Nullable<uint>));
    }
    internal void BuildIndexedBuffers(devDept.Eyeshot.CompileParams data, int[] indices, float[] vertices, float[] normals) {
        // Runs before drawData is read below, so the compile targets graphics data set up for this
        // render context.
        this.InitGraphicsData(((devDept.Graphics.GraphicsEnvironmentParams)data).RenderContext);
        devDept.Graphics.RenderContextBase renderContext = ((devDept.Graphics.GraphicsEnvironmentParams)data).RenderContext;
        devDept.Graphics.EntityGraphicsData graphicsData = drawData;
        devDept.Graphics.DrawEntityCallBack callback = new devDept.Graphics.DrawEntityCallBack(DrawIndexedCallback);
        devDept.Graphics.VBOParams parameters = new devDept.Graphics.VBOParams();
        parameters.indices = indices;
        parameters.vertices = vertices;
        parameters.normals = normals;
        parameters.primitiveMode = (devDept.Graphics.primitiveType)4;
        renderContext.CompileVBO(graphicsData, callback, parameters, false);
    }
    /// <summary>
    /// Expects the object argument to be a VBOParams; any other type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    internal void DrawIndexedCallback(devDept.Graphics.RenderContextBase renderContext, object parameters) {
        renderContext.DrawIndexedTriangles((devDept.Graphics.VBOParams)parameters);
    }
    public override void Dispose() {
        // When sharedOwner is set, disposal is skipped entirely and base resources are not
        // released here.
        if ((object)sharedOwner != null) {
            return;
        }
        base.Dispose();
    }
    public bool NeedsCompile() {
        return drawData.NeedToCompile();
    }
}
