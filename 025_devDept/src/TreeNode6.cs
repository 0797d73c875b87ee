/*
 * Tree node with a parent link, its position among its siblings, items and ordered children.
 * AddChild keeps Parent and Index consistent, and GetFirstChild and GetNextSibling use those links
 * to step through the tree in pre-order. Index is set only by AddChild, so children added to the
 * list directly break the sibling walk.
 */
using System.Collections.Generic;

internal class TreeNode6
{ 
  internal TreeNode6 Parent;

  internal int Index;
  
  internal Kind Kind;
  
  internal Info Info;
  
  private bool selected;

  internal List<LongPair> Items = new List<LongPair>();

  internal List<TreeNode6> Children = new List<TreeNode6>();

  public TreeNode6()
  {
  }

  /// <summary>
  /// Flips once per ancestor: a root gives true, its child false and a grandchild true.
  /// </summary>
  private bool ComputeEvenDepth()
  {
    bool result = true;
    for (TreeNode6 node = Parent; node != null; node = node.Parent)
    {
      result = !result;
    }
    return result;
  }

  public int GetChildCount() { return Children.Count; }
  
  public List<LongPair> GetItems() { return Items; }

  internal void AddChild(TreeNode6 item)
  {
    int count = Children.Count;
    Children.Add(item);
    item.Parent = this;
    item.Index = count;
  }

  /// <summary>
  /// With no children this returns the next node after this one's subtree, so repeated calls walk
  /// the whole tree.
  /// </summary>
  public TreeNode6 GetFirstChild()
  {
    if (Children.Count > 0) { return Children[0]; }

    return GetNextSibling();
  }

  internal TreeNode6 GetNextSibling()
  {
    if (Parent == null) { return null; }
    
    // A last child climbs to its parent's next sibling, and the walk returns null past the final
    // node.
    if (Index == Parent.Children.Count - 1) { return Parent.GetNextSibling(); }

    return Parent.Children[Index + 1];
  }

  public List<TreeNode6> GetChildren() { return Children; }

  public TreeNode6 GetParentNode() { return Parent; }

  public bool IsEvenDepth() { return ComputeEvenDepth(); }

  public bool IsSelected() { return selected; }

  public void SetSelected(bool value) { selected = value; }
}
