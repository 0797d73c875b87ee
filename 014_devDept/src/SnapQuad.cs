using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;

internal sealed class SnapQuad : Quad
{
    private double offsetX;
    private double offsetY;
    private double offsetZ;

    /// <summary>
    /// Builds a dx by dy rectangle in the XY plane with one corner at the origin, drawn in a fixed
    /// entity color and never selectable.
    /// </summary>
    public SnapQuad(double dx, double dy, Color color)
        : base(0, 0, 0, dx, 0, 0, dx, dy, 0, 0, dy, 0)
    {
        jvn = true;
        ColorMethod = colorMethodType.byEntity;
        Color = color;
        Selectable = false;
        jwk = new bool[1];
    }

    protected internal override void DrawFlat(DrawParams dp)
    {
        dp.RenderContext.PushModelView();
        // Translating by the offset shifts the drawn quad without changing its stored
        // vertices, so the geometry stays at the origin.
        dp.RenderContext.MultMatrixModelView(new Translation(offsetX, offsetY, offsetZ));
        base.DrawFlat(dp);
        dp.RenderContext.PopModelView();
    }

    /// <summary>
    /// Takes effect on the next flat draw; the vertices are not touched.
    /// </summary>
    public void SetOffset(double x, double y, double z)
    {
        offsetX = x;
        offsetY = y;
        offsetZ = z;
    }
}
