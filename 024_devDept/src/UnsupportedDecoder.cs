/*
 * An IDataTransform whose Transform always throws NotSupportedException. IsComplete returns a
 * field that is never assigned, so it reports false.
 */
using System;
using System.Collections.Generic;

/// <inheritdoc/>
internal sealed class UnsupportedDecoder : IDataTransform
{
    private readonly bool complete;

    public UnsupportedDecoder()
    {
    }

    public bool IsComplete()
    {
        return complete;
    }

    /// <inheritdoc/>  
    public byte[] Transform(IReadOnlyList<byte> vertexBytes, PropertyMap modalStyle, int bytes)
    {
        throw new NotSupportedException("Vulkan does not support indices transformation for this primitive");
    }
}
