using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal interface IRecordMapper
{
    /// <summary>
    /// Takes a read-only list, so mapping never changes the caller's annotations. The result is an
    /// enumerable and may be lazy.
    /// </summary>
    System.Collections.Generic.IEnumerable<DataItem> MapRecords(System.Collections.Generic.IReadOnlyList<LineAnnotation> annotations);
}
