using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;



