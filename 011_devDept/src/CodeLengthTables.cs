using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class CodeLengthTables
{
    public static ushort[] CodeTable = null;
    public static ushort[] LengthTable = { 1, 1, 2, 3, 5, 8, 5, 4, 3, 2 };
    public static int CodeCount = 5;
    public static int LengthCount = 15;
    public static int BlockSize = 10;
    public static int BlockCount = -1;
}
