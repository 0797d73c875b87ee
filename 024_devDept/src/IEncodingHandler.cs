using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal interface IEncodingHandler
{
    void Initialize();

    string GetEncodingName();

    int EncodeBytes(byte[] buffer, int offset);

    int DecodeBytes(byte[] buffer);
}
