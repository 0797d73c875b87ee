/// <summary>
/// binds an owner to a target with a weight.
/// </summary>
internal sealed class NodeBinding
{
    /// <summary>
    /// Fields are set by callers; until then both references are null and Weight is zero.
    /// </summary>
    public buj Owner;
    public Vec3Store Target;
    public double Weight;

    public NodeBinding()
    {
    }
}
