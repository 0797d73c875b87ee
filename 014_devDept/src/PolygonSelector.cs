/*
 * Builds a selection polygon from mouse clicks in a single viewport, previews it with an outline
 * and a stencil fill, and runs polygon selection on the environment. Each click from the third
 * point on also records a fan triangle (0, previous last, new) in triangleIndices, so the fill can
 * draw the area without separate triangulation. Clicking near the first point closes the polygon
 * and makes AddPolygonPoint return true. SelectInPolygon then dispatches on ActionMode and clears
 * all collected state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System.Drawing;
using System.Linq;

internal sealed class PolygonSelector
{
    /// <summary>
    /// Points are in the coordinates produced by viewport.pyc. A closed polygon ends with a repeat
    /// of its first point.
    /// </summary>
    internal List<Point2D> polygonPoints = new List<Point2D>();
    /// <summary>
    /// Flat list of index triples into polygonPoints, always three per triangle, which
    /// FillPolygonStencil expands into vertices.
    /// </summary>
    internal List<int> triangleIndices = new List<int>();
    private int viewportIndex;

    public PolygonSelector()
    {
    }

    public void ClearPolygon()
    {
        this.polygonPoints.Clear();
        this.triangleIndices.Clear();
    }

    public bool AddPolygonPoint(MouseEventArgs e, Environment activeViewport, Viewport viewport)
    {
        System.Drawing.Point point = viewport.pyc(e.Location);
        Point2D item = new Point2D((double)point.X, (double)point.Y);
        // A right click discards the polygon, and the method returns false.
        if (e.Button == MouseButtons.Right)
        {
            this.ClearPolygon();
        }
        else if (e.Button == MouseButtons.Left)
        {
            if ((this.polygonPoints.Count == 0))
            {
                // The first point fixes the viewport the polygon belongs to.
                this.viewportIndex = activeViewport.GetActiveViewportIndex();
            }
            if ((this.polygonPoints.Count > 0))
            {
                // A click in another viewport abandons the polygon instead of mixing coordinates
                // from two viewports.
                if (activeViewport.GetActiveViewportIndex() != this.viewportIndex)
                {
                    this.ClearPolygon();
                    return false;
                }
                // A click within 10 units of the first point closes the polygon by re-adding that
                // first point; the clicked point itself is not stored.
                if ((Point2D.Distance(item, this.polygonPoints[0]) < 10.0))
                {
                    this.polygonPoints.Add(this.polygonPoints[0]);
                    return true;
                }
            }
            // The triangle uses the index the new point is about to get. With points A,B stored,
            // adding C records (0,1,2); adding D next records (0,2,3).
            if ((this.polygonPoints.Count >= 2))
            {
                this.triangleIndices.Add(0);
                this.triangleIndices.Add((this.polygonPoints.Count - 1));
                this.triangleIndices.Add(this.polygonPoints.Count);
            }
            this.polygonPoints.Add(item);
        }
        return false;
    }

    public void SelectInPolygon(Environment vp, IList<Point2D> poly, bool selectSubEntities, out int[] selectedEntities, List<int> canditate)
    {
        // The candidate entity indices are wrapped as selected items in the event args that the
        // selection below fills in. ApplySelectionResult then turns the args into
        // selectedEntities.
        Environment.SelectionChangedEventArgs args = new Environment.SelectionChangedEventArgs(null, Environment.SelectedItem.CreateFromEntityIndices(canditate, vp.GetSelectableEntities()).ToArray(), vp);
        this.SelectInPolygon(vp, poly, selectSubEntities, args);
        vp.ApplySelectionResult(args, out selectedEntities, canditate);
    }

    public void SelectInPolygon(Environment vp, IList<Point2D> poly, bool selectSubEntities, Environment.SelectionChangedEventArgs args)
    {
        this.SelectByActionMode(vp, poly, selectSubEntities, args);
        // The polygon is cleared after every selection attempt, including attempts that select
        // nothing.
        this.ClearPolygon();
    }

    public bool HasPoints()
    {
        return (this.polygonPoints.Count > 0);
    }

    private void SelectByActionMode(Environment vp, IList<Point2D> poly, bool selectSubEntities, Environment.SelectionChangedEventArgs args)
    {
        // Four points is the minimum: a closed triangle stores its first point twice, giving four.
        if (((vp.Entities.Count == 0) || (poly.Count <= 3)))
        {
            return;
        }
        // Polygons whose absolute area is below vp.DragOriginX select nothing.
        if ((System.Math.Abs(Utility.PolygonArea(poly)) < vp.DragOriginX))
        {
            return;
        }
        Point2D min = Point2D.MaxValue;
        Point2D max = Point2D.MinValue;
        Utility.UpdateMinMax(null, poly, poly.Count, min, max);
        Viewport viewport = vp.GetViewports()[vp.GetActiveViewportIndex()];
        // Height of the polygon's bounding box, later used directly as the screen rectangle
        // height.
        int num = ((int)(max.Y - min.Y));
        int[] canditateFrameBuffer = null;
        List<Segment2D> list = null;
        double[] mVP = null;
        // The edge list, model-view-projection matrix and full-viewport frame are needed only by
        // the crossing and enclosed modes. Edges run from point i to i+1, so the closing edge
        // comes from the repeated first point.
        if ((vp.ActionMode != actionType.SelectVisibleByPolygon))
        {
            list = new List<Segment2D>();
            for (int i = 0; (i < (poly.Count - 1)); i++)
            {
                list.Add(new Segment2D(poly[i], poly[(i + 1)]));
            }
            mVP = viewport.Camera.GetModelViewProjectionMatrix(false);
            canditateFrameBuffer = new int[4]
            {
            0, // X
            0, // Y
            viewport.Size.Width, // Width
            viewport.Size.Height // Height
            };
        }
        switch (vp.ActionMode)
        {
            case actionType.SelectVisibleByPolygon:
                // Visible-only selection uses the bounding rectangle of the polygon rather than
                // its outline. The corners (min.X, max.Y) and (max.X, min.Y) are converted by pyh.
                System.Drawing.Point point = viewport.pyh(new System.Drawing.Point(((int)min.X), ((int)max.Y)));
                System.Drawing.Point point2 = viewport.pyh(new System.Drawing.Point(((int)max.X), ((int)min.Y)));
                System.Drawing.Rectangle screenPartRectangle = new System.Drawing.Rectangle(point.X, point.Y, (point2.X - point.X), num);
                vp.ProcessSelectionVisibleOnly(screenPartRectangle, false, selectSubEntities, args, true, false);
                break;
            case actionType.SelectByPolygon:
                // Crossing mode takes entities that touch the polygon, while the enclosed case
                // below takes those inside it.
                IList<Environment.SelectedItem> sItems = Environment.SelectedItem.CreateSelectedItems(vp.GetCrossingScreenPolygonEntities(poly, list, canditateFrameBuffer, mVP, min, max, false), vp.BlockReferenceStack, vp.GetSelectableEntities());
                vp.ApplySelectedItems(selectSubEntities, sItems, args, false);
                break;
            case actionType.SelectByPolygonEnclosed:
                IList<Environment.SelectedItem> sItems2 = Environment.SelectedItem.CreateSelectedItems(vp.GetEnclosedEntityIndicesInPolygon(poly, list, canditateFrameBuffer, mVP, min, max, false), vp.BlockReferenceStack, vp.GetSelectableEntities());
                vp.ApplySelectedItems(selectSubEntities, sItems2, args, false);
                break;
        }
    }

    internal void DrawPreview(RenderContextBase renderContext, Viewport viewport, System.Drawing.Point mouseLocation, Environment activeViewport, bool execute2d, Color color, bool stipple)
    {
        // No preview is drawn before the first click, or while another viewport is active.
        if (!this.HasPoints() || (activeViewport.GetActiveViewportIndex() != this.viewportIndex))
        {
            return;
        }
        System.Drawing.Point outPoint = viewport.pyc(mouseLocation);
        Point2D p = new Point2D(((double)outPoint.X), ((double)outPoint.Y));
        if (stipple)
        {
            renderContext.SetLineStipple(1, 3855, viewport.Camera);
            renderContext.EnableLineStipple(true);
        }
        this.DrawPolygonOutline(renderContext, execute2d, color, p, activeViewport.GetViewports()[activeViewport.GetActiveViewportIndex()]);
        if (stipple)
        {
            renderContext.EnableLineStipple(false);
        }
        // When the cursor is within 10 units of the first point, an 8×8 square is drawn around it
        // to show that a click would close the polygon. An X of -1 suppresses the square.
        if (((p.X != -1) && (Point2D.Distance(p, this.polygonPoints[0]) < 10.0)))
        {
            // In 2D mode lines are drawn with XOR enabled; otherwise they use the given colour
            // forced to alpha 255.
            if (execute2d)
            {
                renderContext.EnableXOR(true);
            }
            else
            {
                renderContext.SetColorWireframe(Color.FromArgb(255, color), false);
            }
            renderContext.DrawLineStrip(new Point3D[] { new Point3D(((p.X - 4.0)), ((p.Y - 4.0)), 0.0), new Point3D(((p.X + 4.0)), ((p.Y - 4.0)), 0.0), new Point3D(((p.X + 4.0)), ((p.Y + 4.0)), 0.0), new Point3D(((p.X - 4.0)), ((p.Y + 4.0)), 0.0), new Point3D(((p.X - 4.0)), ((p.Y - 4.0)), 0.0) });
            if (execute2d)
            {
                renderContext.EnableXOR(false);
            }
        }
    }

    private void DrawPolygonOutline(RenderContextBase renderContext, bool execute2d, Color color, Point2D mouseLocation, Viewport viewport)
    {
        int[] viewFrame = viewport.GetViewFrame();
        if (execute2d)
        {
            renderContext.EnableXOR(true);
        }
        else
        {
            renderContext.SetColorWireframe(Color.FromArgb(255, color), false);
        }
        // Draws the points collected so far, then a rubber-band segment from the last point to the
        // cursor.
        renderContext.DrawLineStrip(this.polygonPoints.ToArray());
        if ((mouseLocation.X != -1))
        {
            renderContext.DrawLine(this.polygonPoints[(this.polygonPoints.Count - 1)], mouseLocation);
        }
        if (execute2d)
        {
            renderContext.EnableXOR(false);
        }
        // The fill below uses the colour with its own alpha, unlike the opaque outline.
        renderContext.SetColorWireframe(color, false);
        // The fill starts at two points, enough for the cursor triangle (first, last, mouse). Push
        // and pop calls bracket every state change so the caller's shader, blend and depth-stencil
        // states come back in reverse order.
        if ((this.polygonPoints.Count > 1))
        {
            renderContext.PushDepthStencilState();
            renderContext.PushBlendState();
            renderContext.PushShader();
            renderContext.SetShader((shaderType)3, null, false);
            this.FillPolygonStencil(renderContext, mouseLocation);
            renderContext.SetState((depthStencilStateType)10921L);
            renderContext.SetState((blendStateType)1343);
            // Covers the whole view frame, with width viewFrame[2] and height viewFrame[3], under
            // the depth-stencil and blend states set just above.
            renderContext.DrawQuad(new RectangleF(0f, 0f, viewFrame[2], viewFrame[3]));
            renderContext.PopShader();
            renderContext.PopBlendState();
            renderContext.PopDepthStencilState();
        }
    }

    private void FillPolygonStencil(RenderContextBase renderContext, Point2D mouseLocation)
    {
        // Without a stencil buffer nothing is filled, and the colour mask and states are left
        // untouched.
        if (!renderContext.HasStencil())
        {
            return;
        }
        // Colour writes are masked off and the stencil is cleared to 0 before the triangles are
        // drawn.
        renderContext.SetColorMask((colorMaskFlags)0);
        renderContext.ClearDepthStencil(false, true, 0);
        renderContext.SetState((depthStencilStateType)13129L);
        renderContext.PushRasterizerState();
        renderContext.SetState((rasterizerStateType)32);
        int capacity = this.triangleIndices.Count;
        // Point2D is compared to null here, so a null cursor (as passed by DrawStencilOverlay)
        // omits the extra cursor triangle. With two stored triangles, capacity grows from 6 to 9.
        if (((this.polygonPoints.Count > 1) && (mouseLocation != null)))
        {
            capacity = (capacity + 3);
        }
        Point2D[] points = new Point2D[capacity];
        int index = 0;
        // Expands each index triple into three vertices in order.
        while ((index < this.triangleIndices.Count))
        {
            points[index] = this.polygonPoints[this.triangleIndices[index]];
            points[(index + 1)] = this.polygonPoints[this.triangleIndices[(index + 1)]];
            points[(index + 2)] = this.polygonPoints[this.triangleIndices[(index + 2)]];
            index += 3;
        }
        if (((this.polygonPoints.Count > 1) && (mouseLocation != null)))
        {
            points[index++] = this.polygonPoints[0];
            points[index++] = this.polygonPoints[(this.polygonPoints.Count - 1)];
            points[index++] = mouseLocation;
        }
        renderContext.DrawTriangles2D(points);
        renderContext.PopRasterizerState();
        renderContext.SetState((depthStencilStateType)13161L);
        // The outline is drawn again under a different depth-stencil state before the colour mask
        // and blend state are set back.
        renderContext.DrawLineStrip(this.polygonPoints.ToArray());
        renderContext.SetColorMask((colorMaskFlags)15);
        renderContext.SetState((blendStateType)15);
    }

    public void DrawStencilOverlay(RenderContextBase renderContext, System.Drawing.Size vpSize, bool disableTest)
    {
        if (!renderContext.HasStencil())
        {
            return;
        }
        renderContext.DisableClipPlanes();
        renderContext.PushMatrices();
        // An orthographic projection over vpSize pixels lets the stored points be drawn directly
        // as screen positions, filling only the closed or partial polygon.
        renderContext.SetMatrices(CameraBase.myOrtho(renderContext, 0, vpSize.Width, 0, (vpSize.Height - 1), -1, 1), null);
        this.FillPolygonStencil(renderContext, null);
        renderContext.PopMatrices();
        // The depth-stencil state left active depends on disableTest, and ResetDepthState replaces
        // it afterwards.
        renderContext.SetState((disableTest ? (depthStencilStateType)436905L : (depthStencilStateType)404137L));
    }

    public void ResetDepthState(RenderContextBase renderContext)
    {
        renderContext.SetState((depthStencilStateType)393216L);
    }
}
