/// <summary>
/// Binary tree node carrying an integer key, a weight, left and right children, a previous link, a
/// depth value and its own list of items. Dispose walks the left and then the right subtree
/// recursively.
/// </summary>
internal sealed class RangeNode<T1> : System.IDisposable
{
    #region Fields

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int depth;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int key;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double weight;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public RangeNode<T1> previous;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public RangeNode<T1> left;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public RangeNode<T1> right;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.LinkedList<T1> items;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool hasItems;

    #endregion Fields

    #region Constructors

    public RangeNode(int index, double value, RangeNode<T1> previous, RangeNode<T1> left, RangeNode<T1> right, System.Collections.Generic.LinkedList<T1> content, int id)
    {
        this.key = index;
        this.weight = value;
        this.previous = previous;
        this.left = left;
        this.right = right;
        // items is always a new list and content is copied in order, so later changes to content
        // do not reach the node.
        this.items = new System.Collections.Generic.LinkedList<T1>();
        this.depth = id;
        this.hasItems = false;
        if (content != null)
        {
            // hasItems is true whenever content is non-null, even when content is empty.
            this.hasItems = true;
            foreach (T1 t in content)
            {
                this.items.AddLast(t);
            }
        }
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Recursion depth equals the subtree height; previous and items are not touched, and no
    /// reference is cleared.
    /// </summary>
    public void Dispose()
    {
        if (this.left != null)
        {
            if (this.left != null)
            {
                this.left.Dispose();
            }
        }
        if (this.right != null)
        {
            if (this.right != null)
            {
                this.right.Dispose();
            }
        }
    }

    public override string ToString()
    {
        return "Node [" + this.key + ", " + this.weight;
    }

    #endregion Methods
}
