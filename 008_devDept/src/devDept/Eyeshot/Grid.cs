using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The grid of a viewport: a rectangle of lines on a plane, with its step, its major lines and
    /// colors, optionally sized and stepped to fit the view.
    /// </summary>
    public partial class Grid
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

        /// <summary>
        /// Which grids a drawing pass takes: those on the XY plane, or all of them, walls included.
        /// </summary>
        internal enum GridPlane
        {
            XY,
            WallxZ
        }

        /// <summary>
        /// Set when an auto-sized grid has to be fitted again to the scene.
        /// </summary>
        internal bool Recompute;

        /// <summary>
        /// Draws the fill, the lines (every <see cref="MajorLinesEvery"/>-th in the major color) and
        /// the border of the grid on its plane.
        /// </summary>
        internal void Draw(RenderContextBase renderContext)
        {
            Plane plane = Plane ?? Plane.XY;
            int countX = (int)System.Math.Floor((Max.X - Min.X) / Step);
            int countY = (int)System.Math.Floor((Max.Y - Min.Y) / Step);

            if (FillColor.A > 0)
            {
                renderContext.SetColorWireframe(FillColor);
                renderContext.DrawTrianglesFan(new[] { plane.PointAt(Min.X, Min.Y), plane.PointAt(Max.X, Min.Y), plane.PointAt(Max.X, Max.Y), plane.PointAt(Min.X, Max.Y) }, plane.AxisZ);
            }

            List<Point3D> minor = new List<Point3D>(), major = new List<Point3D>();

            for (int i = 0; i <= countX; i++)
            {
                double x = Min.X + i * Step;
                List<Point3D> target = MajorLinesEvery > 0 && i % MajorLinesEvery == 0 ? major : minor;
                target.Add(plane.PointAt(x, Min.Y));
                target.Add(plane.PointAt(x, Max.Y));
            }

            for (int j = 0; j <= countY; j++)
            {
                double y = Min.Y + j * Step;
                List<Point3D> target = MajorLinesEvery > 0 && j % MajorLinesEvery == 0 ? major : minor;
                target.Add(plane.PointAt(Min.X, y));
                target.Add(plane.PointAt(Max.X, y));
            }

            renderContext.SetColorWireframe(LineColor);
            renderContext.DrawLines(minor.ToArray());
            renderContext.SetColorWireframe(MajorLineColor);
            renderContext.DrawLines(major.ToArray());
            renderContext.SetColorWireframe(BorderColor);
            renderContext.DrawLineLoop(new[] { plane.PointAt(Min.X, Min.Y), plane.PointAt(Max.X, Min.Y), plane.PointAt(Max.X, Max.Y), plane.PointAt(Min.X, Max.Y) });
        }
    }
}
