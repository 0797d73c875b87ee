using System;
using System.Runtime.InteropServices;

namespace OpenGL
{
    /// <summary>
    /// Window calls of the Windows user interface library the render contexts need.
    /// </summary>
    internal static class Windows
    {
        /// <summary>
        /// Tells whether <paramref name="hWnd"/> is the handle of an existing window.
        /// </summary>
        [DllImport("user32", EntryPoint = "IsWindow")]
        internal static extern bool IsWindow(IntPtr hWnd);
    }
}
