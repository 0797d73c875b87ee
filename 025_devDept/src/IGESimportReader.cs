/*
 * Two record types resolve a numeric pointer to another parsed record through a small state
 * machine driven by repeated ClearDirty calls. In the first step the pointer is parsed out of
 * Expression and Kind moves to BnalyseStep2. In the second step the pointer is looked up in the
 * shared diDE dictionary with FindByIndex, and IsDirty turns true once a record of the expected
 * type is found. Each call advances at most one step, so the constructor's single call never
 * completes the lookup. The remaining types are plain data holders: attribute bags, a tree node,
 * an integer triple with field-wise equality, a drawing struct and a holder of three lists.
 */
using System;
using System.Collections.Generic;

sealed class ReferenceResolver2 : ParsedRecord
{
#pragma warning disable 1591
	/// <summary>
	/// Pointer read from the second parameter. It is -1 until step 1 runs, and 0 if the text fails
	/// to parse, because TryParse writes 0 on failure.
	/// </summary>
	private Int32 m_StructureLine;
#pragma warning restore 1591

	internal CountingNode target;

	internal ReferenceResolver2(Int32 PDLine, String PDString, String UP, Dictionary<Int32, ParsedRecord> diDE, ref Int32 DELine, Boolean bReadOnly)
		: base(PDLine, PDString, UP, diDE, ref DELine, bReadOnly)
	{
		m_StructureLine = -1;
		target = null;

		// Runs one ClearDirty step for whatever Kind the base left set; resolving the pointer
		// needs a further call.
		ClearDirty(diDE, bReadOnly);
	}

	/// <summary>
	/// Moves the record one state forward per call. IsDirty is cleared on entry and is true on
	/// return only when the target is, or already was, resolved.
	/// </summary>
	internal override void ClearDirty(Dictionary<Int32, ParsedRecord> diDE, Boolean bReadOnly)
	{
		IsDirty = false;
		switch (Kind)
		{
			case ParseState.BnalyseStep1:
				String PDParamTrimmed = Expression;
				String PDParamStr = String.Empty;
				Int32 result = -1;
				// Each removeParameter call moves the next parameter from PDParamTrimmed into
				// PDParamStr. Only the second parameter's value survives, since the first is
				// overwritten.
				TextScanner.removeParameter(ref PDParamTrimmed, ref PDParamStr);
				PDParamStr = PDParamStr.Trim();
				// Drops the first character of the trimmed parameter, so "x12" becomes "12" and
				// parses to 12. Remove(0, 1) throws if the trimmed text is empty.
				PDParamStr = PDParamStr.Remove(0, 1);
				TextScanner.removeParameter(ref PDParamTrimmed, ref PDParamStr);
				PDParamStr = PDParamStr.Trim();
				PDParamStr = PDParamStr.Remove(0, 1);
				Int32.TryParse(PDParamStr, out result);
				m_StructureLine = result;
				IsDirty = false;
				Kind = ParseState.BnalyseStep2;
				break;

			case ParseState.BnalyseStep2:
				// The as cast yields null when the pointer is absent or names a record of another
				// type. Kind then stays BnalyseStep2 with IsDirty false, so the next call tries
				// again.
				target = FindByIndex(m_StructureLine, diDE) as CountingNode;
				if (target != null)
				{
					IsDirty = true;
					Kind = ParseState.BnalysedOK;
				}
				break;

			// Already resolved; every later call reports IsDirty true without repeating the
			// lookup.
			case ParseState.BnalysedOK:
				IsDirty = true;
				break;

			default:
				break;
		}
	}
}

/// <summary>
/// Adds nothing to EntityTraversalBase; the entity, block-reference stack and group flag go
/// straight to the base constructor.
/// </summary>
class BlockEntityContext : EntityTraversalBase
{
	public BlockEntityContext(devDept.Eyeshot.Entities.Entity entity, Stack<devDept.Eyeshot.Entities.BlockReference> blocks, Boolean isGroup) : base(entity, blocks, isGroup) {}
}

/// <summary>
/// Bag of display attributes for one item. The handler is private and reachable only through
/// GetHandler and SetHandler, which fulfil IHandlerSlot.
/// </summary>
sealed class EntityAttributes : IHandlerSlot
{
#pragma warning disable 1591
	private Annotation handler;
#pragma warning restore 1591

