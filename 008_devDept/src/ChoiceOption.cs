/*
 * Immutable record of an int index, a visibility flag, a name and an optional alias, where
 * HasAlias is fixed at construction to whether an alias was passed. ToString formats index, name
 * and visibility but not the alias.
 */
using System.Text;

internal sealed class ChoiceOption
{
	private readonly int index;
	private readonly bool visible;
	private readonly string name;
	private readonly string alias;
	private readonly bool hasAlias;

	public ChoiceOption(int bytesPerPixel, bool isBgra, string pixelFormatName, string colorProfileName = null)
	{
		this.index = bytesPerPixel;
		this.visible = isBgra;
		this.name = pixelFormatName;
		this.alias = colorProfileName;
		this.hasAlias = colorProfileName != null;
	}

	public int GetIndex()
	{
		return this.index;
	}

	public bool IsVisible()
	{
		return this.visible;
	}

	public string GetName()
	{
		return this.name;
	}

	public string GetAlias()
	{
		return this.alias;
	}

	public bool HasAlias()
	{
		return this.hasAlias;
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984740833), this.GetIndex(), this.GetName(), this.IsVisible());
	}
}
