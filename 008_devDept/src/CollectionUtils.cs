/// <summary>
/// Small guard helpers for lists and byte arrays. Each throws ArgumentNullException on a null
/// argument and otherwise answers from Count, Length or element-by-element equality.
/// </summary>
internal static class CollectionUtils
{
    internal static T FirstOrDefaultOf<T>(System.Collections.Generic.List<T> list)
    {
        if (list == null)
            throw new System.ArgumentNullException();

        if (list.Count > 0)
            return list[0];

        return default;
    }

    internal static bool BytesEqual(byte[] first, byte[] second)
    {
        if (first == null || second == null)
            throw new System.ArgumentNullException();

        // The same array instance counts as equal without comparing its elements.
        if (first == second)
            return true;

        if (first.Length != second.Length)
            return false;

        for (int i = 0; i < first.Length; ++i)
        {
            if (first[i] != second[i])
                return false;
        }

        return true;
    }

    internal static bool HasItems<T>(System.Collections.Generic.List<T> list)
    {
        if (list == null)
            throw new System.ArgumentNullException();

        return (list.Count != 0);
    }
}
