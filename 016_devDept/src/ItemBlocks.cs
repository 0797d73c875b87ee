/*
 * Defines parameter blocks that each fill themselves from a ShaderParameters2 and report their
 * marshalled byte size through GetIndex. The blocks nest: MaterialBlock embeds
 * CameraProjectionBlock, and FloatScaleBlock and ScaledTranslationBlock embed MaterialBlock.
 * Attaching an outer block first fills each embedded base in place and then sets its own fields.
 * C# structs default to sequential layout, so the field order here fixes the marshalled layout and
 * size. Fields that Attach does not set keep their existing values.
 */
using System.Runtime.InteropServices;
using SharpDX;

internal struct FloatScaleBlock : IRenderItem
{
    /// <summary>
    /// Declared first, so its bytes come first in this block's layout.
    /// </summary>
    private MaterialBlock Base;
    public float TextureLength;
    private float Padding;
    private float Falloff;
    private float Offset;

    public void Attach(ShaderParameters2 parameters)
    {
        // Base is a field, so this call fills it in place before TextureLength is set.
        Base.Attach(parameters);
        TextureLength = parameters.TextureLength;
    }

    public int GetIndex()
    {
        // Marshal.SizeOf counts the unmanaged bytes of the whole struct, embedded bases and unset
        // fields included.
        return Marshal.SizeOf<FloatScaleBlock>(this);
    }
}

internal struct MatrixTransformBlock : IRenderItem
{
    public Matrix Transform;

    public int GetIndex()
    {
        return Marshal.SizeOf<MatrixTransformBlock>(this);
    }

    public void Attach(ShaderParameters2 parameters)
    {
        Transform = parameters.GetViewMatrix();
    }
}

internal struct CameraProjectionBlock : IRenderItem
{
    public Matrix View;
    public Matrix Transform;
    public float NearPlane;
    public float FarPlane;
    /// <summary>
    /// Attach does not set Viewport.
    /// </summary>
    public Vector2 Viewport;

    public int GetIndex()
    {
        return Marshal.SizeOf<CameraProjectionBlock>(this);
    }

    public void Attach(ShaderParameters2 parameters)
    {
        // View takes the world matrix and Transform takes the view matrix.
        View = parameters.GetWorldMatrix();
        Transform = parameters.GetViewMatrix();
        // NearPlane and FarPlane are copied unchanged from TextureGrayscale and PointScale.
        NearPlane = parameters.TextureGrayscale;
        FarPlane = parameters.PointScale;
    }
}

internal struct EmissiveBlock : IRenderItem
{
    private CameraProjectionBlock Base;
    public Vector4 Color;
    public float Power;
    public float Bias;
    public float Padding;
    public float Falloff;

    public int GetIndex()
    {
        return Marshal.SizeOf<EmissiveBlock>(this);
    }

    public void Attach(ShaderParameters2 parameters)
    {
        Base.Attach(parameters);
        // The array form of the fog colour supplies the four components of Color.
        Color = new Vector4(parameters.GetFogColor().ToArray());
        Power = parameters.AlphaFactor;
        Bias = parameters.TextureFactor;
    }
}

internal struct ParticleAttributeBlock : IRenderItem
{
    private CameraProjectionBlock Base;
    public Vector4 Color;
    public float Power;
    public float Bias;
    public uint Flags;
    public float Lifetime;

    public int GetIndex()
    {
        return Marshal.SizeOf<ParticleAttributeBlock>(this);
    }

    public void Attach(ShaderParameters2 parameters)
    {
        Base.Attach(parameters);
        Color = new Vector4(parameters.GetFogColor().ToArray());
        Power = parameters.AlphaFactor;
        Bias = parameters.TextureFactor;
        // Flags is copied from ColorMask and Lifetime from LineScale, after the camera base and
        // the shared colour values.
        Flags = parameters.ColorMask;
        Lifetime = parameters.LineScale;
    }
}

internal struct ScaledTranslationBlock : IRenderItem
{
    public MaterialBlock Base;
    public float Power;
    public float Bias;
    private float Padding;
    private float Falloff;

    public void Attach(ShaderParameters2 parameters)
    {
        Base.Attach(parameters);
        Power = parameters.AlphaFactor;
        Bias = parameters.TextureFactor;
    }

    public int GetIndex()
    {
        return Marshal.SizeOf<ScaledTranslationBlock>(this);
    }
}

internal struct MaterialBlock : IRenderItem
{
    private CameraProjectionBlock Base;
    public Matrix Transform;
    public ColorTriplet Blend;
    public Color4 Diffuse;
    public Color4 Specular;

    public int GetIndex()
    {
        return Marshal.SizeOf<MaterialBlock>(this);
    }

    public void Attach(ShaderParameters2 parameters)
    {
        // The camera block is filled first, then the material values are set after it.
        Base.Attach(parameters);
        Transform = parameters.NormalMatrix;
        Blend = parameters.Material;
        Diffuse = parameters.BaseColor;
        Specular = parameters.EmissiveColor;
    }
}

internal struct WorldMatrixBlock : IRenderItem
{
    public Matrix World;

    public int GetIndex()
    {
        return Marshal.SizeOf<WorldMatrixBlock>(this);
    }

    public void Attach(ShaderParameters2 parameters)
    {
        World = parameters.GetViewMatrix();
    }
}
