using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;


/// <summary>
/// Holds three values and a factor; the factor starts at 1 so an object that was never set leaves a
/// value unchanged when multiplied by it.
/// </summary>
internal sealed class ScaleFactors
{
	private double firstValue;
	private double secondValue;
	private double thirdValue;
	private double factor = 1;

	public double GetFactor()
	{
		return factor;
	}

	public void SetFactor(double value)
	{
		factor = value;
	}

	public double GetFirstValue()
	{
		return firstValue;
	}

	public void SetFirstValue(double value)
	{
		firstValue = value;
	}

	public double GetSecondValue()
	{
		return secondValue;
	}

	public void SetSecondValue(double value)
	{
		secondValue = value;
	}

	public double GetThirdValue()
	{
		return thirdValue;
	}

	public void SetThirdValue(double value)
	{
		thirdValue = value;
	}

	public static ScaleFactors Create()
	{
		return new ScaleFactors();
	}
}

internal sealed class IndexPair
{
	public IndexPair(IList<int> first, IList<int> second)
	{

	}

	/// <summary>
	/// Reads two index lists one after the other from the same source, so the first argument
	/// consumes the first list; swapping the calls swaps the lists.
	/// </summary>
	public static IndexPair FromSource(ParameterBlock source)
	{
		return new IndexPair(IndexReader.ReadMappedIndices(source, default(ElementKind)), IndexReader.ReadMappedIndices(source, default(ElementKind)));
	}
}

internal sealed class ZpPair
{
	public ZpPair(SampleHeader first, SampleHeader second)
	{

	}

	/// <summary>
	/// Both headers come from the same source in order; the first read becomes the first header.
	/// </summary>
	public static ZpPair FromSource(ParameterBlock source)
	{
		return new ZpPair(SampleHeader.ReadHeader(source), SampleHeader.ReadHeader(source));
	}
}

/// <summary>
/// Scene node that carries four colour-like component arrays plus two scalars read from a versioned
/// stream.
/// </summary>
internal sealed class ShapeNode2 : GraphNode
{
	private ShapeInfo shape;
	private int mode;
	private int flags;
	private float[] firstComponents;
	private float[] colorComponents;
	private float[] thirdComponents;
	private float[] fourthComponents;
	private float primaryValue;
	private float secondaryValue;

	public ShapeNode2(ShapeInfo shape, int mode, int flags, float[] firstComponents, float[] colorComponents, float[] thirdComponents, float[] fourthComponents, float primaryValue, float secondaryValue)
	{
		this.shape = shape;
		this.mode = mode;
		this.flags = flags;
		this.firstComponents = firstComponents;
		this.colorComponents = colorComponents;
		this.thirdComponents = thirdComponents;
		this.fourthComponents = fourthComponents;
		this.primaryValue = primaryValue;
		this.secondaryValue = secondaryValue;
	}

	public override int Count()
	{
		return shape.Count();
	}

	public override int[] GetShape()
	{
		return new int[0];
	}

	public override int[] GetStrides()
	{
		return new int[0];
	}

	public bool IsVisible()
	{
		return true;
	}

	public Color GetColor()
	{
		return ToColor(colorComponents);
	}

	/// <summary>
	/// Components are expected in 0..1 order red, green, blue, alpha; each is scaled by 255 and
	/// clamped, so 1.2 becomes 255 and -0.1 becomes 0. Arrays shorter than four elements throw.
	/// </summary>
	private static Color ToColor(float[] components)
	{
		int alpha = (int)(components[3] * 255f);
		int red = (int)(components[0] * 255f);
		int green = (int)(components[1] * 255f);
		int blue = (int)(components[2] * 255f);
		Utility.LimitRange(0, ref alpha, 255);
		Utility.LimitRange(0, ref red, 255);
		Utility.LimitRange(0, ref green, 255);
		Utility.LimitRange(0, ref blue, 255);
		return Color.FromArgb(alpha, red, green, blue);
	}

	/// <summary>
	/// Copies the component arrays so the clone and the original do not share buffers, then clones
	/// every child with the new node as its parent.
	/// </summary>
	public override GraphNode CloneWith(GraphNode parent)
	{
		ShapeNode2 clone = new ShapeNode2(shape.CloneWith(), mode, flags, Codec.Copy(firstComponents), Codec.Copy(colorComponents), Codec.Copy(thirdComponents), Codec.Copy(fourthComponents), primaryValue, secondaryValue);
		clone.SetDependencies(GetDependencies());
		clone.SetAttributes(GetAttributes());
		clone.SetParent(parent);
		foreach (GraphNode child in GetChildren())
		{
			clone.AddChild(child.CloneWith(clone));
		}
		return clone;
	}

	/// <summary>
	/// Field order here is the stream layout; reading any field out of order shifts every later
	/// value.
	/// </summary>
	public static ShapeNode2 Read(ParameterBlock source)
	{
		ByteBuffer buffer = source.GetSource();
		ShapeInfo shape = ShapeInfo.Read(source);
		int mode = -1;
		// Only streams with scale 9.5 or above carry a mode; older ones keep -1, which also means
		// no second scalar is read later.
		if (source.GetScale() >= 9.5)
		{
			mode = buffer.ReadAlignedShort();
			if (mode != 1 && mode != 2)
				throw new ArgumentException($"{StringResources.GetString(923153188)}{mode}{StringResources.GetString(923152572)}{shape.Count()}");
		}

		int flags = buffer.ReadAlignedUShort();
		bool hasFlags = (flags & 1) != 0;

		float[] firstComponents;
		// Older streams with bit 1 and bit 2 set store a single grey value instead of four floats;
		// it is widened to (v, v, v, 1).
		if (hasFlags && (flags & 2) != 0 && source.GetScale() < 9.5)
		{
			float value = buffer.ReadAlignedFloat();
			firstComponents = new float[] { value, value, value, 1f };
		}
		else
		{
			firstComponents = buffer.ReadFloat4();
		}

		// The colour block has no shortened form and is always read as four floats.
		float[] colorComponents = buffer.ReadFloat4();

		float[] thirdComponents;
		// Bit 8 governs the third block and bit 4 the fourth, so the bit order differs from the
		// field order.
		if (hasFlags && (flags & 8) != 0 && source.GetScale() < 9.5)
		{
			float value = buffer.ReadAlignedFloat();
			thirdComponents = new float[] { value, value, value, 1f };
		}
		else
		{
			thirdComponents = buffer.ReadFloat4();
		}

		float[] fourthComponents;
		if (hasFlags && (flags & 4) != 0 && source.GetScale() < 9.5)
		{
			float value = buffer.ReadAlignedFloat();
			fourthComponents = new float[] { value, value, value, 1f };
		}
		else
		{
			fourthComponents = buffer.ReadFloat4();
		}

		float primaryValue = buffer.ReadAlignedFloat();
		float secondaryValue = -1f;
		// A second scalar exists only in mode 2; otherwise it stays -1.
		if (mode == 2)
			secondaryValue = buffer.ReadAlignedFloat();

		return new ShapeNode2(shape, mode, flags, firstComponents, colorComponents, thirdComponents, fourthComponents, primaryValue, secondaryValue);
	}
}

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
				indices.Add(CartesianPointData.Export(faces[i][k].GetPoint(), writer));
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
