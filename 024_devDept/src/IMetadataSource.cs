using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal interface IMetadataSource
{
    int GetVersion();

    byte[] GetData();

    long GetLength();
}
