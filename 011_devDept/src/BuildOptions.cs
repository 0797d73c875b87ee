/// <summary>
/// Constraints for building a mesh from a document: whether the triangulation is made conforming
/// (which also lets the builder retry with quality refinement), whether the hull is kept convex,
/// and the segment-splitting mode (0 splits freely).
/// </summary>
internal sealed class BuildOptions
{
    private bool conforming;
    private bool convex;
    private int splitMode;

    public BuildOptions()
    {
    }

    public void SetEnabled(bool value)
    {
        conforming = value;
    }

    public bool GetAllowRetry()
    {
        return conforming;
    }

    public bool GetUseHardwareCheck()
    {
        return convex;
    }

    public int GetLookupMode()
    {
        return splitMode;
    }
}
