using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The selection polygon of an environment: it collects the polygon clicked in a viewport,
    /// selects the entities crossed by, enclosed in or visible through it, and masks the stencil
    /// to it while the visible entities are drawn for selection. The polygon, its triangle fan
    /// and the stencil work are those of the workspace's <see cref="LassoSelector"/>.
    /// </summary>
    internal sealed class PolygonSelectionHelper
    {
        private readonly LassoSelector lasso = new LassoSelector();

        /// <summary>
        /// Viewport the current polygon was started in; clicks in other viewports start over.
        /// </summary>
        private int activeViewportIndex;

        /// <summary>The points of the polygon, in viewport pixels; closed once the first point is repeated.</summary>
        internal List<Point2D> polyLinePoints
        {
            get { return lasso.Points; }
        }

        /// <summary>
        /// Adds the clicked point to the polygon (a right click drops it). Returns true when a
        /// left click lands within 10 pixels of the first point, which closes the polygon.
        /// </summary>
        internal bool ProcessPolyLineMouseUp(MouseEventArgs e, Environment environment, Viewport viewport)
        {
            Point clientPoint = viewport.ScreenToViewport(e.Location);
            Point2D p = new Point2D(clientPoint.X, clientPoint.Y);
            List<Point2D> points = lasso.Points;

            if (e.Button == MouseButtons.Right)
            {
                lasso.Reset();
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (points.Count == 0)
                {
                    activeViewportIndex = environment.GetActiveViewportIndex();
                }
                else if (environment.GetActiveViewportIndex() != activeViewportIndex)
                {
                    lasso.Reset();
                    return false;
                }
                else if (Point2D.Distance(p, points[0]) < 10)
                {
                    points.Add(points[0]);
                    return true;
                }

                // From the third point on, each new point forms the fan triangle (0, previous, new).
                if (points.Count >= 2)
                {
                    lasso.Triangles.Add(0);
                    lasso.Triangles.Add(points.Count - 1);
                    lasso.Triangles.Add(points.Count);
                }

                points.Add(p);
            }

            return false;
        }

        /// <summary>Whether a polygon has been started and not finished.</summary>
        internal bool PolyLineIsBeingDrawn()
        {
            return lasso.HasPoints();
        }

        /// <summary>
        /// Selects (or, with <paramref name="invert"/>, toggles) the entities the closed polygon
        /// crosses (SelectByPolygon), encloses (SelectByPolygonEnclosed) or shows
        /// (SelectVisibleByPolygon).
        /// </summary>
        internal void ProcessSelectSegment2D(Environment environment, List<Point2D> selectionPolygon, bool invert, Environment.SelectionChangedEventArgs eventArgs, actionType action)
        {
            Viewport viewport = environment.GetActiveViewport();

            Point2D min = Point2D.MaxValue;
            Point2D max = Point2D.MinValue;
            Utility.UpdateMinMax((Transformation)null, selectionPolygon, selectionPolygon.Count, min, max);

            if (action == actionType.SelectVisibleByPolygon)
            {
                // The box around the polygon is picked; the stencil mask keeps only what shows
                // through the polygon.
                Point corner1 = viewport.ViewportToScreen(new Point((int)min.X, (int)max.Y));
                Point corner2 = viewport.ViewportToScreen(new Point((int)max.X, (int)min.Y));
                environment.ProcessSelectionVisibleOnly(new Rectangle(corner1.X, corner1.Y, corner2.X - corner1.X, (int)(max.Y - min.Y)), false, invert, eventArgs);
                return;
            }

            List<Segment2D> segments = new List<Segment2D>();
            for (int i = 0; i < selectionPolygon.Count - 1; i++)
                segments.Add(new Segment2D(selectionPolygon[i], selectionPolygon[i + 1]));

            int[] viewFrame = { 0, 0, viewport.Size.Width, viewport.Size.Height };
            double[] modelViewProj = viewport.Camera.GetModelViewProjectionMatrix(false);

            int[] indices = action == actionType.SelectByPolygonEnclosed
                ? environment.FindEntitiesInScreenPolygon(selectionPolygon, segments, viewFrame, modelViewProj, min, max, false)
                : environment.GetEntitiesInScreenPolygon(selectionPolygon, segments, viewFrame, modelViewProj, max, min, false);

            environment.ApplySelectionItems(invert, SelectedItem.CreateSelectedItems(indices, environment.GetSelectionSourceEntities()).ToArray(), eventArgs, false);
        }

        /// <summary>Drops the polygon once its selection is done.</summary>
        internal void DoPostProcessingOnSelectedItems()
        {
            lasso.Reset();
        }

        /// <summary>
        /// Writes the polygon into the stencil and lets only the pixels inside it be drawn (and,
        /// with <paramref name="outline"/>, those on its outline).
        /// </summary>
        internal void SetupCrossingPolylineStencil(RenderContextBase renderContext, Size clientSize, bool outline)
        {
            lasso.DrawMaskOverlay(renderContext, clientSize, outline);
        }

        /// <summary>Turns the stencil mask off again.</summary>
        internal void DestroyCrossingPolylineStencil(RenderContextBase renderContext)
        {
            lasso.DisableStencilTest(renderContext);
        }
    }
}
