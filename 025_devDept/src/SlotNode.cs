/*
 * Record node whose ClearDirty advances one state per call. From Unparsed it parses child indices
 * from a delimited list, then an output index from after a separator. From Parsed it resolves the
 * children and the output, noting the last Body and last Surface2 child. From Resolved it only
 * marks itself dirty.
 */
using System;
using System.Collections.Generic;

internal sealed class SlotNode : ParsedRecord
{
	internal SlotNode(int index, string name, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(index, name, expression, records, ref position, flag)
	{
		this.ChildIndices = null;
		this.OutputIndex = -1;
		this.Children = null;
		this.Owner = null;
		this.ClearDirty(records, flag);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		this.IsDirty = false;
		switch (this.Kind)
		{
		case ParseState.Unparsed:
		{
			string expression = this.Expression;
			int open = expression.IndexOf(StringLookup.GetString(1159768709));
			int close = expression.IndexOf(StringLookup.GetString(1159768733));
			this.ChildIndices = new List<int>();
			string input = expression.Substring(open + 1, close - open - 1);
			string token = string.Empty;
			int value = -1;
			while (input.Length > 0)
			{
				TextScanner.NextToken(ref input, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				// A token that does not parse is stored as 0, because int.TryParse sets its output
				// to 0 on failure.
				int.TryParse(token, out value);
				this.ChildIndices.Add(value);
			}
			// Removes everything up to and including the closing delimiter, then everything
			// through the separator. If the separator is missing, IndexOf gives -1 and the second
			// Remove deletes nothing.
			expression = expression.Remove(0, close + 1);
			int separator = expression.IndexOf(StringLookup.GetString(1159775992));
			expression = expression.Remove(0, separator + 1);
			expression = expression.Trim();
			TextScanner.NextToken(ref expression, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			// The first token after the separator, minus its first character, becomes OutputIndex.
			// Unparsable text gives 0.
			int.TryParse(token, out this.OutputIndex);
			this.IsDirty = false;
			this.Kind = ParseState.Parsed;
			return;
		}
		case ParseState.Parsed:
			this.Children = new List<ParsedRecord>();
			for (int i = 0; i < this.ChildIndices.Count; i++)
			{
				int childIndex = this.ChildIndices[i];
				ParsedRecord record = this.FindByIndex(childIndex, records);
				this.Children.Add(record);
				// When several children are Body or Surface2, the later ones overwrite ShapeNode
				// and ParamNode.
				if (record is Body)
				{
					this.ShapeNode = (Body)record;
				}
				else if (record is Surface2)
				{
					this.ParamNode = (Surface2)record;
				}
			}
			this.Output = this.FindByIndex(this.OutputIndex, records);
			// The constructor sets Owner to null and this method never assigns it. The node
			// reaches Resolved only if Owner is set elsewhere before this call and at least one
			// child exists.
			if (this.Children.Count > 0 && this.Owner != null)
			{
				this.IsDirty = true;
				this.Kind = ParseState.Resolved;
				return;
			}
			return;
		case ParseState.Resolved:
			this.IsDirty = true;
			break;
		default:
			return;
		}
	}

	internal List<int> ChildIndices;

	internal int OutputIndex;

	internal List<ParsedRecord> Children;

	internal ParsedRecord Owner;

	internal Body ShapeNode;

	internal Surface2 ParamNode;

	internal Appearance ExtraNode;

	internal ParsedRecord Output;
}
