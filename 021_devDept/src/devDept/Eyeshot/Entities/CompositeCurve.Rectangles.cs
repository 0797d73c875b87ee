using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class CompositeCurve
    {
        /// <summary>
        /// The closed rectangle in XY, counter-clockwise, centred at the origin or with its lower left corner there.
        /// </summary>
        public static CompositeCurve CreateRectangle(double width, double height, bool centered)
        {
            double x = centered ? -width / 2 : 0, y = centered ? -height / 2 : 0;
            return new CompositeCurve(
                new Line(x, y, x + width, y),
                new Line(x + width, y, x + width, y + height),
                new Line(x + width, y + height, x, y + height),
                new Line(x, y + height, x, y));
        }

        /// <summary>
        /// The closed rectangle in XY with its corners rounded by the radius, counter-clockwise, centred at
        /// the origin or with its lower left corner there.
        /// </summary>
        public static CompositeCurve CreateRoundedRectangle(double width, double height, double radius, bool centered)
        {
            radius = Math.Min(radius, Math.Min(width, height) / 2);
            if (radius <= 0)
                return CreateRectangle(width, height, centered);
            double x = centered ? -width / 2 : 0, y = centered ? -height / 2 : 0;
            double x1 = x + radius, x2 = x + width - radius, y1 = y + radius, y2 = y + height - radius;
            return new CompositeCurve(
                new Line(x1, y, x2, y),
                new Arc(new Point3D(x2, y1, 0), radius, -Math.PI / 2, 0),
                new Line(x + width, y1, x + width, y2),
                new Arc(new Point3D(x2, y2, 0), radius, 0, Math.PI / 2),
                new Line(x2, y + height, x1, y + height),
                new Arc(new Point3D(x1, y2, 0), radius, Math.PI / 2, Math.PI),
                new Line(x, y2, x, y1),
                new Arc(new Point3D(x1, y1, 0), radius, Math.PI, 3 * Math.PI / 2));
        }
    }
}
