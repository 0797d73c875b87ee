/*
 * Declares the contracts between document models, the body models built from them and their
 * storage, with no behavior of its own. An IDocumentModel goes into IBodyModelFactory, which
 * returns an IBodyModel; IProgressiveLoader.Load takes that body model together with an
 * IProgress<double>. IModelDocumentStore and IBlobStore each persist one model kind to a path or a
 * Stream, and both inherit IPathChecker's IsValid. IElementSource and IIndexedValues link both
 * ways, through GetSubset and GetView, so callers can walk between counted sources and indexed
 * slices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using devDept.Eyeshot.v2025;

/// <summary>
/// Total, Used and Count are separate members, and nothing here orders them, so callers should not
/// assume Used or Count stays within Total.
/// </summary>
internal interface ICountedItem
{
	int Total();
	int Used();
	int Count();
}

internal interface IElementSource : ICountedItem
{
	TaggedPlanePoint GetPoint(int index);
	IIndexedValues GetSubset(int index);
}

internal interface IProgressiveLoader
{
	void Load(IBodyModel model, IProgress<double> progress);
	/// <summary>
	/// This overload adds a step argument whose meaning is left to each implementation.
	/// </summary>
	void Load(IBodyModel model, int step, IProgress<double> progress);
}

internal interface IPathChecker
{
	bool IsValid(string path);
}

internal interface IModelDocumentStore : IPathChecker
{
	IDocumentModel OpenDocument(string path);
	/// <summary>
	/// Both stores pair a path-based and a Stream-based Save, so a model can be written without
	/// touching the file system.
	/// </summary>
	void Save(IDocumentModel model, string path);
	void Save(IDocumentModel model, Stream stream);
}

internal interface IBlobStore : IPathChecker
{
	IBodyModel LoadModel(string path);
	void Save(IBodyModel model, string path);
	void Save(IBodyModel model, Stream stream);
}

internal interface IItemsProvider<T>
{
	IEnumerable<T> Items();
	IEnumerable<T> Items(ParameterRange range);
}

/// <summary>
/// Adds edits at both ends plus Clear and AddRange, while reading still goes through the inherited
/// Items overloads.
/// </summary>
internal interface IMutableSequence<T> : IItemsProvider<T>
{
	void Prepend(T item);
	void Append(T item);
	void Clear();
	void AddRange(IEnumerable<T> items);
}

internal interface IEntityMetadata
{
	DateTime Timestamp();
	EntityIdentity Identity();
	string Name();
	string Description();
}

/// <summary>
/// Entries are addressed by name, so names should be unique within a collection for Rename and
/// MoveEntry to be unambiguous.
/// </summary>
internal interface IEntityCollection<T> where T : IEntityMetadata
{
	void Add(T item);
	void Clear();
	void AddEntry(string name);
	void Rename(string oldName, string newName);
	void MoveEntry(string source, string target);
	IList<T> Items();
	EntityIdentity Identity();
}

/// <summary>
/// Each property is a method pair: the parameterless overload reads it, and the one-argument
/// overload of the same name writes it.
/// </summary>
internal interface IIndexedValues
{
	int Index();
	void Index(int value);
	int Count();
	void Count(int value);
	double Tolerance();
	void Tolerance(double value);
	TaggedPlanePoint GetPoint(int index);
	int ComputeOffset(int index);
	IIndexedValues SliceAt(int index);
	int ComputeStride(int index);
	IElementSource GetView(int index);
}

internal interface IDocumentModel
{
	List<TaggedPlanePoint> GetElements();
	List<IElementSource> GetViews();
	List<PlanePoint> GetPoints();
	List<WeightedPoint> GetSections();
	bool IsLocked();
	void SetLocked(bool value);
	bool IsVisible();
	void SetVisible(bool value);
	/// <summary>
	/// The two Insert overloads differ only in their trailing arguments: closed and reversed flags,
	/// or an origin point.
	/// </summary>
	void Insert(IEnumerable<TaggedPlanePoint> points, int index, bool closed, bool reversed);
	void Insert(IEnumerable<TaggedPlanePoint> points, int index, PlanePoint origin);
	BoundingBox2D GetTolerance();
	void Add(TaggedPlanePoint point);
	void Add(IElementSource source, bool visible);
	void Add(IElementSource source, int index);
	void Add(ModelNode2 node, bool visible);
	void Add(ModelNode2 node, PlanePoint origin);
}

internal interface IContextProvider
{
	ParameterRange GetContext();
}

internal interface IBodyModelFactory
{
	IBodyModel Create(IDocumentModel model, ScanOptions options);
	IBodyModel Create(IDocumentModel model, BuildOptions buildOptions, ScanOptions options);
}

internal interface IPointGeometry
{
	double TriangleArea(PlanePoint first, PlanePoint second, PlanePoint third);
	double InCircle(PlanePoint first, PlanePoint second, PlanePoint third, PlanePoint fourth);
	PlanePoint Project(PlanePoint point, PlanePoint first, PlanePoint second, ref double u, ref double v);
	PlanePoint Project(PlanePoint point, PlanePoint first, PlanePoint second, ref double u, ref double v, double tolerance);
}

/// <summary>
/// Exposes collections for reading plus Rebuild and Rescan, where Rescan takes the same ScanOptions
/// type the factory consumes, along with a force flag.
/// </summary>
internal interface IBodyModel
{
	ICollection<TaggedPlanePoint> GetElements();
	IEnumerable<IndexTriple2> GetEdges();
	ICollection<Contour2> GetViews();
	ICollection<GraphNode2> GetShells();
	IList<PlanePoint> GetPoints();
	BoundingBox2D GetTolerance();
	void Rebuild();
	void Rescan(ScanOptions options, bool force);
}

/// <summary>
/// Resize takes three dimensions, and BuildPath needs a fan from CreateFan plus a cursor from
/// GetTransform.
/// </summary>
internal interface IMeshBuilder
{
	void Resize(int width, int height, int depth);
	void Reset();
	VertexFan CreateFan(double u, double v);
	Body BuildPath(VertexFan fan, NodeCursor cursor);
	NodeCursor GetTransform(TaggedPlanePoint point);
}

internal interface IDrawableNode
{
	PlanePoint[] GetPoints();
	ICollection<TreeNode> GetSections();
	IEnumerable<ICountedItem> GetItems();
}

internal partial interface IVectorSet
{
	devDept.Geometry.Vector3D Normal();
	devDept.Geometry.Vector3D Direction();
	devDept.Geometry.Vector3D Tangent();
	devDept.Geometry.Vector3D Binormal();
}

internal interface IBodyFactory
{
	IBodyModel Create(IList<TaggedPlanePoint> points, ConstraintSet constraints);
}
