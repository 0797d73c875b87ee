using System;
using System.Runtime.InteropServices;
using devDept.Eyeshot.MultiTouch.Win32Helper;

namespace devDept.Eyeshot.MultiTouch
{
	/// <summary>
	/// Base of the handlers that read input messages of one native window. Win32Helper.Factory
	/// creates them on a window handle; Destroy releases them.
	/// </summary>
	public abstract class Handler
	{
		internal WindowHost Host;

		/// <summary>
		/// The native window whose messages this handler reads.
		/// </summary>
		public IntPtr Handle { get; private set; }

		internal void Attach(WindowHost host)
		{
			Host = host;
			Handle = host.Handle;
			OnAttached();
		}

		/// <summary>
		/// Called once the handler is bound to its window.
		/// </summary>
		protected virtual void OnAttached()
		{
		}

		/// <summary>
		/// Called before the handler lets go of its window.
		/// </summary>
		protected virtual void OnDetaching()
		{
		}

		/// <summary>
		/// Reads one window message; returns true when the message was handled and must not reach
		/// the window procedure.
		/// </summary>
		internal abstract bool ProcessMessage(ref System.Windows.Forms.Message m);

		/// <summary>
		/// Unhooks the handler from its window. A handler already released is left alone.
		/// </summary>
		public static void Destroy(Handler handler)
		{
			if (handler == null || handler.Host == null)
				return;

			WindowHost host = handler.Host;
			handler.OnDetaching();
			handler.Host = null;
			handler.Handle = IntPtr.Zero;
			host.Release();
		}

		/// <summary>
		/// What the digitizer of this machine can do, read from GetSystemMetrics(SM_DIGITIZER).
		/// </summary>
		public static class DigitizerCapabilities
		{
			private const int SM_DIGITIZER = 94;
			private const int NID_MULTI_INPUT = 0x40;
			private const int NID_READY = 0x80;

			[DllImport("user32.dll")]
			private static extern int GetSystemMetrics(int index);

			private static int Status
			{
				get
				{
					if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
						return 0;
					try
					{
						return GetSystemMetrics(SM_DIGITIZER);
					}
					catch (DllNotFoundException)
					{
						return 0;
					}
					catch (EntryPointNotFoundException)
					{
						return 0;
					}
				}
			}

			/// <summary>
			/// True when a multi-input digitizer is present and ready.
			/// </summary>
			public static bool IsMultiTouchReady
			{
				get
				{
					int status = Status;
					return (status & NID_MULTI_INPUT) != 0 && (status & NID_READY) != 0;
				}
			}
		}
	}
}
