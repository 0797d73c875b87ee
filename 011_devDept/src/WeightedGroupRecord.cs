using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

/// <summary>
/// Record of a point grid whose two parameter directions carry knot values with multiplicities.
/// </summary>
internal sealed class WeightedGroupRecord : Element2
{
	internal WeightedGroupRecord()
	{

	}

	internal WeightedGroupRecord(int entityIndex, string entityLayerName, string entityName, Dictionary<int, Element2> lookUpTable, ref int lookUpTableIndex, bool readUserData) : base(entityIndex, entityLayerName, entityName, lookUpTable, ref lookUpTableIndex, readUserData)
	{
		Reset(lookUpTable, readUserData);
	}

	/// <summary>
	/// Builds a record ready to write; the expanded knot lists are supplied directly, so the lazy
	/// expansion in the getters never runs.
	/// </summary>
	internal WeightedGroupRecord(int rowIndex, int columnIndex, List<double> expandedU, List<double> expandedV, List<List<CartesianPointData>> itemGroups)
	{
		SetRowIndex(rowIndex);
		SetColumnIndex(columnIndex);
		this.expandedU = expandedU;
		this.expandedV = expandedV;
		SetItemGroups(itemGroups);
	}

	private int sourceEntityIndex = -1;
	private int leafCount = -1;
	private List<List<int>> indicesFaces;
	private string meshType;
	private bool someFaceOnLayerTransparent;
	private bool someFaceOnLayerDrawAsWireFrame;
	private bool someFaceOnLayerDrawDiscontinuityEdges;
	private List<int> indicesEmptyFaces;
	private List<int> indicesEmptyPathLoops;
	private List<double> prevU;
	private List<double> prevV;
	private List<double> expandedU;
	private List<double> expandedV;
	private string userData;
	private List<List<CartesianPointData>> faces;

	/// <summary>
	/// Expands (value, multiplicity) runs into a flat knot list, capped at grid rows + row index +
	/// 1. Example: values [0,1] with multiplicities [3,3], 3 rows and index 2 give [0,0,0,1,1,1].
	/// The result is cached until replaced.
	/// </summary>
	internal List<double> GetExpandedFirst()
	{
		if (expandedU == null)
		{
			expandedU = new List<double>();
			long maxCount = (long)indicesFaces.Count + sourceEntityIndex + 1;
			// Extra values or multiplicities without a partner are ignored.
			int runCount = Math.Min(prevU.Count, indicesEmptyFaces.Count);
			for (int i = 0; i < runCount; i++)
			{
				double value = prevU[i];
				int multiplicity = indicesEmptyFaces[i];
				for (int k = 1; k <= multiplicity && expandedU.Count < maxCount; k++)
					expandedU.Add(value);
			}
		}
		return expandedU;
	}

	internal void SetExpandedFirst(List<double> value)
	{
		expandedU = value;
	}

	internal List<double> GetExpandedSecond()
	{
		if (expandedV == null)
		{
			expandedV = new List<double>();
			// The column count is taken from the first row; an empty grid gives 0.
			int columnPoints = indicesFaces.Count > 0 ? indicesFaces[0].Count : 0;
			long maxCount = (long)columnPoints + leafCount + 1;
			int runCount = Math.Min(prevV.Count, indicesEmptyPathLoops.Count);
			for (int i = 0; i < runCount; i++)
			{
				double value = prevV[i];
				int multiplicity = indicesEmptyPathLoops[i];
				for (int k = 1; k <= multiplicity && expandedV.Count < maxCount; k++)
					expandedV.Add(value);
			}
		}
		return expandedV;
	}

