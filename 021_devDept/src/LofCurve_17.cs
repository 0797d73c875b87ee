/*
 * Parses and writes entity records and resolves references between parsed elements. The EntityBase
 * subclasses split a record into tokens with few, fill their fields, and write them back through
 * fer and fet in a matching field order. The Element2 loaders run ResolveState once in their
 * constructor to turn the text in lpv into ids. Later ResolveState calls look those ids up through
 * lqf and move to Completed, with lpw true, once the needed targets exist. The static Read methods
 * and BitStreamReader pull fields from an EntitySnapshot's ByteBuffer in a fixed order, and
 * SceneArgs and ResultArgs are event payloads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using devDept.Geometry;


// *********************************************************************************************

/// <summary>
/// LoftCurve
/// </summary>
internal sealed class PointListEntity : EntityBase
{
	int kind;
	int pointCount;
	
	/// <summary>
	/// Filled either by the first constructor or by Parse; the writer needs at least one element.
	/// </summary>
	public Point3D[] Points;
    
	/// <summary>
	/// Closed curves get fdj 12 and open ones 2; both values select the three-coordinate branch in
	/// Parse.
	/// </summary>
	public PointListEntity(Point3D[] pts, bool isClosed, bool isNURBS, string layer, Color color) : base("47", isNURBS, layer, color)
	{
		Points = pts;
		fdd = 106;
		fde = "LoftCurve";
		if (isClosed) fdj = 12;
		else fdj = 2;
	}

	public PointListEntity(int type, int arg1, int arg2, int arg3, bool flag1, bool flag2, int index) : base(type, arg1, arg2, arg3, flag1, flag2, index)
	{
	}

	public override void Parse(string data, List<EntityBase> list)
	{
		// tokens[1] holds the curve type and tokens[2] the point count; where the coordinates
		// start depends on fdj.
		string[] tokens = EntityBase.few(data);
        kind = StringUtility.ParseCount(tokens[1]);
		// Any fdj other than the five listed values leaves Points as it was.
		switch (fdj)
		{
			// One shared Z at tokens[3], then X,Y pairs: for pointCount 3 the pairs sit at tokens
			// 4-5, 6-7 and 8-9, and every point gets the same Z.
			case 1:
			case 11:
			case 63:
                pointCount = StringUtility.ParseCount(tokens[2]);
                Points = new Point3D[pointCount];
				double z = Utility.DoubleParse(tokens[3]);
				for (int j = 0; j < pointCount; j++)
					Points[j] = new Point3D(Utility.DoubleParse(tokens[4 + j * 2]), Utility.DoubleParse(tokens[5 + j * 2]), z);
				break;
			// X,Y,Z triples start at tokens[3], so point j uses tokens 3+3j to 5+3j; for two
			// points that is tokens 3-5 and 6-8.
			case 2:
			case 12:
                pointCount = StringUtility.ParseCount(tokens[2]);
				Points = new Point3D[pointCount];
				for (int j = 0; j < pointCount; j++)
					Points[j] = new Point3D(Utility.DoubleParse(tokens[3 + j * 3]), Utility.DoubleParse(tokens[4 + j * 3]), Utility.DoubleParse(tokens[5 + j * 3]));
				break;
		}
	}

	public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lines2index)
	{
		base.__naa05eddb6fd2209db336fa15(lines2index);

		// Always emits type 2 with full X,Y,Z triples, the layout Parse reads under cases 2 and
		// 12, even for an entity built as closed.
		fer(2, ',');			// Type
		fer(Points.GetLength(0), ',');

		//Control Points
		int lastIndex = Points.GetLength(0) - 1;
		// Every coordinate ends with a comma except the very last Z, which gets ';' to close the
		// record. This is why an empty array, where lastIndex is -1, cannot be written.
		for (int i = 0; i < lastIndex; i++)
		{
			fet(Points[i].X, ',');
			fet(Points[i].Y, ',');
			fet(Points[i].Z, ',');
		}

		// Last point
		fet(Points[lastIndex].X, ',');
		fet(Points[lastIndex].Y, ',');
		fet(Points[lastIndex].Z, ';');
	}
}


// *********************************************************************************************

internal sealed class TargetLoader : Element2
{
    /// <summary>
    /// Set only when the looked-up element is a ControlPoint; null until then.
    /// </summary>
    internal ControlPoint Target;
    /// <summary>
    /// -1 until the Initial step runs, and -1 again if the token is not an integer.
    /// </summary>
    int targetId;

    internal TargetLoader(int count, String name, string text, System.Collections.Hashtable table)
        : base(count, name, text, table)
    {
        targetId = -1;
        // Runs the Initial step at once, so a new instance is already in Resolving with targetId
        // parsed.
        ResolveState();
    }

    internal override void ResolveState()
    {
        // Each call starts by clearing lpw; it becomes true only on a successful lookup or in
        // Completed.
        lpw = false;
        switch (lpr)
        {
            case ParseState.Initial:

                // Drops the first character while character code 34 still occurs anywhere, which
                // strips everything up to and including its last occurrence. For a, b, code 34, c,
                // d the loop removes a, b and the code-34 character, leaving cd.
                string rem = lpv;
                int sep = rem.IndexOf(((char)(34)));
                while (sep > -1)
                {
                    rem = rem.Remove(0, 1);
                    sep = rem.IndexOf(((char)(34)));
                }
                // Every character with code 35 is then removed wherever it stands.
                sep = rem.IndexOf(((char)(35)));
                while (sep > -1)
                {
                    rem = rem.Remove(sep, 1);
                    sep = rem.IndexOf(((char)(35)));
                }

                string token = String.Empty;

                ValueTextHelper.SplitTopLevelComma(ref rem, ref token);
                token = token.Trim();					// white space
                token = token.TrimStart('#');				// #

                int indx;
                // A non-numeric token leaves -1 as the id later passed to lqf.
                if (int.TryParse(token, out indx)) targetId = indx;
                else targetId = -1;

                lpw = false;
                lpr = ParseState.Resolving;
                break;

            case ParseState.Resolving:
                // When lqf yields null or something other than a ControlPoint, the state stays
                // Resolving with lpw false, so the next call repeats the lookup.
                Target = (object)lqf(targetId, lpx) as ControlPoint;
                if (Target != null)
                {
                    lpw = true;
                    lpr = ParseState.Completed;
                }
                break;

            case ParseState.Completed:
                lpw = true;
                break;
        }
    }
}


// *********************************************************************************************

internal sealed class ParentChildLoader : Element2
{
    #region Fields

    int parentId;
    List<int> childIds;

    internal Element2 Parent;
    List<ParsedReference> children;

    #endregion


    internal ParentChildLoader(int count, string name, string text, System.Collections.Hashtable table)
        : base(count, name, text, table)
    {
        parentId = -1;
        childIds = null;

        // Parses ids immediately; parentId and childIds are set before the object leaves the
        // constructor.
        ResolveState();
    }

    internal override void ResolveState()
    {
        lpw = false;
        string rem, token;
        int state1Int, sep, sepE, k, id;

        switch (lpr)
        {
            case ParseState.Initial:
                rem = lpv;
                token = String.Empty;

                ValueTextHelper.SplitTopLevelComma(ref rem, ref token);
                token = token.Trim();					// white space
				// Removes the first character without checking it, so the trimmed token must not
				// be empty.
				token = token.Remove(0, 1);				// #

				int indx;
				if (int.TryParse(token, out indx)) parentId = indx;
				else parentId = -1;

				// Child ids come from the text strictly between the first code-34 and the first
				// code-35 character of what is left. Substring throws when code 35 is missing or
				// comes first.
				sep = rem.IndexOf(((char)(34)));
                sepE = rem.IndexOf(((char)(35)));
                childIds = new List<int>();

                string s = rem.Substring(sep + 1, sepE - sep - 1);
                token = String.Empty;

                // Loops until SplitTopLevelComma has consumed s. Each piece loses its first
                // character, and non-integers are stored as -1, so the list keeps one entry per
                // piece.
                while (s.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref s, ref token);
                    token = token.Trim();					// white space
					token = token.Remove(0, 1);				// #

					if (int.TryParse(token, out indx)) state1Int = indx;
					else state1Int = -1;

					childIds.Add(state1Int);
                }

                lpw = false;
                lpr = ParseState.Resolving;
                break;

            case ParseState.Resolving:
                Parent = lqf(parentId, lpx);
                // children is rebuilt on every Resolving call.
                children = new List<ParsedReference>();

                id = -1;
                for (k = 0; k < childIds.Count; k++)
                {
                    id = childIds[k];
                    // A missing or mistyped child is added as null, so children.Count equals
                    // childIds.Count. The Completed test therefore depends only on Parent and on
                    // there being at least one id.
                    ParsedReference el = (object)lqf(id, lpx) as ParsedReference;
                    children.Add(el);
                }

                if (Parent != null && children.Count > 0)
                {
                    lpw = true;
                    lpr = ParseState.Completed;
                    break;
                }

                break;

            case ParseState.Completed:
                lpw = true;

                break;
        }
    }
}


// *********************************************************************************************

internal sealed class BitStreamReader
{
    byte[] data;

    /// <summary>
    /// Nullable, but the constructor reads bitCount.Value, which throws InvalidOperationException
    /// when no value is set.
    /// </summary>
    int? bitCount;
    int? primaryValue;
    int? secondaryValue;

    EntityGroupReader group;
    BitReader reader;
    /// <summary>
    /// Number of bits handed out by ReadNextWord so far.
    /// </summary>
    int position;
    IList<int> indices;

    public BitStreamReader(byte[] data, int? bitCount, int? primaryValue, int? secondaryValue, EntityGroupReader group, IList<int> indices)
    {
        this.data = data;
        this.bitCount = bitCount;
        this.primaryValue = primaryValue;
        this.secondaryValue = secondaryValue;
        this.group = group;
        // The bytes are copied into a fresh ByteBuffer and rewound before BitReader is built over
        // it with bitCount.
        ByteBuffer buffer = ByteBuffer.CreateWithOwner(this.data.Length, null);
        buffer.WriteBytes(this.data, 0, this.data.Length);
        buffer.Rewind();
        reader = new BitReader(buffer, this.bitCount.Value);
        position = 0;
        this.indices = indices;
    }

    public int ChooseValue()
    {
        // Secondary wins only when it exists and group reports more than one group. Primary 4 and
        // secondary 8 give 8 with GroupCount 2, and 4 with GroupCount 1.
        if (!secondaryValue.HasValue)
            return primaryValue.Value;

        if (group.GroupCount() > 1)
            return secondaryValue.Value;

        return primaryValue.Value;
    }

    public int[] ReadNextWord()
    {
        // Reads at most 32 bits, and a shorter final read is shifted left so its bits sit at the
        // top of the int. With bitCount 40 the first call returns {v, 32}; the second reads 8
        // bits, shifts them left by 24 and returns {v, 8}.
        int n = Math.Min(32, bitCount.Value - position);
        int v = reader.ReadBits(n);

        if (n < 32)
            v <<= (32 - n);

        position += n;

        // The second element tells the caller how many of the 32 bits came from the stream.
        return new[] { v, n };
    }

    public BitReader GetReader()
    {
        return reader;
    }

    public EntityGroupReader GetContext()
    {
        return group;
    }

    public int GetBitCount()
    {
        return bitCount.Value;
    }

    public IList<int> GetIndexList()
    {
        return indices;
    }
    public int GetFallbackValue()
    {
        return primaryValue.Value;
    }
}


// *********************************************************************************************

internal sealed class OffsetSource : IndexedArrayBase
{
    StreamHeader header;
    int pathType;
    float startTangent;
    long endVertex;

	public OffsetSource(StreamHeader edgeTable, int pathType, float startTangent, long endVertex)
    {
        this.header = edgeTable;
        this.pathType = pathType;
        this.startTangent = startTangent;
        this.endVertex = endVertex;
    }

    /// <summary>
    /// Dimension, shape and strides all come straight from the header.
    /// </summary>
    public override int GetDimension()
    {
        return header.GetCodeCount();
    }

    public override int[] GetShape()
    {
        return header.GetIndexList();
    }

    public override int[] GetStrides()
    {
        return header.GetOffsetList();
    }

    public override IndexedArrayBase Clone(IndexedArrayBase owner)
    {
        // Builds a SourceCopy, not an OffsetSource, from a cloned header and the same three
        // values. Each item from base.__n74ceb73abecccfe575a8c52d is cloned with the copy as its
        // owner and handed to the copy.
        SourceCopy curve = new SourceCopy(header.Clone(), pathType, startTangent, endVertex);
        curve.__n448503e23e2bbf378e956709(__n2e9a36ce5a915eefb897dec4());
        curve.__n41fd4e1b87748ba7f4c19198(__n646c2d5826b4ed4561026beb());
        curve.__n57a98e344843031c73553e9d(owner);

        foreach (IndexedArrayBase item in base.__n74ceb73abecccfe575a8c52d())
        {
            curve.__ne713256e1502fbfecd396ed7(item.Clone(curve));
        }

        return curve;
    }

    public static OffsetSource Read(EntitySnapshot stream)
    {
        ByteBuffer dataStream = stream.GetSource();

        // Fields are read in stream order, so the header must be read before anything else.
        StreamHeader edgeTable = StreamHeader.Read(stream, true);

        int pathType = -1;

        // Version checking
        if (stream.GetScale() >= 9d)
        {
            // A path type is present only when GetScale is at least 9; it must be 0, 1 or 2, or
            // ArgumentException stops the read.
            pathType = dataStream.ReadUShortCount();
			if (pathType < 0 || pathType > 2) throw new ArgumentException("OffsetSource.Read pathType=" + pathType);
		}

        // Always read; its position in the stream depends on whether a path type preceded it.
        float startTangent = dataStream.ReadFloat32();
		long endVertex = -1;

		// With scale 8 only the header and the float are read, leaving pathType and endVertex at
		// -1. With scale 9 and pathType 1, the ushort and float are read but no long; pathType 0
		// or 2 also reads the long.
		if (stream.GetScale() >= 9d && pathType != 1)
            endVertex = dataStream.ReadLongValue();

        return new OffsetSource(edgeTable, pathType, startTangent, endVertex);
    }
}


// *********************************************************************************************

internal sealed class SceneArgs : EventArgs
{
	/// <summary>
	/// DebuggerBrowsable Never hides these backing fields from debugger variable windows; the
	/// getters still expose them.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LicenseValidator2 document;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LicenseItem selection;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ThemedUserControl origin;

	public SceneArgs(ThemedUserControl value)
	{
		origin = value;

		// A null control leaves document and selection null. Otherwise document comes from the
		// control's session through lih, and selection from GetModel.
		if (value != null)
		{
			document = value.GetSession().lih();
			selection = value.GetModel();
		}
	}

	public SceneArgs()
	{
	}

	public LicenseValidator2 GetDocument()
	{
		return document;
	}
	public void SetDocument(LicenseValidator2 value)
	{
		document = value;
	}

	public LicenseItem GetSelection()
	{
		return selection;
	}
	public void SetSelection(LicenseItem value)
	{
		selection = value;
	}

	public ThemedUserControl GetOrigin()
	{
		return origin;
	}
	public void SetOrigin(ThemedUserControl value)
	{
		origin = value;
	}
}

// *********************************************************************************************
internal sealed class ResultArgs : EventArgs
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DocumentItem record;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LicenseValidator2 context;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd details;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool handled;

	public ResultArgs(DocumentItem record, LicenseValidator2 context, dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd details)
	{
		this.context = context;
		this.record = record;
		this.details = details;
	}
	/// <summary>
	/// Leaves record and details null.
	/// </summary>
	public ResultArgs(LicenseValidator2 context)
	{
		this.context = context;
	}
	public DocumentItem GetRecord()
	{
		return record;
	}
	public LicenseValidator2 GetContext()
	{
		return context;
	}
	public dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd GetDetails()
	{
		return details;
	}
	public bool IsHandled()
	{
		return handled;
	}
	public void SetHandled(bool value)
	{
		handled = value;
	}
}

// ***********************************************************************

// *********************************************************************************************

internal sealed class MeshLayer
{
	public MeshLayer(EndpointPair edgeTable, int edgeData, IList<int> contourBundlePointers, IList<int> contours)
	{ }

	public static MeshLayer Read(EntitySnapshot stream)
	{
		// Reads in a fixed order: the EndpointPair via maq, one byte that must lie in 0..24, then
		// two lists from SequenceDecoder.DecodeMaskedValues.
		EndpointPair edgeTable = EndpointPair.maq(stream);
		int edgeData = stream.GetSource().ReadByteValue();

		// An out-of-range byte throws before either list is read, so the stream is left just past
		// that byte.
		if (edgeData < 0 || edgeData > 24) throw new ArgumentException("MeshLayer.Read edgeData=" + edgeData);

		IList<int> contourBundlePointers = SequenceDecoder.DecodeMaskedValues(stream, default(ElementKind2));
		IList<int> contours = SequenceDecoder.DecodeMaskedValues(stream, default(ElementKind2));

		return new MeshLayer(edgeTable, edgeData, contourBundlePointers, contours);
	}

}

// *********************************************************************************************

internal sealed class SizeInfo
{
	float angle;
	float scale;
	int mode;

	public SizeInfo(float angle, float scale, int mode)
	{
		this.angle = angle;
		this.scale = scale;
		this.mode = mode;

	}

	/// <summary>
	/// GetFirst, GetSecond and GetCount return angle, scale and mode in that order.
	/// </summary>
	public float GetFirst()
	{
		return angle;
	}

	public float GetSecond()
	{
		return scale;
	}

	public int GetCount()
	{
		return mode;
	}

	public static SizeInfo Read(EntitySnapshot stream)
	{
		ByteBuffer data = stream.GetSource();
		float angle = data.ReadFloat32();
		float scale = data.ReadFloat32();
		int mode = data.ReadByteValue();
		// Unlike MeshLayer.Read, a mode outside 0..32 does not throw. A message goes to
		// data.owner.kot, and the SizeInfo is still returned with that mode.
		if (mode < 0 || mode > 32) data.owner.kot("", "HatchPatternDefinition.ReadHpData mode=" + mode);

		return new SizeInfo(angle, scale, mode);
	}


}


// *********************************************************************************************

internal sealed class GroupLoader : Element2
{
	#region Fields
	/// <summary>
	/// True only when the text left after the id list and three further comma splits is exactly
	/// "2\r\n".
	/// </summary>
	bool isPolyline;

	int bundlePointer;
	List<int> ids;
	List<ControlPoint> entities;

	#endregion

	public GroupLoader()
	{
		// ids stays null here, so this instance cannot be resolved through ResolveState.
		bundlePointer = -1;
		entities = null;
		isPolyline = false;
	}

	internal GroupLoader(int count, String name, string text, System.Collections.Hashtable table)
		: base(count, name, text, table)
	{
		bundlePointer = -1;
		ids = null;
		entities = null;
		isPolyline = false;
		ResolveState();
	}

	/// <summary>
	/// isPolyline keeps its default false and ids stays null; entities is the given list itself,
	/// not a copy.
	/// </summary>
	public GroupLoader(int bundlePointer, List<ControlPoint> edgeEntities)
	{
		this.bundlePointer = bundlePointer;
		entities = edgeEntities;
	}
	internal List<ControlPoint> GetChildren()
	{
		return entities;
	}
	internal bool HasFlag()
	{
		return isPolyline;
	}
	internal int GetIndex()
	{
		return bundlePointer;
	}

	internal override void ResolveState()
	{
		lpw = false;
		string rem, token;
		int sep, sepE, k, id;
		int state1Int;
		string state0Cs;

		switch (lpr)
		{
			case ParseState.Initial:
				rem = lpv;
				token = String.Empty;

				ValueTextHelper.SplitTopLevelComma(ref rem, ref token);
				// No trimming here: int.TryParse's default style accepts surrounding white space.
				// A failed parse sets bundlePointer to 0, not -1.
				int.TryParse(token, out bundlePointer);			// bundlePointer

				// Ids are taken from between the code-34 and code-35 characters, with the same
				// per-piece rules as in ParentChildLoader.
				sep = rem.IndexOf(((char)(34)));
				sepE = rem.IndexOf(((char)(35)));
				ids = new List<int>();

				string s = rem.Substring(sep + 1, sepE - sep - 1);
				token = String.Empty;
				state1Int = -1;

				while (s.Length > 0)
				{
					ValueTextHelper.SplitTopLevelComma(ref s, ref token);
					token = token.Trim();					// white space
					token = token.Remove(0, 1);				// #

					int indx;
					if (int.TryParse(token, out indx)) state1Int = indx;
					else state1Int = -1;
					
					ids.Add(state1Int);
				}

				// Drops everything through the code-35 character and skips three fields. Whatever
				// remains decides isPolyline by exact comparison, so any other trailing text or
				// line ending gives false.
				rem = rem.Remove(0, sepE + 1);
				state0Cs = String.Empty;
				ValueTextHelper.SplitTopLevelComma(ref rem, ref state0Cs);
				ValueTextHelper.SplitTopLevelComma(ref rem, ref state0Cs);
				ValueTextHelper.SplitTopLevelComma(ref rem, ref state0Cs);
				state0Cs = state0Cs.Trim();
				if (rem == "2\r\n")
				{
					isPolyline = true;
				}
				else
				{
					isPolyline = false;
				}

				lpw = false;
				lpr = ParseState.Resolving;

				break;

			case ParseState.Resolving:
				entities = new List<ControlPoint>();
				id = -1;
				for (k = 0; k < ids.Count; k++)
				{
					id = ids[k];
					// Unresolved or mistyped ids become null entries; Completed needs only a
					// non-empty list.
					ControlPoint el = (object)lqf(id, lpx) as ControlPoint;
					entities.Add(el);
				}
				if (entities.Count > 0)
				{
					lpw = true;
					lpr = ParseState.Completed;
				}

				break;
			
			case ParseState.Completed:
				lpw = true;

				break;
		}
	}

	/// <summary>
	/// Writes one line to ModelExporter.GetOutput(): BeginRecord's prefix, the parenthesised
	/// bundle, then DefaultText. In the bundle the pointer is followed directly by the pointer list
	/// and three fixed 0 fields. Returns the length BeginRecord reported.
	/// </summary>
	internal int Print()
	{
		string s_hp_bundle_ptr = System.Convert.ToString(bundlePointer);

		string s_array_cbp = string.Empty;
		AppendBundlePointers(ref s_array_cbp);

		string s_hp_flags = "0";

		string s_byte_count_placeholder;
		s_byte_count_placeholder = string.Empty;
		s_byte_count_placeholder = "0";

		string s_discard2;
		s_discard2 = string.Empty;
		s_discard2 = "0";

		// TOKEN
		string s_tokenS = string.Empty;
		int token_length = ModelExporter.BeginRecord("DYNAMIC_ASSOCIATIVE_CQ", ref s_tokenS);

		string s_line;
		s_line = string.Empty;
		s_line = String.Format("(ACAD_HATCH_PATTERN_BUNDLE;{0}{1};{2};{3};{4})", s_hp_bundle_ptr, s_array_cbp, s_hp_flags, s_byte_count_placeholder,s_discard2);
		s_tokenS = s_tokenS + s_line;
		s_tokenS = s_tokenS + ValueTextHelper.DefaultText;

		ModelExporter.GetOutput().WriteLine(s_tokenS);
		return token_length;
		
	}
   
	void AppendBundlePointers(ref string array_str)
    {
		List<int> ary_cbpL = new List<int>();

		// Needs entities set and free of nulls. Each entry's jos result is mapped through
		// ControlPoint.jou, in list order.
		for (int i = 0, k = entities.Count; i < k; i++)
		{
			int k_cbp = ControlPoint.jou(entities[i].jos());
			ary_cbpL.Add(k_cbp);
		}

		string s = string.Empty;
		ValueTextHelper.AppendPrefixedIntList(ary_cbpL, ref s);
		array_str = array_str + s;

	}

}

// *********************************************************************************************

internal sealed class PlaneEntity2 : EntityBase
{
	/// <summary>
	/// Indices set by the child-creating method and written into this record; GetPlaneParts halves
	/// them to find list positions.
	/// </summary>
	int originIndex;
	int axisZIndex;
	int axisXIndex;
    double distance;

    private Plane plane;

	public PlaneEntity2(Plane plane, double distance, string layer)
		: base("47", false, layer, Color.Black)
	{
		this.plane = plane;
		this.distance = distance;
		fdd = 192;
		fde = "ImpliedPlane";
		// fdj 1 makes Parse also read axisXIndex from tokens[4].
		fdj = 1;
	}
	public PlaneEntity2(int type, int index)
		: base(type, 0, 0, 0, true, false, index)
	{
	}

	/// <summary>
	/// Each index takes dir_int's value just before that child's fel call. The children are added
	/// to fdh in the order origin, Z axis, X axis.
	/// </summary>
	public override void __n0cafad94c324dcc8ae5fb022(ref int dir_int, string layer)
	{
		EntityBase point = new PointLabel(plane.Origin, layer);
		originIndex = dir_int;
		point.fel(ref dir_int);
		fdh.Add(point);

		EntityBase axisZ = new VectorEntity(plane.AxisZ, layer);
		axisZIndex = dir_int;
		axisZ.fel(ref dir_int);
		fdh.Add(axisZ);

		EntityBase axisX = new VectorEntity(plane.AxisX, layer);
		axisXIndex = dir_int;
		axisX.fel(ref dir_int);
		fdh.Add(axisX);
	}

	public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lines2index)
	{
		base.__naa05eddb6fd2209db336fa15(lines2index);

		// Field order is origin index, Z-axis index, distance, X-axis index, matching tokens 1 to
		// 4 in Parse.
		fer(originIndex, ',');	
		fer(axisZIndex, ',');
		fet(distance, ',');
		fer(axisXIndex, ';');

	}

	public override void Parse(string data, List<EntityBase> list)
	{
		string[] tokens = EntityBase.few(data);
		originIndex = StringUtility.ParseCount(tokens[1]);
        fdv(originIndex, list);
		axisZIndex = StringUtility.ParseCount(tokens[2]);
		distance = Utility.DoubleParse(tokens[3]);

		if (fdj == 1)
			axisXIndex = StringUtility.ParseCount(tokens[4]);
	}

	public void GetPlaneParts(List<EntityBase> list, out Point3D origin, out Vector3D axisZ, out Vector3D axisX, out double distance)
	{
		// Indices map to list positions by integer halving, so originIndex 7 reads list[3]. The
		// casts throw InvalidCastException if the entry at that position is another type.
		origin = ((PointLabel)list[originIndex / 2]).GetPosition();
		axisZ = ((VectorEntity)list[axisZIndex / 2]).Vector;
		axisX = ((VectorEntity)list[axisXIndex / 2]).Vector;
		distance = this.distance;
	}

}

// *********************************************************************************************

internal sealed class PairLoader : Element2
{
	int firstId;
	int secondId;

	internal CoordinateFrame First;
	internal CoordinateFrame Second;


	internal PairLoader(int count, String name, string text, System.Collections.Hashtable table)
		: base(count, name, text, table)
	{
		// These start at -1, but a failed TryParse in ResolveState sets them to 0.
		firstId = -1;
		secondId = -1;
		First = null;
		Second = null;

		ResolveState();
	}

	/// <summary>
	/// A match counts only when the text after it, after leading commas and spaces are trimmed,
	/// starts with '#'. After a counted match the index skips past it, so matches never
	/// overlap.
	/// </summary>
	public static int CountOccurrences(string entry, string crack)
	{
		// For crack "(" and entry "(#1,(,#2", both matches count, the second after TrimStart
		// removes the comma. "((#3" counts 1, since only the inner match is followed by '#'.
		int count = 0;

		if (entry.Contains(crack))
		{
			for (int index = 0; index < entry.Length; index++)
			{
				string sub_entry = entry.Substring(index);

				if (sub_entry.Length >= crack.Length)
				{
					if (entry.Substring(index, crack.Length).Equals(crack))
					{
						if (sub_entry.Substring(crack.Length).TrimStart(',', ' ').StartsWith("#"))
						{
							count++;
							index = index + crack.Length - 1;
						}
					}
				}
			}
		}

		return count;
	}

	internal override void ResolveState()
	{
		lpw = false;
		string rem, token;
		switch (lpr)
		{
			case ParseState.Initial:
				rem = lpv;
				int crack_count = CountOccurrences(rem, "(");
				token = String.Empty;
				// More than three '(' matches followed by '#' select the quote-splitting path.
				if (crack_count > 3)
				{
					// Of the four SplitAtQuote pieces, only the fourth, trimmed and with its first
					// character removed, becomes rem for the two id splits below.
					ValueTextHelper.SplitAtQuote(ref rem, ref token);
					ValueTextHelper.SplitAtQuote(ref rem, ref token);
					token = token.Trim();					// white space
					token = token.Remove(0, 1);				// #
					ValueTextHelper.SplitAtQuote(ref rem, ref token);
					ValueTextHelper.SplitAtQuote(ref rem, ref token);
					token = token.Trim();					// white space
					token = token.Remove(0, 1);				// #

					rem = token;
					
				}
				else
				{
					ValueTextHelper.ExtractNextValue(ref rem, ref token);
				}

                // firstId and secondId come from the next two comma pieces, each trimmed and with
                // its first character dropped.
                ValueTextHelper.SplitTopLevelComma(ref rem, ref token);
				token = token.Trim();					// white space
				token = token.Remove(0, 1);				// #

				int.TryParse(token, out firstId);

				ValueTextHelper.SplitTopLevelComma(ref rem, ref token);
				token = token.Trim();					// white space
				token = token.Remove(0, 1);				// #

				int.TryParse(token, out secondId);

				lpw = false;
				lpr = ParseState.Resolving;

				break;

			case ParseState.Resolving:
				// Both must resolve to CoordinateFrame objects before the state moves to
				// Completed; otherwise both lookups are redone on the next call.
				First = (object)lqf(firstId, lpx) as CoordinateFrame;
				Second = (object)lqf(secondId, lpx) as CoordinateFrame;

				if (First != null && Second != null)
				{
					lpw = true;
					lpr = ParseState.Completed;
				}

				break;

			case ParseState.Completed:
				lpw = true;
				break;
		}
	}
}
