using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

/// <summary>
/// Holds a raw byte block. The constructor rejects null data.
/// </summary>
internal sealed class RawDataBlock : ExportBase
{
	public const string Symbol = "EI";

	private readonly IReadOnlyList<byte> data;

	public RawDataBlock(IReadOnlyList<byte> data)
	{
		this.data = data ?? throw new ArgumentNullException(ResourceStrings.GetString(984699240));
	}

	public IReadOnlyList<byte> GetData()
	{
		return data;
	}

	[SpecialName]
	public string Name()
	{
		return ResourceStrings.GetString(984699165);
	}

	public void WriteTo(Visitor visitor)
	{
		visitor.__n5d99f6b6e67f1d99da2522f3(GetData());
	}

	/// <summary>
	/// Writes only the keyword and a trailing byte. The data bytes are written through WriteTo
	/// instead.
	/// </summary>
	public void WriteToStream(Stream target)
	{
		StreamWriterExtensions.WriteText(target, ResourceStrings.GetString(984699165), false);
		StreamWriterExtensions.WriteFalseByte(target);
	}

	public override string ToString()
	{
		return ResourceStrings.GetString(984699165);
	}
}
internal struct StatBuffer
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Mode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Uid;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Gid;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long Time;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal byte[] buffer;

	/// <summary>
	/// The four-byte buffer is created on first use and reused afterwards.
	/// </summary>
	public byte[] GetBuffer()
	{
		return buffer ?? (buffer = new byte[4]);
	}

	internal void Clear(ref StatHeader header)
	{
		header.Reset();
	}

	internal struct StatHeader
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Code;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Status;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Length;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public long Offset;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public long Stamp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Tag;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte reserved1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte reserved2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte reserved3;

		internal void Reset()
		{
		}
	}
}
/// <summary>
/// A timestamp paired with a non-null target.
/// </summary>
internal struct TimestampedValue
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly long timestamp;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Identifier2 target;

	public TimestampedValue(long timestamp, Identifier2 target)
	{
		this.timestamp = timestamp;
		this.target = target ?? throw new ArgumentNullException(ResourceStrings.GetString(984650194));
	}

	public long GetTimestamp()
	{
		return timestamp;
	}

	public Identifier2 GetTarget()
	{
		return target;
	}

	/// <summary>Returns a string representation of this value.</summary>
	/// <returns>The structure's contents, including timestamp and target.</returns>
	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984740899), GetTimestamp(), GetTarget());
	}
}
/// <summary>
/// Drawing settings. Scale, spacing, offset and density default to 1, tolerance to 10.
/// </summary>
internal sealed class ProjectSettings : js<ProjectSettings>
{
	private acn transform = new acn();

	private decimal scale = decimal.One;

	private EntryGroup canvas;

	private LineCapStyle brush;

	private LineJoin2 stroke;

	private decimal tolerance = new decimal(10);

	private WeightSet gradient = WeightSet.tqr();

	private SignatureProvider format = (SignatureProvider)1;

	private bool visible;

	private decimal spacing = decimal.One;

	private decimal offset = decimal.One;

	private bool locked;

	private Catalog mode = Catalog.rng;

	private IDecimalCalculator effect;

	private IColorSource fill;

	private IColorSource outline;

	private bool hidden;

	private bool selected;

	private decimal opacity;

	private decimal density = decimal.One;

	private decimal rotation;

	public EntryGroup GetCanvas()
	{
		return canvas;
	}

	public void SetCanvas(EntryGroup value)
	{
		canvas = value;
	}

	public acn GetTransform()
	{
		return transform;
	}

	public void SetTransform(acn value)
	{
		transform = value;
	}

	public decimal GetScale()
	{
		return scale;
	}

	public void SetScale(decimal value)
	{
		scale = value;
	}

	public LineCapStyle GetBrush()
	{
		return brush;
	}

	public void SetBrush(LineCapStyle value)
	{
		brush = value;
	}

	public LineJoin2 GetStroke()
	{
		return stroke;
	}

	public void SetStroke(LineJoin2 value)
	{
		stroke = value;
	}

	public decimal GetTolerance()
	{
		return tolerance;
	}

	public void SetTolerance(decimal value)
	{
		tolerance = value;
	}

