/*
 * Filter that returns the list it is given, unchanged and not copied. GetInstance supplies one
 * shared object, although the public constructor still allows others.
 */
using System.Collections.Generic;

internal sealed class IdentityCollection : IItemFilter
{
    public IdentityCollection()
    {
    }

    private static readonly IdentityCollection instance = new IdentityCollection();

    public static IdentityCollection GetInstance()
    {
        return IdentityCollection.instance;
    }

    public IEnumerable<Item> Filter(IReadOnlyList<Item> items)
    {
        return items;
    }
}
