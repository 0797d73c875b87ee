using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

internal class UnimplementedValueProvider : ElementBase
{
    public UnimplementedValueProvider()
    {
    }
}
