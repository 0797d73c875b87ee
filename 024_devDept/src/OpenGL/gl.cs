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

        /// <summary>Sets the current colour from three bytes (glColor3ub).</summary>
        [DllImport("opengl32.dll", EntryPoint = "glColor3ub")]
        public static extern void Color3ub(byte red, byte green, byte blue);

        /// <summary>Emits a vertex (glVertex2d).</summary>
        [DllImport("opengl32.dll", EntryPoint = "glVertex2d")]
        public static extern void Vertex2d(double x, double y);

        /// <summary>Emits a vertex (glVertex3d).</summary>
        [DllImport("opengl32.dll", EntryPoint = "glVertex3d")]
        public static extern void Vertex3d(double x, double y, double z);

        /// <summary>Sets the current normal (glNormal3d).</summary>
        [DllImport("opengl32.dll", EntryPoint = "glNormal3d")]
        public static extern void Normal3d(double nx, double ny, double nz);
    }
}
