/// <summary>
/// Holds a name, a path and a count, each with a flag that its public setter raises. The flag
/// setters are private and only ever called with true, so once raised a flag stays raised for the
/// object's life. Assigning a value equal to the current one still marks it as changed.
/// </summary>
internal sealed class TrackedState {
    private string name;
    private bool nameChanged;
    private string path;
    private bool pathChanged;
    private int count;
    private bool countChanged;
    public TrackedState() {
    }
    public string GetName() {
        return name;
    }
    public void SetName(string value) {
        name = value;
        SetNameChanged(true);
    }
    public bool IsNameChanged() {
        return nameChanged;
    }
    private void SetNameChanged(bool value) {
        nameChanged = value;
    }
    public string GetPath() {
        return path;
    }
    public void SetPath(string value) {
        path = value;
        SetPathChanged(true);
    }
    public bool IsPathChanged() {
        return pathChanged;
    }
    private void SetPathChanged(bool value) {
        pathChanged = value;
    }
    public int GetCount() {
        return count;
    }
    public void SetCount(int value) {
        count = value;
        SetCountChanged(true);
    }
    public bool IsCountChanged() {
        return countChanged;
    }
    private void SetCountChanged(bool value) {
        countChanged = value;
    }
}
