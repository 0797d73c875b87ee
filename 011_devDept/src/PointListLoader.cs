/// <summary>
/// Reads a block's point list from its Text the first time Reset runs, which the constructor
/// triggers; Visited keeps later Reset calls from parsing again. The text is a count token, then a
/// parenthesised group whose tuples are found by a pattern and split on commas into x, y and z. A
/// negative count or a count above the number of tuples throws FormatException, and extra tuples
/// are ignored.
/// </summary>
sealed class PointListLoader : Element2
{
	devDept.Geometry.Point3D[] points;
	internal PointListLoader(
		int code,
		string layerName,
		string attributesXml,
		System.Collections.Generic.Dictionary<int, Element2> readBlocks,
		ref int i,
		bool utf8
	) : base(
			code,
			layerName,
			attributesXml,
			readBlocks,
			ref i,
			utf8
		)
	{
		Reset(readBlocks, utf8);
	}

	/// <summary>
	/// Gets the block points.
	/// </summary>
	/// <value>The points.</value>
	public devDept.Geometry.Point3D[] GetPoints()
	{
		return points;
	}
	/// <summary>
	/// Sets the block points.
	/// </summary>
	/// <value>The points.</value>
	public void SetPoints(devDept.Geometry.Point3D[] value)
	{
		points = value;
	}
	internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> readBlocks, bool utf8)
	{
		if (!Visited)
		{
			SetPoints(
				ParsePoints()
			);

			Visited = true;
			Kind = ParseState2.Parsed;
		}
	}

	public devDept.Geometry.Point3D[] ParsePoints()
	{
		string[] strArray3;
		// ReadToken and ReadGroup shorten Text as they read it, so the count must be read before
		// the group. Numbers are parsed with the invariant culture, so the decimal separator is
		// '.'.
		int count = int.Parse(ReadToken(ref Text), System.Globalization.CultureInfo.InvariantCulture);

		string[] strArray = MatchTuples(ReadGroup(ref Text));
		if (count < 0 || count > strArray.Length)
		{
			throw new System.FormatException();
		}
		devDept.Geometry.Point3D[] pointArray = new devDept.Geometry.Point3D[count];
		int index = 0;
		foreach (string expr_C0 in strArray)
		{
			if (index >= pointArray.Length)
			{
				break;
			}
			strArray3 = SplitFields(expr_C0);
			// A tuple with fewer than three fields throws IndexOutOfRangeException, and
			// non-numeric text throws FormatException.
			pointArray[index++] = new devDept.Geometry.Point3D(double.Parse(strArray3[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(strArray3[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(strArray3[2], System.Globalization.CultureInfo.InvariantCulture));
		}
		return pointArray;
	}
	/// <summary>
	/// Returns the trimmed text before the first comma and leaves the rest in result. With no
	/// comma, it returns all of it trimmed and empties result. Example: "3, (…)" gives "3".
	/// </summary>
	public static string ReadToken(ref string result)
	{
		int num = result.IndexOf(',');
		if (num < 0)
		{
			string strTemp = result.Trim();
			result = string.Empty;
			return strTemp;
		}
		string aux = result.Substring(0, num).Trim();
		result = result.Substring(num + 1);
		return aux;
	}
	/// <summary>
	/// Returns the trimmed text inside the first '(' and its matching ')', counting nesting.
	/// Example: "(1,2),(3)" gives "1,2" and leaves "(3)". Without '(' it returns an empty string
	/// and leaves result unchanged.
	/// </summary>
	public static string ReadGroup(ref string result)
	{
		int openP = 1;
		int start = result.IndexOf('(');
		if (start == -1)
			return string.Empty;
		int charNum;
		for (charNum = start + 1; charNum < result.Length && openP != 0; charNum++)
		{
			if (result[charNum] == '(')
				openP++;
			else
				if (result[charNum] == ')')
					openP--;
		}
		charNum--;
		string temp = result.Substring(start + 1, (charNum - start - 1)).Trim();
		int intcomma = result.IndexOf(',', charNum);
		if (intcomma != -1)
			if (intcomma > charNum)
				if ((intcomma + 1) < result.Length)
					result = result.Substring(intcomma + 1);
		return temp;
	}
	public static string[] MatchTuples(string result)
	{
		string[] resultStrings = System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<System.Text.RegularExpressions.Match, string>(System.Linq.Enumerable.OfType<System.Text.RegularExpressions.Match>(System.Text.RegularExpressions.Regex.Matches(result, StringResources.GetString(923145622))), (m) => m.Value));
		return resultStrings;
	}
	public static string[] SplitFields(string result)
	{
		return result.Split(',');
	}
}
