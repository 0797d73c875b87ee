using System;
using System.Windows.Forms;

namespace devDept.Eyeshot.MultiTouch.Win32Helper
{
	/// <summary>
	/// Subclasses one native window: every message is announced through MessageReceived and given
	/// to the handler before the window procedure sees it.
	/// </summary>
	internal sealed class WindowHost : NativeWindow
	{
		private Handler handler;

		public event EventHandler<WindowMessageArgs> MessageReceived;

		public WindowHost(Handler handler)
		{
			this.handler = handler;
		}

		protected override void WndProc(ref Message m)
		{
			MessageReceived?.Invoke(this, new WindowMessageArgs(m.HWnd, m.Msg, m.WParam, m.LParam));

			if (handler != null && handler.ProcessMessage(ref m))
				return;

			base.WndProc(ref m);
		}

		/// <summary>
		/// Lets go of the window, releasing the handler first when it still holds it.
		/// </summary>
		internal void Detach()
		{
			if (handler != null && handler.Host == this)
				Handler.Destroy(handler);
			else
				Release();
		}

		internal void Release()
		{
			handler = null;
			MessageReceived = null;
			if (Handle != IntPtr.Zero)
				ReleaseHandle();
		}
	}
}
