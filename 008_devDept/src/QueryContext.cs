/*
 * Mutable holder for a set of display and numeric settings, each read and written through a
 * Get/Set or Is/Set pair that stores the value as given. No setter validates a value or relates it
 * to another, so callers must keep pairs such as minimum and maximum, or start and end, consistent
 * themselves. Defaults come from the field initializers at the end, and the nested Point2 supplies
 * an optional integer anchor.
 */
using System;
using System.Diagnostics;
using System.Text;

internal sealed class QueryContext
{
	public QueryContext()
	{
	}

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.name = value;
	}

	public string GetDescription()
	{
		return this.description;
	}

	public void SetDescription(string value)
	{
		this.description = value;
	}

	public string GetPrefix()
	{
		return this.prefix;
	}

	public void SetPrefix(string value)
	{
		this.prefix = value;
	}

	public string GetSuffix()
	{
		return this.suffix;
	}

	public void SetSuffix(string value)
	{
		this.suffix = value;
	}

	public string GetSeparator()
	{
		return this.separator;
	}

	public void SetSeparator(string value)
	{
		this.separator = value;
	}

	public string GetFormat()
	{
		return this.format;
	}

	public void SetFormat(string value)
	{
		this.format = value;
	}

	public bool IsVisible()
	{
		return this.visible;
	}

	public void SetVisible(bool value)
	{
		this.visible = value;
	}

	public decimal GetBaseValue()
	{
		return this.baseValue;
	}

	public void SetBaseValue(decimal value)
	{
		this.baseValue = value;
	}

	public decimal GetMinValue()
	{
		return this.minValue;
	}

	public void SetMinValue(decimal value)
	{
		this.minValue = value;
	}

	public decimal GetMaxValue()
	{
		return this.maxValue;
	}

	public void SetMaxValue(decimal value)
	{
		this.maxValue = value;
	}

	public decimal GetStep()
	{
		return this.step;
	}

	public void SetStep(decimal value)
	{
		this.step = value;
	}

	public FontFormat GetKind()
	{
		return this.kind;
	}

	public void SetKind(FontFormat value)
	{
		this.kind = value;
	}

	public Catalog GetMatrix()
	{
		return this.matrix;
	}

	public void SetMatrix(Catalog value)
	{
		this.matrix = value;
	}

	public decimal GetOffset()
	{
		return this.offset;
	}

	public void SetOffset(decimal value)
	{
		this.offset = value;
	}

	public decimal GetScale()
	{
		return this.scale;
	}

	public void SetScale(decimal value)
	{
		this.scale = value;
	}

	public PdfRectangle GetMargins()
	{
		return this.margins;
	}

	public void SetMargins(PdfRectangle value)
	{
		this.margins = value;
	}

	/// <summary>
	/// Returns the stored array itself, not a copy, so changes the caller makes are seen by this
	/// instance; GetSamples and both array setters share references the same way.
	/// </summary>
	public decimal[] GetWeights()
	{
		return this.weights;
	}

	public void SetWeights(decimal[] value)
	{
		this.weights = value;
	}

	public int GetStart()
	{
		return this.start;
	}

	public void SetStart(int value)
	{
		this.start = value;
	}

	public int GetEnd()
	{
		return this.end;
	}

	public void SetEnd(int value)
	{
		this.end = value;
	}

	/// <summary>
	/// Anchor is null until SetAnchor gives a point, and passing null clears it again.
	/// </summary>
	public Nullable<QueryContext.Point2> GetAnchor()
	{
		return this.anchor;
	}

	public void SetAnchor(Nullable<QueryContext.Point2> value)
	{
		this.anchor = value;
	}

	public int GetSelected()
	{
		return this.selected;
	}

	public void SetSelected(int value)
	{
		this.selected = value;
	}

	public int GetCount()
	{
		return this.count;
	}

	public void SetCount(int value)
	{
		this.count = value;
	}

	public string GetTag()
	{
		return this.tag;
	}

	public void SetTag(string value)
	{
		this.tag = value;
	}

	public string GetNote()
	{
		return this.note;
	}

	public void SetNote(string value)
	{
		this.note = value;
	}

	public decimal[] GetSamples()
	{
		return this.samples;
	}

	public void SetSamples(decimal[] value)
	{
		this.samples = value;
	}

	public bool IsLocked()
	{
		return this.locked;
	}

	public void SetLocked(bool value)
	{
		this.locked = value;
	}

	public RenderOptions2 GetOptions()
	{
		return this.options;
	}

	public void SetOptions(RenderOptions2 value)
	{
		this.options = value;
	}

	private string name;

	private string description;

	private string prefix;

	private string suffix;

	private string separator;

	private string format;

	private bool visible;

	private decimal baseValue;

	private decimal step;

	private decimal offset;

	private decimal scale;

	private decimal[] weights;

	private Nullable<QueryContext.Point2> anchor;

	private string tag;

	private string note;

	private decimal[] samples;

	private bool locked;

	/// <summary>
	/// Fresh instances start with a range of -100 to 50; SetMaxValue(-200), for example, is
	/// accepted and leaves the maximum below the minimum.
	/// </summary>
	private decimal minValue = -100m;

	private decimal maxValue = 50m;

	private FontFormat kind = FontFormat.Type2;

	/// <summary>
	/// The default comes from Catalog.rnx with 1/1000 as the first and fourth arguments and zero
	/// for the rest; each instance builds its own.
	/// </summary>
	private Catalog matrix = Catalog.rnx(1.0 / 1000.0, 0.0, 0.0, 1.0 / 1000.0, 0.0, 0.0);

	private PdfRectangle margins = new PdfRectangle(0, 0, 0, 0);

	/// <summary>
	/// start, end and selected begin at -1, while count begins at 0.
	/// </summary>
	private int start = -1;

	private int end = -1;

	private int selected = -1;

	private int count;

	/// <summary>
	/// Field initializers run per instance, so each QueryContext gets its own RenderOptions2 and
	/// margins values rather than sharing them.
	/// </summary>
	private RenderOptions2 options = new RenderOptions2();

	/// <summary>
	/// Immutable pair of integers; both coordinates are fixed at construction and exposed only
	/// through getters.
	/// </summary>
	public struct Point2
	{
		public Point2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int GetX()
		{
			return this.x;
		}

		public int GetY()
		{
			return this.y;
		}

		public override string ToString()
		{
			// Passes X and Y as format arguments 0 and 1 to a string from ResourceStrings.
			return string.Format(ResourceStrings.GetString(984680036), this.GetX(), this.GetY());
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int x;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int y;
	}
}
