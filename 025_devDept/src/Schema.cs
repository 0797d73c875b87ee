/// <summary>
/// Argument schema of CommandLine.Run.
/// </summary>
internal sealed class Schema
{
    /// <summary>
    /// Position reached in the argument list; a default cursor starts at the first argument.
    /// </summary>
    public struct SchemaCursor
    {
        public int ses;
    }
}
