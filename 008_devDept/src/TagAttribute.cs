/// <summary>
/// Attaches a string tag to a class. AllowMultiple lets one class carry several tags. The tag is
/// set only through the constructor because the Tag setter is private.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
internal sealed class TagAttribute : System.Attribute {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string tag;
    public TagAttribute([Preserve] string value) {
        Tag = value;
    }
    [Preserve]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Tag {
        get {
            return tag;
        }
        private set {
            tag = value;
        }
    }
}
