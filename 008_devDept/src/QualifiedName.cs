/// <summary>
/// Holds a name and its namespace name, set once in the constructor.
/// </summary>
internal sealed class QualifiedName {
    private readonly string name;
    private readonly string namespaceName;
    public QualifiedName(string name, string namespaceName) {
        this.name = name;
        this.namespaceName = namespaceName;
    }
    public string GetName() {
        return name;
    }
    public string GetNamespaceName() {
        return namespaceName;
    }
    public override string ToString() {
        // The text is a prefix, the namespace, a separator and then the name, always in that
        // order.
        return ResourceStrings.GetString(984686732) + GetNamespaceName() + ResourceStrings.GetString(984686783) + GetName();
    }
}
