/*
 * Holds a fixed set of values that the constructor supplies once and stores in readonly fields,
 * and exposes each value through a getter. Most getters return the stored field as it is.
 * TryGetBytes reads the lazily produced byte list only when one was supplied. TryGetArray hands
 * the whole object to ImageDecoder.TryDecodeImage. The descriptor is the only argument checked for
 * null, so Descriptor and ToString can rely on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

internal sealed class PackedData : IResourceSource
{
    private readonly RotatedRectangle shaderResource;
    private readonly int width;
    private readonly int height;
    private readonly int mipLevels;
    private readonly bool isCompressed;
    private readonly SamplerState samplerState;
    private readonly bool isReady;
    private readonly IReadOnlyList<decimal> decimals;
    private readonly bool isEnabled;
    private readonly bool isVisible;
    private readonly PropertyMap descriptor;
    private readonly IReadOnlyList<byte> bytes;
    private readonly BindingResult view;
    /// <summary>
    /// This field may be null, and TryGetBytes treats null as having no lazy byte source.
    /// </summary>
    [AllowNullAttribute]
    private readonly Lazy<IReadOnlyList<byte>> lazyBytes;

    internal PackedData(
        RotatedRectangle shaderResource,
        int width,
        int height,
        int mipLevels,
        bool isCompressed,
        bool isReady,
        SamplerState samplerState,
        bool isEnabled,
        IReadOnlyList<decimal> decimals,
        PropertyMap descriptor,
        IReadOnlyList<byte> bytes,
        Lazy<IReadOnlyList<byte>> lazyBytes,
        BindingResult view)
    {
        this.shaderResource = shaderResource;
        this.width = width;
        this.height = height;
        this.mipLevels = mipLevels;
        this.isCompressed = isCompressed;
        this.isReady = isReady;
        this.samplerState = samplerState;
        this.isEnabled = isEnabled;
        this.decimals = decimals;
        // A null descriptor throws here, before the remaining fields are assigned, so no instance
        // is ever created without a descriptor.
        this.descriptor = descriptor ?? throw new ArgumentNullException(StringTable.lha(873984857));
        this.bytes = bytes;
        this.view = view;
        this.lazyBytes = lazyBytes;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public RotatedRectangle GetShaderResource()
    {
        return shaderResource;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetWidth()
    {
        return width;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetHeight()
    {
        return height;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetMipLevels()
    {
        return mipLevels;
    }

    public bool IsCompressed()
    {
        return isCompressed;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public SamplerState GetSamplerState()
    {
        return samplerState;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsReady()
    {
        return isReady;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public IReadOnlyList<decimal> GetDecimals()
    {
        return decimals;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsEnabled()
    {
        return isEnabled;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsVisible()
    {
        return isVisible;
    }

    [NonLocalized]
    public PropertyMap Descriptor => descriptor;

    [System.Runtime.CompilerServices.SpecialName]
    public IReadOnlyList<byte> GetBytes()
    {
        return bytes;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public BindingResult GetView()
    {
        return view;
    }

    public bool TryGetBytes(out IReadOnlyList<byte> result)
    {
        // Setting result to null first means the out parameter is defined when the method returns
        // false.
        result = null;
        if (lazyBytes == null)
        {
            return false;
        }

        // Reading Value runs the factory only on first access, and later calls reuse the list it
        // produced.
        result = lazyBytes.Value;
        return true;
    }

    /// <summary>
    /// Both the success flag and the array come from ImageDecoder, which receives this object
    /// itself rather than any single field.
    /// </summary>
    public bool TryGetArray(out byte[] data)
    {
        return ImageDecoder.TryDecodeImage(this, out data);
    }

    /// <summary>
    /// The format string comes from StringTable and receives the shader resource's Width, its
    /// Height and then the descriptor. GetShaderResource is called once for each dimension.
    /// </summary>
    public override string ToString()
    {
        return string.Format(
            StringTable.lha(873984836),
            GetShaderResource().Width(),
            GetShaderResource().Height(),
            Descriptor
        );
    }
}
