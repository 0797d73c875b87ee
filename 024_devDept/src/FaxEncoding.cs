using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// Each value is given explicitly, so reordering the members does not change their numeric codes.
/// </summary>
internal enum FaxEncoding : int
{
    ModifiedHuffman = 0,
    Group3_1D = 1,
    Group3_2D = 2,
    Group4_2D = 3,
}
