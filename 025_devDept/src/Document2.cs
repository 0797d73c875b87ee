/*
 * Describes a document as collections of elements, grid entries, curve sets, solver links and
 * child nodes, with its bounds, clearing and filter attachment.
 */
using System.Collections.Generic;

internal interface Document2
{
  ICollection<Element3> GetNames();
  IEnumerable<GridDimensions> GetEntries();
  ICollection<CurveSet> GetItems();
  ICollection<SolverNode> GetLinks();
  IList<NodeBase> GetChildren();
  Bounds GetBounds();
  void Clear();
  void Attach(FilterSettings settings, bool flag);
}
