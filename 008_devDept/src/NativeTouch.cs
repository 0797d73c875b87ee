/*
 * Declares User32 entry points for window, touch and gesture handling, together with helpers that
 * split integers into halves and pack angles into 16 bits. The touch calls follow the Win32
 * pattern: a window registers for touch, GetTouchInputInfo fills a TOUCHINPUT array from a message
 * handle, and CloseTouchInputHandle releases that handle; gesture info is read and closed the same
 * way. SetWindowLong and SetWindowLongPtr install a WindowProc delegate, and CallWindowProc
 * forwards messages to the procedure they replaced.
 */
using System;
using System.Diagnostics;
using devDept.Eyeshot.Control.MultiTouch.Interop;

internal static partial class NativeTouch
{
   
  // User32.dll
         
[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"SetProcessDPIAware")]
public static extern bool SetProcessDPIAware();

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"IsWindow")]
public static extern bool IsWindow(global::System.IntPtr hWnd);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"ScreenToClient")]
public static extern bool ScreenToClient(global::System.IntPtr hWnd, ref global::devDept.Eyeshot.Control.MultiTouch.Interop.POINT point);

/// <summary>
/// Returns the previous value at the given index; the caller must keep the delegate referenced,
/// since native code holds only a function pointer to it.
/// </summary>
[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"SetWindowLongPtr")]
public static extern global::System.IntPtr SetWindowLongPtr(global::System.IntPtr hWnd, int index, NativeTouch.WindowProc newProc);

/// <summary>
/// User32 exports SetWindowLongPtr only on 64-bit Windows, so 32-bit processes use this entry point
/// instead.
/// </summary>
[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"SetWindowLong")]
public static extern global::System.IntPtr SetWindowLong(global::System.IntPtr hWnd, int index, NativeTouch.WindowProc newProc);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"CallWindowProc")]
public static extern uint CallWindowProc(global::System.IntPtr previousProc, global::System.IntPtr hWnd, int message, global::System.IntPtr wParam, global::System.IntPtr lParam);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"GetSystemMetrics")]
public static extern int GetSystemMetrics(NativeTouch.SystemMetric metric);

// Multi-touch

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"RegisterTouchWindow")]
public static extern bool RegisterTouchWindow(global::System.IntPtr hWnd, NativeTouch.TouchMode flags);

[global::System.Runtime.InteropServices.DllImportAttribute("User32", EntryPoint = "UnregisterTouchWindow")]
public static extern bool UnregisterTouchWindow(global::System.IntPtr hWnd);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"IsTouchWindow")]
public static extern bool IsTouchWindow(global::System.IntPtr hWnd, out uint flags);

/// <summary>
/// size is the byte size of one TOUCHINPUT; the array is filled in place, so it must hold at least
/// count elements.
/// </summary>
[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"GetTouchInputInfo")]
public static extern bool GetTouchInputInfo(global::System.IntPtr touchInput, int count, [System.Runtime.InteropServices.InAttribute, System.Runtime.InteropServices.OutAttribute] global::devDept.Eyeshot.Control.MultiTouch.Interop.TOUCHINPUT[] inputs, int size);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"CloseTouchInputHandle")]
public static extern void CloseTouchInputHandle(global::System.IntPtr touchInput);

// multi touch end

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"SetProp")]
public static extern bool SetProp(global::System.IntPtr hWnd, string name, global::System.IntPtr data);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"SetGestureConfig")]
public static extern bool SetGestureConfig(global::System.IntPtr hWnd, uint reserved, uint count, global::devDept.Eyeshot.Control.MultiTouch.Interop.GESTURECONFIG[] configs, uint size);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"GetGestureInfo")]
public static extern bool GetGestureInfo(global::System.IntPtr gestureInfo, ref global::devDept.Eyeshot.Control.MultiTouch.Interop.GESTUREINFO info);

[System.Runtime.InteropServices.DllImportAttribute(@"User32", EntryPoint = @"CloseGestureInfoHandle")]
public static extern bool CloseGestureInfoHandle(global::System.IntPtr gestureInfo);

// Hi & Lo words

public static ushort LowWord(uint value)
{
// Keeps the lower 16 bits by a truncating cast; for 0x12345678 this gives 0x5678 and HighWord
// gives 0x1234.
return (ushort)( value );
}

public static ushort HighWord(uint value)
{
return (ushort)( value >>  16 );
}

public static uint LowDWord(ulong value)
{
return (uint)( value & 0xFFFFFFFF );
}

public static uint HighDWord(ulong value)
{
// For 0x0000000100000002 HighDWord gives 1 and LowDWord gives 2.
return (uint)( (value >>  32) & 0xFFFFFFFF );
}

public static short LowShort(int value)
{
return (short)( value );
}

public static short HighShort(int value)
{
// The shift on int is arithmetic, so for -1 both halves give -1, and for 0x00018000 this gives 1
// while LowShort gives -32768.
return (short)( value >>  16 );
}

public static int LowInt(long value)
{
return (int)( value );
}

public static int HighInt(long value)
{
return (int)( value >>  32 );
}

public static ushort AngleToUShort(double value)
{
// Maps an angle in radians from [-2π, 2π] onto 0..65535; 0 rad gives (6.2831853 / 12.5663706) *
// 65535 = 32767.5, truncated to 32767.
return (ushort)( ( (value + 6.2831853) / 12.5663706) * 0xFFFF );
}

public static double UShortToAngle(ushort value)
{
// Reverses AngleToUShort: 32767 gives about 0 rad, 0 gives -2π and 65535 about +2π; truncation
// when packing loses up to one step of 4π/65535.
return ( value / (double)0xFFFF) * 4 * 3.14159265 - 6.2831853;
}

public delegate uint WindowProc(global::System.IntPtr hWnd, int message, global::System.IntPtr wParam, global::System.IntPtr lParam);
    
    public struct GestureInfo
    {
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public uint  Flags;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public uint  Id;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public IntPtr  TargetWindow;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public POINTS  Location;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        public uint  InstanceId;
    }
}