	internal void SetExpandedSecond(List<double> value)
	{
		expandedV = value;
	}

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
	/// Runs in two passes: the first parses the text and the second resolves point references
	/// through the lookup table.
	/// </summary>
	internal override void Reset(Dictionary<int, Element2> _lookUpTable, bool _readUserData)
	{
		Visited = false;

		string str;
		string data;
		string val_in;
		int ret;
		int j;
		List<int> innerList;
		int val_out;
		string recordString;
		int index2;
		int index2_1;
		switch (Kind)
		{
			case ParseState2.Unparsed: // input of the parameters
				data = Text;
				val_in = string.Empty;
				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
				if (int.TryParse(val_in, out ret))
					sourceEntityIndex = ret;
				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
				if (int.TryParse(val_in, out ret))
					leafCount = ret;

				// The grid spans from the first opening bracket to the closing marker; the first
				// marker is tried before the alternative.
				index2 = data.IndexOf(StringResources.GetString(923163388));
				index2_1 = data.IndexOf(StringResources.GetString(923167581));
				if (index2_1 < 0) index2_1 = data.IndexOf(StringResources.GetString(923167572));

				indicesFaces = new List<List<int>>();

				str = data.Substring(index2 + 1, index2_1 - index2);
				recordString = string.Empty; // record of the input string

				val_out = -1;
				while (str.Length > 0)
				{
					int index3 = str.IndexOf(StringResources.GetString(923163388));
					int index3_1 = str.IndexOf(StringResources.GetString(923163380));
					innerList = new List<int>();
					string str3 = str.Substring(index3 + 1, index3_1 - index3 - 1);

					while (str3.Length > 0)
					{
						StepValueHelper.SplitTopLevelComma(ref str3, ref recordString);
						recordString = recordString.Trim();
						// deletes the first character
						recordString = recordString.Remove(0, 1);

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

				// Skips the closing marker and the separator after it so the next split starts at
				// the mesh type.
				data = data.Remove(0, index2_1 + 3);
				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);

				meshType = val_in;

				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);

				if (val_in == StringResources.GetString(923167562))
				{
					someFaceOnLayerTransparent = true;
				}
				else
				{
					someFaceOnLayerTransparent = false;
				}

				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);

				if (val_in == StringResources.GetString(923167562))
				{
					someFaceOnLayerDrawAsWireFrame = true;
				}
				else
				{
					someFaceOnLayerDrawAsWireFrame = false;
				}

				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);

				if (val_in == StringResources.GetString(923167562))
				{
					someFaceOnLayerDrawDiscontinuityEdges = true;
				}
				else
				{
					someFaceOnLayerDrawDiscontinuityEdges = false;
				}

				// These four lists are read in the fixed order multiplicities U, multiplicities V,
				// knots U, knots V.
				indicesEmptyFaces = new List<int>();
				index2 = data.IndexOf(StringResources.GetString(923163388));
				index2_1 = data.IndexOf(StringResources.GetString(923163380));
				str = data.Substring(index2 + 1, index2_1 - index2 - 1);

				while (str.Length > 0)
				{
					StepValueHelper.SplitTopLevelComma(ref str, ref recordString);
					recordString = recordString.Trim();

					// Entries that fail to parse still add 0, so list positions stay aligned.
					int.TryParse(recordString, out val_out);
					indicesEmptyFaces.Add(val_out);
				}
				data = data.Remove(0, index2_1 + 2);

				indicesEmptyPathLoops = new List<int>();
				index2 = data.IndexOf(StringResources.GetString(923163388));
				index2_1 = data.IndexOf(StringResources.GetString(923163380));
				str = data.Substring(index2 + 1, index2_1 - index2 - 1);

				while (str.Length > 0)
				{
					StepValueHelper.SplitTopLevelComma(ref str, ref recordString);
					recordString = recordString.Trim();

					int.TryParse(recordString, out val_out);
					indicesEmptyPathLoops.Add(val_out);
				}
				data = data.Remove(0, index2_1 + 2);

				prevU = new List<double>();
				index2 = data.IndexOf(StringResources.GetString(923163388));
				index2_1 = data.IndexOf(StringResources.GetString(923163380));
				str = data.Substring(index2 + 1, index2_1 - index2 - 1);

				while (str.Length > 0)
				{
					StepValueHelper.SplitTopLevelComma(ref str, ref recordString);
					recordString = recordString.Trim();

					double _value = Utility.DoubleParse(recordString);
					prevU.Add(_value);
				}
				data = data.Remove(0, index2_1 + 2);

				prevV = new List<double>();
				index2 = data.IndexOf(StringResources.GetString(923163388));
				index2_1 = data.IndexOf(StringResources.GetString(923163380));
				str = data.Substring(index2 + 1, index2_1 - index2 - 1);

