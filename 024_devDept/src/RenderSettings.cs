/*
 * Holds immutable rendering settings built through the nested Builder. The builder starts from
 * defaults and changes through setters, and Build copies every field into a new RenderSettings, so
 * later builder changes do not reach settings already built. BuildSpec turns some of those values
 * into a FormatSpec. FlagPairLayout wraps another command sink and adds two flag floats taken from
 * a BlockReader.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class RenderSettings
{
	private readonly InternedString key;

	private readonly string title;

	private readonly RenderMode mode;

	private readonly decimal spacing;

	private readonly NodeFlags flags;

	private readonly RotatedRectangle unit;

	private readonly decimal offset;

	private readonly decimal width;

	private readonly decimal height;

	private readonly decimal depth;

	private readonly decimal margin;

	private readonly decimal padding;

	private readonly decimal scale;

	private readonly decimal radius;

	private readonly decimal tolerance;

	private readonly decimal limit;

	private readonly decimal threshold;

	private readonly TypeReference provider;

	private readonly string providerName;

	public RenderSettings(Builder builder)
	{
		// Reads every value from the builder once and keeps no reference to the builder itself.
		this.key = builder.GetKey();
		this.title = builder.GetTitle();
		this.mode = builder.GetMode();
		this.spacing = builder.GetSpacing();
		this.flags = builder.GetFlags();
		this.unit = builder.GetUnit();
		this.offset = builder.GetOffset();
		this.width = builder.GetWidth();
		this.height = builder.GetHeight();
		this.depth = builder.GetDepth();
		this.margin = builder.GetMargin();
		this.padding = builder.GetPadding();
		this.scale = builder.GetScale();
		this.radius = builder.GetRadius();
		this.tolerance = builder.GetTolerance();
		this.limit = builder.GetLimit();
		this.threshold = builder.GetThreshold();
		this.provider = builder.Provider;
		this.providerName = builder.ProviderName;
	}

	public InternedString GetKey()
	{
		return this.key;
	}

	public string GetTitle()
	{
		return this.title;
	}

	public RenderMode GetMode()
	{
		return this.mode;
	}

	public decimal GetSpacing()
	{
		return this.spacing;
	}

	public NodeFlags GetFlags()
	{
		return this.flags;
	}

	public RotatedRectangle GetUnit()
	{
		return this.unit;
	}

	public decimal GetOffset()
	{
		return this.offset;
	}

	public decimal GetWidth()
	{
		return this.width;
	}

	public decimal GetHeight()
	{
		return this.height;
	}

	public decimal GetDepth()
	{
		return this.depth;
	}

	public decimal GetMargin()
	{
		return this.margin;
	}

	public decimal GetPadding()
	{
		return this.padding;
	}

	public decimal GetScale()
	{
		return this.scale;
	}

	public decimal GetRadius()
	{
		return this.radius;
	}

	public decimal GetTolerance()
	{
		return this.tolerance;
	}

	public decimal GetLimit()
	{
		return this.limit;
	}

	public decimal GetThreshold()
	{
		return this.threshold;
	}

	[AllowNull]
	public TypeReference Provider
	{
		get
		{
			return this.provider;
		}
	}

	[AllowNull]
	public string ProviderName
	{
		get
		{
			return this.providerName;
		}
	}

	internal FormatSpec BuildSpec(string name)
	{
		// A null name falls back to the key converted to a string, or to an empty string when the
		// key is also null.
		var specName = name;
		if (name == null)
		{
			InternedString key = this.GetKey();
			specName = ((key != null) ? (string)key : string.Empty);
		}
		// Spacing above 500 gives true, spacing truncated to int is passed next, and the last
		// argument is true when IncludeBackup is set or offset is non-zero. The default spacing of
		// 400 gives false and 400; a spacing of 750.9 gives true and 750. Spacing outside the int
		// range throws OverflowException in the cast.
		return new FormatSpec(specName, this.GetSpacing() > 500m, (int)this.GetSpacing(), ((this.GetFlags() & NodeFlags.IncludeBackup) == NodeFlags.IncludeBackup) || this.GetOffset() != 0m);
	}

	/// <summary>
	/// Mutable builder. The constructor requires key and flags, and everything else keeps the
	/// defaults below until it is set.
	/// </summary>
	public sealed class Builder
	{
		private InternedString key;

		private string title;

		/// <summary>
		/// Defaults are mode Default, spacing 400 and zero for every other decimal. Title, unit,
		/// provider and provider name keep their type's default.
		/// </summary>
		private RenderMode mode = RenderMode.Default;

		private decimal spacing = 400m;

		private NodeFlags flags;

		private RotatedRectangle unit;

		private decimal offset = decimal.Zero;

		private decimal width = decimal.Zero;

		private decimal height = decimal.Zero;

		private decimal depth = decimal.Zero;

		private decimal margin = decimal.Zero;

		private decimal padding = decimal.Zero;

		private decimal scale = decimal.Zero;

		private decimal radius = decimal.Zero;

		private decimal tolerance = decimal.Zero;

		private decimal limit = decimal.Zero;

		private decimal threshold = decimal.Zero;

		private TypeReference provider;

		private string providerName;

		public Builder(InternedString key, NodeFlags flags)
		{
			SetKey(key);
			SetFlags(flags);
		}

		public InternedString GetKey()
		{
			return this.key;
		}

		public void SetKey(InternedString value)
		{
			this.key = value;
		}

		public string GetTitle()
		{
			return this.title;
		}

		public void SetTitle(string value)
		{
			this.title = value;
		}

		public RenderMode GetMode()
		{
			return this.mode;
		}

		public void SetMode(RenderMode value)
		{
			this.mode = value;
		}

		public decimal GetSpacing()
		{
			return this.spacing;
		}

		public void SetSpacing(decimal value)
		{
			this.spacing = value;
		}

		public NodeFlags GetFlags()
		{
			return this.flags;
		}

		public void SetFlags(NodeFlags value)
		{
			this.flags = value;
		}

		public RotatedRectangle GetUnit()
		{
			return this.unit;
		}

		public void SetUnit(RotatedRectangle value)
		{
			this.unit = value;
		}

		public decimal GetOffset()
		{
			return this.offset;
		}

		public void SetOffset(decimal value)
		{
			this.offset = value;
		}

		public decimal GetWidth()
		{
			return this.width;
		}

		public void SetWidth(decimal value)
		{
			this.width = value;
		}

		public decimal GetHeight()
		{
			return this.height;
		}

		public void SetHeight(decimal value)
		{
			this.height = value;
		}

		public decimal GetDepth()
		{
			return this.depth;
		}

		public void SetDepth(decimal value)
		{
			this.depth = value;
		}

		public decimal GetMargin()
		{
			return this.margin;
		}

		public void SetMargin(decimal value)
		{
			this.margin = value;
		}

		public decimal GetPadding()
		{
			return this.padding;
		}

		public void SetPadding(decimal value)
		{
			this.padding = value;
		}

		public decimal GetScale()
		{
			return this.scale;
		}

		public void SetScale(decimal value)
		{
			this.scale = value;
		}

		public decimal GetRadius()
		{
			return this.radius;
		}

		public void SetRadius(decimal value)
		{
			this.radius = value;
		}

		public decimal GetTolerance()
		{
			return this.tolerance;
		}

		public void SetTolerance(decimal value)
		{
			this.tolerance = value;
		}

		public decimal GetLimit()
		{
			return this.limit;
		}

		public void SetLimit(decimal value)
		{
			this.limit = value;
		}

		public decimal GetThreshold()
		{
			return this.threshold;
		}

		public void SetThreshold(decimal value)
		{
			this.threshold = value;
		}

		[AllowNull]
		public TypeReference Provider
		{
			get
			{
				return this.provider;
			}
			set
			{
				this.provider = value;
			}
		}

		[AllowNull]
		public string ProviderName
		{
			get
			{
				return this.providerName;
			}
			set
			{
				this.providerName = value;
			}
		}

		/// <summary>
		/// Each call returns a new, separate RenderSettings, and the builder can still be changed
		/// afterwards.
		/// </summary>
		public RenderSettings Build()
		{
			return new RenderSettings(this);
		}
	}
}

/// <summary>
/// Command sink that wraps an inner sink T0 and adds four floats, two of which are flags set from
/// the BlockReader.
/// </summary>
internal struct FlagPairLayout<T0> : ICommandSink
	where T0 : struct, ICommandSink
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private T0 inner;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float VisibleFlag;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float EnabledFlag;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float reserved1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float reserved2;

	public int GetPriority()
	{
		// Reports as its priority the marshaled size in bytes of the whole struct: the inner sink
		// plus the four floats.
		return Marshal.SizeOf<FlagPairLayout<T0>>(this);
	}

	public void Submit(BlockReader reader)
	{
		// The inner sink handles the reader before the flags are set. Each flag is 1f when the
		// matching reader field is true and 0f otherwise.
		this.inner.Submit(reader);
		this.VisibleFlag = (reader.smj ? 1f : 0f);
		this.EnabledFlag = (reader.smk ? 1f : 0f);
	}
}
