using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class Binding : Element2
{
	internal ItemBinding Target;
	internal CoordinateFrame Source;
	private int targetId;
	private int sourceId;

	internal Binding(int a, string b, string c, Hashtable d) : base(a, b, c, d)
	{
		Target = null;
		Source = null;
		ResolveState();
	}

	internal override void ResolveState()
	{
		IsResolved = false;
		switch (State)
		{
			case ParseState.Pending:
				string text = Definition;
				// This strips every '(' by always removing the first character. That works only
				// while each '(' is leading, so a '(' in the middle would remove the wrong
				// characters.
				int i = text.IndexOf('(');
				while (i > -1)
				{
					text = text.Remove(0, 1);
					i = text.IndexOf('(');
				}
				i = text.IndexOf(')');
				while (i > -1)
				{
					text = text.Remove(i, 1);
					i = text.IndexOf(')');
				}
				string token = string.Empty;
				int value;
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value))
				{
					targetId = value;
				}
				else
				{
					targetId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value))
				{
					sourceId = value;
				}
				else
				{
					sourceId = -1;
				}
				IsResolved = false;
				State = ParseState.Parsed;
				break;
			// Unlike the other elements, this one never moves to Resolved, so IsResolved stays
			// false even when both lookups succeed. A lookup of the wrong type yields null through
			// "as".
			case ParseState.Parsed:
				Target = FindEntity(targetId, EntityTable) as ItemBinding;
				Source = FindEntity(sourceId, EntityTable) as CoordinateFrame;
				break;
			case ParseState.Resolved:
				IsResolved = true;
				break;
		}
	}
}
