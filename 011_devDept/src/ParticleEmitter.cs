/*
 * Plain data records with public fields and no behaviour of their own. Several of them hold a
 * private handle or key that is reachable only through the get/set pair their accessor interface
 * requires. No method here checks or transforms a value: each getter returns what is stored and
 * each setter overwrites it. Any default therefore stays until a caller sets it: null for
 * references and arrays, zero for numbers. The two structs are copied by value, so a change made
 * through a copy does not reach the original.
 */
using System;
using System.Drawing;

/// <summary>
/// GetKey returns whatever SetKey last stored, or null if SetKey was never called, since the key
/// field starts at its default.
/// </summary>
internal sealed class ParticleEmitter : ICurveKeyAccessor {
    private ChannelData key;
    public double Scale;
    public Vector2d Origin;
    public Vector2d Target;
    public Vector33 Offset;
    public double Duration;
    public double Delay;
    public double Opacity;
    public double Rotation;
    public double Speed;
    public string Label;
    public ushort Flags;
    public ushort Layer;
    public ushort Priority;
    public char Key;
    public char Code;
    public char Tag;
    public string Name;
    public ushort Index;
    public char Mode;
    public char Shape;
    public Frame2 Start;
    public Frame2 End;
    public ushort Count;
    public char Symbol;
    public Frame2 Anchor;
    public ushort Stride;
    public char Variant;
    public string Caption;

    public ChannelData GetKey() {
        return key;
    }

    public void SetKey(ChannelData value) {
        key = value;
    }
}

/// <summary>
/// Vertices and Normals start null, and nothing here ties their lengths together or to Revision.
/// </summary>
internal sealed class MeshBatch : ISurfaceKeyAccessor {
    private ChunkData handle;
    public uint Revision;
    public Frame2[] Vertices;
    public Frame2 Pivot;
    public Frame2[] Normals;

    public ChunkData GetHandle() {
        return handle;
    }

    public void SetHandle(ChunkData value) {
        handle = value;
    }
}

internal sealed class SceneLayer : TaggedSpan {
    public Frame2 Origin;
    public Vector33 Position;
    public double Width;
    public double Angle;
    public double Height;
    public string Title;
    public ushort Columns;
    public ushort Rows;
    public ushort Depth;
    public double Weight;
    public uint Color;
    public char Kind;
    public char Style;
    public ushort Level;
    public char Slot;
    public double Bias;
    public double Spacing;
    public char Phase;
    public uint SampleCount;
    public double[] Samples;
    public char Channel;
    public char Sign;
    /// <summary>
    /// Front and Back are created at construction, so unlike the other reference fields they are
    /// never null on a fresh instance.
    /// </summary>
    public TextStyle2 Front = new TextStyle2();
    public TextStyle2 Back = new TextStyle2();
}

/// <summary>
/// As a struct, a ColorKey is copied on assignment, when passed by value and when returned from a
/// property. Calling SetHandle on such a copy changes only the copy, so callers must call it on the
/// stored variable or array element itself.
/// </summary>
internal struct ColorKey : ISurfaceKeyAccessor {
    private ChunkData handle;
    public char Red;
    public char Green;
    public ushort Alpha;
    public string Text;
    public ushort Weight;
    public double Time;
    public ushort Frame;
    public Frame2[] Links;
    public Frame2 Anchor;

    /// <summary>
    /// Marking the getter readonly lets it run on a readonly field or an in parameter without the
    /// compiler first making a defensive copy.
    /// </summary>
    public readonly ChunkData GetHandle() {
        return handle;
    }

    public void SetHandle(ChunkData value) {
        handle = value;
    }
}

internal sealed class TextureSlot : ISurfaceKeyAccessor {
    private ChunkData handle;
    public string Text;
    public ushort Width;
    public ushort Height;
    public uint Size;
    public Frame2[] Pixels;

    public ChunkData GetHandle() {
        return handle;
    }

    public void SetHandle(ChunkData value) {
        handle = value;
    }
}