				while (str.Length > 0)
				{
					StepValueHelper.SplitTopLevelComma(ref str, ref recordString);
					recordString = recordString.Trim();

					double _value = Utility.DoubleParse(recordString);
					prevV.Add(_value);
				}
				data = data.Remove(0, index2_1 + 2);

				StepValueHelper.SplitTopLevelComma(ref data, ref val_in);
				userData = val_in;

				Visited = false;
				Kind = ParseState2.Parsed;
				break;

			case ParseState2.Parsed: // setting of the references

				faces = new List<List<CartesianPointData>>();
				foreach (List<int> indicesFace in indicesFaces)
				{
					List<CartesianPointData> face = new List<CartesianPointData>();

					foreach (int indexEntity in indicesFace)
					{
						CartesianPointData _item = (object)Element2.Find(indexEntity, _lookUpTable) as CartesianPointData;
						face.Add(_item);
					}

					faces.Add(face);
				}

				// Only a non-empty grid completes; otherwise the record stays in this state and is
				// resolved again on the next pass.
				if (faces.Count > 0)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
				}
				break;

			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}

	/// <summary>
	/// Every row is written with the length of the first row, and the grid must hold at least one
	/// row.
	/// </summary>
	internal int WriteRecord(StepExporter writer)
	{
		string header = Convert.ToString(sourceEntityIndex) + StringResources.GetString(923167762) + Convert.ToString(leafCount) + StringResources.GetString(923167762);
		string faceString = string.Empty;
		List<List<int>> indicesArr = new List<List<int>>();

		int facesCount = faces.Count;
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
		faceString += groupsString;

		string formString = StringResources.GetString(923148088);
		string firstFlag = StringResources.GetString(923148066);
		string secondFlag = StringResources.GetString(923148066);
		string thirdFlag = StringResources.GetString(923148066);

		string knotString = string.Empty;
		AppendKnotData(ref knotString);

		string str = string.Empty;
		int result = writer.WriteEntity(StringResources.GetString(923144736), ref str);
		str += header;
		str += faceString;
		str += formString;
		str += firstFlag;
		str += secondFlag;
		str += thirdFlag;
		str += knotString;
		str += StringResources.GetString(923167892);

		writer.GetWriter().WriteLine(str);

		return result;
	}

	/// <summary>
	/// Collapses the expanded knots back into runs and writes both multiplicity lists before both
	/// value lists, which is the reverse of the order the lists are grouped in when read.
	/// </summary>
	private void AppendKnotData(ref string data)
	{
		List<WeightedValue> uRuns = new List<WeightedValue>();
		List<double> knots = GetExpandedFirst();
		BuildRuns(knots, ref uRuns);
		List<int> uMultiplicities = new List<int>();
		List<double> uValues = new List<double>();
		foreach (WeightedValue run in uRuns)
		{
			uValues.Add(run.Weight);
			uMultiplicities.Add(run.Order);
		}

		string uMultiplicitiesString = string.Empty;
		StepValueHelper.AppendIntList(uMultiplicities, ref uMultiplicitiesString);
		uMultiplicitiesString += StringResources.GetString(923167762);
		data = data + uMultiplicitiesString;

		List<WeightedValue> vRuns = new List<WeightedValue>();
		knots = GetExpandedSecond();
		BuildRuns(knots, ref vRuns);
		List<int> vMultiplicities = new List<int>();
		List<double> vValues = new List<double>();
		foreach (WeightedValue run in vRuns)
		{
			vValues.Add(run.Weight);
			vMultiplicities.Add(run.Order);
		}

		string vMultiplicitiesString = string.Empty;
		StepValueHelper.AppendIntList(vMultiplicities, ref vMultiplicitiesString);
		vMultiplicitiesString += StringResources.GetString(923167762);
		data = data + vMultiplicitiesString;

		string uValuesString = string.Empty;
		StepValueHelper.AppendDoubleList(uValues, ref uValuesString);
		uValuesString += StringResources.GetString(923167762);
		data = data + uValuesString;

		string vValuesString = string.Empty;
		StepValueHelper.AppendDoubleList(vValues, ref vValuesString);
		data = data + vValuesString;
		data = data + StringResources.GetString(923167754);
	}
}
