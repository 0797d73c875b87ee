/*
 * Exposes lists of sources, targets, relations and folders, along with read-only and loaded flags.
 * Items can be imported in bulk or added one at a time.
 */
using System.Collections.Generic;

internal interface DataSource2
{
  List<Element3> GetSources();
  List<IIndexedSource> GetTargets();
  List<NodeBase> GetRelations();
  List<Line2> GetFolders();
  bool IsReadOnly();
  void SetReadOnly(bool value);
  bool IsLoaded();
  void SetLoaded(bool value);
  /// <summary>
  /// Import inserts at the given index, and the two bool flags change how the implementor handles
  /// the items.
  /// </summary>
  void Import(IEnumerable<Element3> items, int index, bool first, bool second);
  void ImportWithRelation(IEnumerable<Element3> items, int index, NodeBase relation);
  Bounds GetCurrentState();
  void Add(Element3 item);
  /// <summary>
  /// The Add overloads cover plain elements, indexed sources and blocks, and each pairs its item
  /// with a flag, a position or a relation node.
  /// </summary>
  void Add(IIndexedSource item, bool flag);
  void Add(IIndexedSource item, int index);
  void Add(Block3 block, bool flag);
  void Add(Block3 block, NodeBase relation);
}
