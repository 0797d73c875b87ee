using System.Drawing;
using System.Drawing.Drawing2D;

namespace devDept.Eyeshot.Control.Properties
{
    /// <summary>
    /// Images of the workspace's buttons; the image files are not here, so the icons are drawn.
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// The home screen icon in light gray, 39 by 39 pixels, for dark backgrounds.
        /// </summary>
        internal static Bitmap Start_HomeScreen_LightGray_39x39
        {
            get { return DrawHomeIcon(Color.FromArgb(211, 211, 211)); }
        }

        /// <summary>
        /// The home screen icon in blue, 39 by 39 pixels, for light backgrounds.
        /// </summary>
        internal static Bitmap Start_HomeScreen_Blue_39x39
        {
            get { return DrawHomeIcon(Color.FromArgb(0, 120, 215)); }
        }

        /// <summary>
        /// A house outline (roof and body with a door) on a transparent 39x39 bitmap.
        /// </summary>
        private static Bitmap DrawHomeIcon(Color color)
        {
            Bitmap bmp = new Bitmap(39, 39);

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            using (Pen pen = new Pen(color, 3f) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round })
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawLines(pen, new[] { new Point(5, 19), new Point(19, 6), new Point(33, 19) });
                g.DrawLines(pen, new[] { new Point(10, 15), new Point(10, 33), new Point(28, 33), new Point(28, 15) });
                g.DrawRectangle(pen, 16, 23, 6, 10);
            }

            return bmp;
        }
    }
}
