/*
 * Holds a set of internal helpers for geometry data. IndexedSequence is a window of offset and
 * count over a Storage that several sequences can share: Slice, CopyFrom and the copy constructors
 * alias the storage instead of copying elements. IndexComparer orders positions of such a
 * sequence. DocumentFileHandler picks the parser or writer from the file extension, and Polygon
 * collects the segments, arcs and regions produced by parsing. ContourBlockSection writes
 * material, face, nodes and node groups in a fixed order, since each child's position is the
 * running offset. The remaining classes hold a triangular solver routine, plain data records and
 * array and decoding helpers.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// Orders positions of one IndexedSequence by the values stored there.
/// </summary>
internal sealed class IndexComparer {
public readonly IndexedSequence Source;
public IndexComparer(IndexedSequence source) {
	Source = source;
}
/// <summary>
/// Compares by value first and breaks ties by position, so no two distinct positions compare equal.
/// Example: if positions 3 and 5 both hold 7, IsGreater(5, 3) is true and IsGreater(3, 5) is false.
/// Positions are relative to the sequence offset because GetAt adds it.
/// </summary>
public bool IsGreater(uint first, uint second) {
	return Source.GetAt(first) > Source.GetAt(second) || Source.GetAt(first) == Source.GetAt(second) && first > second;
}
}
internal sealed class ViewSettings2 {
public ValidationContext Viewport;
public ushort Flags;
public Vec3Store StartPoint;
public Vec3Store EndPoint;
public double Left;
public double Top;
public double Right;
public double Bottom;
public double Width;
public ushort Columns;
public ushort Rows;
public ushort Depth;
public double Scale;
public double Offset;
public ushort Layer;
public double Opacity;
}
/// <summary>
/// Chooses between DocumentParser, DocumentWriter and MeshBuilder by the file extension, which is
/// lowercased first so that upper-case extensions also match.
/// </summary>
internal sealed class DocumentFileHandler : IDataSourceFile, IValidator, IDocumentLoader {
public DocumentFileHandler() {
}
/// <summary>
/// Accepts exactly the three extensions that LoadDocument also accepts.
/// </summary>
public bool IsValid(string filename) {
    string extension = System.IO.Path.GetExtension(filename).ToLower();
    if (extension == StringLookup.GetString(1159831218) || extension == StringLookup.GetString(1159831238) || extension == StringLookup.GetString(1159831258))
    {
	    return true;
    }
    return false;
}
/// <summary>
/// Parses the file into a polygon and a face list, then builds the mesh from both.
/// </summary>
public Document2 LoadDocument(string filename) {
    string extension = System.IO.Path.GetExtension(filename).ToLower();
    if (extension == StringLookup.GetString(1159831218) || extension == StringLookup.GetString(1159831238) || extension == StringLookup.GetString(1159831258))
    {
	    Polygon polygon;
	    System.Collections.Generic.List<FaceInput> faces;
	    new DocumentParser().Parse(filename, out polygon, out faces);
	    // The parser can leave either output null. In that case control falls through to the same
	    // exception as an unsupported extension.
	    if ((polygon != null) && (faces != null))
	    {
		    return MeshBuilder.BuildMesh(polygon, faces.ToArray());
	    }
    }
    // The message is built from two looked-up strings with the file name between them.
    throw new System.NotSupportedException(StringLookup.GetString(1159831277) + filename + StringLookup.GetString(1159831284));
}
/// <summary>
/// Writes two files next to each other. The extension of the given name is replaced by the second
/// accepted extension for the main file and by the third for the companion file, so the original
/// extension is ignored.
/// </summary>
public void SaveDocument(Document2 document, string filename) {
	DocumentWriter writer = new DocumentWriter();
	writer.Write(document, System.IO.Path.ChangeExtension(filename, StringLookup.GetString(1159831238)));
	writer.WriteCompanion(document, System.IO.Path.ChangeExtension(filename, StringLookup.GetString(1159831258)));
}
/// <summary>
/// Only the path-based overloads do any work. The stream overloads always throw.
/// </summary>
public void SaveDocument(Document2 document, System.IO.Stream stream) {
	throw new System.NotSupportedException();
}
/// <summary>
/// Handles only the first two accepted extensions. A file with the third extension passes IsValid
/// but reaches the exception here.
/// </summary>
public DataSource2 OpenReader(string filename) {
    string extension = System.IO.Path.GetExtension(filename).ToLower();
    if (extension == StringLookup.GetString(1159831218))
    {
	    return new DocumentParser().ReadPrimary(filename);
    }
    else if (extension == StringLookup.GetString(1159831238))
    {
	    return new DocumentParser().ReadSecondary(filename);
    }
    throw new System.NotSupportedException(StringLookup.GetString(1159830794) + extension + StringLookup.GetString(1159830806));
}
public void Write(DataSource2 source, string filename) {
	new DocumentWriter().Write(source, filename);
}
public void Write(DataSource2 source, System.IO.Stream stream) {
	throw new System.NotSupportedException();
}
}
internal sealed class BoundsOps {
public BoundsOps() {
}
internal sealed class BoundsHelper {
public BoundsHelper() {
}
public bool IsDegenerate() {
	return false;
}
/// <summary>
/// Resizes the bounds to aabOrder, filling new entries with 0.0, and reports whether Resize
/// succeeded.
/// </summary>
public static bool IsWithinLimit(Bounds2 bounds, uint aabOrder) {
	return bounds.Resize(aabOrder, 0.0d);
}
/// <summary>
/// Returns true without any change when either input is empty. Otherwise it grows bounds so that
/// every value from the sequence can serve as a position in it, copies through ContourOps.Copy,
/// then reduces the copy into the leading slice of bounds.
/// </summary>
public static bool TryNormalize(Bounds2 bounds, IndexedSequence sequence) {
	if (bounds.IsEmpty() || sequence.IsEmpty())
	{
		return true;
	}
	Bounds2 copy = new Bounds2();
	Bounds2 head = new Bounds2();
	// Example: if MaxValue gives 5, required is 6. A bounds of length 4 is then resized to 6,
	// while one of length 9 keeps 9.
	uint required = ArrayCopier.MaxValue(sequence) + 1;
	if (!bounds.Resize(System.Math.Max(bounds.Length(), required), 0.0d))
	{
		return false;
	}
	if (!ContourOps.Copy(bounds, sequence, copy))
	{
		return false;
	}
	// Replaces the empty Bounds2 created above with a slice whose length matches the copy.
	head = bounds.Slice(0u, copy.Length());
	ContourOps.Reduce(copy, head);
	return true;
}
/// <summary>
/// Forwards every argument to Solver.Solve with the last flag set to true and returns its result
/// unchanged.
/// </summary>
public static int ApplyOperation(Context2 lhs, DenseMatrix lhsC, DenseMatrix lhsX, IndexedSequence lhsGDC, Bounds2 rhs, IndexedSequence rhsDGC) {
	return Solver.Solve(lhs, lhsC, lhsX, lhsGDC, rhs, rhsDGC, true);
}
}
}
/// <summary>
/// A window over a Storage, made of a start offset and a count. SetAt, GetAt, Fill and Append take
/// positions relative to the offset. The indexer, SetRange, GetFirst and GetLast use absolute
/// storage positions.
/// </summary>
internal class IndexedSequence {
/// <summary>
/// Number of visible elements. Capacity belongs to the shared store, not to this window.
/// </summary>
private uint count;
private uint offset;
private Storage store = new Storage();
/// <summary>
/// Shares the store with other, so writes through either sequence are visible in both.
/// </summary>
public IndexedSequence(IndexedSequence other) {
	store = other.store;
	count = other.count;
	offset = other.offset;
}
/// <summary>
/// Offsets compose, and there is no check against the count of other. Example: other.offset 4 with
/// oOffset 3 and len 2 covers storage positions 7 and 8.
/// </summary>
public IndexedSequence(IndexedSequence other, uint oOffset, uint len) {
	store = other.store;
	count = len;
	offset = other.offset + oOffset;
}
public IndexedSequence() {
	store = new Storage();
	count = 0;
	offset = 0;
}
/// <summary>
/// If the store cannot hold size elements, count is clamped to what it can hold.
/// </summary>
public IndexedSequence(uint size) {
	store = new Storage(size);
	count = size;
	offset = 0;
	if (store.MaxCount() < size)
	{
		count = store.MaxCount();
	}
}
public IndexedSequence(uint size, uint initialValue) {
	store = new Storage(size, initialValue);
	count = size;
	offset = 0;
	if (store.MaxCount() < size)
	{
		count = store.MaxCount();
	}
}
public void SetAt(uint index, uint value) {
	store.Set(index + offset, value);
}
public uint GetOffset() {
	return offset;
}
public uint GetStartIndex() {
	return offset;
}
public uint GetBeginIndex() {
	return GetStartIndex();
}
/// <summary>
/// Absolute exclusive end. Example: offset 4 with count 3 gives 7.
/// </summary>
public uint GetEndIndex() {
	return offset + count;
}
public uint GetLimitIndex() {
	return GetEndIndex();
}
/// <summary>
/// Writes through Put at each visible position and returns the value that was written.
/// </summary>
public uint Fill(uint value) {
	for (uint index = 0; index < Length(); index++)
	{
		store.Put(offset + index, value);
	}
	return value;
}
public IndexedSequence AssignFrom(IndexedSequence other) {
	CopyFrom(other);
	return this;
}
/// <summary>
/// Adopts the store and window of other. No elements are copied.
/// </summary>
public void CopyFrom(IndexedSequence other) {
	store = other.store;
	offset = other.offset;
	count = other.count;
}
/// <summary>
/// Returns true at once for the same instance. Otherwise it empties this sequence, resizes it to
/// the length of other and copies element by element through relative positions. The result is
/// false when Resize cannot reach that length.
/// </summary>
public bool TryAssign(IndexedSequence other) {
	bool success = true;
	if (this == other)
	{
		return success;
	}
	// With a shared store, this sequence first takes the window of other. The copy below then
	// writes each value back onto the position it was read from.
	if (store == other.store)
	{
		CopyFrom(other);
	}
	Clear();
	if (!other.IsEmpty())
	{
		success = Resize(other.Length());
		if (success)
		{
			for (uint index = 0; index < other.Length(); index++)
			{
				SetAt(index, other.GetAt(index));
			}
		}
	}
	return success;
}
/// <summary>
/// The branch for offset zero gives the same element as the general path.
/// </summary>
public uint GetAt(uint idx) {
	if (offset != 0)
	{
		return store[offset + idx];
	}
	return store[idx];
}
/// <summary>
/// Uses the absolute indexer, so passing the start index reads the first visible element.
/// </summary>
public uint GetFirst() {
	return this[GetStartIndex()];
}
public uint GetLast() {
	return this[GetEndIndex() - 1];
}
public virtual uint GetCount() {
	return count;
}
public virtual uint Length() {
	return count;
}
public virtual bool IsEmpty() {
	return Length() == 0;
}
public uint Capacity() {
	return store.Capacity();
}
/// <summary>
/// Writes just past the visible end. Count grows only when Put reports success, so a failed Put
/// leaves the length unchanged.
/// </summary>
public virtual bool Append(uint v) {
    bool added = store.Put(offset + count, v);
    if (added)
    {
	    count++;
    }
    return added;
}
/// <summary>
/// Same as the single-value Append, but count advances by the number of values written together.
/// </summary>
public bool Append(uint v0, uint v1) {
    bool added = store.Put(offset + count, v0, v1);
    if (added)
    {
	    count += 2;
    }
    return added;
}
public bool Append(uint v0, uint v1, uint v2) {
    bool added = store.Put(offset + count, v0, v1, v2);
    if (added)
    {
	    count += 3;
    }
    return added;
}
public bool Append(uint v0, uint v1, uint v2, uint v3) {
    bool added = store.Put(offset + count, v0, v1, v2, v3);
    if (added)
    {
	    count += 4;
    }
    return added;
}
/// <summary>
/// Extends the length by index elements that all hold value. Example: length 5 with index 3 gives
/// length 8, with positions 5 to 7 set to value.
/// </summary>
public bool TryWriteAtEnd(uint value, uint index) {
    bool reserved = EnsureCapacity(Length() + index, 2);
    if (reserved)
    {
	    ResizeFill(Length() + index, value);
    }
    return reserved;
}
/// <summary>
/// With copy set, elements go through ContourOps.Copy. Otherwise this sequence adopts the store of
/// source, keeps its own offset and grows its count by one.
/// </summary>
public bool AppendSequence(IndexedSequence source, bool copy) {
    if (copy)
    {
	    return ContourOps.Copy(source, this);
    }
    store = source.store;
    count++;
    return true;
}
/// <summary>
/// Only the count shrinks. Stored values stay in the store.
/// </summary>
public virtual void RemoveLast() {
	if (count > 0)
	{
		count--;
	}
}
/// <summary>
/// Clamps at zero. Example: count 3 with amount 5 gives 0.
/// </summary>
public virtual void RemoveLast(uint amount) {
	if (count > amount)
	{
		count -= amount;
	}
	else
	{
		count = 0;
	}
}
/// <summary>
/// Grows the store to offset plus mSize, passing the current absolute end and the initial value.
/// Returns whether capacity now reaches mSize.
/// </summary>
public bool EnsureCapacity(uint mSize, uint mInitialValue) {
	if (mSize > Capacity())
	{
		store.Grow(offset + mSize, offset + count, mInitialValue);
	}
	return Capacity() >= mSize;
}
/// <summary>
/// Grows with initial value 1 when needed, then sets count to the smaller of size and capacity.
/// Example: if capacity stays 10 and size is 12, count becomes 10 and the result is false.
/// Shrinking only lowers count.
/// </summary>
public bool Resize(uint size) {
	if (size > Capacity())
	{
		EnsureCapacity(size, 1);
	}
	count = System.Math.Min(size, System.Convert.ToUInt32(Capacity()));
	return count == size;
}
/// <summary>
/// Only the newly exposed positions get value. Example: offset 2, length 3 and size 6 fill three
/// elements starting at absolute position 5.
/// </summary>
public virtual bool ResizeFill(uint size, uint value) {
    uint previousLength = Length();
    bool resized = Resize(size);
    uint start = GetStartIndex();
    if (resized && size > previousLength)
    {
	    ArrayCopier.Fill(value, start + previousLength, this, size - previousLength);
    }
    return resized;
}
/// <summary>
/// Keeps the store and offset, so appends overwrite the old elements.
/// </summary>
public virtual void Clear() {
	count = 0;
}
/// <summary>
/// Detaches from any shared store by adopting a fresh empty sequence with offset zero.
/// </summary>
public virtual void Reset() {
	CopyFrom(new IndexedSequence());
}
/// <summary>
/// Absolute access that ignores offset and count.
/// </summary>
public uint this[uint index] {
get
{
	return store[index];
}
set
{
	store[index] = value;
}
}
/// <summary>
/// Returns an aliasing view. Its off is added to this offset.
/// </summary>
public IndexedSequence Slice(uint off, uint length) {
	return new IndexedSequence(this, off, length);
}
/// <summary>
/// The index is an absolute storage position.
/// </summary>
public void SetRange(uint index, uint value) {
	store.Assign(index, value);
}
public void SetRange(uint index, uint value, Bounds2 aabWord) {
	store.AssignWord(index, value, aabWord);
}
protected Storage GetStore() {
	return store;
}
public uint GetBaseOffset() {
	return offset;
}
public override string ToString() {
	return string.Format(StringLookup.GetString(1159831142), count);
}
}
internal sealed class LabelPair {
public string Label;
public string Text;
}
/// <summary>
/// A chunk element that serializes a material block, a face block and groups of contour nodes. It
/// records the offset of each group in Indices.
/// </summary>
internal sealed class ContourBlockSection : Element4 {
public int[] Indices;
public bool[] Flags;
private PrimaryBlock material;
private SecondaryBlock face;
private ContourNode[][] links;
/// <summary>
/// Leaves material, face and links null, so WriteBody needs the other constructor. ReadRow fills
/// Indices and Flags.
/// </summary>
public ContourBlockSection(int nrOfFollowingItems, int nextItemOffset, int count, int nr, bool visible, bool isSelected, int layerIndex) : base(nrOfFollowingItems, nextItemOffset, count, nr, visible, isSelected, layerIndex) {
}
public ContourBlockSection(PrimaryBlock material, SecondaryBlock face, ContourNode[][] links, bool visible, string layerName, System.Drawing.Color color) : base(StringLookup.GetString(1159810554), visible, layerName, color) {
	this.material = material;
	this.face = face;
	this.links = links;
	ChunkId = 186;
	ChunkName = StringLookup.GetString(1159810057);
}
/// <summary>
/// The order matters. Each child is placed at the running offset, and the face and nodes store
/// offsets of blocks written before them: the face refers to the material offset, and the nodes
/// refer to the face offset.
/// </summary>
public override void WriteBody(ref int offset, string desc) {
	base.WriteBody(ref offset, desc);
	int materialOffset = offset;
	material.Advance(ref offset);
	material.SetSeparator(StringLookup.GetString(1159797321));
	Children.Add(material);
	face.SetParentOffset(materialOffset);
	face.WriteBody(ref offset, desc);
	int faceOffset = offset;
	face.Advance(ref offset);
	face.SetSeparator(StringLookup.GetString(1159797321));
	Children.Add(face);
	Indices = new int[links.Length];
	Flags = new bool[links.Length];
	// There is one group per link array, and each flag is set to true.
	for (int index = 0; index < links.Length; index++)
	{
		Indices[index] = WriteLinks(links[index], ref offset, faceOffset);
		Flags[index] = true;
	}
}
/// <summary>
/// Gives every node the face offset as its parent and records each node's direction and the offset
/// reached after its body. It then writes a NodeGroup over those offsets and directions and returns
/// the offset where that group starts.
/// </summary>
private int WriteLinks(ContourNode[] nodes, ref int offset, int typedEdgeDefinitionOffset) {
	int index;
	int nodeCount = nodes.Length;
	int[] offsets = new int[nodeCount];
	bool[] orientations = new bool[nodeCount];
	for (index = 0; index < nodeCount; index++)
	{
		ContourNode node = nodes[index];
		node.ParentOffset = typedEdgeDefinitionOffset;
		orientations[index] = node.IsForward;
		node.WriteBody(ref offset, Description);
		offsets[index] = offset;
		node.Advance(ref offset);
		node.SetSeparator(StringLookup.GetString(1159797321));
		Children.Add(node);
	}
	NodeGroup group = new NodeGroup(offsets, orientations, Description);
	int groupOffset = offset;
	group.Advance(ref offset);
	group.SetSeparator(StringLookup.GetString(1159797321));
	Children.Add(group);
	return groupOffset;
}
/// <summary>
/// Needs at least one index. The row holds the first index and flag, then the number of remaining
/// groups, then their index and flag pairs, and ';' ends the row. Example with three groups:
/// I0,F0,2,I1,F1,I2,F2; and with one group: I0,F0,0;. Flags are written as 0 or 1.
/// </summary>
public override void WriteValues(System.Collections.Generic.Dictionary<string, int> buffer) {
	base.WriteValues(buffer);
	AppendValue(Indices[0], ',');
	AppendValue(System.Convert.ToByte(Flags[0]), ',');
	AppendValue(Indices.Length - 1, Indices.Length > 1 ? ',' : ';');
	int total = Indices.Length;
	for (int index = 1; index < total - 1; index++)
	{
		AppendValue(Indices[index], ',');
		AppendValue(System.Convert.ToByte(Flags[index]), ',');
	}
	if (total > 1)
	{
		AppendValue(Indices[total - 1], ',');
		AppendValue(System.Convert.ToByte(Flags[total - 1]), ';');
	}
}
/// <summary>
/// Reads the layout that WriteValues produces, leaving field 0 unread. Field 3 holds the number of
/// extra pairs. Example: with 2 there, pairs are read from fields 4 and 5, then from 6 and 7. A
/// flag is true only when its value is exactly 1.
/// </summary>
public override void ReadRow(string dataRow, System.Collections.Generic.List<Element4> chunkDefinitions) {
	int index;
	string[] fields = Element4.SplitRow(dataRow);
	int linkCount;
	int firstIndex = TextCodec.ParseLengthValue(fields[1]);
	bool firstFlag = TextCodec.ParseLengthValue(fields[2]) == 1;
	linkCount = TextCodec.ParseLengthValue(fields[3]);
	Indices = new int[linkCount + 1];
	Flags = new bool[linkCount + 1];
	Indices[0] = firstIndex;
	Flags[0] = firstFlag;
	for (index = 0; index < linkCount; index++)
	{
		Indices[index + 1] = TextCodec.ParseLengthValue(fields[4 + index * 2]);
		Flags[index + 1] = TextCodec.ParseLengthValue(fields[5 + index * 2]) == 1;
	}
}
}
internal sealed class LabeledElement : IHandlerSlot {
private Annotation handler;
public char Symbol;
public Vec3Store Origin;
public Vec3Store Target;
public double Weight;
public Vec3Store Anchor;
public LabeledElement() {
}
[System.Runtime.CompilerServices.SpecialName]
public Annotation GetHandler() {
	return handler;
}
[System.Runtime.CompilerServices.SpecialName]
public void SetHandler(Annotation value) {
	handler = value;
}
}
/// <summary>
/// Collects segments, regions, lines and arcs. The closed and filled flags are both set from the
/// same constructor argument.
/// </summary>
internal sealed class Polygon : DataSource2 {
private System.Collections.Generic.List<Element3> segments;
private System.Collections.Generic.List<NodeBase> regions;
private System.Collections.Generic.List<Line2> lines;
private System.Collections.Generic.List<IIndexedSource> arcs;
private bool closed;
private bool filled;
/// <summary>
/// Uses initial segment capacity 3, and the polygon is neither closed nor filled.
/// </summary>
public Polygon() : this(3, false) {
}
public Polygon(int numberOfCoedges) : this(3, false) {
}
public Polygon(int numberOfCoedges, bool faceContourIsNormalInverted) {
	segments = new System.Collections.Generic.List<Element3>(numberOfCoedges);
	regions = new System.Collections.Generic.List<NodeBase>();
	lines = new System.Collections.Generic.List<Line2>();
	arcs = new System.Collections.Generic.List<IIndexedSource>();
	IsClosed(faceContourIsNormalInverted);
	IsFilled(faceContourIsNormalInverted);
}
[System.Runtime.CompilerServices.SpecialName]
public System.Collections.Generic.List<Element3> Segments() {
	return segments;
}
[System.Runtime.CompilerServices.SpecialName]
public System.Collections.Generic.List<NodeBase> Regions() {
	return regions;
}
[System.Runtime.CompilerServices.SpecialName]
public System.Collections.Generic.List<Line2> Lines() {
	return lines;
}
[System.Runtime.CompilerServices.SpecialName]
public System.Collections.Generic.List<IIndexedSource> Arcs() {
	return arcs;
}
[System.Runtime.CompilerServices.SpecialName]
public bool IsClosed() {
	return closed;
}
[System.Runtime.CompilerServices.SpecialName]
public void IsClosed(bool value) {
	closed = value;
}
[System.Runtime.CompilerServices.SpecialName]
public bool IsFilled() {
	return filled;
}
[System.Runtime.CompilerServices.SpecialName]
public void IsFilled(bool value) {
	filled = value;
}
public int SegmentCount() {
	return segments.Count;
}
[System.ObsoleteAttribute("Use polygon.Add(contour) method instead.")]
public void AddContour(System.Collections.Generic.IEnumerable<Element3> cntr, int idx = 0, bool revOrder = false, bool isCurve = false) {
	Add(new Block3(cntr, idx, isCurve), revOrder);
}
[System.ObsoleteAttribute("Use polygon.Add(contour) method instead.")]
public void AddContour(System.Collections.Generic.IEnumerable<Element3> cntr, int idx, NodeBase mv) {
	Add(new Block3(cntr, idx), mv);
}
/// <summary>
/// Builds a new Bounds that includes every segment.
/// </summary>
public Bounds ToShape() {
    Bounds shape = new Bounds();
    shape.Include(segments);
    return shape;
}
public void Add(Element3 crv) {
	segments.Add(crv);
}
/// <summary>
/// With addFirstPoint set, the arc's slots 0 and 1 are both appended to segments.
/// </summary>
public void Add(IIndexedSource arc, bool addFirstPoint = false) {
	arcs.Add(arc);
	if (addFirstPoint)
	{
		segments.Add(arc.GetSlot(0));
		segments.Add(arc.GetSlot(1));
	}
}
public void Add(IIndexedSource arc, int ptIdx) {
	arcs.Add(arc);
	segments.Add(arc.GetSlot(ptIdx));
}
/// <summary>
/// The reverse case hands the contour and its reversed node to the overload below, which also
/// records that node in regions. The plain case adds no region.
/// </summary>
public void Add(Block3 cntr, bool reverse = false) {
    if (reverse)
    {
	    Add(cntr, cntr.ToReversedNode(5, 2E-05));
    }
    else
    {
	    segments.AddRange(cntr.GetCurves());
	    arcs.AddRange(cntr.GetArcs());
    }
}
public void Add(Block3 cntr, NodeBase mv) {
	segments.AddRange(cntr.GetCurves());
	arcs.AddRange(cntr.GetArcs());
	regions.Add(mv);
}
}
internal sealed class TriangularSolver2 {
private BeamAssembler beamAssembler;
private ArrayScaler scaler;
private ErrorSink errors;
public TriangularSolver2(BeamAssembler assembler, ArrayScaler arrayScaler, ErrorSink errorSink) {
	beamAssembler = assembler;
	scaler = arrayScaler;
	errors = errorSink;
}
/// <summary>
/// Wires one ErrorSink into the pipeline, the updater and this solver, so all of them report to the
/// same sink.
/// </summary>
public TriangularSolver2() {
    FirstLetterComparer comparer = new FirstLetterComparer();
    ErrorSink errorSink = new ErrorSink();
    ArrayScaler arrayScaler = new ArrayScaler();
    MatrixVectorPipeline pipeline = new MatrixVectorPipeline(comparer, errorSink);
    BandUpdater updater = new BandUpdater(errorSink);
    BeamAssembler assembler = new BeamAssembler(pipeline, updater, comparer);
    beamAssembler = assembler;
    scaler = arrayScaler;
    errors = errorSink;
}
/// <summary>
/// Works on 1-based positions. Element (i, j) of coefficients lies at i + j*leadingDimension +
/// coefficientBase, and knot i lies at i + knotBase. Example: with leadingDimension 4 and
/// firstCoefficientIndex 0, element (1,1) is index 0.
/// </summary>
public void SolveTriangular(int order, int lastKnotIndex, int firstControlPointIndex, ref double[] coefficients, int firstCoefficientIndex, int leadingDimension, double[] knots, int knotStartingIndex, ref double[] scratch, int scratchStartingIndex, ref int info) {
    int row = 0;
    int inner;
    int column = 0;
    inner = 0;
    int coefficientBase, knotBase;
    int columnBase = 0;
    coefficientBase = -1 - leadingDimension + firstCoefficientIndex;
    knotBase = -1 + knotStartingIndex;
    info = 0;
    // The checks run in order and stop at the first failure. The error code is the negative
    // position of the faulty argument, and its positive value goes to the ErrorSink before
    // returning.
    if (order < 0)
    {
	    info = -1;
    }
    else if (lastKnotIndex < order)
    {
	    info = -2;
    }
    else if (firstControlPointIndex < 0 || firstControlPointIndex > order)
    {
	    info = -3;
    }
    else if (leadingDimension < System.Math.Max(1, order))
    {
	    info = -5;
    }
    if (info != 0)
    {
	    errors.Report(StringLookup.GetString(1159772865), -info);
	    return;
    }
    if (order <= 0)
    {
	    return;
    }
    // For columns 1 to lastKnotIndex, this clears rows firstControlPointIndex+1 to order. Columns
    // above firstControlPointIndex, up to order, get 1 on the diagonal.
    if (firstControlPointIndex < order)
    {
	    column = 1;
	    for (;column <= lastKnotIndex;column++ )
	    {
		    columnBase = column * leadingDimension + coefficientBase;
		    for (inner = firstControlPointIndex + 1;inner <= order;inner++ )
		    {
			    coefficients[inner + columnBase] = 0;
		    }
		    if (column > firstControlPointIndex && column <= order)
		    {
			    coefficients[column + column * leadingDimension + coefficientBase] = 1;
		    }
	    }
    }
    // Walks backward from row firstControlPointIndex to 1, so each row uses rows below it that are
    // already processed.
    for (row = firstControlPointIndex;row >= 1;row += -1 )
    {
	    if (row < lastKnotIndex)
	    {
		    if (row < order)
		    {
			    coefficients[row + row * leadingDimension + coefficientBase] = 1;
			    // Sets the diagonal to 1 first, because ApplyLoad receives the column slice that
			    // starts at (row,row). Its result goes to the block starting at (row,row+1).
			    beamAssembler.ApplyLoad(StringLookup.GetString(1159774063), order - row, lastKnotIndex - row + 1, coefficients, row + row * leadingDimension + coefficientBase, leadingDimension, knots[row + knotBase], ref coefficients, row + 1 + row * leadingDimension + coefficientBase, leadingDimension, ref scratch, scratchStartingIndex);
		    }
		    // Scales the lastKnotIndex-row entries to the right of the diagonal in this row, with
		    // stride leadingDimension, by the negated knot.
		    scaler.ScaleValues(lastKnotIndex - row, -knots[row + knotBase], ref coefficients, row + (row + 1) * leadingDimension + coefficientBase, leadingDimension);
	    }
	    // The diagonal becomes 1 minus the knot, and the entries left of it in this row are then
	    // set to zero.
	    coefficients[row + row * leadingDimension + coefficientBase] = 1 - knots[row + knotBase];
	    for (inner = 1;inner <= row - 1;inner++ )
	    {
		    coefficients[row + inner * leadingDimension + coefficientBase] = 0;
	    }
    }
}
}
internal sealed class ShapeRecord3 {
public ModelHeader Model;
public char Kind;
public char Mode;
public Vertex3 Origin;
public Vertex3 Direction;
public Vertex3 Normal;
public double Width;
public double Height;
public double Depth;
public char Layer;
public Vertex3 Center;
public double Radius;
public uint Count;
public char Style;
public char Shape;
public uint Rows;
public uint Columns;
public double[] Values;
public Item3[] Items;
public uint Total;
public Vertex3[] Points;
public Vertex3 Start;
public Vertex3 End;
public ShapeRecord3() {
}
}
internal sealed class ArrayCodecHelpers {
public ArrayCodecHelpers() {
}
/// <summary>
/// Pairs of looked-up strings read by 1-based position through GetName and GetValue. The second
/// string of each pair must parse as an integer.
/// </summary>
private static string[][] entries = new string[][] {
new string[] { StringLookup.GetString(1159823605), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159823605), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159823605), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159823605), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159831318), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159831318), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159831318), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159831318), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159831343), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159831343), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159831343), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159831343), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159831329), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159831329), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159831329), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159831329), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824202), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159824202), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159824202), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159824202), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824220), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159824220), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159824220), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159824220), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824214), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159824214), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159824214), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159824214), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824232), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159824232), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159824232), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159824232), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159831355) },
new string[] { StringLookup.GetString(1159824176), StringLookup.GetString(1159831347) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159773215) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159831310) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159831302) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159831326) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159831355) },
new string[] { StringLookup.GetString(1159824190), StringLookup.GetString(1159831347) }
};
/// <summary>
/// Keeps the low 8 bits, so -1 gives 255.
/// </summary>
public static short ToShort(sbyte value) {
	return (short)(value & 0xFF);
}
/// <summary>
/// Reads the int as unsigned, so -1 gives 4294967295.
/// </summary>
public static long ToLong(int value) {
	return value & 0xFFFFFFFFL;
}
public static int[] CopyArray(int[] source) {
    int[] copy = new int[source.Length];
    System.Array.Copy(source, 0, copy, 0, source.Length);
    return copy;
}
public static float[] CopyArray(float[] source) {
    float[] copy = new float[source.Length];
    System.Array.Copy(source, 0, copy, 0, source.Length);
    return copy;
}
/// <summary>
/// Copies one level deep. Each row becomes a new array, but the values themselves are floats, so
/// nothing stays shared.
/// </summary>
public static float[][] CopyArray(float[][] source) {
    float[][] copy = new float[source.Length][];
    for (int index = 0; index < source.Length; index++)
    {
	    copy[index] = CopyArray(source[index]);
    }
    return copy;
}
/// <summary>
/// Skips two leading bytes before raw deflate decoding. Any exception is rethrown as
/// InvalidOperationException that keeps only the message.
/// </summary>
public static byte[] Decompress(byte[] data) {
	try
	{
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		System.IO.MemoryStream input = new System.IO.MemoryStream(data);
		try
		{
			input.ReadByte();
			input.ReadByte();
			System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(input, System.IO.Compression.CompressionMode.Decompress);
			try
			{
				deflate.CopyTo(output);
			}
			finally
			{
				deflate.Dispose();
			}
		}
		finally
		{
			input.Dispose();
		}
		return output.ToArray();
	}
	catch (System.Exception ex)
	{
		throw new System.InvalidOperationException(ex.Message);
	}
}
/// <summary>
/// count is 1-based. Zero or a value past the table end throws IndexOutOfRangeException.
/// </summary>
public static string GetName(int count) {
	return entries[count - 1][0];
}
public static int GetValue(int count) {
	return int.Parse(entries[count - 1][1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
}
/// <summary>
/// For prec below 32 the number of steps is 2 to the power prec, otherwise it is 0xFFFFFFFF. Each
/// value becomes (v - 0.5) / scale + minimum. Example: prec 8 and range [0,1] give scale 256, so v
/// = 128 maps to 127.5 / 256 = 0.498046875.
/// </summary>
public static System.Collections.Generic.IList<double> Dequantize(System.Collections.Generic.IList<int> values, float[] range, int prec) {
    int index;
    float minimum = range[0];
    long steps;
    System.Collections.Generic.IList<double> result;
    float maximum = range[1];
    steps = 0xFFFFFFFFL;
    if (prec < 32)
    {
	    steps = 1 << prec;
    }
    double scale = (double)steps / (maximum - minimum);
    result = new System.Collections.Generic.List<double>();
    for (index = 0; index < values.Count; index++)
    {
	    result.Add((values[index] - 0.5) / scale + minimum);
    }
    return result;
}
/// <summary>
/// Reinterprets the int bits as a float and widens it. Example: 0x3F800000 gives 1.0.
/// </summary>
public static double FromBits(int bits) {
	return System.BitConverter.ToSingle(System.BitConverter.GetBytes(bits), 0);
}
/// <summary>
/// Widens each element to long, keeping its sign.
/// </summary>
public static long[] ToLongArray(System.Collections.Generic.IList<int> values) {
    long[] result = new long[values.Count];
    for (int index = 0; index < result.Length; index++)
    {
	    result[index] = values[index];
    }
    return result;
}
public static int[] ToIntArray(System.Collections.Generic.IList<int> values) {
    int[] result = new int[values.Count];
    for (int index = 0; index < result.Length; index++)
    {
	    result[index] = values[index];
    }
    return result;
}
}
