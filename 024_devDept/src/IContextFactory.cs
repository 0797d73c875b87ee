using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal interface IContextFactory
{
    IDataCursor CreateContext(PropertyMap properties);
}