/// <summary>
/// Sequential layout keeps the fields in their declared order when an instance is marshaled to
/// unmanaged memory, so reordering or inserting fields changes that layout.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class ShaderBundle {
    public NativeHeader Header;
    public uint EntryCount;
    public RangeBounds2[] Entries;
    public LinkHolder Body;
}

internal sealed class RenderStateRecord : ISurfaceKeyAccessor {
    private ChunkData handle;
    public uint Blend;
    public uint DepthMode;
    public uint CullMode;
    public uint FillMode;
    public uint StencilRef;
    public uint SampleMask;
    public uint Flags;

    public ChunkData GetHandle() {
        return handle;
    }

    public void SetHandle(ChunkData value) {
        handle = value;
    }
}

/// <summary>
/// Offset and Length are plain values. Nothing here checks them against the size of Chunks, so any
/// range check falls to the code that reads them.
/// </summary>
internal sealed class ChunkHashTable {
    public UlongPair[] Chunks;
    public uint Offset;
    public uint Length;
}

internal sealed class SoundProfile : ISurfaceKeyAccessor {
    private ChunkData handle;
    public string PageSetupName;
    public string PlotConfigName;
    public string PaperSize;
    public ushort PlotLayoutFlags;
    public Frame2 PlotView;
    public string PlotViewName;
    public double LeftMargin;
    public double BottomMargin;
    public double RightMargin;
    public double TopMargin;
    public double PaperWidth;
    public double PaperHeight;
    public Vector2d PlotOrigin;
    public Vector2d WindowLowerLeft;
    public Vector2d WindowUpperRight;
    public ushort PaperUnits;
    public ushort PlotRotation;
    public ushort PlotType;
    public double ScaleNumerator;
    public double ScaleDenominator;
    public string StyleSheet;
    public ushort StandardScaleType;
    public double ScaleFactor;
    public Vector2d PaperImageOrigin;
    public ushort ShadePlotMode;
    public ushort ShadePlotResolution;
    public ushort ShadePlotDpi;
    public Frame2 ShadePlot;

    public ChunkData GetHandle() {
        return handle;
    }

    public void SetHandle(ChunkData value) {
        handle = value;
    }
}

internal sealed class SymbolBlock {
    public SymbolEntry Body;
    public uint Size;
    public uint Offset;
    public string Text;
    /// <summary>
    /// Header is created at construction while Body starts null, so code reading Body must allow
    /// for it never having been set.
    /// </summary>
    public NativeHeader Header = new NativeHeader();
}

/// <summary>
/// The same copy rule as for ColorKey applies: SetHandle on a copied ItemReference leaves the
/// original's handle unchanged.
/// </summary>
internal struct ItemReference : ISurfaceKeyAccessor {
    private ChunkData handle;
    public ushort Id;

    public readonly ChunkData GetHandle() {
        return handle;
    }

    public void SetHandle(ChunkData value) {
        handle = value;
    }
}

internal sealed class LightSource : MarkerBase {
    public double Red;
    public double Green;
    public double Blue;
    public Point2D3 Shape;
    public Vector33 Position;
    public Vector33 Direction;
    public double Range;
    public double InnerAngle;
    public double OuterAngle;
    public double Intensity;
    public char Mode;
    public char Kind;
    public char Falloff;
    public char Layer;
    public double ShadowBias;
    public double ShadowRange;
    public char Shadow;
    public char Decay;
    public Vector33 Up;
    public Vector33 Right;
    public Vector33 Forward;
    public double Cookie;
    public ushort Priority;
    public char Flags;
    public Frame2 Origin;
    public Frame2 Target;
    public Frame2 Axis;
    public Frame2 Tangent;
    public Frame2 Bitangent;
    public Frame2 Normal;
    public ushort Index;
    public char Group;
    public char Layer2;
    /// <summary>
    /// Settings is created at construction, so it is never null on a fresh LightSource, while the
    /// Frame2 and Point2D3 fields keep their defaults until assigned.
    /// </summary>
    public TextStyle2 Settings = new TextStyle2();
}
