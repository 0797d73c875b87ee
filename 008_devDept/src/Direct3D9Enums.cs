using System;

/// <summary>
/// Pixel, depth and index formats of surfaces, textures and buffers (the native format codes).
/// Enabled and Disabled are the 16-bit and 32-bit index formats an index buffer is made with.
/// </summary>
internal enum Brush2
{
	Unknown = 0,
	X8R8G8B8 = 22,
	D24X8 = 77,
	Enabled = 101,
	Disabled = 102,
}

/// <summary>
/// Multisampling of a render target or back buffer; None is a single sample per pixel.
/// </summary>
internal enum Pen2
{
	None = 0,
}

/// <summary>
/// Swap behaviour of a back buffer, in the native codes.
/// </summary>
internal enum MultisampleType
{
	NonMaskable = 1,
}

/// <summary>
/// Usage flags of a resource, passed to native code as an int.
/// </summary>
[Flags]
internal enum BufferLayout
{
}

/// <summary>
/// Memory pool a resource lives in; in the managed pool the runtime keeps a copy and restores
/// the resource after a device loss.
/// </summary>
internal enum ExtraData
{
	Managed = 1,
}

/// <summary>
/// Kind of a resource (surface, texture, buffer ...), as native code reports it.
/// </summary>
internal enum ResourceType
{
}

/// <summary>
/// Filtering used when an image is loaded or its levels are made; Default lets native code pick.
/// </summary>
internal enum ImageFormat2
{
	Default = -1,
	None = 1,
}

/// <summary>
/// Kind of device: Hardware is rasterized by the graphics card.
/// </summary>
internal enum ContextHandle2
{
	Hardware = 1,
}

[Flags]
internal enum PresentOptions
{
	None = 0,
}

internal enum PresentIntervalMode
{
	Immediate = unchecked((int)0x80000000),
}

/// <summary>
/// Flags for locking or mapping a resource; ReadOnly makes the returned view not writable.
/// </summary>
[Flags]
internal enum BufferFlags
{
	ReadOnly = 0x10,
}
