/*
 * Reads three integer components from a parsed property map and caches their sum. The constructor
 * looks up one key, requires its value to be a command list of at least three items and converts
 * the first three to ints. A null map throws ArgumentNullException; a missing key, a value of
 * another type or a short list throws ParseException.
 */
using System;
using System.Runtime.CompilerServices;



internal sealed class ComponentTriple
{

	public ComponentTriple(PropertyMap properties)
	{
		if (properties == null)
		{
			throw new ArgumentNullException(StringTable.lha(873955989));
		}
		Expression2 value;
		ReadOnlyCommandList components = null;
		if (properties.TryGet(InternedString.Key522, out value))
		{
			components = value as ReadOnlyCommandList;
		}
		if (components == null)
		{
			throw new ParseException(string.Format(StringTable.lha(873955968), value));
		}
		// Items past the third are ignored, so a list of five keeps only indexes 0 to 2.
		if (components.GetValue().Count < 3)
		{
			throw new ParseException(string.Format(StringTable.lha(873956039), components));
		}
		this.first = ItemExtensions.GetItemAt(components, 0).ToInt();
		this.second = ItemExtensions.GetItemAt(components, 1).ToInt();
		this.third = ItemExtensions.GetItemAt(components, 2).ToInt();
		// Computed once here: components 2, 3 and 4 give a sum of 9.
		this.sum = this.FirstComponent() + this.SecondComponent() + this.ThirdComponent();
	}

	public int FirstComponent()
	{
		return this.first;
	}

	public int SecondComponent()
	{
		return this.second;
	}

	public int ThirdComponent()
	{
		return this.third;
	}

	public int ComponentSum()
	{
		return this.sum;
	}



	private readonly int first;
	private readonly int second;
	private readonly int third;
	private readonly int sum;
}



