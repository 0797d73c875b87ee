using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The grid of a viewport: a rectangle of lines on a plane, with its step, its major lines and
    /// colors, optionally sized and stepped to fit the view.
    /// </summary>
    public class Grid
    {
        public Grid(Point2D min, Point2D max, double step, Plane plane, Color lineColor, Color colorAxisX, Color colorAxisY,
            bool autoSize, bool visible, bool alwaysBehind, bool autoStep, int minNumberOfLines, int maxNumberOfLines,
            int majorLinesEvery, Color majorLineColor, Color fillColor, bool lighting, Color borderColor)
        {
            Min = min;
            Max = max;
            Step = step;
            Plane = plane;
            LineColor = lineColor;
            ColorAxisX = colorAxisX;
            ColorAxisY = colorAxisY;
            AutoSize = autoSize;
            Visible = visible;
            AlwaysBehind = alwaysBehind;
            AutoStep = autoStep;
            MinNumberOfLines = minNumberOfLines;
            MaxNumberOfLines = maxNumberOfLines;
            MajorLinesEvery = majorLinesEvery;
            MajorLineColor = majorLineColor;
            FillColor = fillColor;
            Lighting = lighting;
            BorderColor = borderColor;
        }

        /// <summary>
        /// Gets or sets the lower corner of the grid, in plane coordinates.
        /// </summary>
        public Point2D Min { get; set; }

        public Point2D Max { get; set; }

        public double Step { get; set; }

        public Plane Plane { get; set; }

        public Color LineColor { get; set; }

        public Color ColorAxisX { get; set; }

        public Color ColorAxisY { get; set; }

        /// <summary>
        /// Gets or sets whether the grid is sized to the scene.
        /// </summary>
        public bool AutoSize { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets whether the grid is drawn behind the scene.
        /// </summary>
        public bool AlwaysBehind { get; set; }

        /// <summary>
        /// Gets or sets whether the step is chosen so the number of lines stays between
        /// <see cref="MinNumberOfLines"/> and <see cref="MaxNumberOfLines"/>.
        /// </summary>
        public bool AutoStep { get; set; }

        public int MinNumberOfLines { get; set; }

        public int MaxNumberOfLines { get; set; }

        /// <summary>
        /// Gets or sets how many lines apart the major lines are.
        /// </summary>
        public int MajorLinesEvery { get; set; }

        public Color MajorLineColor { get; set; }

        public Color FillColor { get; set; }

        public bool Lighting { get; set; }

        public Color BorderColor { get; set; }

        /// <summary>
        /// Which projection the grid and axis extras are drawn with.
        /// </summary>
        internal enum GridDrawMode
        {
            Default,
            Standard,
            Axes,
            Parallel,
            Perspective,
            Parallel_Perspective
        }
    }
}
