/*
 * Turns a text of parenthesized calls into a tree of CallNode objects and stores each call's
 * arguments by kind. Parse cuts each balanced 'name(...)' group out with FindClosing and makes it
 * a child, and the child's ParseArguments sorts its tokens into strings, flags, numbers and
 * '#'-prefixed integers. Numbers and integers are stored in groups, one per parenthesized run, so
 * GetNumber and GetInt take a group index and a position within it and return -1 when either is
 * out of range.
 */
using System.Collections.Generic;

internal sealed class CallNode
{
	internal string name;

	internal int index;

	internal List<CallNode> children = new List<CallNode>();

	private List<string> strings = new List<string>();

	private List<bool> flags = new List<bool>();

	private List<List<double>> numbers = new List<List<double>>();

	private List<List<int>> integers = new List<List<int>>();

	public CallNode(string name)
	{
		this.name = name;
		index = -1;
	}

	internal void Parse(string value)
	{
		value = value.Trim();
		// Parsing starts after the first 'm', or at 0 when there is none. Example: 'm foo(1,2)
		// bar(3)' gives the children foo and bar, after which FindClosing finds no further group
		// and the loop stops.
		int position = value.IndexOf("m") + 1;
		int lastIndex = value.Length - 1;
		while (position != lastIndex) {
			string group = string.Empty;
			int closeIndex = FindClosing(value, position, ref group);
			if (closeIndex < 0) {
				break;
			}
			int parenIndex = group.IndexOf('(');
			if (parenIndex > -1) {
				string callName = group.Substring(0, parenIndex);
				callName = callName.Trim();
				ArgumentText.MapTypeName(ref callName);
				CallNode t = new CallNode(callName);
				t.ParseArguments(group);
				AddChild(t);
			}
			position = closeIndex + 1;
		}
	}

	internal void ParseArguments(string value)
	{
		int position;
		int quoteIndex = value.IndexOf('\'');
		int parenIndex = value.IndexOf('(');
		// Scanning starts at the first '(' unless a quote comes before it at an index above 0, in
		// which case it starts at the quote.
		position = ((quoteIndex <= 0 || parenIndex <= quoteIndex) ? parenIndex : quoteIndex);
		List<double> numberList = new List<double>();
		List<int> integerList = new List<int>();
		for (; position < value.Length && value[position] != ';'; position++) {
			string token = string.Empty;
			if (value[position] == '\'') {
				while (position < value.Length - 1 && value[position + 1] != '\'') {
					token += value[position + 1];
					position++;
				}
				position++;
				if (token.Length > 0) {
					AddString(token);
					token = token.Remove(0);
					if (position == value.Length) {
						break;
					}
				}
			}
			if (value[position] != '#') {
				int delimiterIndex = value.IndexOfAny(new[] { ',', '#', ' ', '(', ')', '\n', '\'', ';' }, position);
				token = value.Substring(position, delimiterIndex - position);
				position += delimiterIndex - position;
				if (token.Length > 0) {
					// Tokens that parse as numbers are held until the group closes. A token
					// containing '<' or '/' adds a false flag, one containing '>' adds a true
					// flag, and anything else is stored as a string.
					if (devDept.Geometry.Utility.DoubleTryParse(token, out double result)) {
						numberList.Add(result);
					}
					else if (token.Contains("<"))
					{
						AddFlag(false);
					}
					else if (token.Contains("/"))
					{
						AddFlag(false);
					}
					else if (token.Contains(">"))
					{
						AddFlag(true);
					}
					else if (token.Contains("["))
					{
						AddString(token);
					}
					else if (token.Contains("("))
					{
						AddString(token);
					}
					else
					{
						AddString(token);
					}
				}
			}
			else {
				// A '#' starts an integer that runs to the next comma, space or ')'; text that is
				// not an integer is dropped.
				int integerEnd = value.IndexOfAny(new[] { ',', ' ', ')' }, position + 1);
				token = value.Substring(position + 1, integerEnd - (position + 1));
				position += integerEnd - (position + 1);
				token = token.Trim();
				if (int.TryParse(token, out int number)) {
					integerList.Add(number);
				}
			}
			// A '(' or ')' closes the current run, and pending numbers and integers are stored as
			// new groups. Example: 'foo(1,2)' stores the group [1, 2], so GetNumber(0, 1) returns
			// 2.
			if (value[position] == ')' || value[position] == '(') {
				if (numberList.Count > 0) {
					AddNumbers(numberList);
					numberList.Clear();
				}
				if (integerList.Count > 0) {
					AddIntegers(integerList);
					integerList.Clear();
				}
			}
		}
	}

	private void AddIntegers(List<int> value)
	{
		List<int> item = new List<int>(value);
		integers.Add(item);
	}

	private void AddNumbers(List<double> value)
	{
		List<double> item = new List<double>(value);
		numbers.Add(item);
	}

	private void AddFlag(bool value)
	{
		flags.Add(value);
	}

	private void AddString(string value)
	{
		strings.Add(value);
	}

	private void AddChild(CallNode child)
	{
		children.Add(child);
	}

	private int FindClosing(string str, int start, ref string snip)
	{
		int closeIndex = -1;
		// Depth starts at -1, so the first '(' after start brings it to 0 and the ')' seen at
		// depth 0 is the matching one; the character at start itself is not examined.
		int depth = -1;
		for (int i = start + 1; i < str.Length; i++) {
			char c = str[i];
			if (c == '(') {
				depth++;
			}
			if (c == ')') {
				if (depth == 0) {
					closeIndex = i;
					break;
				}
				depth--;
			}
		}
		int length = closeIndex + 1 - start;
		// When nothing closes, closeIndex is -1, snip is left untouched and -1 is returned.
		if (length > 0) {
			snip = str.Substring(start, length);
			snip = snip.Trim();
		}
		return closeIndex;
	}

	internal string GetStringArg(int index)
	{
		if (strings.Count > index) {
			return strings[index];
		}
		return string.Empty;
	}

	/// <summary>
	/// Leaves values unchanged when index is out of range; otherwise it hands back the stored list
	/// itself, so edits made through it change this node.
	/// </summary>
	internal void GetNumberArgs(int index, ref List<double> values)
	{
		if (index < numbers.Count) {
			values = numbers[index];
		}
	}

	internal double GetNumber(int index, int valueID)
	{
		double result = -1.0;
		if (index < numbers.Count && valueID < numbers[index].Count) {
			result = numbers[index][valueID];
		}
		return result;
	}

	internal int GetInt(int index, int valueID)
	{
		int result = -1;
		if (index < integers.Count && valueID < integers[index].Count) {
			result = integers[index][valueID];
		}
		return result;
	}

	internal void GetIntArgs(int index, ref List<int> values)
	{
		if (index < integers.Count) {
			values = integers[index];
		}
	}
}
