namespace devDept.Eyeshot
{
    /// <summary>
    /// Holds the cursor a workspace showed before a wait cursor, so it can be put back.
    /// </summary>
    internal interface ICursorContainer
    {
    }
}
