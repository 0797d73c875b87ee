using System;
using System.Runtime.InteropServices;

namespace OpenGL
{
    /// <summary>
    /// Calls into the Windows user interface library that the OpenGL set-up needs.
    /// </summary>
    public static class Windows
    {
        /// <summary>
        /// Tells whether <paramref name="hWnd"/> is the handle of an existing window.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);
    }
}
