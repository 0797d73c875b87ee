/// <summary>
/// Mutable holder of text-drawing settings: a font resource, horizontal and vertical scale, render
/// mode, line width, character and word spacing, a text string and a limit. Each value has a plain
/// getter and setter with no validation or side effects. All fields start at their type defaults
/// except the limit, which starts at 8720.
/// </summary>
internal sealed class TextState
{
	private FontResource font;

	private int horizontalScale;

	private int verticalScale;

	private int renderMode;

	private decimal lineWidth;

	private int charSpacing;

	private int wordSpacing;

	private string text;

	private int limit = 8720;

	public FontResource GetFont() => font;

	public void SetFont(FontResource value) => font = value;

	public int GetHorizontalScale() => horizontalScale;

	public void SetHorizontalScale(int value) => horizontalScale = value;

	public int GetVerticalScale() => verticalScale;

	public void SetVerticalScale(int value) => verticalScale = value;

	public int GetRenderMode() => renderMode;

	public void SetRenderMode(int value) => renderMode = value;

	public int GetLimit() => limit;

	public void SetLimit(int value) => limit = value;

	public decimal GetLineWidth() => lineWidth;

	public void SetLineWidth(decimal value) => lineWidth = value;

	public int GetCharSpacing() => charSpacing;

	public void SetCharSpacing(int value) => charSpacing = value;

	public int GetWordSpacing() => wordSpacing;

	public void SetWordSpacing(int value) => wordSpacing = value;

	public string GetText() => text;

	public void SetText(string value) => text = value;
}
