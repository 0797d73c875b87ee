using System.Diagnostics.CodeAnalysis;
abstract class EncodingBase : System.Text.Encoding {
    protected EncodingBase() {
    }
    /// <summary>
    /// One SevenBitEncoding instance shared by all callers.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public static readonly System.Text.Encoding DefaultEncoding = new SevenBitEncoding();
}
