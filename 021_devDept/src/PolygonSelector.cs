/*
 * Collects a polygon from mouse clicks in one viewport, draws it as a rubber band with a
 * stencil-masked fill, and runs polygon selection through the Environment. polygonPoints,
 * triangleIndices and viewportIndex are shared by all of these. HandleMouseClick appends points
 * and triangle-fan indices until it returns true, ApplySelection then selects and clears them, and
 * the drawing methods read them in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using Environment = devDept.Eyeshot.Environment;

internal sealed class PolygonSelector
{
    private const shaderType FillShader = (shaderType)3;
    private const depthStencilStateType StencilFillState = (depthStencilStateType)13129L;
    private const depthStencilStateType StencilOutlineState = (depthStencilStateType)13161L;
    private const depthStencilStateType StencilQuadState = (depthStencilStateType)10921L;
    private const depthStencilStateType MaskInsideState = (depthStencilStateType)436905L;
    private const depthStencilStateType MaskOutsideState = (depthStencilStateType)404137L;
    private const depthStencilStateType DefaultStencilState = (depthStencilStateType)393216L;
    private const blendStateType QuadBlendState = (blendStateType)1343;
    private const blendStateType DefaultBlendState = (blendStateType)15;
    private const rasterizerStateType FillRasterizerState = (rasterizerStateType)32;
    private const colorMaskFlags NoColorWrite = (colorMaskFlags)0;
    private const colorMaskFlags AllColorWrite = (colorMaskFlags)15;

    /// <summary>
    /// Index of the viewport where the first point was clicked; clicks and drawing in any other
    /// viewport are refused.
    /// </summary>
    private int viewportIndex;
    internal List<Point2D> polygonPoints = new List<Point2D>();
    /// <summary>
    /// Triples of indices into polygonPoints that form a fan around point 0, used to fill the
    /// stencil.
    /// </summary>
    internal List<int> triangleIndices = new List<int>();

    public PolygonSelector()
    {
    }

    public void ClearSelection()
    {
        polygonPoints.Clear();
        triangleIndices.Clear();
    }

    // Returns true when the polygon has been closed by clicking near its first point.
    public bool HandleMouseClick(MouseEventArgs e, Environment environment, Viewport viewport)
    {
        System.Drawing.Point location = viewport.ScreenToRenderPoint(e.Location);
        Point2D point = new Point2D(location.X, location.Y);

        if (e.Button == MouseButtons.Right)
        {
            ClearSelection();
        }
        else if (e.Button == MouseButtons.Left)
        {
            if (polygonPoints.Count == 0)
                viewportIndex = environment.GetActiveViewportIndex();

            if (polygonPoints.Count > 0)
            {
                // A click in another viewport discards the whole polygon and is not added.
                if (environment.GetActiveViewportIndex() != viewportIndex)
                {
                    ClearSelection();
                    return false;
                }

                // A click within 10 units of the first point closes the polygon by repeating that
                // point; DrawRubberBand marks this with a square at the same distance.
                if (Point2D.Distance(point, polygonPoints[0]) < 10d)
                {
                    polygonPoints.Add(polygonPoints[0]);
                    return true;
                }
            }

            // Before a third or later point is added, a fan triangle (0, last, new) is recorded:
            // with A and B present, adding C gives 0,1,2 and adding D then gives 0,2,3.
            if (polygonPoints.Count >= 2)
            {
                triangleIndices.Add(0);
                triangleIndices.Add(polygonPoints.Count - 1);
                triangleIndices.Add(polygonPoints.Count);
            }

            polygonPoints.Add(point);
        }

        return false;
    }

    public void ApplySelection(Environment environment, IList<Point2D> polygon, bool addToSelection, out int[] selectedIndices, List<int> previousIndices)
    {
        // previousIndices become the old selection in the event args, and after selection
        // ConvertEventArgsToIndices turns the result into selectedIndices.
        Environment.SelectionChangedEventArgs args = new Environment.SelectionChangedEventArgs((Environment.SelectedItem[])null, Environment.SelectedItem.CreateSelectedItems(previousIndices, environment.GetActiveEntities()).ToArray(), environment);

        ApplySelection(environment, polygon, addToSelection, args);
        environment.ConvertEventArgsToIndices(args, out selectedIndices, previousIndices);
    }

    public void ApplySelection(Environment environment, IList<Point2D> polygon, bool addToSelection, Environment.SelectionChangedEventArgs args)
    {
        // actionType.None makes ApplyPolygonSelection use the environment's current ActionMode;
        // the clicked points are cleared whatever the outcome.
        ApplyPolygonSelection(environment, polygon, addToSelection, args, actionType.None);
        ClearSelection();
    }

    public bool HasPoints()
    {
        return polygonPoints.Count > 0;
    }

    internal void ApplyPolygonSelection(Environment environment, IList<Point2D> polygon, bool addToSelection, Environment.SelectionChangedEventArgs args, actionType mode)
    {
        // A closed triangle from HandleMouseClick has four points because its first point is
        // repeated, so Count <= 3 rejects any polygon with fewer points.
        if (environment.Entities.Count == 0 || polygon.Count <= 3 || Math.Abs(Utility.PolygonArea(polygon)) < environment.viewCenterY)
            return;

        Logger.Instance.Warn(StringResolver.Lookup(965891827), (Exception)null, new object[0]);

        // Every vertex is logged as a warning, between two fixed messages.
        foreach (Point2D point in polygon)
        {
            Logger.Instance.Warn(string.Format(StringResolver.Lookup(965891802), point.X, point.Y), (Exception)null, new object[0]);
        }

        Logger.Instance.Warn(StringResolver.Lookup(965891750), (Exception)null, new object[0]);

        Point2D min = Point2D.MaxValue;
        Point2D max = Point2D.MinValue;
        Utility.UpdateMinMax<Point2D>(null, polygon, polygon.Count, min, max);

        Viewport viewport = environment.GetActiveViewport();

        int height = (int)(max.Y - min.Y);
        int[] viewFrame = null;
        List<Segment2D> segments = null;
        double[] modelViewProjection = null;

        actionType action = mode == actionType.None ? environment.ActionMode : mode;

        // Crossing and enclosed modes test entities against the polygon edges in screen space,
        // which needs the edge list, the combined matrix and the viewport frame; the closing edge
        // exists only when the last point repeats the first.
        if (action != actionType.SelectVisibleByPolygon)
        {
            segments = new List<Segment2D>();
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                segments.Add(new Segment2D(polygon[i], polygon[i + 1]));
            }

            modelViewProjection = viewport.Camera.GetModelViewProjectionMatrix(false);
            viewFrame = new int[] { 0, 0, viewport.Size.Width, viewport.Size.Height };
        }

        // When nothing was clicked, the passed polygon is copied in and fanned with triangle (0,
        // k-1, k) for each k from 2, so five points give three triangles; plain SelectByPolygon
        // skips this.
        if (action != actionType.SelectByPolygon && polygonPoints.Count == 0)
        {
            polygonPoints = new List<Point2D>(polygon);

            if (polygonPoints.Count >= 2)
            {
                for (int k = 2; k < polygonPoints.Count; k++)
                {
                    triangleIndices.Add(0);
                    triangleIndices.Add(k - 1);
                    triangleIndices.Add(k);
                }
            }
        }

        IList<Environment.SelectedItem> items;

        switch (action)
        {
            case actionType.SelectVisibleByPolygon:
                // Visible-only mode selects inside the polygon's bounding rectangle converted back
                // to screen coordinates, not inside the polygon itself.
                System.Drawing.Point topLeft = viewport.RenderToScreenPoint(new System.Drawing.Point((int)min.X, (int)max.Y));
                System.Drawing.Point bottomRight = viewport.RenderToScreenPoint(new System.Drawing.Point((int)max.X, (int)min.Y));
                System.Drawing.Rectangle selectionRectangle = new System.Drawing.Rectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, height);
                environment.ProcessSelectionVisibleOnly(selectionRectangle, false, addToSelection, args, true, false);
                return;

            case actionType.SelectByPolygon:
                items = Environment.SelectedItem.CreateSelectedItems(environment.GetCrossingEntitiesInScreenPolygon(polygon, segments, viewFrame, modelViewProjection, min, max, false), environment.ParentStack, environment.GetActiveEntities());
                environment.ApplySelection(addToSelection, items, args, false);
                return;

            case actionType.SelectByPolygonEnclosed:
                items = Environment.SelectedItem.CreateSelectedItems(environment.GetEnclosedEntitiesInScreenPolygon(polygon, segments, viewFrame, modelViewProjection, min, max, false), environment.ParentStack, environment.GetActiveEntities());
                environment.ApplySelection(addToSelection, items, args, false);
                return;
        }
    }

    internal void DrawRubberBand(RenderContextBase renderContext, Viewport viewport, System.Drawing.Point mouseLocation, Environment environment, bool xorMode, System.Drawing.Color color, bool stipple)
    {
        // Nothing is drawn before the first click or while another viewport is active.
        if (!HasPoints() || environment.GetActiveViewportIndex() != viewportIndex)
            return;

        System.Drawing.Point location = viewport.ScreenToRenderPoint(mouseLocation);
        Point2D current = new Point2D(location.X, location.Y);

        if (stipple)
        {
            // Stipple stays on only for the outline and rubber line drawn by DrawPolygon.
            renderContext.SetLineStipple(1, 0x0F0F, viewport.Camera);
            renderContext.EnableLineStipple(true);
        }

        DrawPolygon(renderContext, xorMode, color, current, environment.GetActiveViewport());

        if (stipple)
            renderContext.EnableLineStipple(false);

        // An X of -1 skips the marker; otherwise an 8 by 8 square is drawn around the cursor when
        // it is close enough to the first point that a click would close the polygon.
        if (current.X != -1d && Point2D.Distance(current, polygonPoints[0]) < 10d)
        {
            if (xorMode)
                renderContext.EnableXOR(true);
            else
                renderContext.SetColorWireframe(System.Drawing.Color.FromArgb(255, color), false);

            renderContext.DrawLineStrip(new Point3D[]
            {
                new Point3D(current.X - 4d, current.Y - 4d, 0d),
                new Point3D(current.X + 4d, current.Y - 4d, 0d),
                new Point3D(current.X + 4d, current.Y + 4d, 0d),
                new Point3D(current.X - 4d, current.Y + 4d, 0d),
                new Point3D(current.X - 4d, current.Y - 4d, 0d)
            });

            if (xorMode)
                renderContext.EnableXOR(false);
        }
    }

    private void DrawPolygon(RenderContextBase renderContext, bool xorMode, System.Drawing.Color color, Point2D current, Viewport viewport)
    {
        int[] viewFrame = viewport.GetViewFrame();

        // The outline and rubber line are drawn either in XOR mode or in the given color at full
        // opacity; the fill below uses the color with its own alpha.
        if (xorMode)
            renderContext.EnableXOR(true);
        else
            renderContext.SetColorWireframe(System.Drawing.Color.FromArgb(255, color), false);

        renderContext.DrawLineStrip(polygonPoints.ToArray());

        if (current.X != -1d)
            renderContext.DrawLine(polygonPoints[polygonPoints.Count - 1], current);

        if (xorMode)
            renderContext.EnableXOR(false);

        renderContext.SetColorWireframe(color, false);

        if (polygonPoints.Count > 1)
        {
            // Depth-stencil, blend and shader states are pushed here and popped in reverse order,
            // so the fill's settings do not carry into later drawing.
            renderContext.PushDepthStencilState();
            renderContext.PushBlendState();
            renderContext.PushShader();

            renderContext.SetShader(FillShader, null, false);
            FillStencil(renderContext, current);

            renderContext.SetState(StencilQuadState);
            renderContext.SetState(QuadBlendState);
            // The quad covers the whole view frame, and its output depends on the stencil values
            // FillStencil has just written.
            renderContext.DrawQuad(new System.Drawing.RectangleF(0f, 0f, viewFrame[2], viewFrame[3]));

            renderContext.PopShader();
            renderContext.PopBlendState();
            renderContext.PopDepthStencilState();
        }
    }

    private void FillStencil(RenderContextBase renderContext, Point2D current)
    {
        if (!renderContext.HasStencil())
            return;

        // With color writes off and the stencil cleared to 0, the triangles change only stencil
        // values, not the image.
        renderContext.SetColorMask(NoColorWrite);
        renderContext.ClearDepthStencil(false, true, 0);
        renderContext.SetState(StencilFillState);

        renderContext.PushRasterizerState();
        renderContext.SetState(FillRasterizerState);

        // Draws the fan triangles, plus one more (first, last, cursor) when a cursor is given: 4
        // points with 2 fan triangles give 6 + 3 = 9 vertices. DrawMaskOverlay passes null, so
        // only the fan is drawn.
        int count = triangleIndices.Count;
        if (polygonPoints.Count > 1 && current != null)
            count += 3;

        Point2D[] triangles = new Point2D[count];

        int index = 0;
        for (; index < triangleIndices.Count; index += 3)
        {
            triangles[index] = polygonPoints[triangleIndices[index]];
            triangles[index + 1] = polygonPoints[triangleIndices[index + 1]];
            triangles[index + 2] = polygonPoints[triangleIndices[index + 2]];
        }

        if (polygonPoints.Count > 1 && current != null)
        {
            triangles[index++] = polygonPoints[0];
            triangles[index++] = polygonPoints[polygonPoints.Count - 1];
            triangles[index++] = current;
        }

        renderContext.DrawTriangles2D(triangles);
        renderContext.PopRasterizerState();

        renderContext.SetState(StencilOutlineState);
        renderContext.DrawLineStrip(polygonPoints.ToArray());

        // Color writes and the blend state are set back before returning, because DrawPolygon
        // draws its visible quad next.
        renderContext.SetColorMask(AllColorWrite);
        renderContext.SetState(DefaultBlendState);
    }

    public void DrawMaskOverlay(RenderContextBase renderContext, System.Drawing.Size size, bool inside)
    {
        if (!renderContext.HasStencil())
            return;

        // Clip planes are turned off and an orthographic projection sized to the window is set, so
        // the stencil is filled in flat window-sized coordinates.
        renderContext.DisableClipPlanes();
        renderContext.PushMatrices();
        renderContext.SetMatrices(CameraBase.myOrtho(renderContext, 0d, size.Width, 0d, size.Height - 1, -1d, 1d), null);

        FillStencil(renderContext, null);

        renderContext.PopMatrices();
        // The inside or outside mask state stays in effect for whatever is drawn next, until
        // ResetStencilState sets the default state.
        renderContext.SetState(inside ? MaskInsideState : MaskOutsideState);
    }

    public void ResetStencilState(RenderContextBase renderContext)
    {
        renderContext.SetState(DefaultStencilState);
    }
}
