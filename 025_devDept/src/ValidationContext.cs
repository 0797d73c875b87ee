/// <summary>
/// Holds a primary CodeRange and a fallback BlockInfo together.
/// </summary>
internal sealed class ValidationContext
{
    public CodeRange Primary;
    public BlockInfo Fallback;
    public ValidationContext()
    {
    }
}
