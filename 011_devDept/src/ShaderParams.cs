/*
 * Holds material, shader, table, offset, keyframe, motion and reference data as plain public
 * fields with no validation or behaviour. Each accessor class keeps one private ChannelData or
 * ChunkData and exposes it only through a get/set pair, which is how the ICurveKeyAccessor and
 * ISurfaceKeyAccessor contracts are met. Setters store the value as given and getters return it
 * unchanged. Before any setter call, the private field holds its default value.
 */
using System;

internal sealed class MaterialDesc : ICurveKeyAccessor
{
    /// <summary>
    /// Reachable only through GetKey and SetKey, which make up this class's whole ICurveKeyAccessor
    /// surface.
    /// </summary>
    private ChannelData key;
    public char Channel;
    public string TextureName;
    public Vector33 AmbientColor;
    public Vector33 DiffuseColor;
    public Point2D3 Lighting;
    public double Shininess;
    public char Mode;
    public char Flags;
    public string ShaderName;
    public double Opacity;
    public double Glossiness;
    public Vector33 EmissiveColor;
    public double Reflectivity;
    public ushort WrapU;
    public ushort WrapV;
    public double OffsetU;
    public double OffsetV;
    public char FilterMode;
    public char BlendMode;
    public char CullMode;
    public Point2D3 TextureScale;
    public Frame2 SpecularColor;
    public Frame2 TextureFrame;

    public ChannelData GetKey()
    {
        return key;
    }

    public void SetKey(ChannelData value)
    {
        key = value;
    }
}

/// <summary>
/// Unlike the other classes here, several block fields are created by initialisers, so each
/// instance gets its own Marker2, RangeBlock and TextStyle2 objects instead of sharing them.
/// </summary>
internal sealed class ShaderParams : ISurfaceKeyAccessor
{
    private ChunkData handle;
    public string VertexShader;
    public string PixelShader;
    public double Exposure;
    public double Gamma;
    public double Contrast;
    public double Brightness;
    public double Saturation;
    public double Threshold;
    public double BlurRadius;
    public char ShadingMode;
    public double LineWidth;
    public ushort SampleCount;
    public double FogStart;
    public double FogEnd;
    public double FogDensity;
    public uint BufferSize;
    public uint Stride;
    public uint Offset;
    public string TechniqueName;
    public ushort PassCount;
    public char DepthMode;
    public ushort StencilReference;
    public double AlphaCutoff;
    public string DefineList;
    public char PrecisionMode;
    /// <summary>
    /// No code ties LinkCount to Links.Length; whoever fills one must keep the other consistent.
    /// </summary>
    public ushort LinkCount;
    public LinkRecord3[] Links;
    public ushort TextureSlot;
    public double BiasFactor;
    public char OutputMode;
    public ushort TargetWidth;
    public ushort TargetHeight;
    /// <summary>
    /// Initialisers run before any constructor body, so these fields are already set when an object
    /// initialiser assigns other members.
    /// </summary>
    public Marker2 AmbientLight = new Marker2();
    public Marker2 DiffuseLight = new Marker2();
    public RangeBlock FogRange = new RangeBlock();
    public Marker2 SpecularLight = new Marker2();
    public RangeBlock DepthRange = new RangeBlock();
    public RangeBlock AlphaRange = new RangeBlock();
    public RangeBlock ColorRange = new RangeBlock();
    public RangeBlock NormalRange = new RangeBlock();
    public RangeBlock ClipRange = new RangeBlock();
    public TextStyle2 CameraOffset = new TextStyle2();
    public RangeBlock ShadowRange = new RangeBlock();

    public ChunkData GetHandle()
    {
        return handle;
    }

    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}

/// <summary>
/// EntryCount is stored separately from the Entries array, and nothing here checks that they agree.
/// </summary>
internal sealed class EntryTable : ISurfaceKeyAccessor
{
    private ChunkData handle;
    public HeaderBlock2 Header;
    public uint EntryCount;
    public uint FirstEntry;
    public uint EntrySize;
    public uint Flags;
    public Frame2[] Entries;

    public ChunkData GetHandle()
    {
        return handle;
    }

    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}

internal sealed class OffsetData : ICurveKeyAccessor
{
    private ChannelData key;
    public Vector33 Origin;
    public double OffsetX;
    public double OffsetY;
    public Vector33 Direction;
    public double ScaleX;
    public double ScaleY;

    public ChannelData GetKey()
    {
        return key;
    }

    public void SetKey(ChannelData value)
    {
        key = value;
    }
}

/// <summary>
/// The class has only data fields, and every field starts at its default, so Label and Direction
/// hold defaults until assigned.
/// </summary>
internal sealed class Keyframe : IRecord
{
    public ushort ChannelIndex;
    public ushort FrameIndex;
    public double Time;
    public double Value;
    public double InTangent;
    public double OutTangent;
    public Vector33 Direction;
    /// <summary>
    /// LabelLength is kept apart from the Label array and is not derived from it; both must be set
    /// together.
    /// </summary>
    public uint LabelLength;
    public char[] Label;
    public ushort EaseIn;
    public ushort EaseOut;
}

internal sealed class MotionData : ICurveKeyAccessor
{
    private ChannelData key;
    public Vector33 Position;
    public Vector33 Rotation;
    public Vector33 Direction;
    public double Speed;
    public double ScaleX;
    public double ScaleY;

    public ChannelData GetKey()
    {
        return key;
    }

    public void SetKey(ChannelData value)
    {
        key = value;
    }
}

/// <summary>
/// Follows the same private-field-with-accessor pattern but implements no interface, so it is used
/// only through its concrete type.
/// </summary>
internal sealed class ReferenceHolder
{
    private ChannelData target;
    public char Tag;
    public Vector33 Anchor;

    public ChannelData GetTarget()
    {
        return target;
    }

    public void SetTarget(ChannelData value)
    {
        target = value;
    }
}
