/*
 * Parses a text body into a grid of item ids plus run-length column and row data, and writes it
 * back out in the same field order. Resolve advances one stage per call. The first call parses the
 * body into raw lists and the next looks each id up through FindById in Registry. After that,
 * later calls only reactivate the node. GetExpandedValues and GetExpandedWeights lazily turn the
 * (count, value) runs into one value per column or row. Render emits width, height, ids, fixed
 * mask and flag text, and the runs rebuilt by AppendRuns through GeometryExporter's writer.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class CharNode : CachedNode
{
	#region Fields

	/// <summary>
	/// Item ids parsed from the body, one list per grid row; an id that fails to parse is stored as
	/// -1. The Parsed stage of Resolve turns these into items.
	/// </summary>
	private List<List<int>> indexRows;
	private string maskText;
	private bool firstFlag;
	private bool secondFlag;
	private bool thirdFlag;
	private List<int> columnCounts;
	private List<int> rowCounts;
	private List<double> columnValues;
	private List<double> rowValues;
	private List<double> expandedValues;

	private List<double> expandedWeights;

	private string trailingText;

	private List<List<CoordinateSet>> items;

	/// <summary>
	/// Both stay -1 unless set through SetWidth/SetHeight or parsed from the body; a field that
	/// fails int.TryParse leaves the -1 in place.
	/// </summary>
	private int width = -1;
	private int height = -1;

	#endregion Fields

	#region constructors 

	internal CharNode() { }

	/// <summary>
	/// Calls Resolve once, which for a node whose Kind is Unparsed only parses the body; a second
	/// Resolve call is needed to look up the CoordinateSet objects.
	/// </summary>
	internal CharNode(int uniqueId, string name, string layerName, System.Collections.Hashtable data)
		: base(uniqueId, name, layerName, data)
	{
        Resolve();
	}

	/// <summary>
	/// Builds a node straight from a grid and its expanded per-column and per-row values, so none
	/// of Resolve's parsing or lookup is needed; the lists are stored by reference.
	/// </summary>
	internal CharNode(int cols, int rows, List<double> xCoord, List<double> yCoord, List<List<CoordinateSet>> picsList)
	{
		SetWidth(cols);
		SetHeight(rows);

		expandedValues = xCoord;
		expandedWeights = yCoord;

		SetItems(picsList);
	}

	#endregion constructors 

	#region Methods 

	/// <summary>
	/// Lazily expands the runs into one value per column and caches the result, so later calls and
	/// SetExpandedValues share one list. Example: columnValues [2.5, 4.0] with columnCounts [3, 1]
	/// yields [2.5, 2.5, 2.5, 4.0]. When nothing is cached, both lists must already be parsed and
	/// columnCounts needs an entry for each value; a count of 0 or less adds nothing.
	/// </summary>
	internal List<double> GetExpandedValues()
	{
		if (expandedValues == null)
		{
			expandedValues = new List<double>();

			for (int i = 0; i < columnValues.Count; i++)
			{
				double dist = columnValues[i];
				int numOfCols = columnCounts[i];

				for (int j = 1; j <= numOfCols; j++) expandedValues.Add(dist);
			}
		}
		
		return expandedValues;
	}

	internal void SetExpandedValues(List<double> xCoord)
	{
		expandedValues = xCoord;
	}

	/// <summary>
	/// Same expansion for rows, from rowValues and rowCounts, cached in expandedWeights until
	/// SetExpandedWeights replaces it.
	/// </summary>
	internal List<double> GetExpandedWeights()
	{
		if (expandedWeights == null)
		{
			expandedWeights = new List<double>();

			for (int i = 0; i < rowValues.Count; i++)
			{
				double dist = rowValues[i];
				int numOfRows = rowCounts[i];

				for (int j = 1; j <= numOfRows; j++) expandedWeights.Add(dist);
			}
		}

		return expandedWeights;
	}

	internal void SetExpandedWeights(List<double> xCoord)
	{
		expandedWeights = xCoord;
	}

	internal int GetWidth()
	{
		return width;
	}

	internal void SetWidth(int cols)
	{
		width = cols;
	}

	internal int GetHeight()
	{
		return height;
	}

	internal void SetHeight(int rows)
	{
		height = rows;
	}

	internal List<List<CoordinateSet>> GetItems()
	{
		return items;
	}

	internal void SetItems(List<List<CoordinateSet>> picsList)
	{
		items = picsList;
	}

	/// <summary>
	/// IsActive is cleared first, so it ends true only on a call that reaches or finds the Resolved
	/// state; Resolved is reached only when at least one row was built.
	/// </summary>
	internal override void Resolve()
	{
		IsActive = false;

		switch (Kind)
		{
			case ParseState2.Unparsed:
				string s = Body;
				string temp = string.Empty;

				// Each SplitFirstField call, as used here, moves the next field of s into temp and
				// leaves the rest in s; the first two fields are the width and the height.
				ArgumentText.SplitFirstField(ref s, ref temp);
				int count;
				if (int.TryParse(temp, out count))
					width = count;
				
				ArgumentText.SplitFirstField(ref s, ref temp);
				if (int.TryParse(temp, out count))
					height = count;

				int firstLbrackIdx = s.IndexOf(StringTable.plg(-908939393));
				int endIdx = s.IndexOf(StringTable.plg(-908957491));
				if (endIdx < 0)
					endIdx = s.IndexOf(StringTable.plg(-908884340));
				indexRows = new List<List<int>>();

				// The length endIdx - firstLbrackIdx keeps the character at endIdx in interval,
				// unlike the later blocks, which stop just before their closing marker.
				string interval = s.Substring(firstLbrackIdx + 1, endIdx - firstLbrackIdx);

				temp = string.Empty;
				int index = -1;
				// Each pass takes the text between the first opening and first closing marker as
				// one row, then drops interval up to and including that closing marker.
				while (interval.Length > 0)
				{
					int nFirstLbrack = interval.IndexOf(StringTable.plg(-908939393));
					int nFirstRbrack = interval.IndexOf(StringTable.plg(-908939401));

					List<int> indices = new List<int>();
					string indicesSub = interval.Substring(nFirstLbrack + 1, nFirstRbrack - nFirstLbrack - 1);
					while (indicesSub.Length > 0)
					{
						ArgumentText.SplitFirstField(ref indicesSub, ref temp);
						temp = temp.Trim();
						// The first character of each field is removed before parsing; a value
						// that then fails int.TryParse is kept as -1, so the row keeps its length.
						temp = temp.Remove(0, 1);
						if (int.TryParse(temp, out index))
							indices.Add(index);
						else
							indices.Add(-1);
					}

					indexRows.Add(indices);
					int nLastRbrack = interval.IndexOf(StringTable.plg(-908939401));
					interval = interval.Remove(0, nLastRbrack + 1);
				}

				// Skips the end marker found above plus the two characters after it, so s starts
				// at the mask field.
				s = s.Remove(0, endIdx + 3);

				ArgumentText.SplitFirstField(ref s, ref temp);
				maskText = temp;

                ArgumentText.SplitFirstField(ref s, ref temp);
                // A flag is true only when its field equals this exact table string; any other
                // text gives false.
                if (temp == StringTable.plg(-908953456))
                    firstFlag = true;
                else
                    firstFlag = false;

                ArgumentText.SplitFirstField(ref s, ref temp);
                if (temp == StringTable.plg(-908953456))
                    secondFlag = true;
                else
                    secondFlag = false;

                ArgumentText.SplitFirstField(ref s, ref temp);
                if (temp == StringTable.plg(-908953456))
                    thirdFlag = true;
                else
                    thirdFlag = false;

                // Four bracketed lists follow, in this order: column counts, row counts, column
                // values, row values. Each is cut out between its first opening and closing
                // markers, and s is then cut past that closing marker and one more character.
                // AppendRuns writes them back in the same order.
                columnCounts = new List<int>();

				firstLbrackIdx = s.IndexOf(StringTable.plg(-908939393));
				endIdx = s.IndexOf(StringTable.plg(-908939401));

				interval = s.Substring(firstLbrackIdx + 1, endIdx - firstLbrackIdx - 1);

				while (interval.Length > 0)
				{
					ArgumentText.SplitFirstField(ref interval, ref temp);
					temp = temp.Trim();
					// A count that fails to parse is added as 0, since int.TryParse sets its out
					// value to 0 on failure.
					int.TryParse(temp, out count);
					columnCounts.Add(count);
				}

				s = s.Remove(0, endIdx + 2);

				rowCounts = new List<int>();

				firstLbrackIdx = s.IndexOf(StringTable.plg(-908939393));
				endIdx = s.IndexOf(StringTable.plg(-908939401));
				interval = s.Substring(firstLbrackIdx + 1, endIdx - firstLbrackIdx - 1);

				while (interval.Length > 0)
				{
					ArgumentText.SplitFirstField(ref interval, ref temp);
					temp = temp.Trim();
					int.TryParse(temp, out count);
					rowCounts.Add(count);
				}

				s = s.Remove(0, endIdx + 2);

				columnValues = new List<double>();

				firstLbrackIdx = s.IndexOf(StringTable.plg(-908939393));
				endIdx = s.IndexOf(StringTable.plg(-908939401));
				interval = s.Substring(firstLbrackIdx + 1, endIdx - firstLbrackIdx - 1);

				while (interval.Length > 0)
				{
					ArgumentText.SplitFirstField(ref interval, ref temp);
					temp = temp.Trim();
					double dist = Utility.DoubleParse(temp);
					columnValues.Add(dist);
				}

				s = s.Remove(0, endIdx + 2);

				rowValues = new List<double>();

				firstLbrackIdx = s.IndexOf(StringTable.plg(-908939393));
				endIdx = s.IndexOf(StringTable.plg(-908939401));
				interval = s.Substring(firstLbrackIdx + 1, endIdx - firstLbrackIdx - 1);

				while (interval.Length > 0)
				{
					ArgumentText.SplitFirstField(ref interval, ref temp);
					temp = temp.Trim();
					double dist = Utility.DoubleParse(temp);
					rowValues.Add(dist);
				}

				s = s.Remove(0, endIdx + 2);

				ArgumentText.SplitFirstField(ref s, ref temp);
				trailingText = temp;

				// Only the text is parsed at this point; the id lookup runs on the next Resolve
				// call.
				IsActive = false;
				Kind = ParseState2.Parsed;

				break;
			case ParseState2.Parsed:

				items = new List<List<CoordinateSet>>();

				for (int idx1 = 0; idx1 < indexRows.Count; idx1++)
				{
					List<int> lineOfIndices = indexRows[idx1];

					List<CoordinateSet> pics = new List<CoordinateSet>();

					for (int idx2 = 0; idx2 < lineOfIndices.Count; idx2++)
					{
						int itemIndex = lineOfIndices[idx2];
						// An id with no match, or whose object is not a CoordinateSet, leaves null
						// at that spot in the grid.
						CoordinateSet pic = FindById(itemIndex, Registry) as CoordinateSet;
						pics.Add(pic);
					}

					items.Add(pics);
				}

				// With no rows the node stays Parsed and inactive, so a later call runs the lookup
				// again.
				if (items.Count > 0)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}

				break;
			case ParseState2.Resolved:

				IsActive = true;

				break;
		}
	}

	/// <summary>
	/// Writes the node as one line: a label from GeometryExporter.WriteLabel, width and height, the
	/// id grid, the mask and flag texts, the runs from AppendRuns and a closing string. It returns
	/// what WriteLabel returned. items must hold at least one row, and every row at least as many
	/// entries as the first, because the column count comes from items[0].
	/// </summary>
	internal int Render()
	{
		string file = Convert.ToString(width) + StringTable.plg(-908930337) + Convert.ToString(height) + StringTable.plg(-908930337);

		string indicesLs = string.Empty;

		List<List<int>> picsIndices = new List<List<int>>();
		int rows = items.Count;
		int cols = items[0].Count;
		for (int i = 0; i < rows; i++)
		{
			List<int> colIndices = new List<int>();
			for (int j = 0; j < cols; j++)
			{
				// Each grid entry is turned back into an id through prc applied to its pra value;
				// a null entry throws here.
				int index = CoordinateSet.prc(items[i][j].pra());
				colIndices.Add(index);
			}

			picsIndices.Add(colIndices);
		}
		string indices = string.Empty;
		ArgumentText.AppendNestedLists(picsIndices, ref indices);
		indicesLs += indices;

		// The mask and the three flags are written from fixed table strings, not from maskText or
		// the parsed flag fields.
		string mask = StringTable.plg(-908881263);
		string firstFlagText = string.Empty;
		firstFlagText = StringTable.plg(-908881153);
		string secondFlagText = string.Empty;
		secondFlagText = StringTable.plg(-908881153);
		string thirdFlagText = string.Empty;
		thirdFlagText = StringTable.plg(-908881153);

		string last = string.Empty;
		AppendRuns(ref last);

		string serializedStr = string.Empty;
		int arrLength = GeometryExporter.WriteLabel(StringTable.plg(-908857664), ref serializedStr);
		serializedStr += file;
		serializedStr += indicesLs;
		serializedStr += mask;
		serializedStr += firstFlagText;
		serializedStr += secondFlagText;
		serializedStr += thirdFlagText;
		serializedStr += last;
		serializedStr += StringTable.plg(-908979082);
		GeometryExporter.GetWriter().WriteLine(serializedStr);

		return arrLength;
	}

	/// <summary>
	/// Rebuilds runs from the expanded per-column and per-row values. BuildRuns fills a list of
	/// RatioIndexPair, and each pair's rbg goes into a count list and its rbf into a value list.
	/// The four lists are appended as column counts, row counts, column values and row values, the
	/// order Resolve reads them in.
	/// </summary>
	private void AppendRuns(ref string last)
	{
		List<double> xCoords = GetExpandedValues();
		List<RatioIndexPair> xList = new List<RatioIndexPair>();

		BuildRuns(xCoords, ref xList);

		List<int> colDistrib = new List<int>();
		List<double> xSegCoord = new List<double>();
		foreach (RatioIndexPair seg in xList)
		{
			xSegCoord.Add(seg.rbf);
			colDistrib.Add(seg.rbg);
		}

		string columns = string.Empty;
		ArgumentText.AppendInts(colDistrib, ref columns);
		columns += StringTable.plg(-908930337);

		last = last + columns;

		List<double> yCoords = GetExpandedWeights();
		List<RatioIndexPair> yList = new List<RatioIndexPair>();

		BuildRuns(yCoords, ref yList);

		List<int> rowDistrib = new List<int>();
		List<double> ySegCoord = new List<double>();
		foreach (RatioIndexPair seg in yList)
		{
			ySegCoord.Add(seg.rbf);
			rowDistrib.Add(seg.rbg);
		}

		string rows = string.Empty;
		ArgumentText.AppendInts(rowDistrib, ref rows);
		rows += StringTable.plg(-908930337);

		last = last + rows;

		string columnsCoord = string.Empty;
		ArgumentText.AppendDoubles(xSegCoord, ref columnsCoord);
		columnsCoord += StringTable.plg(-908930337);

		last = last + columnsCoord;

		string rowsCoord = string.Empty;
		ArgumentText.AppendDoubles(ySegCoord, ref rowsCoord);

		last = last + rowsCoord + StringTable.plg(-908884417);
	}

	#endregion Methods 
}
