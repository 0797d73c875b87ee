/*
 * Holds drawing state: surface, brush and pen colours, transform, projection, inverse, clip,
 * scale, mask, alpha, opacity and depth. Setting the projection also derives Rotation from it.
 */
using System.Drawing;

internal sealed class PointSource
{
    public TripleHandle Surface;
    public SharpDX.Color4 Brush;
    public SharpDX.Color4 Pen;
    private SharpDX.Matrix transform;
    private SharpDX.Matrix projection;
    public SharpDX.Matrix Rotation;
    private SharpDX.Color4 clip;
    private SharpDX.Matrix inverse;
    /// <summary>
    /// Scales and alpha start at 1 and the mask has its low 16 bits set.
    /// </summary>
    public float ScaleY = 1.0f;
    public float ScaleX = 1.0f;
    public uint Mask = 65535u;
    public float Alpha = 1.0f;
    public float Opacity;
    public float Depth;

    public SharpDX.Matrix GetTransform()
    {
        return this.transform;
    }

    public void SetTransform(SharpDX.Matrix value)
    {
        this.transform = value;
    }

    public SharpDX.Matrix GetProjection()
    {
        return this.projection;
    }

    public void SetProjection(SharpDX.Matrix value)
    {
        this.projection = value;
        float[] data = this.projection.ToArray();
        // In SharpDX's row-major array, indices 3, 7 and 11 are M14, M24 and M34; these are zeroed
        // before the inverse-transpose is stored in Rotation, while the projection field keeps the
        // original values.
        data[3] = data[7] = data[11] = 0.0f;

        {
            var rotation = new SharpDX.Matrix(data);
            rotation.Invert();
            rotation.Transpose();
            this.Rotation = rotation;
        }
    }

    public SharpDX.Matrix GetInverse()
    {
        return this.inverse;
    }

    public void SetInverse(SharpDX.Matrix value)
    {
        this.inverse = value;
    }

    public SharpDX.Color4 GetClip()
    {
        return this.clip;
    }

    public void SetClip(SharpDX.Color4 value)
    {
        this.clip = value;
    }
}
