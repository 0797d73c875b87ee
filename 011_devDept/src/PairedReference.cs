/*
 * Reads two integer ids from an entity's text and resolves them to PlacementEntity objects in the
 * id dictionary. Reset moves Kind one step per call. Unparsed parses the ids; Parsed looks them up
 * and becomes Resolved only when both are found; Resolved just sets Visited. The constructor seeds
 * the ids with -1 and the references with null before its first Reset.
 */
using System;
using System.Collections.Generic;

internal sealed class PairedReference : Element2
{
	private int first;
	private int second;

	internal PlacementEntity FirstReference;
	internal PlacementEntity SecondReference;

	#region Constructors

	internal PairedReference(int index, string name, string transfName,
		Dictionary<int, Element2> idToAssemblyDictionary, ref int nextFreeId,
		bool connectionsAlreadyConnected) :
		base(index, name, transfName, idToAssemblyDictionary,
			ref nextFreeId, connectionsAlreadyConnected)
	{
		first = -1;
		second = -1;
		FirstReference = null;
		SecondReference = null;

		Reset(idToAssemblyDictionary, connectionsAlreadyConnected);
	}

	#endregion

	/// <summary>
	/// Counts non-overlapping matches of itemToFind whose text, after trimming leading commas and
	/// spaces, starts with a resource string; i jumps past each match, and the result is 0 when
	/// itemToFind is absent.
	/// </summary>
	public static int CountOccurrences(string lineOfText, string itemToFind)
	{
		int numOfOccurrences = 0;
		if (lineOfText.Contains(itemToFind))
		{
			for (int i = 0; i < lineOfText.Length; ++i)
			{
				string next = lineOfText.Substring(i);
				if (next.Length >= itemToFind.Length &&
					lineOfText.Substring(i, itemToFind.Length).Equals(itemToFind) &&
					next.TrimStart(new char[] { ',', ' ' }).StartsWith(StringResources.GetString(923148023)))
				{
					numOfOccurrences++;
					i += (itemToFind.Length - 1);
				}
			}
		}
		return numOfOccurrences;
	}

	// Resolves IDs into Nodes
	internal override void Reset(
		Dictionary<int, Element2> idToAssemblyDictionary, bool connectionsAlreadyConnected)
	{
		Visited = false;

		switch (Kind)
		{
			#region Parse and Fill Connections

			case ParseState2.Unparsed:
				string tmp = Text;
				int numOfOcc = CountOccurrences(tmp, StringResources.GetString(923167762));

				string strChild = string.Empty;
				int result = -1;

				// When the key occurs more than three times, four SplitAtQuote calls advance the
				// text, dropping a first character after each trim; otherwise ReadOptionalValue
				// reads one value off first.
				if (numOfOcc > 3)
				{
					StepValueHelper.SplitAtQuote(ref tmp, ref strChild);
					StepValueHelper.SplitAtQuote(ref tmp, ref strChild);
					strChild = strChild.Trim();
					strChild = strChild.Remove(0, 1);

					StepValueHelper.SplitAtQuote(ref tmp, ref strChild);
					StepValueHelper.SplitAtQuote(ref tmp, ref strChild);
					strChild = strChild.Trim();
					strChild = strChild.Remove(0, 1);
					tmp = strChild;
				}
				else
				{
					StepValueHelper.ReadOptionalValue(ref tmp, ref strChild);
				}

				// Each id field is trimmed and its first character dropped before parsing;
				// int.TryParse yields 0, not -1, when the field is not a number.
				StepValueHelper.SplitTopLevelComma(ref tmp, ref strChild);
				strChild = strChild.Trim();
				strChild = strChild.Remove(0, 1);
				int.TryParse(strChild, out result);
				first = result;

				StepValueHelper.SplitTopLevelComma(ref tmp, ref strChild);
				strChild = strChild.Trim();
				strChild = strChild.Remove(0, 1);
				int.TryParse(strChild, out result);
				second = result;

				Visited = false;
				Kind = ParseState2.Parsed;
				break;
			case ParseState2.Parsed:
				FirstReference = Element2.Find(first, idToAssemblyDictionary) as PlacementEntity;
				SecondReference = Element2.Find(second, idToAssemblyDictionary) as PlacementEntity;

				// If either lookup fails, the state stays Parsed, so a later Reset retries both
				// lookups.
				if (FirstReference != null && SecondReference != null)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
				}
				break;
			#endregion

			#region Connected
			case ParseState2.Resolved:
				Visited = true;
				break;
			#endregion
		}
	}
}
