using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Look of the histogram a viewport can show: column size, title, colors, and whether it is
    /// visible, shows the average line and is lit.
    /// </summary>
    public class Histogram
    {
        public Histogram(int columnWidth, int columnHeight, string title, Color columnColor, Color backgroundColor, Color textColor, Color averageLineColor, Color highlightColor, bool visible, bool showAverage, bool lighting, string formatString)
        {
            ColumnWidth = columnWidth;
            ColumnHeight = columnHeight;
            Title = title;
            ColumnColor = columnColor;
            BackgroundColor = backgroundColor;
            TextColor = textColor;
            AverageLineColor = averageLineColor;
            HighlightColor = highlightColor;
            Visible = visible;
            ShowAverage = showAverage;
            Lighting = lighting;
            FormatString = formatString;
        }

        public int ColumnWidth { get; set; }

        public int ColumnHeight { get; set; }

        public string Title { get; set; }

        public Color ColumnColor { get; set; }

        public Color BackgroundColor { get; set; }

        public Color TextColor { get; set; }

        public Color AverageLineColor { get; set; }

        public Color HighlightColor { get; set; }

        public bool Visible { get; set; }

        public bool ShowAverage { get; set; }

        public bool Lighting { get; set; }

        /// <summary>
        /// Gets or sets the format of the values written on the histogram.
        /// </summary>
        public string FormatString { get; set; }
    }
}
