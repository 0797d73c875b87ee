using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What the workspace asks of the grid of a viewport when its orientation changes.
    /// </summary>
    public partial class Grid
    {
        /// <summary>
        /// Puts the grid again on the ground plane of the up axis <paramref name="orientation"/>
        /// (XY with Z up, ZX with Y up) after the orientation of the workspace changed, and has an
        /// auto-sized grid fitted again to the scene.
        /// </summary>
        internal void Compile(Viewport viewport, CompileParams data, RegenParams regenParams, orientationType orientation)
        {
            Plane = orientation == orientationType.UpAxisY ? Geometry.Plane.ZX : Geometry.Plane.XY;
            Recompute = true;
        }
    }
}
