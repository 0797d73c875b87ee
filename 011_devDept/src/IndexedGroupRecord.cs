/*
 * Holds two integers and a list of point groups, read from and written as text records. Reset
 * parses in two calls: the first splits Text into the two integers, nested integer references, a
 * type string and three flags; the second resolves each reference through the lookup table into
 * CartesianPointData. The public constructor sets the fields directly instead. WriteRecord writes
 * every point, collects the integers that CartesianPointData.Write returns and emits one line
 * through the exporter.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class IndexedGroupRecord : Element2
{
	internal IndexedGroupRecord() { }

	/// <summary>
	/// GetRowIndex returns this field and GetColumnIndex returns leafCount; each stays -1 when its
	/// parsed value is not an integer.
	/// </summary>
	private int sourceEntityIndex = -1;
	private int leafCount = -1;

	/// <summary>
	/// Filled by the first Reset pass; the second pass turns these references into the groups in
	/// faces.
	/// </summary>
	private List<List<int>> indicesFaces;
	private string _meshType;
	private bool someFaceOnLayerTransparent;
	private bool someFaceOnLayerDrawAsWireFrame;
	private bool someFaceOnLayerDrawDiscontinuityEdges;

	#region Parsing
	internal IndexedGroupRecord(int entityIndex, string entityLayerName, string entityName, Dictionary<int, Element2> lookUpTable, ref int lookUpTableIndex, bool readUserData) : base(entityIndex, entityLayerName, entityName, lookUpTable, ref lookUpTableIndex, readUserData)
	{
		Reset(lookUpTable, readUserData);
	}

	public IndexedGroupRecord(int rowIndex, int columnIndex, List<List<CartesianPointData>> itemGroups)
	{
		SetRowIndex(rowIndex);
		SetColumnIndex(columnIndex);
		SetItemGroups(itemGroups);
	}

	/// <summary>
	/// Null until SetItemGroups or the second Reset pass fills it.
	/// </summary>
	private List<List<CartesianPointData>> faces;

	internal int GetRowIndex()
	{
		return sourceEntityIndex;
	}

	internal void SetRowIndex(int value)
	{
		sourceEntityIndex = value;
	}

	internal int GetColumnIndex()
	{
		return leafCount;
	}

	internal void SetColumnIndex(int value)
	{
		leafCount = value;
	}

	internal List<List<CartesianPointData>> GetItemGroups()
	{
		return faces;
	}

	internal void SetItemGroups(List<List<CartesianPointData>> value)
	{
		faces = value;
	}

	/// <summary>
	/// Each call moves one stage on, so faces is usable only after one call while Unparsed and
	/// another once Parsed; a Resolved record only sets Visited.
	/// </summary>
	internal override void Reset(Dictionary<int, Element2> _lookUpTable, bool _readUserData)
	{
		Visited = false;

		switch (Kind)
		{
			case ParseState2.Unparsed: // input of the parameters
				{
					int val_out;
					string val_in;
					string data = Text;

					val_in = string.Empty;
					StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
					if (int.TryParse(val_in, out val_out))
						sourceEntityIndex = val_out;
					StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
					if (int.TryParse(val_in, out val_out))
						leafCount = val_out;

					int index2 = data.IndexOf(StringResources.GetString(923163388));
					int index2_1 = data.IndexOf(StringResources.GetString(923167581));
					// Falls back to a second delimiter when the first is absent.
					if (index2_1 < 0) index2_1 = data.IndexOf(StringResources.GetString(923167572));

					indicesFaces = new List<List<int>>();

					// reads a vector of arrays
					string str = data.Substring(index2 + 1, index2_1 - index2);
					string recordString = string.Empty; // record of the input string

					// Each pass takes the text between the first opening delimiter and the first
					// closing one as one group, then drops everything through that closing
					// delimiter.
					while (str.Length > 0)
					{
						int index3 = str.IndexOf(StringResources.GetString(923163388));
						int index3_1 = str.IndexOf(StringResources.GetString(923163380));
						List<int> innerList = new List<int>();
						string str3 = str.Substring(index3 + 1, index3_1 - index3 - 1);

						while (str3.Length > 0)
						{
							StepValueHelper.SplitTopLevelComma(ref str3, ref recordString);
							recordString = recordString.Trim();
							// The first character of each trimmed item is dropped before parsing,
							// so an item with a one-character prefix and then 12 adds 12; an
							// unparsable item adds -1.
							recordString = recordString.Remove(0, 1);

							int j;
							if (int.TryParse(recordString, out val_out))
								j = val_out;
							else
								j = -1;

							innerList.Add(j);
						}

						indicesFaces.Add(innerList);

						int index3_2 = str.IndexOf(StringResources.GetString(923163380));
						str = str.Remove(0, index3_2 + 1);
					}

					data = data.Remove(0, index2_1 + 3);

					StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
					_meshType = val_in;

					StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
					// Each flag is true only when its field equals the resource string exactly.
					someFaceOnLayerTransparent = val_in == StringResources.GetString(923167562);

					StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
					someFaceOnLayerDrawAsWireFrame = val_in == StringResources.GetString(923167562);

					StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
					someFaceOnLayerDrawDiscontinuityEdges = val_in == StringResources.GetString(923167562);

					Visited = false;
					Kind = ParseState2.Parsed;
				}
				break;

			case ParseState2.Parsed: // setting of the references
				{
					faces = new List<List<CartesianPointData>>();
					foreach (List<int> indicesFace in indicesFaces)
					{
						List<CartesianPointData> face = new List<CartesianPointData>();

						foreach (int index in indicesFace)
						{
							// The as cast leaves a null entry when the found element is not
							// CartesianPointData.
							CartesianPointData _item = (object)Element2.Find(index, _lookUpTable) as CartesianPointData;
							face.Add(_item);
						}

						faces.Add(face);
					}

					// With no groups the record stays Parsed and unvisited, so a later Reset tries
					// the resolution again.
					if (faces.Count > 0)
					{
						Visited = true;
						Kind = ParseState2.Resolved;
					}
				}
				break;

			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}
	#endregion

	#region Overwriting
	internal int WriteRecord(StepExporter writer)
	{
		string header = Convert.ToString(sourceEntityIndex) + StringResources.GetString(923167762) + Convert.ToString(leafCount) + StringResources.GetString(923167762);

		string stringsToWrite = string.Empty;
		List<List<int>> indicesArr = new List<List<int>>();
		int facesCount = faces.Count;
		// The first group's count is used for every group, so each group must be at least that
		// long, and an empty faces list throws here.
		int pointsCount = faces[0].Count;
		for (int i = 0; i < facesCount; i++)
		{
			List<int> indices = new List<int>();
			for (int k = 0; k < pointsCount; k++)
				indices.Add(CartesianPointData.Write(faces[i][k].GetPoint(), writer));
			indicesArr.Add(indices);
		}

		string groupsString = string.Empty;
		StepValueHelper.AppendNestedIntLists(indicesArr, ref groupsString);
		stringsToWrite += groupsString;

		string formString = StringResources.GetString(923148088);
		string firstFlag = StringResources.GetString(923148066);
		string secondFlag = StringResources.GetString(923148066);
		string thirdFlag = StringResources.GetString(923148066);

		string outputString = string.Empty;
		// The integer from WriteEntity is the method's result, and the record's fields are
		// appended to the text it returns.
		int result = writer.WriteEntity(StringResources.GetString(923148055), ref outputString);
		outputString += header;
		outputString += stringsToWrite;
		outputString += formString;
		outputString += firstFlag;
		outputString += secondFlag;
		outputString += thirdFlag;
		outputString += StringResources.GetString(923167892);

		writer.GetWriter().WriteLine(outputString);

		return result;
	}
	#endregion
}
