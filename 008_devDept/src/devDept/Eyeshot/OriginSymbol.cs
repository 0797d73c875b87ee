using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The symbol drawn at the world origin: its axes, their label texts and colors.
    /// </summary>
    public partial class OriginSymbol : CoordinateSystemBase
    {
        public OriginSymbol(int size, originSymbolStyleType styleMode, Font labelFont, Color labelFillColor,
            Color xAxisLabelTextColor, Color yAxisLabelTextColor, Color zAxisLabelTextColor,
            string xText, string yText, string zText, string justifyText,
            bool visible, Transformation transformation, bool lighting)
        {
            Size = size;
            StyleMode = styleMode;
            LabelFont = labelFont;
            LabelFillColor = labelFillColor;
            XAxisLabelTextColor = xAxisLabelTextColor;
            YAxisLabelTextColor = yAxisLabelTextColor;
            ZAxisLabelTextColor = zAxisLabelTextColor;
            XText = xText;
            YText = yText;
            ZText = zText;
            JustifyText = justifyText;
            Visible = visible;
            Transformation = transformation;
            Lighting = lighting;
        }

        public originSymbolStyleType StyleMode { get; set; }

        /// <summary>
        /// Gets or sets the color the axis labels are filled with.
        /// </summary>
        public Color LabelFillColor { get; set; }

        public Color XAxisLabelTextColor { get; set; }

        public Color YAxisLabelTextColor { get; set; }

        public Color ZAxisLabelTextColor { get; set; }

        public string XText { get; set; }

        public string YText { get; set; }

        public string ZText { get; set; }

        /// <summary>
        /// Gets or sets the text that sets the width of the axis labels.
        /// </summary>
        public string JustifyText { get; set; }
    }
}