	public WeightSet GetGradient()
	{
		return gradient;
	}

	public void SetGradient(WeightSet value)
	{
		gradient = value;
	}

	public SignatureProvider GetFormat()
	{
		return format;
	}

	public void SetFormat(SignatureProvider value)
	{
		format = value;
	}

	public bool GetVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		visible = value;
	}

	public decimal GetSpacing()
	{
		return spacing;
	}

	public void SetSpacing(decimal value)
	{
		spacing = value;
	}

	public decimal GetOffset()
	{
		return offset;
	}

	public void SetOffset(decimal value)
	{
		offset = value;
	}

	public bool GetLocked()
	{
		return locked;
	}

	public void SetLocked(bool value)
	{
		locked = value;
	}

	public Catalog GetMode()
	{
		return mode;
	}

	public void SetMode(Catalog value)
	{
		mode = value;
	}

	public IDecimalCalculator GetEffect()
	{
		return effect;
	}

	public void SetEffect(IDecimalCalculator value)
	{
		effect = value;
	}

	public IColorSource GetFill()
	{
		return fill;
	}

	public void SetFill(IColorSource value)
	{
		fill = value;
	}

	public IColorSource GetOutline()
	{
		return outline;
	}

	public void SetOutline(IColorSource value)
	{
		outline = value;
	}

	public bool GetHidden()
	{
		return hidden;
	}

	public void SetHidden(bool value)
	{
		hidden = value;
	}

	public bool GetSelected()
	{
		return selected;
	}

	public void SetSelected(bool value)
	{
		selected = value;
	}

	public decimal GetOpacity()
	{
		return opacity;
	}

	public void SetOpacity(decimal value)
	{
		opacity = value;
	}

	public decimal GetDensity()
	{
		return density;
	}

	public void SetDensity(decimal value)
	{
		density = value;
	}

	public decimal GetRotation()
	{
		return rotation;
	}

	public void SetRotation(decimal value)
	{
		rotation = value;
	}

	/// <summary>
	/// Transform and effect are copied through their own copy method when present. Canvas, fill,
	/// outline and the other reference values are shared with the original.
	/// </summary>
	public ProjectSettings Clone()
	{
		ProjectSettings obj = new ProjectSettings();
		obj.SetTransform(GetTransform()?.__n25d22016bdc69d52ca9b99e0());
		obj.SetFormat(GetFormat());
		obj.SetGradient(GetGradient());
		obj.SetMode(GetMode());
		obj.SetScale(GetScale());
		obj.SetStroke(GetStroke());
		obj.SetHidden(GetHidden());
		obj.SetBrush(GetBrush());
		obj.SetTolerance(GetTolerance());
		obj.SetDensity(GetDensity());
		obj.SetSpacing(GetSpacing());
		obj.SetOffset(GetOffset());
		obj.SetLocked(GetLocked());
		obj.SetSelected(GetSelected());
		obj.SetOpacity(GetOpacity());
		obj.SetRotation(GetRotation());
		obj.SetVisible(GetVisible());
		obj.SetFill(GetFill());
		obj.SetOutline(GetOutline());
		obj.SetCanvas(GetCanvas());
		obj.SetEffect(GetEffect()?.__n25d22016bdc69d52ca9b99e0());
		return obj;
	}
}
/// <summary>
/// Items and Children are kept side by side; Reset clears both.
/// </summary>
internal sealed class TaskList : PayloadTreeNode
{
	internal List<PayloadTreeNode> Items = new List<PayloadTreeNode>();

	public TaskList()
	{
	}

	public void Reset()
	{
		// Each slot is set to null before clearing, so the list keeps no references to the old
		// nodes.
		for (int i = 0; i < Items.Count; i++)
		{
			Items[i] = null;
		}
		Items.Clear();
		Children.Clear();
	}

	public PayloadTreeNode PeekFirst()
	{
		if (Children.Count > 0)
		{
			return Children[0];
		}
		return null;
	}

	/// <summary>
	/// When the first child is not the first item, one item is left out of the count. Children must
	/// be non-empty whenever Items is, or the index throws.
	/// </summary>
	public int GetPendingCount()
	{
		int num = Items.Count;
		if (num > 0 && !ReferenceEquals(Children[0], Items[0]))
		{
			num--;
		}
		return num;
	}
}
