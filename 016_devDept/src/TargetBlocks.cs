/*
 * Defines per-frame blocks that fill themselves from a FrameData and report their marshalled byte
 * size through GetIndex. Most of them replace the whole struct with a value the frame already
 * holds. GradientStopBlock and RadialFalloffBlock instead fill an embedded FrameBaseBlock and copy
 * selected frame fields.
 */
using System.Runtime.InteropServices;
using SharpDX;

internal struct GradientStopBlock : IRenderTarget
{
    public ShaderLightData Stop0;
    public ShaderLightData Stop1;
    public ShaderLightData Stop2;
    public ShaderLightData Stop3;
    public FrameBaseBlock Base;
    public Vector4 Tint;

    public int GetIndex()
    {
        return Marshal.SizeOf<GradientStopBlock>(this);
    }

    public void Attach(FrameData frame)
    {
        // Only indices 0 to 3 of frame.Entities are read, so entries after the fourth are not
        // carried into the block.
        Stop0 = frame.Entities[0];
        Stop1 = frame.Entities[1];
        Stop2 = frame.Entities[2];
        Stop3 = frame.Entities[3];
        // Base is a field, so it is filled in place; Tint is then taken from the frame background.
        Base.Attach(frame);
        Tint = frame.Background;
    }
}

internal struct SpriteLayoutData : IRenderTarget
{
    public Vector2 Origin;
    public Vector2 Size;
    public Vector4 Color0;
    public Vector4 Color1;
    public Vector4 Color2;
    public Vector4 Color3;
    public int Columns;
    public int Rows;
    public float Spacing;
    public float Padding;

    public int GetIndex()
    {
        return Marshal.SizeOf<SpriteLayoutData>(this);
    }

    public void Attach(FrameData frame)
    {
        // Assigning to this overwrites every field at once, so nothing from the earlier value
        // survives.
        this = frame.EdgePass;
    }
}

internal struct ViewportBlock : IRenderTarget
{
    public Matrix Matrix;
    public Vector2 Min;
    public Vector2 Max;

    public int GetIndex()
    {
        return Marshal.SizeOf<ViewportBlock>(this);
    }

    public void Attach(FrameData frame)
    {
        this = frame.OutlinePass;
    }
}

internal struct Vector4Palette : IRenderTarget
{
    public Vector4 Slot0;
    public Vector4 Slot1;
    public Vector4 Slot2;
    public Vector4 Slot3;
    public Vector4 Slot4;
    public Vector4 Slot5;
    public Vector4 Slot6;
    public Vector4 Slot7;
    public Vector4 Slot8;
    public Vector4 Slot9;

    public int GetIndex()
    {
        return Marshal.SizeOf<Vector4Palette>(this);
    }

    public void Attach(FrameData frame)
    {
        this = frame.SilhoPass;
    }
}

internal struct PassthroughBlock : IRenderTarget
{
    public int GetIndex()
    {
        return Marshal.SizeOf<PassthroughBlock>(this);
    }

    public void Attach(FrameData frame)
    {
        // The struct has no fields, so Attach only takes the frame's ShadowPass value.
        this = frame.ShadowPass;
    }
}

internal struct ShadowTransformData : IRenderTarget
{
    public Matrix WorldMatrix;
    public Matrix LightMatrix;
    public Vector2 Origin;
    public float Scale;
    public float Spacing;
    public Vector2 TexelSize;
    public Vector2 Position;
    public Vector2 Extent;
    public float Padding;
    public float Falloff;

    public int GetIndex()
    {
        return Marshal.SizeOf<ShadowTransformData>(this);
    }

    public void Attach(FrameData frame)
    {
        this = frame.ReflectionPass;
    }
}

internal struct RadialFalloffBlock : IRenderTarget
{
    private FrameBaseBlock Base;
    public float Opacity;
    public float Padding;
    public float Bias;
    public float Offset;

    public int GetIndex()
    {
        return Marshal.SizeOf<RadialFalloffBlock>(this);
    }

    public void Attach(FrameData frame)
    {
        // Beyond the base, only Opacity is set; Padding, Bias and Offset keep their existing
        // values.
        Base.Attach(frame);
        Opacity = frame.Opacity;
    }
}
