/*
 * Declares User32 entry points for touch and gesture input, window subclassing, window properties
 * and DPI awareness. It also supplies helpers that split packed message words and pack an angle
 * into 16 bits. WindowProc is the callback type installed through SetWindowLong or
 * SetWindowLongPtr, and CallWindowProc hands messages on to the previous procedure.
 */
using System;
using devDept.Eyeshot.Control.MultiTouch.Interop;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal static partial class TouchNativeMethods
{
    [DllImport("User32")]
    public static extern bool SetProcessDPIAware();

    [DllImport("User32")]
    public static extern bool IsWindow(IntPtr hWnd);

    [DllImport("User32")]
    public static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);

    /// <summary>
    /// The marshalled pointer does not keep the delegate alive, so the caller must hold a reference
    /// to it for as long as it is installed.
    /// </summary>
    [DllImport("User32")]
    public static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, WindowProc dwNewLong);

    [DllImport("User32")]
    public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, WindowProc dwNewLong);

    [DllImport("User32")]
    public static extern uint CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

    [DllImport("User32")]
    public static extern int GetSystemMetrics(SystemMetric smIndex);
    
    [DllImport("User32")]
    public static extern bool RegisterTouchWindow(IntPtr hWnd, RegisterTouchWindowFlags flags);

    [DllImport("User32")]
    public static extern bool UnregisterTouchWindow(IntPtr hWnd);

    [DllImport("User32")]
    public static extern bool IsTouchWindow(IntPtr hWnd, out uint pulFlags);

    /// <summary>
    /// cInputs is the element count of pInputs and cbSize is the size of one TOUCHINPUT. The handle
    /// from the message must then be released with CloseTouchInputHandle.
    /// </summary>
    [DllImport("User32")]
    public static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [In, Out] TOUCHINPUT[] pInputs, int cbSize);
    [DllImport("User32")]
    public static extern void CloseTouchInputHandle(IntPtr lParam);

    [DllImport("User32")]
    public static extern bool SetProp(IntPtr hwnd, string lpString, IntPtr hData);

    [DllImport("User32")]
    public static extern bool SetGestureConfig(IntPtr hwnd, uint dwReserved, uint cIDs, GESTURECONFIG[] pGestureConfig, uint cbSize);

    [StructLayout(LayoutKind.Sequential)]
    public struct GestureInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Size;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr TargetWindow;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public POINTS Location;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint InstanceId;
    }

    [DllImport("User32")]
    public static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO gestureInfo);
    [DllImport("User32")]
    public static extern bool CloseGestureInfoHandle(IntPtr HGESTUREINFO);

    public static UInt16 LowWord(uint a)
    {
        return unchecked((UInt16)a);
    }

    public static UInt16 HighWord(uint a)
    {
        return unchecked((UInt16)(a >> 16));
    }

    public static UInt32 LowDWord(UInt64 a)
    {
        return unchecked ((uint)(a & 0xffffffff));
    }

    public static UInt32 HighDWord(UInt64 a)
    {
        return unchecked ((uint)((a >> 32) & 0xffffffff));
    }

    /// <summary>
    /// The signed overloads sign-extend, which suits packed coordinates that can be negative. For
    /// example, 0xFFFF0005 as an int gives HighWord -1 and LowWord 5.
    /// </summary>
    public static Int16 LowWord(int a)
    {
        return unchecked((Int16)a);
    }

    public static Int16 HighWord(int a)
    {
        // Shifting an int is arithmetic, so the sign bit is carried down before the cast.
        return unchecked((Int16)(a >> 16));
    }

    public static Int32 LowDWord(Int64 a)
    {
        return unchecked((Int32)(a));
    }

    public static Int32 HighDWord(Int64 a)
    {
        return unchecked((Int32)(a >> 32));
    }

    public static UInt16 EncodeAngle(double a)
    {
        // Maps -2π..+2π radians onto 0..65535. For example, 0 gives (2π / 4π) * 65535 = 32767.
        return (UInt16)((a + 2 * 3.14159265) / (4 * 3.14159265) * UInt16.MaxValue);
    }

    /// <summary>
    /// Inverts EncodeAngle, but truncation in encoding is not undone. For example, 32767 decodes to
    /// about -0.0001 rather than 0.
    /// </summary>
    public static double DecodeAngle(UInt16 a)
    {
        return ((double)a) / UInt16.MaxValue * 4 * 3.14159265 - 2 * 3.14159265;
    }

    /// <summary>
    /// The parameters are, in order, window handle, message, wParam and lParam, matching
    /// CallWindowProc.
    /// </summary>
    public delegate uint WindowProc(IntPtr p0, int p1, IntPtr p2, IntPtr p3);
}