	public Char symbol;
	public Double scale;
	public Coordinate2D startPoint;
	public Coordinate2D endPoint;
	public Vec3Store color;
	public Double offsetX;
	public Double offsetY;
	public Double offsetZ;
	public Double rotation;
	public Double height;
	public String text;
	public UInt16 weight;
	public UInt16 style;
	public UInt16 justification;
	public BlockInfo layer;

	public Annotation GetHandler()
	{
		return handler;
	}

	public void SetHandler(Annotation value)
	{
		handler = value;
	}
}


/// <summary>
/// Resolves one pointer to a line, circular arc or composite curve record and stores it in the
/// matching field. Unlike ReferenceResolver2, it can fall back from the first parameter to the
/// second.
/// </summary>
sealed class ReferenceSelector : ParsedRecord
{
#pragma warning disable 1591
	/// <summary>
	/// Target pointer; -1 before parsing and 0 when both candidate parameters fail to parse or are
	/// zero.
	/// </summary>
	private Int32 m_BoundaryPointer;
#pragma warning restore 1591

	internal LineEntity blockRef;
	internal CompositeCurveEntity textRef;
	internal CircularArcEntity layerRef;

	internal ReferenceSelector(Int32 PDLine, String PDString, String UP, Dictionary<Int32, ParsedRecord> diDE, ref Int32 DELine, Boolean bReadOnly)
		: base(PDLine, PDString, UP, diDE, ref DELine, bReadOnly)
	{
		m_BoundaryPointer = -1;
		blockRef = null;
		textRef = null;
		layerRef = null;

		ClearDirty(diDE, bReadOnly);
	}

	internal override void ClearDirty(Dictionary<Int32, ParsedRecord> diDE, Boolean bReadOnly)
	{
		IsDirty = false;
		String PDParamStr;
		ParsedRecord NCEObject;
		switch (Kind)
		{
			case ParseState.BnalyseStep1:
				String PDParamTrimmed = Expression;
				PDParamStr = String.Empty;
				Int32 resultInt = -1;
				Int32 result = -1;
				// removePointer takes a leading field off PDParamTrimmed before the first
				// parameter is read, so that field is never parsed here.
				TextScanner.removePointer(ref PDParamTrimmed, ref PDParamStr);
				TextScanner.removeParameter(ref PDParamTrimmed, ref PDParamStr);
				PDParamStr = PDParamStr.Trim();
				PDParamStr = PDParamStr.Remove(0, 1);
				Int32.TryParse(PDParamStr, out resultInt);
				m_BoundaryPointer = resultInt;
				// A first value of 0, whether literal or the result of a failed parse, falls back
				// to the next parameter. Parameters "0" and "25" give 25, while "7" gives 7 and
				// leaves the second unread.
				if (m_BoundaryPointer == 0)
				{
					TextScanner.removeParameter(ref PDParamTrimmed, ref PDParamStr);
					PDParamStr = PDParamStr.Trim();
					PDParamStr = PDParamStr.Remove(0, 1);
					Int32.TryParse(PDParamStr, out result);
					m_BoundaryPointer = result;
				}
				IsDirty = false;
				Kind = ParseState.BnalyseStep2;
				break;

			case ParseState.BnalyseStep2:
				// The checks below compare exact runtime types, so a record of a derived type
				// matches no branch. It then falls to break, leaving Kind at BnalyseStep2 and
				// IsDirty false.
				NCEObject = FindByIndex(m_BoundaryPointer, diDE);

				if (NCEObject.GetType() == typeof(LineEntity))
				{
					blockRef = FindByIndex(m_BoundaryPointer, diDE) as LineEntity;
					textRef = null;
					IsDirty = true;
					Kind = ParseState.BnalysedOK;
					return;
				}

				// This branch clears both other reference fields. The line branch clears only
				// textRef, and the composite branch clears only blockRef.
				if (NCEObject.GetType() == typeof(CircularArcEntity))
				{
					layerRef = FindByIndex(m_BoundaryPointer, diDE) as CircularArcEntity;
					blockRef = null;
					textRef = null;
					IsDirty = true;
					Kind = ParseState.BnalysedOK;
					return;
				}

				if (NCEObject.GetType() == typeof(CompositeCurveEntity))
				{
					textRef = FindByIndex(m_BoundaryPointer, diDE) as CompositeCurveEntity;
					blockRef = null;
					IsDirty = true;
					Kind = ParseState.BnalysedOK;
					return;
				}
				break;

			case ParseState.BnalysedOK:
				IsDirty = true;
				break;

			default:
				break;
		}
	}
}

