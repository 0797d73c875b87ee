using System.Drawing;
using System.Drawing.Imaging;

namespace devDept.Eyeshot
{
    public partial class Viewport
    {
        /// <summary>
        /// Renders the viewport to a bitmap, <paramref name="drawScaleFactor"/> times its size, and
        /// saves it to <paramref name="filePath"/> in <paramref name="format"/>.
        /// </summary>
        internal void WriteToFileRaster(float drawScaleFactor, float lineWeightFactor, string filePath, ImageFormat format, bool drawBackground, bool hdwAcceleration)
        {
            using (Bitmap bitmap = RenderToBitmap(drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration))
                bitmap.Save(filePath, format);
        }

        /// <summary>
        /// Converts a point in viewport pixels from the bottom left corner (y up) to a point of
        /// the control (y down).
        /// </summary>
        internal Point Port2CtrlRect(Point viewportPoint)
        {
            return new Point(Location.X + viewportPoint.X, Location.Y + Size.Height - viewportPoint.Y);
        }
    }
}
