/*
 * Numbers the resource dimensions from Unknown = 0 up to Texture3D = 4, in the order declared.
 */
using System;

internal enum ResourceDimension
{
	Unknown,
	Buffer,
	Texture1D,
	Texture2D,
	Texture3D
}
