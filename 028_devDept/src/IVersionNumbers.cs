/// <summary>
/// Reports three integers through width, height and depth getters.
/// </summary>
internal interface IVersionNumbers
{
    int GetWidth();
    int GetHeight();
    int GetDepth();
}
