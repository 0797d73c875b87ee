using System.Runtime.InteropServices;

namespace OpenGL
{
    /// <summary>
    /// Entry points of the system OpenGL library the environment calls directly.
    /// </summary>
    public static partial class gl
    {
        /// <summary>Sets the raster position for pixel operations (glRasterPos2f).</summary>
        [DllImport("opengl32.dll", EntryPoint = "glRasterPos2f")]
        public static extern void RasterPos2f(float x, float y);
    }
}
