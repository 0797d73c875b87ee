/*
 * Declares user32 entry points for window subclassing, DPI awareness, system metrics, touch input
 * and gestures. It also has helpers that split integers into halves and pack an angle into 16
 * bits. The nested TouchInputData struct groups per-touch values.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control.MultiTouch.Interop;

internal static partial class NativeUser32
{
	/// <summary>
	/// Window procedure signature passed to SetWindowLongPtr or SetWindowLong. The delegate must
	/// stay referenced for as long as the window uses it, because the marshalled function pointer
	/// does not keep it alive.
	/// </summary>
	public delegate uint WindowProcDelegate(nint hWnd, int msg, nint wParam, nint lParam);

	[DllImport("User32", EntryPoint = "SetProcessDPIAware")]
	public static extern bool SetProcessDPIAware();

	[DllImport("User32", EntryPoint = "IsWindow")]
	public static extern bool IsWindow(nint hWnd);

	[DllImport("User32", EntryPoint = "ScreenToClient")]
	public static extern bool ScreenToClient(nint hWnd, ref POINT point);

	/// <summary>
	/// user32 exports SetWindowLongPtr only in 64-bit builds; 32-bit processes need the
	/// SetWindowLong declaration below.
	/// </summary>
	[DllImport("User32", EntryPoint = "SetWindowLongPtr")]
	public static extern nint SetWindowLongPtr(nint hWnd, int index, WindowProcDelegate newProc);

	[DllImport("User32", EntryPoint = "SetWindowLong")]
	public static extern nint SetWindowLong(nint hWnd, int index, WindowProcDelegate newProc);

	/// <summary>
	/// Forwards a message to the procedure returned by an earlier SetWindowLong or SetWindowLongPtr
	/// call, so unhandled messages keep their default behaviour.
	/// </summary>
	[DllImport("User32", EntryPoint = "CallWindowProc")]
	public static extern uint CallWindowProc(nint previousProc, nint hWnd, int msg, nint wParam, nint lParam);

	[DllImport("User32", EntryPoint = "GetSystemMetrics")]
	public static extern int GetSystemMetrics(dje_zP5REACP693EKPP9TZ9MCD_ejd metric);

	[DllImport("User32", EntryPoint = "RegisterTouchWindow")]
	public static extern bool RegisterTouchWindow(nint hWnd, dje_zMQQT6CUYGWAGH62_ejd flags);

	[DllImport("User32", EntryPoint = "UnregisterTouchWindow")]
	public static extern bool UnregisterTouchWindow(nint hWnd);

	[DllImport("User32", EntryPoint = "IsTouchWindow")]
	public static extern bool IsTouchWindow(nint hWnd, out uint flags);

	/// <summary>
	/// size is the byte size of one TOUCHINPUT. The handle must later be released with
	/// CloseTouchInputHandle.
	/// </summary>
	[DllImport("User32", EntryPoint = "GetTouchInputInfo")]
	public static extern bool GetTouchInputInfo(nint touchInputHandle, int inputCount, [In][Out] TOUCHINPUT[] inputs, int size);

	[DllImport("User32", EntryPoint = "CloseTouchInputHandle")]
	public static extern void CloseTouchInputHandle(nint touchInputHandle);

	[DllImport("User32", EntryPoint = "SetProp")]
	public static extern bool SetProp(nint hWnd, string name, nint data);

	[DllImport("User32", EntryPoint = "SetGestureConfig")]
	public static extern bool SetGestureConfig(nint hWnd, uint reserved, uint count, GESTURECONFIG[] configs, uint size);

	/// <summary>
	/// gestureInfo's size field has to be set before the call. The handle is released with
	/// CloseGestureInfoHandle.
	/// </summary>
	[DllImport("User32", EntryPoint = "GetGestureInfo")]
	public static extern bool GetGestureInfo(nint gestureInfoHandle, ref GESTUREINFO gestureInfo);

	[DllImport("User32", EntryPoint = "CloseGestureInfoHandle")]
	public static extern bool CloseGestureInfoHandle(nint gestureInfoHandle);

	public static ushort LowWord(uint value)
	{
		// Keeps the lower 16 bits; for 0x00050003 this gives 3, and HighWord gives 5.
		return (ushort)value;
	}

	public static ushort HighWord(uint value)
	{
		return (ushort)(value >> 16);
	}

	public static uint LowDWord(ulong value)
	{
		return (uint)(value & 0xFFFFFFFFu);
	}

	public static uint HighDWord(ulong value)
	{
		return (uint)((value >> 32) & 0xFFFFFFFFu);
	}

	/// <summary>
	/// Signed variants keep the sign of each half. For the int 0xFFFE0010, LowWord gives 16 and
	/// HighWord gives -2, which matters for negative packed coordinates.
	/// </summary>
	public static short LowWord(int value)
	{
		return (short)value;
	}

	public static short HighWord(int value)
	{
		return (short)(value >> 16);
	}

	public static int LowDWord(long value)
	{
		return (int)value;
	}

	public static int HighDWord(long value)
	{
		return (int)(value >> 32);
	}

	public static ushort EncodeAngle(double value)
	{
		// Maps the range -2π to 2π onto 0 to 65535 by adding 2π, dividing by 4π and scaling. For
		// example, 0 gives 32767.5, truncated to 32767.
		return (ushort)((value + 6.2831853) / 12.5663706 * 65535.0);
	}

	public static double DecodeAngle(ushort value)
	{
		// Reverses EncodeAngle. 32767 decodes to about -0.0001 rather than 0 because of the
		// truncation on encoding.
		return (double)value / 65535.0 * 4.0 * 3.14159265 - 6.2831853;
	}

	public struct TouchInputData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint Flags;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint Sequence;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public nint Handle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public POINTS Location;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint Timestamp;
	}
}
