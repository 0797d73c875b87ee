using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What a test of entities against a selection polygon drawn on screen carries: the polygon and
    /// its segments in screen coordinates, their bounds, and the projection of the entity's space.
    /// </summary>
    public class ScreenPolygonParams : FrustumParams
    {
        public ScreenPolygonParams(IList<Point2D> screenPolygon, IList<Segment2D> screenSegments, Point2D min, Point2D max, double[] modelViewProj, int[] viewFrame, Environment environment)
            : base(null, environment)
        {
            ScreenPolygon = screenPolygon;
            ScreenSegments = screenSegments;
            Min = min;
            Max = max;
            ModelViewProj = modelViewProj;
            ViewFrame = viewFrame;
        }

        /// <summary>
        /// As the constructor above, with the bounds given by two opposite corners in either order
        /// and the size of the viewport in pixels (which the view frame holds too).
        /// </summary>
        public ScreenPolygonParams(int[] viewFrame, double[] modelViewProj, IList<Point2D> screenPolygon, IList<Segment2D> screenSegments, Point2D corner1, Point2D corner2, int screenWidth, int screenHeight, Environment environment, Transformation transformation)
            : this(screenPolygon, screenSegments, new Point2D(System.Math.Min(corner1.X, corner2.X), System.Math.Min(corner1.Y, corner2.Y)), new Point2D(System.Math.Max(corner1.X, corner2.X), System.Math.Max(corner1.Y, corner2.Y)), modelViewProj, viewFrame, environment)
        {
            Transformation = transformation;
        }

        /// <summary>
        /// As the constructor above, with the inverse of the world to screen matrix and the
        /// projection matrix of the viewport (the model view projection given holds both).
        /// </summary>
        public ScreenPolygonParams(int[] viewFrame, double[] modelViewProj, IList<Point2D> screenPolygon, IList<Segment2D> screenSegments, Point2D corner1, Point2D corner2, double[] inverseWorldToScreen, double[] projection, Environment environment, Transformation transformation)
            : this(viewFrame, modelViewProj, screenPolygon, screenSegments, corner1, corner2, viewFrame[2], viewFrame[3], environment, transformation)
        {
        }

        /// <summary>
        /// As the constructor above, for a selection made in a workspace.
        /// </summary>
        public ScreenPolygonParams(int[] viewFrame, double[] modelViewProj, IList<Point2D> screenPolygon, IList<Segment2D> screenSegments, Point2D corner1, Point2D corner2, int screenWidth, int screenHeight, Control.Workspace workspace, Transformation transformation)
            : this(viewFrame, modelViewProj, screenPolygon, screenSegments, corner1, corner2, screenWidth, screenHeight, (Environment)null, transformation)
        {
            Workspace = workspace;
        }

        public IList<Point2D> ScreenPolygon { get; set; }

        public IList<Segment2D> ScreenSegments { get; set; }

        public Point2D Min { get; set; }

        public Point2D Max { get; set; }

        public double[] ModelViewProj { get; set; }

        public int[] ViewFrame { get; set; }
    }
}
