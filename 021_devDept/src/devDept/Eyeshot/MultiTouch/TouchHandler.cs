using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control.MultiTouch;

namespace devDept.Eyeshot.MultiTouch
{
	/// <summary>
	/// Registers its window for WM_TOUCH and turns each touch input into a TouchDown, TouchMove
	/// or TouchUp event with the contact location in client coordinates.
	/// </summary>
	public class TouchHandler : Handler
	{
		private const int WM_TOUCH = 0x0240;
		private const int TOUCHEVENTF_MOVE = 0x0001;
		private const int TOUCHEVENTF_DOWN = 0x0002;
		private const int TOUCHEVENTF_UP = 0x0004;
		private const int TOUCHEVENTF_PRIMARY = 0x0010;

		[StructLayout(LayoutKind.Sequential)]
		private struct TOUCHINPUT
		{
			public int x;
			public int y;
			public IntPtr hSource;
			public int dwID;
			public int dwFlags;
			public int dwMask;
			public int dwTime;
			public IntPtr dwExtraInfo;
			public int cxContact;
			public int cyContact;
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool RegisterTouchWindow(IntPtr hWnd, uint ulFlags);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool UnregisterTouchWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [Out] TOUCHINPUT[] pInputs, int cbSize);

		[DllImport("user32.dll")]
		private static extern void CloseTouchInputHandle(IntPtr lParam);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool ScreenToClient(IntPtr hWnd, ref Point lpPoint);

		/// <summary>
		/// The Windows Forms control this handler serves.
		/// </summary>
		public object ParentWF { get; set; }

		/// <summary>
		/// The controls sharing this handler when it is hooked to a native host of several.
		/// </summary>
		public List<object> Parents { get; } = new List<object>();

		/// <summary>
		/// True when the window is a native host embedded in a WPF window.
		/// </summary>
		public bool WpfNative { get; set; }

		public event MultiTouchEventHandler TouchDown;
		public event MultiTouchEventHandler TouchMove;
		public event MultiTouchEventHandler TouchUp;

		protected override void OnAttached()
		{
			RegisterTouchWindow(Handle, 0);
		}

		protected override void OnDetaching()
		{
			UnregisterTouchWindow(Handle);
		}

		internal override bool ProcessMessage(ref System.Windows.Forms.Message m)
		{
			if (m.Msg != WM_TOUCH)
				return false;

			// The low word of wParam holds the number of inputs in this message.
			int count = (int)(m.WParam.ToInt64() & 0xffff);
			if (count == 0)
				return false;

			TOUCHINPUT[] inputs = new TOUCHINPUT[count];
			if (!GetTouchInputInfo(m.LParam, count, inputs, Marshal.SizeOf(typeof(TOUCHINPUT))))
				return false;

			foreach (TOUCHINPUT input in inputs)
			{
				// Touch coordinates come in hundredths of a screen pixel.
				Point location = new Point(input.x / 100, input.y / 100);
				ScreenToClient(Handle, ref location);

				bool down = (input.dwFlags & TOUCHEVENTF_DOWN) != 0;
				bool move = (input.dwFlags & TOUCHEVENTF_MOVE) != 0;
				bool up = (input.dwFlags & TOUCHEVENTF_UP) != 0;
				TouchEventArgs args = new TouchEventArgs(input.dwID, location, (input.dwFlags & TOUCHEVENTF_PRIMARY) != 0, down, move, up);

				if (down)
					TouchDown?.Invoke(this, args);
				else if (move)
					TouchMove?.Invoke(this, args);
				else if (up)
					TouchUp?.Invoke(this, args);
			}

			CloseTouchInputHandle(m.LParam);
			return true;
		}
	}
}
