using System;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What the Environment control asks of its viewports. The viewport keeps no graphics objects of
    /// its own: the render context of the environment (or workspace) holds them.
    /// </summary>
    public partial class Viewport
    {
        /// <summary>
        /// The environment the viewport is shown in, null while it is in none.
        /// </summary>
        internal Environment ParentEnvironment { get; set; }

        /// <summary>
        /// Gets the world length one pixel of the viewport spans at the camera target.
        /// </summary>
        internal float WorldPerPixel
        {
            get
            {
                if (Size.Width <= 0 || Size.Height <= 0)
                    return 1;

                double worldWidth = Camera.ProjectionMode == projectionType.Perspective
                    ? 2 * Camera.Distance * Math.Tan(Camera.HorizontalAngleOfView * Math.PI / 360)
                    : Camera.Distance / Camera.ZoomFactor;

                return (float)(worldWidth / Size.Width);
            }
        }

        /// <summary>
        /// Gets the name the log shows for the viewport: its rectangle in the control.
        /// </summary>
        internal string GetName()
        {
            return GetType().Name + " " + GetViewportRectangle();
        }

        /// <summary>
        /// Frees the graphics resources of the labels of the viewport, before its render context goes.
        /// </summary>
        internal void ReleaseKernelResources()
        {
            foreach (Control.Labels.Label label in Labels)
                label.Dispose();
        }

        /// <summary>
        /// Sets the camera projection and model view for the current size of the viewport.
        /// </summary>
        internal void UpdateViewport()
        {
            SetCameraMatrices(Size.Height, true);
        }

        /// <summary>
        /// Scales the on-screen items of the viewport to the DPI of the screen.
        /// </summary>
        internal void ScaleForDPI()
        {
            if (ViewCubeIcon != null)
                ViewCubeIcon.Size = UtilityEx.ScaleForDpi(ViewCubeIcon.Size, Utility.GetScalingLevel());
        }

        /// <summary>
        /// Renders the viewport as the environment paints it into a bitmap of <paramref name="bitmapSize"/>;
        /// without <paramref name="drawBackground"/> the background color is made transparent.
        /// </summary>
        internal Bitmap RenderToBitmap(Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration)
        {
            Bitmap result = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            if (ParentEnvironment == null || ParentEnvironment.Width <= 0 || ParentEnvironment.Height <= 0)
                return result;

            using (Bitmap control = new Bitmap(ParentEnvironment.Width, ParentEnvironment.Height))
            {
                ParentEnvironment.DrawToBitmap(control, new Rectangle(Point.Empty, control.Size));
                if (!drawBackground)
                    control.MakeTransparent(GetBackgroundColor());

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
                    g.DrawImage(control, new Rectangle(Point.Empty, bitmapSize), GetViewportRectangle(), GraphicsUnit.Pixel);
            }

            return result;
        }

        /// <summary>
        /// Copies the viewport to the clipboard, <paramref name="drawScale"/> times its size.
        /// </summary>
        internal void CopyToClipboardRaster(float drawScale, double lineWeightFactor, bool drawBackground, bool hdwAcceleration)
        {
            Size bitmapSize = new Size((int)(Size.Width * drawScale), (int)(Size.Height * drawScale));
            using (Bitmap bitmap = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration))
                System.Windows.Forms.Clipboard.SetImage(bitmap);
        }
    }
}
