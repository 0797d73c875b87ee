/// <summary>
/// Stateless singleton converter that ignores the key and returns the given expression unchanged.
/// </summary>
internal sealed class IdentityFilter : IConverter2
{
    private IdentityFilter()
    {
    }

    static readonly IdentityFilter instance = new IdentityFilter();

    public static IdentityFilter GetInstance()
    {
        return instance;
    }

    public Expression2 __n2eabacb04f39c70132ac06f9(NodeKey a, Expression2 b)
    {
        return b;
    }
}
