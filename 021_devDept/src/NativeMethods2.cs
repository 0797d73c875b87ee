/*
 * Declares user32 entry points for window handling, DPI awareness, and touch and gesture input. It
 * adds helpers that split packed integers into halves and map gesture angles to and from 16-bit
 * values. The extern methods are bare P/Invoke signatures; the word helpers unpack message
 * parameters, and EncodeAngle and DecodeAngle convert between radians and 0..65535.
 */
using devDept.Eyeshot.MultiTouch.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal static partial class NativeMethods2
{
    [DllImport("user32", EntryPoint="SetProcessDPIAware")]
    public static extern bool SetProcessDPIAware();
    [DllImport("user32", EntryPoint="IsWindow")]
    public static extern bool IsWindow(IntPtr p0);
    [DllImport("user32", EntryPoint="ScreenToClient")]
    public static extern bool ScreenToClient(IntPtr p0, ref POINT p1);
    /// <summary>
    /// SetWindowLongPtr is exported only by 64-bit user32, SetWindowLong by both; the WindowProc
    /// delegate passed to either must stay referenced from managed code while installed, or the
    /// garbage collector can collect it.
    /// </summary>
    [DllImport("user32", EntryPoint="SetWindowLongPtr")]
    public static extern IntPtr SetWindowLongPtr(IntPtr p0, int p1, WindowProc p2);
    [DllImport("user32", EntryPoint="SetWindowLong")]
    public static extern IntPtr SetWindowLong(IntPtr p0, int p1, WindowProc p2);
    [DllImport("user32", EntryPoint="CallWindowProc")]
    public static extern uint CallWindowProc(IntPtr p0, IntPtr p1, int p2, IntPtr p3, IntPtr p4);
    [DllImport("user32", EntryPoint="GetSystemMetrics")]
    public static extern int GetSystemMetrics(SystemMetric p0);
    [DllImport("user32", EntryPoint="RegisterTouchWindow")]
    public static extern bool RegisterTouchWindow(IntPtr p0, TouchWindowFlags p1);
    [DllImport("user32", EntryPoint="UnregisterTouchWindow")]
    public static extern bool UnregisterTouchWindow(IntPtr p0);
    [DllImport("user32", EntryPoint="IsTouchWindow")]
    public static extern bool IsTouchWindow(IntPtr p0, out uint p1);
    /// <summary>
    /// Fills the TOUCHINPUT array for the touch handle; in the Win32 signature the last argument is
    /// the size of one TOUCHINPUT in bytes, and the handle is released afterwards with
    /// CloseTouchInputHandle.
    /// </summary>
    [DllImport("user32", EntryPoint="GetTouchInputInfo")]
    public static extern bool GetTouchInputInfo(IntPtr p0, int p1, [In, Out] TOUCHINPUT[] p2, int p3);
    [DllImport("user32", EntryPoint="CloseTouchInputHandle")]
    public static extern void CloseTouchInputHandle(IntPtr p0);
    [DllImport("user32", EntryPoint="SetProp")]
    public static extern bool SetProp(IntPtr p0, string p1, IntPtr p2);
    [DllImport("user32", EntryPoint="SetGestureConfig")]
    public static extern bool SetGestureConfig(IntPtr p0, uint p1, uint p2, GESTURECONFIG[] p3, uint p4);
    [DllImport("user32", EntryPoint="GetGestureInfo")]
    public static extern bool GetGestureInfo(IntPtr p0, ref GESTUREINFO p1);
    [DllImport("user32", EntryPoint="CloseGestureInfoHandle")]
    public static extern bool CloseGestureInfoHandle(IntPtr p0);
    /// <summary>
    /// Unsigned halves: for 0x00120034 LowWord gives 0x0034 and HighWord gives 0x0012.
    /// </summary>
    public static ushort LowWord(uint a) =>
        ((ushort) a);

    public static ushort HighWord(uint a) =>
        ((ushort) (a >> 0x10));

    public static uint LowDWord(ulong a) =>
        (uint) (a & 0xffffffffUL);

    public static uint HighDWord(ulong a) =>
        (uint) (a >> 0x20);

    /// <summary>
    /// The signed versions keep the sign through the arithmetic shift, so a packed negative
    /// coordinate such as -5 in the high half comes back as -5.
    /// </summary>
    public static short LowWord(int a) =>
        ((short) a);

    public static short HighWord(int a) =>
        ((short) (a >> 0x10));

    public static int LowDWord(long a) =>
        ((int) a);

    public static int HighDWord(long a) =>
        ((int) (a >> 0x20));

    /// <summary>
    /// Maps -2π..2π onto 0..65535 for gesture rotation angles given in radians.
    /// </summary>
    public static ushort EncodeAngle(double a) =>
        ((ushort) ((((a) + 6.2831853) / 12.5663706) * 65535.0));

    /// <summary>
    /// Inverse of EncodeAngle: 0 gives -2π and 65535 gives 2π. 32767 gives about -0.0001, because
    /// the encoder truncates 0 radians from 32767.5 to 32767.
    /// </summary>
    public static double DecodeAngle(ushort a) =>
        ((((a) / 65535.0) * 4.0) * 3.14159265) - 6.2831853;

    public struct TouchInputData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint X;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Y;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr SourceHandle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public POINTS ScreenPosition;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Timestamp;
    }

    /// <summary>
    /// Matches a window procedure's arguments: window handle, message, wParam and lParam;
    /// CallWindowProc forwards the same four values to an earlier procedure.
    /// </summary>
    public delegate uint WindowProc(IntPtr p0, int p1, IntPtr p2, IntPtr p3);
}
