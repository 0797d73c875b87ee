/*
 * Creates a handler of the requested type, binds it to a native window through a WindowHost, and
 * has the host detach itself when that window is torn down. The destroy listener is subscribed to
 * MessageReceived before handler.Attach runs, so teardown is already wired when the handler gets
 * the host.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace devDept.Eyeshot.MultiTouch.Win32Helper 
{
	#region S O U R C E

	public class Factory 
	{
		public Factory ()
		{
		}

		/// <summary>
		/// Creates a handler of type T bound to the window, released again when the window is
		/// destroyed.
		/// </summary>
		public static T CreateHandler<T>(IntPtr windowHandle) where T : Handler, new()
		{
			T handler = new T();
			WindowHost host = new WindowHost(handler);
			host.AssignHandle(windowHandle);
			DestroyListener<T> listener = new DestroyListener<T>();
			listener.WindowHandle = windowHandle;
			listener.Owner = host;
			host.MessageReceived += listener.OnWindowMessage;
			handler.Attach(host);
			return handler;
		}

		private sealed class DestroyListener<T> where T : Handler
		{
			private const int WM_NCDESTROY = 0x0082;

			public IntPtr WindowHandle;
			public WindowHost Owner;

			public DestroyListener()
			{
			}

			internal void OnWindowMessage(object sender, WindowMessageArgs e)
			{
				// Both the handle and the message must match, so only WM_NCDESTROY for the window
				// this listener was created with triggers Detach.
				if (e.GetHandle() == WindowHandle && e.GetMessage() == WM_NCDESTROY)
				{
					Owner.Detach();
				}
			}
		}
	}

	#endregion
}
