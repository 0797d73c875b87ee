/// <summary>
/// Returns the ArgumentNode at a position in an ExpressionList and never returns null. It throws
/// ArgumentNullException for a null list, ArgumentOutOfRangeException for an index outside 0 to
/// Count - 1, and ItemException when the element is not an ArgumentNode.
/// </summary>
internal static class ListExtensions
{
    public static ArgumentNode GetItemChecked(this ExpressionList list, int index)
    {
        if (list == null)
        {
            throw new System.ArgumentNullException("dictionary");
        }

        if (index < 0 || index >= list.GetItem().Count)
        {
            throw new System.ArgumentOutOfRangeException(string.Format("key {0} not within range of COSDictionary {1}.", index, list));
        }

        ArgumentNode item = list.GetItem()[index] as ArgumentNode;
        if (item != null)
        {
            return item;
        }

        throw new ItemException(string.Format("COSObject at key {0} is not a COSArray in COSDctionary {1}.", index, list));
    }
}
