/*
 * A polyline holding a Children list beside the inherited idy list, which ResetChildren empties
 * together.
 */
using System.Collections.Generic;

internal sealed class PolylineTree : Polyline
{
  internal List<Polyline> Children;

  public PolylineTree () => this.Children = new List<Polyline> ();

  public void ResetChildren ()
  {
    for (int index = 0; index < this.Children.Count; ++index)
      this.Children[index] = (Polyline) null;
    this.Children.Clear ();
    this.idy.Clear ();
  }

  public Polyline GetFirstItem () => this.idy.Count > 0 ? this.idy[0] : (Polyline) null;

  public int GetUniqueCount ()
  {
    int count = this.Children.Count;
    // Assumes idy is non-empty whenever Children is; one is subtracted when their first items
    // differ.
    if (count > 0 && this.idy[0] != this.Children[0])
      --count;
    return count;
  }
}
