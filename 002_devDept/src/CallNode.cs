using System.Collections.Generic;

/// <summary>
/// Tree of call expressions, each keeping its parsed arguments sorted into lists by kind.
/// </summary>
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
		// The scan starts just past the first 'm'; with none present, IndexOf gives -1 and the
		// scan starts at 0.
		int num = value.IndexOf("m") + 1;
		int num2 = value.Length - 1;
		while (num != num2) {
			string text = string.Empty;
			// Each balanced "(...)" group found becomes a child when it contains '('.
			int num3 = FindClosing(value, num, ref text);
			if (num3 < 0) {
				break;
			}
			int num4 = text.IndexOf('(');
			if (num4 > -1) {
				string value2 = text.Substring(0, num4);
				value2 = value2.Trim();
				ArgumentText.MapTypeName(ref value2);
				CallNode t = new CallNode(value2);
				t.ParseArguments(text);
				AddChild(t);
			}
			num = num3 + 1;
		}
	}

	internal void ParseArguments(string value)
	{
		int num;
		int num2 = value.IndexOf('\'');
		int num3 = value.IndexOf('(');
		// A quote appearing before the '(' means the arguments start at that quote.
		num = ((num2 <= 0 || num3 <= num2) ? num3 : num2);
		List<double> list = new List<double>();
		List<int> list2 = new List<int>();
		for (; num < value.Length && value[num] != ';'; num++) {
			string text = string.Empty;
			if (value[num] == '\'') {
				// The text between quotes is kept as a single string argument.
				while (num < value.Length - 1 && value[num + 1] != '\'') {
					text += value[num + 1];
					num++;
				}
				num++;
				if (text.Length > 0) {
					AddString(text);
					text = text.Remove(0);
					if (num == value.Length) {
						break;
					}
				}
			}
			// A '#' marks an integer argument, and anything else is parsed as a number, a flag or
			// a string.
			if (value[num] != '#') {
				// When no delimiter follows, IndexOfAny gives -1 and Substring throws.
				int num4 = value.IndexOfAny(new[] { ',', '#', ' ', '(', ')', '\n', '\'', ';' }, num);
				text = value.Substring(num, num4 - num);
				num += num4 - num;
				if (text.Length > 0) {
					if (devDept.Geometry.Utility.DoubleTryParse(text, out double result)) {
						list.Add(result);
					}
					else if (text.Contains("<"))
					{
						AddFlag(false);
					}
					else if (text.Contains("/"))
					{
						AddFlag(false);
					}
					else if (text.Contains(">"))
					{
						AddFlag(true);
					}
					else if (text.Contains("["))
					{
						AddString(text);
					}
					else if (text.Contains("("))
					{
						AddString(text);
					}
					else
					{
						AddString(text);
					}
				}
			}
			else {
				int num5 = value.IndexOfAny(new[] { ',', ' ', ')' }, num + 1);
				text = value.Substring(num + 1, num5 - (num + 1));
				num += num5 - (num + 1);
				text = text.Trim();
				if (int.TryParse(text, out int number)) {
					list2.Add(number);
				}
			}
			// Each parenthesis closes a group, so "(1,2)(3)" yields the number lists [1,2] and
			// [3].
			if (value[num] == ')' || value[num] == '(') {
				if (list.Count > 0) {
					AddNumbers(list);
					list.Clear();
				}
				if (list2.Count > 0) {
					AddIntegers(list2);
					list2.Clear();
				}
			}
		}
	}

	private void AddIntegers(List<int> value)
	{
		// A copy is stored, because the caller clears its own list afterwards.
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
		// The depth begins at -1, so the first '(' brings it to 0, and the ')' matching it at
		// depth 0 closes the group.
		int num = -1;
		int num2 = -1;
		for (int i = start + 1; i < str.Length; i++) {
			char c = str[i];
			if (c == '(') {
				num2++;
			}
			if (c == ')') {
				if (num2 == 0) {
					num = i;
					break;
				}
				num2--;
			}
		}
		int num3 = num + 1 - start;
		// When nothing closes, num is -1, snip is left untouched and -1 is returned.
		if (num3 > 0) {
			snip = str.Substring(start, num3);
			snip = snip.Trim();
		}
		return num;
	}

	internal string GetStringArg(int index)
	{
		if (strings.Count > index) {
			return strings[index];
		}
		return string.Empty;
	}

	internal void GetNumberArgs(int index, ref List<double> values)
	{
		if (index < numbers.Count) {
			values = numbers[index];
		}
	}

	internal double GetNumber(int index, int valueID)
	{
		// An index out of range returns -1, which cannot be told apart from a real -1 value.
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
