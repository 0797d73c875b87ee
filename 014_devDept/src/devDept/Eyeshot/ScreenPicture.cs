/*
 * Pairs an image with a list of screen lines and derives its placement from the first two lines: X
 * and Width come from the first line's X values, Y and Height from the second line's Y values.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;


namespace devDept.Eyeshot
{
    public class ScreenPicture
    {
        readonly List<ScreenLine> lines;
        readonly Image image;

        public ScreenPicture(List<ScreenLine> lines, Image image )
        {
            this.lines = lines;
            this.image = image;
        }

        public List<ScreenLine> Lines
        {
            get { return lines; }
        }

        public Image Image
        {
            get { return image; }
        }

        /// <summary>
        /// Requires at least two lines in the list, or these getters throw.
        /// </summary>
        public double X
        {
            get {return lines[0].X2;}
        }
        public double Y
        {
            get { return lines[1].Y2; }
        }
        public double Width
        {
            // Example: X1=50 and X2=10 give a width of 40; if X1 is less than X2 the result is
            // negative.
            get { return lines[0].X1-lines[0].X2; }
        }
        public double Height
        {
            get { return lines[1].Y1 - lines[1].Y2; }
        }
    }
}
