/// <summary>
/// Holds a set of metadata values (glyph info, width, height, offset, mask flag, amounts, state,
/// colour space) together with a base byte list and a chain of IEncryptor transforms that decode
/// it. The constructor checks once whether every transform is ready. If so, it wraps a
/// PayloadBuilder's BuildPayload in a Lazy, so the decode chain runs on the first TryGetBytes call
/// and its result is reused afterwards. If any transform is not ready, TryGetBytes always reports
/// failure. GetBytes returns the untransformed base bytes, not the decoded payload.
/// </summary>
internal sealed class DeferredPayload : IInfoReader
{
	/// <summary>
	/// Null when a transform was not ready at construction; otherwise the payload is decoded on
	/// first access of Value. A Lazy created with only a factory uses ExecutionAndPublication mode,
	/// so under concurrent access the chain runs at most once and its result, or its exception, is
	/// cached.
	/// </summary>
	private readonly System.Lazy<System.Collections.Generic.IReadOnlyList<byte>> payload;

	private readonly PdfRectangle glyphInfo;

	private readonly int width;

	private readonly int height;

	private readonly System.Nullable<ColorSpaceKind> colorSpaceKind;

	private readonly int offset;

	private readonly bool isMask;

	private readonly System.Collections.Generic.IReadOnlyList<decimal> amounts;

	/// <summary>
	/// Nothing else assigns this field, so IsComplete always returns true.
	/// </summary>
	private readonly bool isComplete = true;

	private readonly LicenseState state;

	private readonly bool isValid;

	private readonly System.Collections.Generic.IReadOnlyList<byte> bytes;

	private readonly ColorSpace colorSpace;

	internal DeferredPayload(PdfRectangle glyphInfo, int width, int height, int offset, bool isMask, LicenseState state, bool isValid, System.Nullable<ColorSpaceKind> colorSpaceKind, System.Collections.Generic.IReadOnlyList<decimal> amounts, System.Collections.Generic.IReadOnlyList<byte> baseBytes, System.Collections.Generic.IReadOnlyList<IEncryptor> transforms, PdfDictionary context, ColorSpace colorSpace)
	{
		// The builder keeps the decode inputs alive inside the Lazy's delegate; of those inputs,
		// the instance fields keep only the base bytes.
		PayloadBuilder builder = new PayloadBuilder();
		builder.BaseBytes = baseBytes;
		builder.Transforms = transforms;
		builder.Context = context;
		this.glyphInfo = glyphInfo;
		this.width = width;
		this.height = height;
		this.colorSpaceKind = colorSpaceKind;
		this.amounts = amounts;
		this.offset = offset;
		this.isMask = isMask;
		this.state = state;
		this.isValid = isValid;
		this.bytes = builder.BaseBytes;
		this.colorSpace = colorSpace;
		bool allReady = true;
		// Readiness is sampled only here, so a transform that becomes ready later does not enable
		// decoding for this instance. An empty transform list counts as ready, and a null list
		// throws NullReferenceException in the foreach.
		foreach (IEncryptor transform in builder.Transforms)
		{
			if (!transform.IsReady())
			{
				allReady = false;
				break;
			}
		}

		payload = allReady ? new System.Lazy<System.Collections.Generic.IReadOnlyList<byte>>(builder.BuildPayload) : null;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public PdfRectangle GetGlyphInfo()
	{
		return glyphInfo;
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
	public System.Nullable<ColorSpaceKind> GetExpiry()
	{
		return colorSpaceKind;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOffset()
	{
		return offset;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsMask()
	{
		return isMask;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public System.Collections.Generic.IReadOnlyList<decimal> GetAmounts()
	{
		return amounts;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsComplete()
	{
		return isComplete;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public LicenseState GetState()
	{
		return state;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsValid()
	{
		return isValid;
	}

	/// <summary>
	/// Returns the base bytes as given, before any transform; use TryGetBytes for the decoded
	/// result.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public System.Collections.Generic.IReadOnlyList<byte> GetBytes()
	{
		return bytes;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public ColorSpace GetColorSpace()
	{
		return colorSpace;
	}

	public bool TryGetBytes(out System.Collections.Generic.IReadOnlyList<byte> result)
	{
		// result is null whenever false is returned.
		result = null;
		if (payload == null)
		{
			return false;
		}

		result = payload.Value;
		return true;
	}

	public bool TryGetBuffer(out byte[] buffer)
	{
		return ArrayConverter.TryConvert(this, out buffer);
	}

	public override string ToString()
	{
		return string.Format(StringTable.Get(-908864373), GetGlyphInfo().GetNumber(), GetGlyphInfo().GetGeneration());
	}

	private sealed class PayloadBuilder
	{
		public System.Collections.Generic.IReadOnlyList<byte> BaseBytes;

		public System.Collections.Generic.IReadOnlyList<IEncryptor> Transforms;

		public PdfDictionary Context;

		public PayloadBuilder()
        {
        }

		internal System.Collections.Generic.IReadOnlyList<byte> BuildPayload()
		{
			// ToArray copies BaseBytes into a new array, so transforms that write into data leave
			// the caller's base list untouched.
			byte[] data = System.Linq.Enumerable.ToArray(BaseBytes);
			int index;
			// Each transform receives the previous one's output plus its own position. With two
			// transforms, data becomes T1.Decode(T0.Decode(copy, Context, 0), Context, 1); with
			// none, the copy is returned as is.
			for (index = 0; index < Transforms.Count; index++)
			{
				data = Transforms[index].Decode(data, Context, index);
			}

			return data;
		}
	}
}
