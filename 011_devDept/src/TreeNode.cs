/// <summary>
/// Tree node wrapping a TaggedPlanePoint, keyed by its Id and starting expanded. It keeps two
/// separate collections: a list of child points filled by AddChild and AddChildren, and a
/// dictionary of child nodes filled by RegisterChild. FindChild searches only the dictionary by the
/// point's Id, so a point added through AddChild alone is not found. RegisterChild throws on a key
/// already present, as Dictionary.Add does, and GetChildren returns the live list.
/// </summary>
internal sealed class TreeNode
{
    private int key;
    private PlanePoint item;
    private System.Collections.Generic.List<PlanePoint> children;
    private bool expanded;
    private System.Collections.Generic.Dictionary<int, TreeNode> childNodes;

    public TreeNode(TaggedPlanePoint a)
    {
        this.key = a.Id;
        this.item = a;
        this.children = new System.Collections.Generic.List<PlanePoint>();
        this.expanded = true;
        this.childNodes = new System.Collections.Generic.Dictionary<int, TreeNode>();
    }

    public int GetKey()
    {
        return this.key;
    }

    public PlanePoint GetItem()
    {
        return this.item;
    }

    public System.Collections.Generic.ICollection<PlanePoint> GetChildren()
    {
        return this.children;
    }

    public bool GetExpanded()
    {
        return this.expanded;
    }

    public void SetExpanded(bool a)
    {
        this.expanded = a;
    }

    public void AddChild(PlanePoint a)
    {
        this.children.Add(a);
    }

    public void AddChildren(System.Collections.Generic.List<PlanePoint> a)
    {
        this.children.AddRange(a);
    }

    public TreeNode FindChild(PlanePoint a)
    {
        TreeNode b;

        bool c;
        c = this.childNodes.TryGetValue(a.Id, out b); if (c)
        {
            return b;
        }

        return null;
    }

    internal void RegisterChild(int a, TreeNode b)
    {
        this.childNodes.Add(a, b);
    }

    public override string ToString()
    {
        return string.Format(StringResources.GetString(923196514), this.key);
    }
}
