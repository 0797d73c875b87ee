/*
 * Describes a resource through getters for its size, mip levels, flags, sampler state and view,
 * and gives its contents as bytes, an array or decimals.
 */
using System.Collections.Generic;

internal interface IResourceSource
{
	RotatedRectangle GetShaderResource();

	int GetWidth();

	int GetHeight();

	int GetMipLevels();

	IReadOnlyList<byte> GetBytes();

	SamplerState GetSamplerState();

	bool IsReady();

	IReadOnlyList<decimal> GetDecimals();

	bool IsEnabled();

	bool IsVisible();

	BindingResult GetView();

	/// <summary>
	/// Follows the Try pattern: the bool result tells whether the out value can be used.
	/// </summary>
	bool TryGetBytes(out IReadOnlyList<byte> bytes);

	bool TryGetArray(out byte[] array);
}
