/*
 * Holds a list of entity indices that begins as text and is turned into object references in
 * stages by repeated ClearDirty calls. In the Pending state, the text between two delimiters in
 * Expression is split into items, and each item becomes an integer. Once Parsed, each index is
 * looked up in the shared directory to fill the resolved list. That state only becomes Resolved
 * when at least one entry was added. CollectLeaves reads the resolved list, so it needs the
 * Parsed-to-Resolved step to have run. It returns the curve items together with their orientation
 * flags.
 */
using System.Collections.Generic;

internal sealed class IndexSetNode : ParsedRecord
{
	public List<int> Indices;
	List<ParsedRecord> _items;

	public IndexSetNode(int index, string name, string location, Dictionary<int, ParsedRecord> directory, ref int offset, bool readingFileFromDisk)
		: base(index, name, location, directory, ref offset, readingFileFromDisk)
	{
		Indices = null;
		// A record read from input is parsed at once. A later ClearDirty call with the directory
		// is still needed to resolve the indices.
		ClearDirty(directory, readingFileFromDisk);
	}

	/// <summary>
	/// This constructor fills Indices directly and never touches Expression, so the Pending parse
	/// is not needed for indices built in code.
	/// </summary>
	public IndexSetNode(params int[] definition)
	{
		Indices = new List<int>();

		foreach (int entityIndex in definition)
		{
			Indices.Add(entityIndex);
		}
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> directory, bool readingFileFromDisk)
	{
		IsDirty = false;
		string temp;
		int i, retrievedEntityIndex, start, converted;

		switch (Kind)
		{
			case ParseState.Pending:
			{
				string parameters = Expression;

				start = parameters.IndexOf(StringLookup.GetString(1159768709));
				int final = parameters.IndexOf(StringLookup.GetString(1159768733));

				Indices = new List<int>();

				// The slice excludes both delimiters: it runs from one character past the opening
				// delimiter up to the closing one.
				string value = parameters.Substring(start + 1, final - start - 1);
				temp = string.Empty;
				retrievedEntityIndex = -1;

				while (value.Length > 0)
				{
					TextScanner.ReadListValue(ref value, ref temp);

					temp = temp.Trim();
					// After trimming, the first character of each item is dropped before parsing.
					// For example, an item "x12" becomes "12" and parses to 12. An item whose
					// remainder is not an integer is stored as -1, so positions stay aligned with
					// the text.
					temp = temp.Remove(0, 1);

					if (int.TryParse(temp, out retrievedEntityIndex))
						converted = retrievedEntityIndex;
					else
						converted = -1;

					Indices.Add(converted);
				}

				IsDirty = false;
				Kind = ParseState.Parsed;
				return;
			}

			case ParseState.Parsed:
			{
				// Each call rebuilds the resolved list, so it always matches the current Indices
				// in the same order.
				_items = new List<ParsedRecord>();

				for (i = 0; i < Indices.Count; i++)
				{
					retrievedEntityIndex = Indices[i];
					ParsedRecord entity = FindByIndex(retrievedEntityIndex, directory);
					_items.Add(entity);
				}

				// An empty index list leaves the state at Parsed with IsDirty false, so a later
				// call tries to resolve again.
				if (_items.Count > 0)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
					return;
				}

				break;
			}

			case ParseState.Resolved:
			{
				IsDirty = true;
				break;
			}

			default:
				return;
		}
	}

	internal void CollectLeaves(out CurvePart[] curves, ref List<bool> orientations)
	{
		// _items is only assigned by the Parsed branch of ClearDirty. Calling this before that
		// step throws NullReferenceException.
		int entityLength = _items.Count;
		List<CurvePart> validCurves = new List<CurvePart>(entityLength);

		for (int z = 0; z < entityLength; z++)
		{
			WrapperItem wrapper = _items[z] as WrapperItem;

			if (wrapper != null && wrapper.Target != null)
			{
				validCurves.Add(wrapper.Target);
				// Flags are appended to the caller's list, so it stays parallel to curves only if
				// it arrives empty. Items that are neither a wrapper with a target nor a curve are
				// skipped.
				orientations.Add(wrapper.IsPresent);
			}

			CurvePart curve = _items[z] as CurvePart;
			if (curve != null)
			{
				validCurves.Add(curve);
				orientations.Add(curve.Orientation);
			}
		}

		curves = validCurves.ToArray();
	}
}
