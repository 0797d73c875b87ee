/*
 * Reads three integers from the list stored under ComponentTypes.tnk in a dictionary and keeps
 * them with their sum. All of these values are computed once in the constructor and never change
 * afterwards.
 */
using System;

internal sealed class ComponentCounts
{
    private readonly int firstCount;
    private readonly int secondCount;
    private readonly int thirdCount;
    private readonly int totalCount;

    /// <summary>
    /// Throws ArgumentNullException for a null dictionary. Throws ReaderException when the entry is
    /// missing or is not a ReadOnlyCommandList, and also when the list has fewer than three items.
    /// Items after the third are ignored.
    /// </summary>
    public ComponentCounts(ValueDictionary dictionary)
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984658572));
        }
        Expression2 entry;
        ReadOnlyCommandList list = null;
        if (dictionary.TryGetEntry(ComponentTypes.tnk, out entry))
        {
            list = entry as ReadOnlyCommandList;
        }
        if (list == null)
        {
            throw new ReaderException(string.Format(ResourceStrings.GetString(984658561), entry));
        }
        if (list.GetValue().Count < 3)
        {
            throw new ReaderException(string.Format(ResourceStrings.GetString(984658754), list));
        }
        firstCount = ArrayReader.skz(list, 0).ogz();
        secondCount = ArrayReader.skz(list, 1).ogz();
        thirdCount = ArrayReader.skz(list, 2).ogz();
        // The sum is computed once here. For example, a list holding 2, 5 and 1 gives a TotalCount
        // of 8.
        totalCount = FirstCount() + SecondCount() + ThirdCount();
    }

    public int FirstCount()
    {
        return firstCount;
    }

    public int SecondCount()
    {
        return secondCount;
    }

    public int ThirdCount()
    {
        return thirdCount;
    }

    public int TotalCount()
    {
        return totalCount;
    }
}
