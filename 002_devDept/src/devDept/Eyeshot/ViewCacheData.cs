namespace devDept.Eyeshot
{
    /// <summary>
    /// Cached view of the Environment (current, last and backup copies are kept as fields).
    /// </summary>
    internal sealed class ViewCacheData
    {
    }
}
