/// <summary>
/// Adapts a COM IEnumString, obtained from a raw interface pointer, to IEnumerator&lt;string&gt;
/// and IEnumerable&lt;string&gt;. GetEnumerator returns this same instance, so a second enumeration
/// continues where the first stopped unless Reset is called. MoveNext fetches one string per call
/// and treats any return code other than SharpDX's Ok as the end, setting Current to null.
/// </summary>
sealed class StringEnumerator : System.Collections.Generic.IEnumerator<string>, System.Collections.Generic.IEnumerable<string>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Runtime.InteropServices.ComTypes.IEnumString enumString;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string current;

    public StringEnumerator(System.IntPtr enumStringPtr)
    {
        this.enumString = (System.Runtime.InteropServices.ComTypes.IEnumString)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(enumStringPtr);
    }

    public void Dispose()
    {
    }

    public unsafe bool MoveNext()
    {
        string[] oneString = new string[1];
        int expectedNumFetched = 0;
        // The fetched count is written to a stack local through a pointer. Only the return code
        // decides success.
        int hr = this.enumString.Next(1, oneString, new System.IntPtr(&expectedNumFetched));
        SharpDX.Result okCode = SharpDX.Result.Ok;
        bool success = hr == okCode.Code;
        this.current = success ? oneString[0] : null;
        return success;
    }

    public void Reset()
    {
        this.enumString.Reset();
    }

    public string Current
    {
        get
        {
            return this.current;
        }
    }

    object System.Collections.IEnumerator.Current
    {
        get
        {
            return this.Current;
        }
    }
    public System.Collections.Generic.IEnumerator<string> GetEnumerator()
    {
        return this;
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
