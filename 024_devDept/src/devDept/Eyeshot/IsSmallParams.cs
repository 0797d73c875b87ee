using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What tells whether an entity is too small on screen to draw: the model-view-projection
    /// matrix, the viewport frame and the size in pixels below which an entity counts as small.
    /// </summary>
    public class IsSmallParams
    {
        public IsSmallParams()
        {
        }

        public IsSmallParams(Viewport viewport)
        {
            ModelViewProj = viewport.Camera.GetModelViewProjectionMatrix(false);
            ViewFrame = viewport.GetViewFrame();
            SmallSize = viewport.SmallSizeStill;
        }

        /// <summary>Model-view-projection matrix, by columns.</summary>
        public double[] ModelViewProj { get; set; }

        /// <summary>x, y, width and height of the viewport in pixels.</summary>
        public int[] ViewFrame { get; set; }

        /// <summary>On-screen size in pixels below which an entity is small.</summary>
        public double SmallSize { get; set; }

        public RenderContextBase RenderContext { get; set; }
    }
}
