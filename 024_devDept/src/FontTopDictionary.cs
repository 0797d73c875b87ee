/*
 * A mutable settings holder with plain get and set pairs for text fields, decimal values and
 * arrays, index fields, a TransformMatrix, a RotatedRectangle, an optional GridPosition and an
 * OptionBag. No setter checks or copies its value: arrays and the OptionBag are kept by reference,
 * so changing an array after SetWeights or SetFactors also changes what the matching getter
 * returns. Nothing relates the minimum and maximum to each other or to the lower and upper limits.
 */
using System;

internal sealed class FontTopDictionary
{
	private string title;
	private string author;
	private string subject;
	private string keywords;
	private string creator;
	private string producer;
	/// <summary>
	/// Both flags start false and are set independently of each other.
	/// </summary>
	private bool enabled;
	private decimal minimumValue;
	private decimal maximumValue;
	private decimal spacing;
	private decimal offsetValue;
	private decimal[] weights;
	/// <summary>
	/// Null until SetRange is called; GetRange returns whatever was last set, null included.
	/// </summary>
	private Nullable<FontTopDictionary.GridPosition> range;
	private int pageCount;
	private string label;
	private string description;
	private decimal[] factors;
	private bool visible;
	/// <summary>
	/// Starts at -100 while upperLimit starts at 50; neither setter checks the other value.
	/// </summary>
	private decimal lowerLimit = new decimal(-100);
	private decimal upperLimit = new decimal(50);
	private TokenKind mode = TokenKind.Type2;
	/// <summary>
	/// Each instance gets its own matrix from TransformMatrix.iwg with six arguments.
	/// </summary>
	private TransformMatrix matrix = TransformMatrix.iwg(0.001, 0d, 0d, 0.001, 0d, 0d);
	/// <summary>
	/// Starts as a RotatedRectangle built from four zero shorts.
	/// </summary>
	private RotatedRectangle bounds = new RotatedRectangle((short)0, (short)0, (short)0, (short)0);
	/// <summary>
	/// The three index fields start at -1, not 0, and their setters take any int.
	/// </summary>
	private int firstIndex = -1;
	private int lastIndex = -1;
	private int selectedIndex = -1;
	/// <summary>
	/// A fresh OptionBag per instance, so instances share one only when SetOptions is handed the
	/// same bag; SetOptions also stores null as given.
	/// </summary>
	private OptionBag options = new OptionBag();

	public FontTopDictionary()
	{
	}

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetAuthor()
	{
		return author;
	}

	public void SetAuthor(string value)
	{
		author = value;
	}

	public string GetSubject()
	{
		return subject;
	}

	public void SetSubject(string value)
	{
		subject = value;
	}

	public string GetKeywords()
	{
		return keywords;
	}

	public void SetKeywords(string value)
	{
		keywords = value;
	}

	public string GetCreator()
	{
		return creator;
	}

	public void SetCreator(string value)
	{
		creator = value;
	}

	public string GetProducer()
	{
		return producer;
	}

	public void SetProducer(string value)
	{
		producer = value;
	}

	public bool IsEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	public decimal GetMinimumValue()
	{
		return minimumValue;
	}

	public void SetMinimumValue(decimal value)
	{
		minimumValue = value;
	}

	public decimal GetLowerLimit()
	{
		return lowerLimit;
	}

	public void SetLowerLimit(decimal value)
	{
		lowerLimit = value;
	}

	public decimal GetUpperLimit()
	{
		return upperLimit;
	}

	public void SetUpperLimit(decimal value)
	{
		upperLimit = value;
	}

	public decimal GetMaximumValue()
	{
		return maximumValue;
	}

	public void SetMaximumValue(decimal value)
	{
		maximumValue = value;
	}

	public TokenKind GetMode()
	{
		return mode;
	}

	public void SetMode(TokenKind value)
	{
		mode = value;
	}

	public TransformMatrix GetMatrix()
	{
		return matrix;
	}

	public void SetMatrix(TransformMatrix value)
	{
		matrix = value;
	}

	public decimal GetSpacing()
	{
		return spacing;
	}

	public void SetSpacing(decimal value)
	{
		spacing = value;
	}

	public decimal GetOffsetValue()
	{
		return offsetValue;
	}

	public void SetOffsetValue(decimal value)
	{
		offsetValue = value;
	}

	public RotatedRectangle GetBounds()
	{
		return bounds;
	}

	public void SetBounds(RotatedRectangle value)
	{
		bounds = value;
	}

	/// <summary>
	/// Returns the stored array itself, which is null until SetWeights is called.
	/// </summary>
	public decimal[] GetWeights()
	{
		return weights;
	}

	public void SetWeights(decimal[] value)
	{
		weights = value;
	}

	public int GetFirstIndex()
	{
		return firstIndex;
	}

	public void SetFirstIndex(int value)
	{
		firstIndex = value;
	}

	public int GetLastIndex()
	{
		return lastIndex;
	}

	public void SetLastIndex(int value)
	{
		lastIndex = value;
	}

	public Nullable<FontTopDictionary.GridPosition> GetRange()
	{
		return range;
	}

	public void SetRange(Nullable<FontTopDictionary.GridPosition> value)
	{
		range = value;
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

	public void SetSelectedIndex(int value)
	{
		selectedIndex = value;
	}

	public int GetPageCount()
	{
		return pageCount;
	}

	public void SetPageCount(int value)
	{
		pageCount = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public string GetDescription()
	{
		return description;
	}

	public void SetDescription(string value)
	{
		description = value;
	}

	public decimal[] GetFactors()
	{
		return factors;
	}

	public void SetFactors(decimal[] value)
	{
		factors = value;
	}

	public bool IsVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		visible = value;
	}

	public OptionBag GetOptions()
	{
		return options;
	}

	public void SetOptions(OptionBag value)
	{
		options = value;
	}

	/// <summary>
	/// An immutable row and column pair, held as the optional range; ToString formats both values
	/// through a string table entry.
	/// </summary>
	public struct GridPosition
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int row;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int column;

		public GridPosition(int row, int column)
		{
			this.row = row;
			this.column = column;
		}

		public readonly int Row()
		{
			return row;
		}

		public readonly int Column()
		{
			return column;
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetString(873870885), Row(), Column());
		}
	}
}
