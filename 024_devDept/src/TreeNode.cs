internal sealed class TreeNode
{
    /// <summary>
    /// Bare field holder with no checks; reference fields stay null until assigned.
    /// </summary>
    public long Offset;
    public OptionGroup Start;
    public OptionGroup End;
    public TreeNode Parent;
}
