/*
 * Reads versioned binary records and text-parsed records for a CAD/CAM model, and holds a few
 * related data types and solvers. The binary readers check `reader.GetVersion()` against 9 to
 * decide which fields exist, so their read order must match the stream exactly. The parsed-record
 * classes are built from text or function calls and later resolved in `ClearDirty` or `Resolve`
 * passes that look up other records by index in a shared dictionary. Lookups that fail leave
 * earlier results in place, so later passes can retry. The file also projects lead motions onto 3D
 * geometry and solves dense linear systems through an LU factorizer and solver.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ZaltaVex.Licensing.v5;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Geometry;


internal sealed class IndexListPair
{
	public IndexListPair(IList<int> first, IList<int> second)
	{
	}

	/// <summary>
	/// Reads two integer lists one after the other, with no filtering, so the stream must hold the
	/// first list directly before the second.
	/// </summary>
	public static IndexListPair Create(Reader reader)
	{
		return new IndexListPair(IntListReader.ReadIntList(reader, FilterMode.None), IntListReader.ReadIntList(reader, FilterMode.None));
	}
}

/// <summary>
/// Sequential layout keeps the fields in declaration order when the type is marshalled; `Bounds`
/// starts as a new instance, so it is not null on a fresh record.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class HeaderRecord
{
	public uint Version;
	public uint Offset;
	public uint Length;
	public EntryRecord Bounds = new EntryRecord();
	public int Count;
	public BlockInfo Owner;
	public char Separator;
	public double Tolerance;
	public SourceInfo Source;
}

internal sealed class DataNode : GraphNode
{
	private Data data;
	private int mode;
	private float scale;
	private long position;

	public DataNode(Data data, int mode, float scale, long position)
	{
		this.data = data;
		this.mode = mode;
		this.scale = scale;
		this.position = position;
	}

	public override int GetCount()
	{
		return data.GetCount();
	}

	public override int[] GetIndices()
	{
		return data.GetIndices();
	}

	public override int[] GetRanges()
	{
		return data.GetRanges();
	}

	/// <summary>
	/// Clones `data` and clones every child recursively, giving each cloned child the new node as
	/// its parent; dependencies and mappings are passed over as `GetDependencies` and `GetMappings`
	/// return them.
	/// </summary>
	public override GraphNode Clone(GraphNode parent)
	{
		DataNode copy = new DataNode(data.Clone(), mode, scale, position);
		copy.SetDependencies(GetDependencies());
		copy.SetMappings(GetMappings());
		copy.SetParent(parent);
		foreach (GraphNode child in GetChildren())
			copy.AddChild(child.Clone(copy));

		return copy;
	}

	/// <summary>
	/// Read order: data, then mode (version 9 and later only), then scale, then position (version 9
	/// and later, and only when mode is not 1). For example, version 8 yields mode -1 and position
	/// -1; version 9 with mode 1 reads no position.
	/// </summary>
	public static DataNode Read(Reader reader)
	{
		ByteReader bytes = reader.GetByteReader();
		Data data = Data.Read(reader, true);

		int mode = -1;
		if (reader.GetVersion() >= 9d)
		{
			mode = bytes.ReadInt32();
			// Only modes 0, 1 and 2 are accepted; any other value stops the read with an
			// exception.
			if (mode < 0 || mode > 2)
				throw new ArgumentException(StringLookup.GetString(1159824834) + mode.ToString());
		}

		float scale = bytes.ReadSingle();

		long position = -1L;
		if (reader.GetVersion() >= 9d && mode != 1)
			position = bytes.ReadInt64();

		return new DataNode(data, mode, scale, position);
	}
}

internal sealed class ProjectedLead : LeadMotion
{
	public ProjectedLead(Lead lead, LeadSettings settings, int index, bool reversed, double length, double angle, cutDirectionType cutDirection)
		: base(lead, settings, index, reversed, length, angle, cutDirection)
	{
	}

	/// <summary>
	/// Returns false with `motions` null when projection yields no motion; on success `motions`
	/// holds the projected path.
	/// </summary>
	internal bool TryProjectToolpath(Geometry3D geometry, Setup setup, Machining3D machining, double depth, out Toolpath.Motion[] motions)
	{
		motions = null;

		Toolpath.Motion first = Motions[0];

		// The motions are deep-copied first, so the transform and regen below leave this lead's
		// own `Motions` untouched.
		Toolpath toolpath = new Toolpath(Utility.DeepCopy<Toolpath.Motion>(Motions), 0);
		toolpath.TransformBy(setup.Transformation);
		toolpath.Regen(machining.Tolerance);

		// Projects the regenerated vertices onto the geometry between 0 and the requested depth
		// reduced by the axial stock to leave; for example, depth 5 with axial stock 0.2 gives
		// 4.8.
		Project3D projection = new Project3D(setup, machining.Tool, geometry, toolpath.allVertices, 0d, depth - machining.AxialStockToLeave)
		{
			Tolerance = machining.Tolerance,
			AxialStockToLeave = machining.AxialStockToLeave,
			RadialStockToLeave = machining.RadialStockToLeave,
			IsLeadProjection = true
		};
		projection.DoWork();

		List<Toolpath.Motion> projected = projection.Result.MotionList;
		if (projected.Count < 1)
			return false;

		// Each projected motion takes its settings from the lead's first original motion through
		// `CopyFrom`.
		foreach (Toolpath.Motion motion in projected)
			motion.CopyFrom(first);

		motions = projected.ToArray();
		return true;
	}
}

internal sealed class ChunkRecord
{
	private ChunkInfo source;

	public ChunkRecord(ByteBlob blob, ChunkInfo source, int kind, Block4 block)
	{
		this.source = source;
	}

	public ChunkInfo Source()
	{
		return source;
	}

	/// <summary>
	/// Field order depends on the version: the blob exists only from version 9 on, `Block4` only
	/// before version 9, and kind is always present between them.
	/// </summary>
	public static ChunkRecord Read(Reader reader)
	{
		ByteBlob blob = null;
		if (reader.GetVersion() >= 9d)
			blob = ByteBlob.ReadFrom(reader);

		ChunkInfo info = ChunkInfo.ReadChunkInfo(reader, false, true, false);

		int kind = reader.GetByteReader().ReadInt32();
		// A kind other than 1 stops the read with an exception.
		if (kind != 1)
			throw new ArgumentException(StringLookup.GetString(1159824834) + kind.ToString());

		Block4 block = null;
		if (reader.GetVersion() < 9d)
			block = Block4.Read(reader);

		return new ChunkRecord(blob, info, kind, block);
	}
}

internal sealed class WrapperItem : ParsedRecord
{
	internal int Position;
	internal int Index2;
	internal bool IsPresent;
	internal CurvePart Target;

	/// <summary>
	/// The constructor runs one `ClearDirty` pass straight away, so parsing starts as soon as the
	/// item is built.
	/// </summary>
	public WrapperItem(int index, string name, string text, Dictionary<int, ParsedRecord> records, ref int count, bool flag)
		: base(index, name, text, records, ref count, flag)
	{
		Index2 = -1;
		IsPresent = false;
		Target = null;
		ClearDirty(records, flag);
	}

	public WrapperItem(int position, int index2, bool isPresent)
	{
		Position = position;
		Index2 = index2;
		IsPresent = isPresent;
	}

	/// <summary>
	/// Works as a state machine in which each call advances at most one step: Unparsed becomes
	/// Parsed, and Parsed becomes Resolved once the target is found. Dirty is set only on the step
	/// into Resolved and on later calls, so callers can tell when a target is linked.
	/// </summary>
	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		IsDirty = false;

		switch (Kind)
		{
			case ParseState.Unparsed:
			{
				string text = Expression;

				// Drops characters from the front until the marker no longer occurs, which removes
				// everything up to and including its last occurrence.
				int position = text.IndexOf(StringLookup.GetString(1159768709));
				while (position > -1)
				{
					text = text.Remove(0, 1);
					position = text.IndexOf(StringLookup.GetString(1159768709));
				}

				// Removes one character at each remaining occurrence of the second marker until
				// none is left.
				position = text.IndexOf(StringLookup.GetString(1159768733));
				while (position > -1)
				{
					text = text.Remove(position, 1);
					position = text.IndexOf(StringLookup.GetString(1159768733));
				}

				string token = string.Empty;
				// The third token holds the index with one leading character; after trimming, that
				// character is dropped and the rest is parsed. If parsing fails, `Index2` becomes
				// 0.
				TextScanner.NextToken(ref text, ref token);
				TextScanner.NextToken(ref text, ref token);
				TextScanner.NextToken(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				int.TryParse(token, out Index2);

				TextScanner.NextToken(ref text, ref token);
				token = token.Trim();

				// The fourth token sets the flag only on an exact match after trimming.
				IsPresent = token == StringLookup.GetString(1159748617);

				Kind = ParseState.Parsed;
				return;
			}

			case ParseState.Parsed:
				// If the index does not resolve to a `CurvePart`, the state stays Parsed, so a
				// later call tries again.
				Target = FindByIndex(Index2, records) as CurvePart;
				if (Target != null)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
				}
				return;

			case ParseState.Resolved:
				IsDirty = true;
				return;
		}
	}
}

internal sealed class MarkerData : BindableBase
{
	public char Marker;
	public double Scale;
	public uint Serial;

	public OwnerRef Owner { get; set; }

	OwnerRef BindableBase.GetRootNode() { return Owner; }
	void BindableBase.SetRootNode(OwnerRef value) { Owner = value; }
}

internal sealed class DimensionData : IHandlerSlot
{
	private Annotation handler;

	public char Separator;
	public string Label;
	public Vec3Store Start;
	public Vec3Store End;
	public Vertex3 Kind;
	public double Angle;
	public char Prefix;
	public char Suffix;
	public string Code;
	public double Radius;
	public double Depth;
	public Vec3Store Pivot;
	public double Offset;
	public ushort Left;
	public ushort Right;
	public double Top;
	public double Bottom;
	public char Mark;
	public char Sign;
	public char Tag;
	public Vertex3 Mode;
	public BlockInfo First;
	public BlockInfo Second;

	public Annotation GetHandler()
	{
		return handler;
	}

	public void SetHandler(Annotation value)
	{
		handler = value;
	}
}

internal class ColorBinding : ParsedRecord
{
	private List<MultiTargetNode> targets;
	private ParsedRecord owner;
	private List<int> targetIndices;
	private double[] color;
	private GroupNode3 group;
	private int ownerIndex = -1;

	/// <summary>
	/// Argument 0 supplies the target indices and argument 1 the owner index. Each channel starts
	/// at -1, which marks the color as undefined.
	/// </summary>
	internal ColorBinding(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int count, bool flag)
		: base(call.Index, call.Name, string.Empty, records, ref count, flag)
	{
		targetIndices = new List<int>();
		call.GetIntGroup(0, ref targetIndices);
		ownerIndex = call.GetInt(1, 0);

		color = new double[3];
		color[0] = -1d;
		color[1] = -1d;
		color[2] = -1d;
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		// If the owner is not found, an owner resolved on an earlier pass is kept; the target
		// list, by contrast, is rebuilt on every call.
		ParsedRecord record = FindByIndex(ownerIndex, records);
		if (record != null)
			owner = record;

		targets = new List<MultiTargetNode>();
		foreach (int index in targetIndices)
		{
			record = FindByIndex(index, records);
			if (record != null)
				targets.Add(record as MultiTargetNode);
		}

		if (owner == null || targets.Count == 0)
			return;

		// The color is applied only when the owner has one of these types; any other owner is
		// skipped without notice.
		bool supported = owner is BlockReference2 || owner is ConstraintNode || owner is DetailLeaf || owner is Cell ||
			owner is Appearance || owner is DimensionEntry || owner is PlaneRecord || owner is BlockDimension ||
			owner is CurveDimension || owner is LeafNodeC || owner is BranchNode || owner is AngleDimension ||
			owner is LeafNodeD || owner is LeafNodeE || owner is PointDimension || owner is Assembly2 ||
			owner is Face3 || owner is ReferenceNode || owner is Element2;

		if (!supported)
			return;

		string name = string.Empty;
		if (!ReadColor(color, ref name, flag, records))
			return;

		// cells take only a fully defined color
		if (owner is Cell && (color[0] == -1d || color[1] == -1d || color[2] == -1d))
			return;

		owner.SetValues(color, name, records);
	}

	/// <summary>
	/// Only the first target is read. The source is chosen in this order: the first target's style
	/// (layered before direct), then the second target, then the third target (RGB only). When
	/// neither an RGB nor a named color is found, `color` keeps its previous values. This method
	/// always returns true.
	/// </summary>
	private bool ReadColor(double[] color, ref string name, bool flag, Dictionary<int, ParsedRecord> records)
	{
		MultiTargetNode target = targets[0];
		target.ClearDirty(records, flag);

		LineEntity rgbColor = null;
		ArcEntity namedColor = null;

		if (target.FirstTarget != null && target.FirstTarget.Item.Style != null)
		{
			if (target.FirstTarget.Item.Style.Layered != null)
			{
				rgbColor = target.FirstTarget.Item.Style.Layered.Color.RgbColor;
				namedColor = target.FirstTarget.Item.Style.Layered.Color.NamedColor;
			}
			else if (target.FirstTarget.Item.Style.Direct != null)
			{
				rgbColor = target.FirstTarget.Item.Style.Direct.RgbColor;
				namedColor = target.FirstTarget.Item.Style.Direct.NamedColor;
			}
		}
		else if (target.SecondTarget != null)
		{
			rgbColor = target.SecondTarget.RgbColor;
			namedColor = target.SecondTarget.NamedColor;
		}
		else if (target.ThirdTarget != null)
		{
			rgbColor = target.ThirdTarget.RgbColor;
		}

		if (rgbColor != null)
		{
			color[0] = rgbColor.Red;
			color[1] = rgbColor.Green;
			color[2] = rgbColor.Blue;
			// Each RGB channel is clamped to 0..1; for example, 1.2 becomes 1 and -0.1 becomes 0.
			Utility.LimitRange(0d, ref color[0], 1d);
			Utility.LimitRange(0d, ref color[1], 1d);
			Utility.LimitRange(0d, ref color[2], 1d);
			name = rgbColor.Comment;
		}
		else if (namedColor != null)
		{
			// An unrecognised name resets all channels to -1. The name is still stored, so for a
			// cell the later check rejects the color.
			if (!TryGetNamedColor(ref color, namedColor.ColorName))
			{
				color[0] = -1d;
				color[1] = -1d;
				color[2] = -1d;
			}
			name = namedColor.ColorName;
		}

		return true;
	}

	/// <summary>
	/// Maps eight names to the eight corners of the unit RGB cube and returns false for null or any
	/// other name.
	/// </summary>
	private bool TryGetNamedColor(ref double[] color, string name)
	{
		if (name == null)
			return false;

		if (name == StringLookup.GetString(1159838648))
			SetColor(color, 0d, 0d, 0d);
		else if (name == StringLookup.GetString(1159838676))
			SetColor(color, 1d, 0d, 0d);
		else if (name == StringLookup.GetString(1159838668))
			SetColor(color, 0d, 1d, 0d);
		else if (name == StringLookup.GetString(1159838702))
			SetColor(color, 0d, 0d, 1d);
		else if (name == StringLookup.GetString(1159838708))
			SetColor(color, 1d, 1d, 0d);
		else if (name == StringLookup.GetString(1159838217))
			SetColor(color, 1d, 0d, 1d);
		else if (name == StringLookup.GetString(1159838689))
			SetColor(color, 0d, 1d, 1d);
		else if (name == StringLookup.GetString(1159838656))
			SetColor(color, 1d, 1d, 1d);
		else
			return false;

		return true;
	}

	private static void SetColor(double[] color, double red, double green, double blue)
	{
		color[0] = red;
		color[1] = green;
		color[2] = blue;
	}

	internal override void SetOwner(GroupNode3 value)
	{
		group = value;
	}

	/// <summary>
	/// The binding is forwarded only after `ClearDirty` has resolved an owner; before that the call
	/// does nothing.
	/// </summary>
	internal override void SetBinding(NodeGroup2 value)
	{
		if (owner != null)
			owner.SetBinding(value);
	}
}

internal sealed class LinearSolver
{
	private LuFactorizer factorizer;
	private LuSolver solver;
	private ErrorSink errors;

	public LinearSolver(LuFactorizer factorizer, LuSolver solver, ErrorSink errors)
	{
		this.factorizer = factorizer;
		this.solver = solver;
		this.errors = errors;
	}

	/// <summary>
	/// Builds the factorizer and solver graph. One comparer, one settings store and one error sink
	/// are shared by all the parts, and `errors` is that same sink, so argument errors and
	/// factorization errors go to one place.
	/// </summary>
	public LinearSolver()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink sink = new ErrorSink();
		SettingsStore settings = new SettingsStore();
		FactorizationHelper helper = new FactorizationHelper();
		ArrayScaler scaler = new ArrayScaler();
		PivotFinder pivotFinder = new PivotFinder();
		RowSwapper rowSwapper = new RowSwapper();
		FloatingPointProbe probe = new FloatingPointProbe();
		MachineConstants constants = new MachineConstants();
		MatrixProductKernel multiplier = new MatrixProductKernel(comparer, sink);
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		BandUpdater updater = new BandUpdater(sink);
		PanelFactorizer panel = new PanelFactorizer(evaluator, helper, updater, scaler, pivotFinder, sink);
		TriangularSolver triangular = new TriangularSolver(comparer, sink);
		BlockSizeQuery blockSize = new BlockSizeQuery(probe, constants);

		factorizer = new LuFactorizer(multiplier, panel, rowSwapper, triangular, sink, blockSize);
		solver = new LuSolver(comparer, rowSwapper, triangular, sink);
		errors = sink;
	}

	/// <summary>
	/// Factorizes `matrix` in place with row pivots, then solves for the right-hand sides. A
	/// negative `info` gives the position of the first bad argument; for example, n = 3 with
	/// leadingDimension = 2 gives -4, which is reported as 4. The solve step runs only if the
	/// factorization leaves `info` at 0.
	/// </summary>
	public void Solve(int n, int rhsCount, ref double[] matrix, int matrixOffset, int leadingDimension, ref int[] pivots, int pivotOffset, ref double[] rhs, int rhsOffset, int rhsLeadingDimension, ref int info)
	{
		info = 0;
		if (n < 0)
			info = -1;
		else if (rhsCount < 0)
			info = -2;
		else if (leadingDimension < Math.Max(1, n))
			info = -4;
		else if (rhsLeadingDimension < Math.Max(1, n))
			info = -7;

		if (info != 0)
		{
			errors.ReportInvalidArgument(StringLookup.GetString(1159773529), -info);
			return;
		}

		factorizer.Factorize(n, n, ref matrix, matrixOffset, leadingDimension, ref pivots, pivotOffset, ref info);
		if (info == 0)
			solver.Solve(StringLookup.GetString(1159766185), n, rhsCount, matrix, matrixOffset, leadingDimension, pivots, pivotOffset, ref rhs, rhsOffset, rhsLeadingDimension, ref info);
	}
}

internal sealed class UnitReference : SourceRef
{
	internal RatioNode Target;
	internal string Name;
	private int targetIndex = -1;

	internal UnitReference(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int count, bool flag)
		: base(call, records, ref count, flag)
	{
		Name = call.GetArgument(0);
		targetIndex = call.GetInt(0, 0);
	}

	/// <summary>
	/// A failed lookup keeps any earlier target. The `as` cast sets `Target` to null when the
	/// record is not a `RatioNode`.
	/// </summary>
	internal override void Resolve(Dictionary<int, ParsedRecord> records, bool flag)
	{
		ParsedRecord record = FindByIndex(targetIndex, records);
		if (record != null)
			Target = record as RatioNode;
	}

	internal override bool IsAbsolute()
	{
		return Target is LengthRatioNode;
	}

	internal override bool IsAngular()
	{
		return Target is ReferenceResolver;
	}

	/// <summary>
	/// Starts from the length ratio and leaves it unchanged when there is no unit or when the unit
	/// is the first prefix with the base name. With the second prefix and the base name the ratio
	/// is multiplied by 10; with any other prefix and the base name it is multiplied by 1000; other
	/// base names leave it unchanged. For example, ratio 2.5 with the second prefix gives 25.
	/// Without a length target the result is 1.
	/// </summary>
	internal double GetLengthScale()
	{
		double scale = 1d;

		LengthRatioNode length = Target as LengthRatioNode;
		if (length != null)
		{
			scale = length.Ratio;

			UnitName unit = length.Source.GetUnit();
			if (unit != null && !(unit.Prefix == StringLookup.GetString(1159748014) && unit.BaseName == StringLookup.GetString(1159748028)))
			{
				if (unit.Prefix == StringLookup.GetString(1159748018) && unit.BaseName == StringLookup.GetString(1159748028))
					scale *= 10d;
				else if (unit.BaseName == StringLookup.GetString(1159748028))
					scale *= 1000d;
			}
		}

		return scale;
	}

	/// <summary>
	/// Returns the angular target's ratio, or 1 when the target is not a `ReferenceResolver`.
	/// </summary>
	internal double GetAngleScale()
	{
		double scale = 1d;

		ReferenceResolver angle = Target as ReferenceResolver;
		if (angle != null)
			scale = angle.Ratio;

		return scale;
	}
}

internal sealed class UIntRange
{
	public uint Low;
	public uint High;
}
