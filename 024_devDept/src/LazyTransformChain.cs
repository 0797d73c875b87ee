/*
 * Holds resource data and metadata and produces transformed bytes on demand by running the raw
 * bytes through a list of IDataTransform steps. The constructor decides once whether
 * transformation is possible: a Lazy is created only if every step reports IsComplete. Otherwise
 * TryGetBytes always returns false. When a result is available it is computed on first access and
 * then cached by Lazy, so later calls return the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
internal sealed class LazyTransformChain : IResourceSource
{
	private readonly Lazy<IReadOnlyList<byte>> transformedBytes;
	private readonly RotatedRectangle shaderResource;
	private readonly int width;
	private readonly int height;
	private readonly int mipLevels;
	private readonly bool ready;
	private readonly IReadOnlyList<decimal> decimals;
	private readonly PropertyMap context;
	private readonly SamplerState sampler;
	private readonly bool enabled;
	private readonly IReadOnlyList<byte> bytes;
	private readonly BindingResult view;
	/// <summary>
	/// Set to true and never assigned anywhere else, so IsVisible always returns true.
	/// </summary>
	private readonly bool visible = true;
	internal LazyTransformChain(RotatedRectangle shaderResource, int width, int height, int mipLevels, bool ready, SamplerState sampler, bool enabled, IReadOnlyList<decimal> decimals, IReadOnlyList<byte> bytes, IReadOnlyList<IDataTransform> steps, PropertyMap context, BindingResult view)
	{
		this.shaderResource = shaderResource;
		this.width = width;
		this.height = height;
		this.decimals = decimals;
		this.mipLevels = mipLevels;
		this.ready = ready;
		this.sampler = sampler;
		this.enabled = enabled;
		this.context = context;
		this.bytes = bytes;
		this.view = view;
		// A single incomplete step disables transformation entirely. An empty step list counts as
		// complete and yields a plain copy of bytes.
		bool flag = true;
		foreach (IDataTransform item in steps)
		{
			if (!item.IsComplete())
			{
				flag = false;
				break;
			}
		}
		transformedBytes = ((!flag) ? null : new Lazy<IReadOnlyList<byte>>(() =>
		{
			byte[] result = bytes.ToArray();
			for (int i = 0; i < steps.Count; i++)
			{
				// Steps run in list order. Each receives the previous step's output, the shared
				// context and its own position, so step 0 works on a copy of the original bytes.
				result = steps[i].Transform(result, context, i);
			}
			return result;
		}));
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
	[System.Runtime.CompilerServices.SpecialName]
	public bool IsReady()
	{
		return ready;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public IReadOnlyList<decimal> GetDecimals()
	{
		return decimals;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public bool IsVisible()
	{
		return visible;
	}
	[NonLocalized]
	public PropertyMap Context => context;
	[System.Runtime.CompilerServices.SpecialName]
	public SamplerState GetSamplerState()
	{
		return sampler;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public bool IsEnabled()
	{
		return enabled;
	}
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
		result = null;
		if (transformedBytes == null)
		{
			return false;
		}
		result = transformedBytes.Value;
		return true;
	}
	public bool TryGetArray(out byte[] result)
	{
		// Decoding is left to ImageDecoder, which receives this whole object.
		return ImageDecoder.TryDecodeImage(this, out result);
	}
	public override string ToString()
	{
		return String.Format(StringTable.lha(873908136), GetShaderResource().Width(), GetShaderResource().Height());
	}
}