/// <summary>
/// Tree node holding its depth, a parent link (null at a root) and a payload that each node
/// allocates on its own.
/// </summary>
sealed class TreeNodeRecord
{
	public Int16 depth;
	public NodeData data = new NodeData();
	public TreeNodeRecord parent;

	public sealed class NodeData
	{
		public Char kind;
		/// <summary>
		/// Fixed sizes are set at construction: three coordinates and eight tag characters.
		/// </summary>
		public Double[] coords = new Double[3];
		public Int16 level;
		public Int64 stamp;
		public UInt64 hash;
		public Char[] tags = new Char[8];
		public BoundsData bounds = new BoundsData();
		public ExtentsData extents = new ExtentsData();
		public Double weight;
	}
}

sealed class PlacedItem
{
	public HandlerSource source;
	public Vec3Store start;
	public Vec3Store end;
	public Double angle;
	public Double length;
}

/// <summary>
/// Mutable integer triple; its equality compares the three fields, not the references.
/// </summary>
sealed class IntVector3
{
	public Int32 x;
	public Int32 y;
	public Int32 z;

	public IntVector3() { }
	public IntVector3(Int32 x, Int32 y, Int32 z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public override string ToString()
	{
		// Arguments are passed as x, z, y, so the format's {1} receives z and {2} receives y.
		return String.Format(StringLookup.GetString(1159899249), x, z, y);
	}

	/// <summary>
	/// Returns false for null or a non-IntVector3, true for the same instance, and otherwise defers
	/// to IsSame.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) { return false; }

		if ((System.Object)this == obj) { return true; }

		if (!(obj is IntVector3)) { return false; }

		return IsSame((IntVector3)obj);
	}

	/// <summary>
	/// Field-wise comparison; a null argument gives false rather than throwing.
	/// </summary>
	public bool IsSame(IntVector3 p)
	{
		// Return true if the fields match:
		if (p == null)
			return false;

		if ((System.Object)this == (System.Object)p) { return true; }

		if (x == p.x && z == p.z && y == p.y) { return true; }

		return false;
	}
}

/// <summary>
/// Flat value type of drawing settings. Assigning it copies every field, but array fields such as
/// transform, corners and normals still refer to the same arrays after a copy.
/// </summary>
struct DrawingRecord2 : BindableBase
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private OwnerRef owner;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 colorIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 lineTypeIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 styleIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 layerIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 materialIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double[] transform;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public EntryRecord matrix;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char prefix;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 alignment;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 rows;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 lines;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vec3Store position;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 tabs;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 spacing;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public String font;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 width;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public UInt32 height;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public String label;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double left;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double top;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double right;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double bottom;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double near;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double far;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double[] corners;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Double[] normals;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char mode;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char kind;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char shape;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char anchor;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char justify;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char direction;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char hatch;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Char fill;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vec3Store origin;

	public OwnerRef GetState()
	{
		return owner;
	}

	public void SetState(OwnerRef value)
	{
		owner = value;
	}

	/// <summary>
	/// Explicit BindableBase members route the root node to the private owner field through
	/// GetState and SetState.
	/// </summary>
	OwnerRef BindableBase.GetRootNode() { return GetState(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetState(value); }
}

/// <summary>
/// Holds three lists that the constructor creates empty. The getters return the stored list itself,
/// so callers' changes affect this holder, and the setters replace a list outright.
/// </summary>
sealed class DrawingCollections
{
	private System.Collections.Generic.List<Vertex2> primitives;
	private System.Collections.Generic.List<Edge2> dimensions;
	private System.Collections.Generic.List<RangeNode> blocks;

	public DrawingCollections()
	{
		primitives = new List<Vertex2>();
		dimensions = new List<Edge2>();
		blocks = new List<RangeNode>();
	}

	public System.Collections.Generic.List<Vertex2> GetPrimitives()
	{
		return primitives;
	}

	public System.Collections.Generic.List<Edge2> GetDimensions()
	{
		return dimensions;
	}

	public void SetDimensions(System.Collections.Generic.List<Edge2> ExtendedEntities)
	{
		dimensions = ExtendedEntities;
	}

	public System.Collections.Generic.List<RangeNode> GetBlocks()
	{
		return blocks;
	}

	public void SetPrimitives(System.Collections.Generic.List<Vertex2> TransformationMatrices)
	{
		primitives = TransformationMatrices;
	}

	public void SetBlocks(System.Collections.Generic.List<RangeNode> DimensionsInformation)
	{
		blocks = DimensionsInformation;
	}
}

