using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

internal sealed class EmptyTypeMarker
{
    public EmptyTypeMarker()
    {
    }
}
