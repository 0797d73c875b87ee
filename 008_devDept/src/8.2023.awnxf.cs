using System.Drawing;

/// <summary>
/// Mask starts with the low 16 bits set, and the scales and Alpha start at one. Opacity and Depth
/// start at zero.
/// </summary>
internal sealed class PointSource
{
    public TripleHandle Surface;
    public TextureHandle Brush;
    public TextureHandle Pen;
    private Matrix4 transform;
    private Matrix4 projection;
    public Matrix4 Rotation;
    private TextureHandle clip;
    private Matrix4 inverse;
    public float ScaleY = 1.0f;
    public float ScaleX = 1.0f;
    public uint Mask = 65535u;
    public float Alpha = 1.0f;
    public float Opacity;
    public float Depth;

    public Matrix4 GetTransform()
    {
        return this.transform;
    }

    public void SetTransform(Matrix4 value)
    {
        this.transform = value;
    }

    public Matrix4 GetProjection()
    {
        return this.projection;
    }

    public void SetProjection(Matrix4 value)
    {
        this.projection = value;
        // Rotation is rebuilt on every projection change. It is built from the projection's
        // sixteen values with entries 3, 7 and 11 cleared.
        float[] data = this.projection.qbv();
        data[3] = data[7] = data[11] = 0.0f;

        {
            var rotation = new Matrix4(data);
            rotation.qbl();
            rotation.qbm();
            this.Rotation = rotation;
        }
    }

    public Matrix4 GetInverse()
    {
        return this.inverse;
    }

    public void SetInverse(Matrix4 value)
    {
        this.inverse = value;
    }

    public TextureHandle GetClip()
    {
        return this.clip;
    }

    public void SetClip(TextureHandle value)
    {
        this.clip = value;
    }
}
