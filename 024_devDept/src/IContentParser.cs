using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal interface IContentParser
{
    /// <summary>
    /// Takes count, the stream to read from and a log to write to, and returns a read-only list of
    /// entries.
    /// </summary>
    System.Collections.Generic.IReadOnlyList<IBlobSerializer> ReadEntries(int count, IByteStream2 stream, ILogWriter log);
}
