/*
 * Gathers font metrics through setters and two mutable lists, then passes them all to an acl
 * constructor in Build. Only the version is fixed at construction; every other field may be set in
 * any order or left at its default, which Build passes on unchanged. The bounding box, character
 * width and vertical vector are set from raw coordinates and wrapped in their own types.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class FontMetricsBuilder
{
	private readonly decimal afmVersion;

	/// <summary>
	/// Callers add comment lines directly to the list returned by GetComments, and Build passes
	/// this same list on.
	/// </summary>
	private readonly List<string> comments;

	/// <summary>
	/// Filled by callers through GetCharacterMetrics; Build turns it into a dictionary keyed by
	/// name.
	/// </summary>
	private readonly List<ViewSnapshot> characterMetrics = new List<ViewSnapshot>();

	private string fontName;

	private string fullName;

	private string familyName;

	private string weight;

	private decimal italicAngle;

	private bool isFixedPitch;

	private RotatedRectangle boundingBox;

	private decimal underlinePosition;

	private decimal underlineThickness;

	private string version;

	private string notice;

	private string encodingScheme;

	private int mappingScheme;

	private string characterSet;

	/// <summary>
	/// Starts as true, unlike the other flags, so a builder that never sets it still describes a
	/// base font.
	/// </summary>
	private bool isBaseFont = true;

	private decimal capHeight;

	private decimal xHeight;

	private decimal ascender;

	private decimal descender;

	private decimal horizontalStemWidth;

	private decimal verticalStemWidth;

	private int escapeCharacter;

	private cjd characterWidth;

	private int characters;

	private DoublePair2 verticalVector;

	private bool isFixedV;

	/// <summary>
	/// The version is stored read-only; no setter can change it later.
	/// </summary>
	public FontMetricsBuilder(decimal version)
	{
		afmVersion = version;
		comments = new List<string>();
	}

	public decimal GetAfmVersion()
	{
		return afmVersion;
	}

	public List<string> GetComments()
	{
		return comments;
	}

	public List<ViewSnapshot> GetCharacterMetrics()
	{
		return characterMetrics;
	}

	public string GetFontName()
	{
		return fontName;
	}

	public void SetFontName(string value)
	{
		fontName = value;
	}

	public string GetFullName()
	{
		return fullName;
	}

	public void SetFullName(string value)
	{
		fullName = value;
	}

	public string GetFamilyName()
	{
		return familyName;
	}

	public void SetFamilyName(string value)
	{
		familyName = value;
	}

	public string GetWeight()
	{
		return weight;
	}

	public void SetWeight(string value)
	{
		weight = value;
	}

	public decimal GetItalicAngle()
	{
		return italicAngle;
	}

	public void SetItalicAngle(decimal value)
	{
		italicAngle = value;
	}

	public bool GetIsFixedPitch()
	{
		return isFixedPitch;
	}

	public void SetIsFixedPitch(bool value)
	{
		isFixedPitch = value;
	}

	public RotatedRectangle GetBoundingBox()
	{
		return boundingBox;
	}

	/// <summary>
	/// Private; callers use the four-coordinate overload, which builds the rectangle.
	/// </summary>
	private void SetBoundingBox(RotatedRectangle value)
	{
		boundingBox = value;
	}

	public decimal GetUnderlinePosition()
	{
		return underlinePosition;
	}

	public void SetUnderlinePosition(decimal value)
	{
		underlinePosition = value;
	}

	public decimal GetUnderlineThickness()
	{
		return underlineThickness;
	}

	public void SetUnderlineThickness(decimal value)
	{
		underlineThickness = value;
	}

	public string GetVersion()
	{
		return version;
	}

	public void SetVersion(string value)
	{
		version = value;
	}

	public string GetNotice()
	{
		return notice;
	}

	public void SetNotice(string value)
	{
		notice = value;
	}

	public string GetEncodingScheme()
	{
		return encodingScheme;
	}

	public void SetEncodingScheme(string value)
	{
		encodingScheme = value;
	}

	public int GetMappingScheme()
	{
		return mappingScheme;
	}

	public void SetMappingScheme(int value)
	{
		mappingScheme = value;
	}

	public string GetCharacterSet()
	{
		return characterSet;
	}

	public void SetCharacterSet(string value)
	{
		characterSet = value;
	}

	public bool GetIsBaseFont()
	{
		return isBaseFont;
	}

	public void SetIsBaseFont(bool value)
	{
		isBaseFont = value;
	}

	public decimal GetCapHeight()
	{
		return capHeight;
	}

	public void SetCapHeight(decimal value)
	{
		capHeight = value;
	}

	public decimal GetXHeight()
	{
		return xHeight;
	}

	public void SetXHeight(decimal value)
	{
		xHeight = value;
	}

	public decimal GetAscender()
	{
		return ascender;
	}

	public void SetAscender(decimal value)
	{
		ascender = value;
	}

	public decimal GetDescender()
	{
		return descender;
	}

	public void SetDescender(decimal value)
	{
		descender = value;
	}

	public decimal GetHorizontalStemWidth()
	{
		return horizontalStemWidth;
	}

	public void SetHorizontalStemWidth(decimal value)
	{
		horizontalStemWidth = value;
	}

	public decimal GetVerticalStemWidth()
	{
		return verticalStemWidth;
	}

	public void SetVerticalStemWidth(decimal value)
	{
		verticalStemWidth = value;
	}

	public int GetEscapeCharacter()
	{
		return escapeCharacter;
	}

	public void SetEscapeCharacter(int value)
	{
		escapeCharacter = value;
	}

	public cjd GetCharacterWidth()
	{
		return characterWidth;
	}

	private void SetCharacterWidth(cjd value)
	{
		characterWidth = value;
	}

	public int GetCharacters()
	{
		return characters;
	}

	public void SetCharacters(int value)
	{
		characters = value;
	}

	public DoublePair2 GetVerticalVector()
	{
		return verticalVector;
	}

	private void SetVerticalVector(DoublePair2 value)
	{
		verticalVector = value;
	}

	public bool GetIsFixedV()
	{
		return isFixedV;
	}

	public void SetIsFixedV(bool value)
	{
		isFixedV = value;
	}

	/// <summary>
	/// The coordinates are handed to RotatedRectangle in the order x1, y1, x2, y2, without
	/// reordering or checking them.
	/// </summary>
	public void SetBoundingBox(double x1, double y1, double x2, double y2)
	{
		SetBoundingBox(new RotatedRectangle(x1, y1, x2, y2));
	}

	/// <summary>
	/// Wraps the two components in a new cjd, replacing any earlier width.
	/// </summary>
	public void SetCharacterWidth(double x, double y)
	{
		SetCharacterWidth(new cjd(x, y));
	}

	/// <summary>
	/// Wraps the pair in a DoublePair2, replacing any earlier vector.
	/// </summary>
	public void SetVerticalVector(double x, double y)
	{
		SetVerticalVector(new DoublePair2(x, y));
	}

	/// <summary>
	/// Build can be called more than once; each call reads the current field values and creates a
	/// new dictionary and result object.
	/// </summary>
	public acl Build()
	{
		// Each metric is keyed by yvk(); two metrics with the same key make ToDictionary throw
		// ArgumentException, and a null key throws ArgumentNullException, so keys must be unique
		// and set before Build.
		Dictionary<string, ViewSnapshot> metricsByName = GetCharacterMetrics().ToDictionary((ViewSnapshot metric) => metric.yvk());
		// The third argument is always 0; every other value comes from a getter, in the order the
		// acl constructor expects.
		return new acl(GetAfmVersion(), GetComments(), 0, GetFontName(), GetFullName(), GetFamilyName(), GetWeight(), GetBoundingBox(), GetVersion(), GetNotice(), GetEncodingScheme(), GetMappingScheme(), GetEscapeCharacter(), GetCharacterSet(), GetCharacters(), GetIsBaseFont(), GetVerticalVector(), GetIsFixedV(), GetCapHeight(), GetXHeight(), GetAscender(), GetDescender(), GetUnderlinePosition(), GetUnderlineThickness(), GetItalicAngle(), GetCharacterWidth(), GetHorizontalStemWidth(), GetVerticalStemWidth(), metricsByName);
	}
}
