/*
 * Defines a mesh record class with per-instance transform and a surface entry struct that exposes
 * its private ChunkData handle through ISurfaceKeyAccessor. Because SurfaceEntry is a value type,
 * SetHandle changes only the copy it is called on.
 */
using System;

internal sealed class MeshRecord
{
    /// <summary>
    /// VertexCount is independent of Vertices.Length; nothing here keeps them equal.
    /// </summary>
    public uint VertexCount;
    public EntityRecord[] Vertices;
    public ushort MaterialIndex;
    public double BoundsRadius;
    public Vector33 BoundsCenter;
    public double Scale;
    public double PivotX;
    public double PivotY;
    public ushort LayerIndex;
    public ushort GroupIndex;
    public ushort SortOrder;
    public ushort LodLevel;
    public char ShadingMode;
    public char CullMode;
    public Vector33 Normal;
    public Vector33 Tangent;
    public Vector33 Bitangent;
    public char FillMode;
    public ushort FirstIndex;
    public ushort IndexCount;
    /// <summary>
    /// Created per instance, so two MeshRecord objects never share one Transform unless one is
    /// reassigned.
    /// </summary>
    public TransformMatrix Transform = new TransformMatrix();
}

/// <summary>
/// Assigning the struct copies the handle, and casting it to ISurfaceKeyAccessor boxes a copy, so
/// SetHandle through that interface leaves the original variable unchanged.
/// </summary>
internal struct SurfaceEntry : ISurfaceKeyAccessor
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Offset;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Length;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Flags;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Checksum;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ushort Kind;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Index;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint ParentIndex;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Name;

    /// <summary>
    /// The readonly modifier promises no mutation, so calling it on a readonly field or an in
    /// parameter needs no defensive copy.
    /// </summary>
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    /// <summary>
    /// This mutates the struct, so calling it on a readonly field acts on a hidden copy and the
    /// stored handle stays as it was.
    /// </summary>
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}

