/*
 * Parses a parenthesised text block into a tree of nodes. Parse cuts out each balanced sub-item
 * with GetSubItem and turns each one with a name before its '(' into a child whose arguments
 * ParseArguments reads. Arguments become strings, flags, and groups of numbers and '#' indexes,
 * each group closed at a parenthesis. The Get methods read these back by position and fall back to
 * -1, an empty string or an unchanged target when out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CommandNode
{
	internal string Name;
	internal int Index;
	internal List<CommandNode> Children;
	/// <summary>
	/// Quoted and non-numeric tokens, in the order they are met; read back with GetString.
	/// </summary>
	private List<string> CharacterType;
	private List<bool> IsDouble;
	/// <summary>
	/// Each inner list is one group of numbers ended by a parenthesis; Indexes groups '#'
	/// references the same way.
	/// </summary>
	private List<List<double>> Points;
	private List<List<int>> Indexes;

	public CommandNode(string name)
	{
		this.Name = name;
		this.Index = -1;

		//first level block
		this.Children = new List<CommandNode>();
		//second level block

		this.CharacterType = new List<string>();
		this.IsDouble = new List<bool>();
		this.Points = new List<List<double>>(); //grouped by block 
		this.Indexes = new List<List<int>>();
	}

	// load definition blocks
	internal void Parse(string block, ref bool isFirst)
	{
		block = block.Trim();

		//skip design
		int pos = block.IndexOf(Constant.BlockSatrt) + 1;
		//block
		while (pos != block.Length - 1)  //- ending block ")" - exit
		{
			string item = string.Empty;
			int start = GetSubItem(block, pos, ref item);
			if (start < 0) // incomplete section
			{
				return;
			}

			int index = item.IndexOf('(');
			if (index > -1)
			{
				string sub = item.Substring(0, index);
				sub = sub.Trim();

				StepValueHelper.TryMapSymbol(ref sub, ref isFirst);

				CommandNode subBlock = new CommandNode(sub);
				subBlock.ParseArguments(sub == null ? item : item);

				AddBlock(subBlock);
			}
			pos = start + 1;
		}
	}

	internal void ParseArguments(string text)
	{
		// process indexes and points
		int startCharacter = 0;  // first quote, or else the opening brace

		int index = text.IndexOf('\'');
		int blockSatart = text.IndexOf('(');
		// A quote is the start only when it comes before the first '(' and is not at position 0.
		if ((index > 0) && (blockSatart > index))
			startCharacter = index;
		else
			startCharacter = blockSatart;

		List<double> lstPoints = new List<double>();
		List<int> lstIndexes = new List<int>();

		// strings and indexes
		for (int i = startCharacter; i < text.Length; i++)
		{
			if (text[i] == ';')
				break;

			string value = string.Empty;

			// get the string between simple quote '
			if (text[i] == '\'')
			{
				while (i < text.Length - 1)
				{
					if (text[i + 1] == '\'') //exit
					{
						break;
					}

					value += text[i + 1];
					i++;
				}
				//pass last
				i++;

				if (value.Length > 0)
				{
					ProcessString(value);
					value = value.Remove(0);
					if (i == text.Length)
						break;
				}
			}

			//get indexes  
			if (text[i] == '#')
			{
				// i is left on the last character of the number, so the loop's increment lands on
				// the delimiter, where a ')' closes the index group.
				int index2 = text.IndexOfAny(new char[] { ',', ' ', ')' }, i + 1);

				value = text.Substring(i + 1, index2 - (i + 1));
				i += index2 - (i + 1);
				value = value.Trim();
				int ir;
				if (int.TryParse(value, out ir))
				{
					lstIndexes.Add(ir);
				}
			}
			else
			{
				// point values, separated by commma  such as: #10725= 10 ( 1, 1, 2, 0.1965, 0.00890802, 0.02, 0,#10912 ) ;
				int index21 = text.IndexOfAny(new char[] { ',', '#', ' ', '(', ')', '\n', '\'', ';' }, i);
				value = text.Substring(i, index21 - i);
				i += index21 - i;

				if (value.Length > 0) 
				{
					double r;
					if (devDept.Geometry.Utility.DoubleTryParse(value, out r))
					{
						lstPoints.Add(r);
					}
					else
					{
						if (value.Contains("1023956"))
						{
							AddIsDouble(false);
						}
						else if (value.Contains("751"))
						{
							AddIsDouble(false);
						}
						else if (value.Contains("1023955"))
						{
							AddIsDouble(true);
						}
						else if (value.Contains("$"))
						{
							ProcessString(value);
						}
						else if (value.Contains("$"))
						{
							ProcessString(value);
						}
						else
						{
							ProcessString(value);
						}
					}
				}
			}

			// For X((1.,2.),#5) the two leading '(' flush nothing, the ')' after 2. stores the
			// points group [1, 2], and the final ')' stores the index group [5].
			if (text[i] == ')' || text[i] == '(')
			{
				if (lstPoints.Count > 0)
				{
					AddPoint(lstPoints);
					lstPoints.Clear();
				}

				if (lstIndexes.Count > 0)
				{
					AddIndex(lstIndexes);
					lstIndexes.Clear();
				}
			}
		}
	}

	private void AddIndex(List<int> target)
	{
		// Copied because the caller clears its working list right after adding it.
		List<int> toAdd = new List<int>(target);
		this.Indexes.Add(toAdd);
	}

	private void AddPoint(List<double> target)
	{
		List<double> toAdd = new List<double>(target);
		this.Points.Add(toAdd);
	}

	private void AddIsDouble(bool target)
	{
		this.IsDouble.Add(target);
	}

	private void ProcessString(string target)   
	{
		this.CharacterType.Add(target);
	}

	private void AddBlock(CommandNode target)
	{
		this.Children.Add(target);
	}

	// block structure: sb sb sb (block1) sb sb sb (block2) ... sb sb (blockn);
	private int GetSubItem(string item, int start, ref string sub)
	{
		int end = -1;
		int braces = -1;

		for (int i = start + 1; i < item.Length; i++)
		{
			char c = item[i];
			if (c == '(')
				braces++;

			if (c == ')')
			{
				if (braces == 0 )
				{
					end = i;
					break;
				}
				else
				braces--;
			}
		}

		int count = end + 1 - start;
		if (count > 0)
		{
			sub = item.Substring(start, count);
			sub = sub.Trim();
		}

		return end;
	}

	// string block
	internal string GetString(int index)
	{
		if (this.CharacterType.Count > index) 
		{
			return this.CharacterType[index];
		}
		return string.Empty;
	}

	// points blocks
	internal void GetDoubleRow(int index, ref List<double> target)
	{
		if (index < this.Points.Count)
		{
			// Hands back the stored list itself, so changes through target change this node's
			// group.
			target = this.Points[index];
		}
	}

	// point values block
	internal double GetDouble(int index, int pos)
	{
		double res = -1.0;
		if ((index < this.Points.Count))
		{
			if (pos < this.Points[index].Count) res = this.Points[index][pos];

		}
		return res;
	}

	//index
	internal int GetInt(int index, int pos)
	{
		int i = -1;
		if ((index < this.Indexes.Count))
		{
			if (pos < this.Indexes[index].Count) i = this.Indexes[index][pos];
		}
		return i;
	}

	// index block
	internal void GetIntRow(int index, ref List<int> target)
	{
		if ((index < this.Indexes.Count))
		{
			target = this.Indexes[index];
		}
	}
}
