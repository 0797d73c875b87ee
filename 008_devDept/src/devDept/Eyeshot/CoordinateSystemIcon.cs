using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The icon of the coordinate system axes drawn in a corner of a viewport.
    /// </summary>
    public partial class CoordinateSystemIcon : CoordinateSystemBase
    {
        public CoordinateSystemIcon(Font labelFont, Color labelColorName, Color labelColorX, Color labelColorY, Color labelColorZ,
            Color arrowColorX, Color arrowColorY, Color arrowColorZ,
            string labelOrigin, string labelAxisX, string labelAxisY, string labelAxisZ,
            bool visible, coordinateSystemPositionType position, int size, Transformation transformation, bool lighting)
        {
            LabelFont = labelFont;
            LabelColorName = labelColorName;
            LabelColorX = labelColorX;
            LabelColorY = labelColorY;
            LabelColorZ = labelColorZ;
            ArrowColorX = arrowColorX;
            ArrowColorY = arrowColorY;
            ArrowColorZ = arrowColorZ;
            LabelOrigin = labelOrigin;
            LabelAxisX = labelAxisX;
            LabelAxisY = labelAxisY;
            LabelAxisZ = labelAxisZ;
            Visible = visible;
            Position = position;
            Size = size;
            Transformation = transformation;
            Lighting = lighting;
        }

        /// <summary>
        /// Gets or sets the corner of the viewport the icon is drawn in.
        /// </summary>
        public coordinateSystemPositionType Position { get; set; }
    }
}
