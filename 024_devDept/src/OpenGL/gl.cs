using System.Runtime.InteropServices;

namespace OpenGL
{
    /// <summary>
    /// Entry points of the system OpenGL library the control calls directly.
    /// </summary>
    public static partial class gl
    {
        /// <summary>No error has been recorded.</summary>
        public const int NO_ERROR = 0;

        /// <summary>
        /// Returns and clears the oldest error flag of the current OpenGL context.
        /// </summary>
        [DllImport("opengl32.dll", EntryPoint = "glGetError")]
        public static extern int GetError();
    }
}
