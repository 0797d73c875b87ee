/// <summary>
/// The part of the decoding state that the console converter reads and sets; the rest of the class
/// is in 011.
/// </summary>
internal sealed partial class DecodeState
{
    /// <summary>
    /// Tree.Head is the version the file was read as. It stays R_INVALID until Converter2 has read
    /// a file.
    /// </summary>
    public FileTree Tree;

    /// <summary>
    /// Verbosity of the pass, set by CommandLine.Run.
    /// </summary>
    public int yyg;

    public struct FileTree
    {
        public DwgVersion Head;
    }
}
