/*
 * Reads three comma-separated fields from the element text when it is constructed. The second
 * field becomes an integer index, the third a string value, and the first is read and then
 * overwritten. After trimming, each field loses its first character. A later ResolveState call
 * marks the element Resolved once a value has been stored.
 */
using System.Collections;

internal sealed class ConfigLineParser : Element2
{
	internal ConfigLineParser(int length, string startTag, string endTag, Hashtable ancestors)
		: base(length, startTag, endTag, ancestors)
	{
		this.index = -1;
		this.value = null;
		this.ResolveState();
	}

	internal override void ResolveState()
	{
		this.IsResolved = false;
		ParseState state = this.State;
		if (state != ParseState.Unparsed)
		{
			if (state == ParseState.Parsed)
			{
				bool flag = this.value != null;
				if (flag)
				{
					this.IsResolved = true;
					this.State = ParseState.Resolved;
				}
			}
			else if (state == ParseState.Resolved)
			{
				this.IsResolved = true;
			}
		}
		else
		{
			string text = this.Text;
			string text2 = string.Empty;
			int num = -1;
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			text2 = text2.Trim();
			text2 = text2.Remove(0, 1);
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			text2 = text2.Trim();
			text2 = text2.Remove(0, 1);
			// If the second field is not an integer, TryParse sets num to 0, so index becomes 0
			// and not the constructor's -1.
			int.TryParse(text2, out num);
			this.index = num;
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			text2 = text2.Trim();
			text2 = text2.Remove(0, 1);
			this.value = text2;
			this.IsResolved = false;
			this.State = ParseState.Parsed;
		}
	}

	private int index;

	private string value;
}
