/// <summary>
/// Anything that can be told to refresh itself with no arguments.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
