/// <summary>
/// Tree node holding a key, two child ports and a back link to its parent.
/// </summary>
internal sealed class Node2
{
    internal long Key;
    internal Port LeftChild;
    internal Port RightChild;
    internal Node2 Parent;
}
