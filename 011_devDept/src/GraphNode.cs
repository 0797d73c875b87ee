internal abstract class GraphNode : ICountable {
    private GraphNode parent;
    private System.Collections.Generic.IList<GraphNode> children;
    private System.Collections.Generic.IList<ICountable> dependencies;
    private System.Collections.Generic.IDictionary<ICountable, ICountable> mappings;
    public abstract int Count();
    public abstract int[] GetShape();
    public abstract int[] GetStrides();
    public abstract GraphNode CloneWith(GraphNode newParent);
    public GraphNode() {
        children = new System.Collections.Generic.List<GraphNode>();
        dependencies = new System.Collections.Generic.List<ICountable>();
        mappings = new System.Collections.Generic.Dictionary<ICountable, ICountable>();
    }
    public virtual void SetParent(GraphNode node) {
        parent = node;
    }
    public virtual GraphNode GetParent() {
        return parent;
    }
    public virtual void AddChild(GraphNode child) {
        children.Add(child);
    }
    public virtual System.Collections.Generic.IList<GraphNode> GetChildren() {
        return children;
    }
    public virtual void AddDependency(ICountable dependency) {
        // Duplicates are ignored, and the check is linear in the list length.
        if (!dependencies.Contains(dependency)) {
            dependencies.Add(dependency);
        }
    }
    public virtual System.Collections.Generic.IList<ICountable> GetDependencies() {
        return dependencies;
    }
    public virtual void SetDependencies(System.Collections.Generic.IList<ICountable> list) {
        dependencies = list;
    }
    public virtual void AddMapping(ICountable key, ICountable value) {
        // The first mapping for a key wins. Later ones are ignored rather than overwriting it.
        if (!mappings.ContainsKey(key)) {
            mappings[key] = value;
        }
    }
    public virtual System.Collections.Generic.IDictionary<ICountable, ICountable> GetMappings() {
        return mappings;
    }
    public virtual void SetMappings(System.Collections.Generic.IDictionary<ICountable, ICountable> map) {
        mappings = map;
    }
}
