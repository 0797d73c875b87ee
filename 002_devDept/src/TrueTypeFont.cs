/*
 * Wraps parsed font data for glyph lookups, and holds several small PDF content, attribute and
 * path-model types. TrueTypeFont turns a character code into a glyph index: an optional caller
 * mapper is tried first, then the source's oxj() table. It then reads metrics from oxc() and
 * advance widths from oxe(). Its constructor chooses three IScaleHost entries once, and later
 * calls read them without rescanning. PathData is an immutable set of arrays; its clone, merge and
 * transform methods always build a new instance rather than changing the current one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class TrueTypeFont
{
	private readonly float scale;

	private readonly IReadOnlyDictionary<string, FourCcTag> valueTables;

	private readonly Serialization2 source;

	private readonly IScaleHost trailingEntry;

	private readonly IScaleHost channelEntry;

	private readonly IScaleHost leadingEntry;

	/// <summary>
	/// Snapshot of valueTables.Count taken in the constructor, so it does not follow later changes
	/// to a mutable dictionary passed in.
	/// </summary>
	private readonly int entryCount;

	internal TrueTypeFont(float scale, IReadOnlyDictionary<string, FourCcTag> valueTables, Serialization2 source)
	{
		this.scale = scale;
		if (valueTables == null)
		{
			throw new ArgumentNullException(StringTable.plg(-908895666));
		}
		this.valueTables = valueTables;
		if (source == null)
		{
			throw new ArgumentNullException(StringTable.plg(-908895679));
		}
		this.source = source;
		entryCount = valueTables.Count;
		// Without an oxj() result no entries are selected, and all three entry getters return
		// null.
		if (GetSource().oxj() == null)
		{
			return;
		}
		// Each slot keeps the first item that matches, because of its null check. Each item fills
		// at most one slot, because the branches are exclusive.
		foreach (IScaleHost item in GetSource().oxj().mzy())
		{
			if (GetLeadingEntry() == null && item.__nfe6086e2d2dd60a6ffe1fada() == FormatKind.Windows && item.GetFlags() == 0)
			{
				leadingEntry = item;
			}
			else if (GetTrailingEntry() == null && item.__nfe6086e2d2dd60a6ffe1fada() == FormatKind.Windows && item.GetFlags() == 1)
			{
				trailingEntry = item;
			}
			else if (GetChannelEntry() == null && item.__nfe6086e2d2dd60a6ffe1fada() == FormatKind.Macintosh && item.GetFlags() == 0)
			{
				channelEntry = item;
			}
		}
	}

	public float GetScale()
	{
		return scale;
	}

	public IReadOnlyDictionary<string, FourCcTag> GetValueTables()
	{
		return valueTables;
	}

	public Serialization2 GetSource()
	{
		return source;
	}

	public string GetSourceName()
	{
		return GetSource().oxh()?.low();
	}

	public IScaleHost GetTrailingEntry()
	{
		return trailingEntry;
	}

	public IScaleHost GetChannelEntry()
	{
		return channelEntry;
	}

	public IScaleHost GetLeadingEntry()
	{
		return leadingEntry;
	}

	public int GetEntryCount()
	{
		return entryCount;
	}

	public bool TryGetMetrics(int code, out PdfRectangle metrics)
	{
		return TryGetMetrics(code, null, out metrics);
	}

	/// <summary>
	/// Returns false when no glyph resolves, when oxc() is null, or when mgr rejects the glyph.
	/// </summary>
	public bool TryGetMetrics(int code, Func<int, int?> mapper, out PdfRectangle metrics)
	{
		metrics = default(PdfRectangle);
		if (!TryResolveGlyph(code, mapper, out var glyph) || GetSource().oxc() == null)
		{
			return false;
		}
		if (!GetSource().oxc().mgr(glyph, out metrics))
		{
			return false;
		}
		// A zero-width result falls back to the glyph's advance, as the rectangle (0, 0, advance,
		// 0). If no advance is available, the zero-width metrics are kept and the method still
		// returns true.
		double width = metrics.Width;
		if (width.Equals(0.0) && TryGetGlyphWidth(glyph, out var advance))
		{
			metrics = new PdfRectangle(0.0, 0.0, advance, 0.0);
		}
		return true;
	}

	public bool TryGetWidth(int code, out double width)
	{
		return TryGetWidth(code, null, out width);
	}

	/// <summary>
	/// Unlike TryGetMetrics, this needs no oxc() data; it only needs a resolved glyph and oxe().
	/// </summary>
	public bool TryGetWidth(int code, Func<int, int?> mapper, out double width)
	{
		width = 0.0;
		if (!TryResolveGlyph(code, mapper, out var glyph))
		{
			return false;
		}
		return TryGetGlyphWidth(glyph, out width);
	}

	public int GetLength()
	{
		return GetSource().oxb().giu();
	}

	/// <summary>
	/// Fails only when oxe() is null; otherwise any value kwo returns for the glyph counts as
	/// success.
	/// </summary>
	private bool TryGetGlyphWidth(int glyph, out double width)
	{
		width = 0.0;
		if (GetSource().oxe() == null)
		{
			return false;
		}
		width = GetSource().oxe().kwo(glyph);
		return true;
	}

	/// <summary>
	/// A non-null mapper result wins outright. For example, if the mapper maps code 65 to 5, the
	/// glyph is 5 and oxj() is never consulted. A null mapper result falls through to oxj().mzz.
	/// </summary>
	private bool TryResolveGlyph(int code, Func<int, int?> mapper, out int glyph)
	{
		glyph = 0;
		if (((mapper != null) ? mapper(code) : null) is int mapped)
		{
			glyph = mapped;
			return true;
		}
		if (GetSource().oxj() == null)
		{
			return false;
		}
		return GetSource().oxj().mzz(code, out glyph);
	}
}
internal sealed class UnaryDecimalOpB : IReportExporter
{
	public const string Symbol = "Tz";

	private readonly decimal amount;

	[SpecialName]
	public string GetName()
	{
		return StringTable.plg(-909073117);
	}

	public decimal GetAmount()
	{
		return amount;
	}

	public UnaryDecimalOpB(decimal amount)
	{
		this.amount = amount;
	}

	/// <summary>
	/// The decimal amount is converted to double before it reaches the drawing context.
	/// </summary>
	public void Render(IPdfDrawingContext context)
	{
		context.SetRotation((double)GetAmount());
	}

	public void WriteTo(Stream stream)
	{
		// Serializes the amount followed by the same name string that GetName returns.
		StreamWriterExtensions.WriteNamedDecimal(stream, GetAmount(), StringTable.plg(-909073117));
	}

	public override string ToString()
	{
		return string.Format(StringTable.plg(-908942817), GetAmount(), StringTable.plg(-909073117));
	}
}
internal static class DefaultStyles
{
	public static readonly byte DefaultLevel = 12;

	public static readonly byte? OptionalLevel = 7;

	private static readonly bool enabled = true;

	private static readonly bool visible = true;

	/// <summary>
	/// The action is bound to ApplyStyle when the type is initialized, so GetStyle always returns
	/// this single instance.
	/// </summary>
	private static readonly NamedAction style = new NamedAction(StringTable.plg(-908896063), ApplyStyle);

	public static bool IsEnabled()
	{
		return enabled;
	}

	public static bool IsVisible()
	{
		return visible;
	}

	public static NamedAction GetStyle()
	{
		return style;
	}

	/// <summary>
	/// Four successive yqi() reads from iys() are taken in x1, y1, x2, y2 order, so changing the
	/// order of the reads would swap coordinates. The first pair also becomes the point passed to
	/// iyr, and yql() is called on iys() only after every value has been applied.
	/// </summary>
	public static void ApplyStyle(OperationContext context)
	{
		double x1 = context.iys().yqi();
		double y1 = context.iys().yqi();
		double x2 = context.iys().yqi();
		double y2 = context.iys().yqi();
		context.iyj(x1);
		context.iyl(y1);
		context.iyf(x2);
		context.iyh(y2);
		context.iyr(new Point2(x1, y1));
		context.iys().yql();
	}
}
[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
internal sealed class ScopeAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Scope scope;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Mode mode;

	/// <summary>
	/// Without arguments, the attribute defaults to Scope.None and Mode.Default; the other
	/// constructors fill in whichever part is missing from the same defaults.
	/// </summary>
	public ScopeAttribute()
		: this(Scope.None, Mode.Default)
	{
	}

	public ScopeAttribute(Scope scope)
		: this(scope, Mode.Default)
	{
	}

	public ScopeAttribute(Mode mode)
		: this(Scope.None, mode)
	{
	}

	public ScopeAttribute(Scope scope, Mode mode)
	{
		SetScope(scope);
		SetMode(mode);
	}

	public Scope GetScope()
	{
		return scope;
	}

	/// <summary>
	/// The setters are private, so scope and mode are fixed once the constructor runs.
	/// </summary>
	private void SetScope(Scope value)
	{
		scope = value;
	}

	public Mode GetMode()
	{
		return mode;
	}

	private void SetMode(Mode value)
	{
		mode = value;
	}
}
internal sealed class SeparationColorSpace : ColorSpace
{
	private readonly PdfName header;

	private readonly ColorSpace body;

	private readonly Either<PdfDictionary, PdfStream> items;

	/// <summary>
	/// The base kind is always Separation; the arguments are stored as given, without null checks.
	/// </summary>
	public SeparationColorSpace(PdfName header, ColorSpace body, Either<PdfDictionary, PdfStream> items)
		: base(ColorSpaceKind.Separation)
	{
		this.header = header;
		this.body = body;
		this.items = items;
	}

	public PdfName GetHeader()
	{
		return header;
	}

	public ColorSpace GetBody()
	{
		return body;
	}

	public Either<PdfDictionary, PdfStream> GetItems()
	{
		return items;
	}
}
[ModeAttribute(Mode.Inherited)]
internal sealed class NoteAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string note;

	[DebugHidden]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Note
	{
		get
		{
			return note;
		}
		private set
		{
			note = value;
		}
	}

	/// <summary>
	/// With this constructor, Note stays null.
	/// </summary>
	public NoteAttribute()
	{
	}

	public NoteAttribute([NonLocalized] string note)
	{
		Note = note;
	}
}
internal sealed class PathData : IEntityModel, IDeepCopy, IModelFactory
{
	private readonly PdfRectangle metrics;

	private readonly byte[] bytes;

	private readonly ushort[] shortCodes;

	private readonly PathPoint[] points;

	private readonly bool isDefault;

	public PathData(bool isDefault, byte[] bytes, ushort[] shortCodes, PathPoint[] points, PdfRectangle metrics)
	{
		this.isDefault = isDefault;
		this.bytes = bytes;
		this.shortCodes = shortCodes;
		this.points = points;
		this.metrics = metrics;
	}

	[SpecialName]
	public PdfRectangle GetMetrics()
	{
		return metrics;
	}

	[SpecialName]
	public byte[] GetBytes()
	{
		return bytes;
	}

	[SpecialName]
	public ushort[] GetShortCodes()
	{
		return shortCodes;
	}

	[SpecialName]
	public PathPoint[] GetEntityArray()
	{
		return points;
	}

	[SpecialName]
	public bool IsDefault()
	{
		return isDefault;
	}

	/// <summary>
	/// True exactly when the point array is empty, regardless of the bytes or short codes.
	/// </summary>
	[SpecialName]
	public bool IsDirty()
	{
		return GetEntityArray().Length == 0;
	}

	/// <summary>
	/// Produces a default-flagged model with empty arrays and only the given metrics.
	/// </summary>
	public static IEntityModel CreateEmpty(PdfRectangle metrics)
	{
		return new PathData(isDefault: true, new byte[0], new ushort[0], new PathPoint[0], metrics);
	}

	/// <summary>
	/// New arrays are allocated for bytes, short codes and points, so element writes to the clone's
	/// arrays do not reach this instance. The clone is never flagged as default.
	/// </summary>
	public IEntityModel Clone()
	{
		byte[] byteCopy = new byte[GetBytes().Length];
		Array.Copy(GetBytes(), byteCopy, GetBytes().Length);
		ushort[] codeCopy = new ushort[GetShortCodes().Length];
		Array.Copy(GetShortCodes(), codeCopy, GetShortCodes().Length);
		PathPoint[] pointCopy = new PathPoint[GetEntityArray().Length];
		Array.Copy(GetEntityArray(), pointCopy, GetEntityArray().Length);
		return new PathData(isDefault: false, byteCopy, codeCopy, pointCopy, GetMetrics());
	}

	/// <summary>
	/// Points and short codes are merged with other's, but the byte array is shared with this
	/// instance rather than copied, and this instance's metrics are kept.
	/// </summary>
	public IEntityModel Clone(IEntityModel other)
	{
		PathPoint[] mergedPoints = ConcatPoints(other);
		ushort[] mergedCodes = ConcatShortCodes(other);
		return new PathData(isDefault: false, GetBytes(), mergedCodes, mergedPoints, GetMetrics());
	}

	private PathPoint[] ConcatPoints(IEntityModel other)
	{
		PathPoint[] result = new PathPoint[GetEntityArray().Length + other.GetEntityArray().Length];
		for (int i = 0; i < GetEntityArray().Length; i++)
		{
			result[i] = GetEntityArray()[i];
		}
		for (int j = 0; j < other.GetEntityArray().Length; j++)
		{
			result[j + GetEntityArray().Length] = other.GetEntityArray()[j];
		}
		return result;
	}

	/// <summary>
	/// Other's codes are shifted past this instance's last code, not its largest. For example, [2,
	/// 5] merged with [0, 3] gives an offset of 6 and the result [2, 5, 6, 9]. If this array is
	/// empty, the offset is 0. Sums above 65535 wrap when cast to ushort.
	/// </summary>
	private ushort[] ConcatShortCodes(IEntityModel other)
	{
		int offset = GetShortCodes().Length > 0 ? GetShortCodes()[GetShortCodes().Length - 1] + 1 : 0;
		ushort[] result = new ushort[GetShortCodes().Length + other.GetShortCodes().Length];
		for (int i = 0; i < GetShortCodes().Length; i++)
		{
			result[i] = GetShortCodes()[i];
		}
		for (int j = 0; j < other.GetShortCodes().Length; j++)
		{
			result[j + GetShortCodes().Length] = (ushort)(other.GetShortCodes()[j] + offset);
		}
		return result;
	}

	/// <summary>
	/// Each point's coordinates pass through TransformVector and then TransformPoint, and the
	/// results are cast to short, which drops any fraction. Each point's third component is copied
	/// unchanged. Bytes, short codes, metrics and the default flag are carried over, with the
	/// arrays shared.
	/// </summary>
	public IEntityModel CreateModel(AffineTransform transform)
	{
		PathPoint[] result = new PathPoint[GetEntityArray().Length];
		for (int index = GetEntityArray().Length - 1; index >= 0; index--)
		{
			PathPoint point = GetEntityArray()[index];
			Point2 position = transform.TransformVector(new Point2(point.xgo(), point.xgp()));
			position = transform.TransformPoint(position);
			result[index] = new PathPoint((short)position.X, (short)position.Y, point.xgq());
		}
		return new PathData(IsDefault(), GetBytes(), GetShortCodes(), result, GetMetrics());
	}

	public override string ToString()
	{
		// Chooses one of two labels from the default flag, then formats it with the width, height
		// and point count.
		string value = (IsDefault() ? StringTable.plg(-908913988) : StringTable.plg(-908915615));
		return string.Format(StringTable.plg(-908898986), value, GetMetrics().Width, GetMetrics().Height, GetEntityArray().Length);
	}
}
