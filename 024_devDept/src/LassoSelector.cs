/*
 * Collects a lasso polygon from mouse clicks in viewport coordinates, selects entities with it,
 * and draws it as an outline with a translucent fill. AddPoint appends left-click points and grows
 * a triangle fan anchored at the first point. A click within 10 units of the first point closes
 * the loop and returns true, while a right click or a switch of viewport resets everything.
 * SelectEntities turns a closed polygon into either a visible-only rectangle pick or a crossing or
 * enclosed polygon pick, and FinishSelection applies it and then resets. The drawing methods read
 * Points and Triangles and fill the shape through the stencil buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

internal sealed class LassoSelector
{
    /// <summary>
    /// Index of the viewport that received the first point; later clicks in another viewport reset
    /// the lasso, and the cursor preview is hidden there.
    /// </summary>
    private int activeViewportIndex;

    /// <summary>
    /// Lasso vertices in viewport pixels; once closed, the last entry repeats the first.
    /// </summary>
    internal List<Point2D> Points = new List<Point2D>();
    /// <summary>
    /// Flat index triples into Points forming a fan around Points[0], three entries per triangle;
    /// every index stays below Points.Count.
    /// </summary>
    internal List<int> Triangles = new List<int>();

    public LassoSelector() { }

    /// <summary>
    /// Both lists are cleared together, since Triangles indexes into Points and would otherwise
    /// refer past its end.
    /// </summary>
    public void Reset()
    {
        Points.Clear();
        Triangles.Clear();
    }

    /// <summary>
    /// Returns true only when this click closes the lasso; every other path, including a reset,
    /// returns false.
    /// </summary>
    public bool AddPoint(MouseEventArgs e, Workspace workspace, Viewport viewport)
    {
        var clientPoint = viewport.ScreenToViewport(e.Location);
        var p = new Point2D(clientPoint.X, clientPoint.Y);

        // A right click discards the lasso under construction.
        if (e.Button == MouseButtons.Right)
        {
            Reset();
        }
        else if (e.Button == MouseButtons.Left)
        {
            // All points must belong to the same viewport.
            if (Points.Count == 0)
                activeViewportIndex = workspace.GetActiveViewportIndex();

            if (Points.Count > 0)
            {
                // A click in a different viewport abandons the lasso, because the points already
                // taken belong to the other viewport's pixel frame.
                if (workspace.GetActiveViewportIndex() != activeViewportIndex)
                {
                    Reset();
                    return false;
                }
                else
                {
                    // Closing: a click less than 10 units from the first point appends that first
                    // point again instead of p, and no triangle is added because the fan over the
                    // earlier points already covers the shape.
                    if (Point2D.Distance(p, Points[0]) < 10)
                    {
                        Points.Add(Points[0]);
                        return true;
                    }
                }
            }

            // Fan triangle (0, last, new), where Count is the index p is about to get: with points
            // 0 and 1 present, the third point records 0, 1, 2 and a fourth then records 0, 2, 3.
            if (Points.Count >= 2)
            {
                Triangles.Add(0);
                Triangles.Add(Points.Count - 1);
                Triangles.Add(Points.Count);
            }

            Points.Add(p);
        }
        return false;
    }

    /// <summary>
    /// Applies the selection with the workspace's own action mode, then clears the lasso; points is
    /// used as given and need not match Points.
    /// </summary>
    public void FinishSelection(Workspace workspace, IList<Point2D> points, bool append, SelectionChangedEventArgs e)
    {
        SelectEntities(workspace, points, append, e, true, false, false, out _, actionType.None);
        Reset();
    }

    public bool HasPoints()
    {
        return Points.Count > 0;
    }

    /// <summary>
    /// Returns the picked items only when applySelection is false; when it is true the selection is
    /// applied to the workspace and null comes back. items is set only by the polygon modes.
    /// </summary>
    internal SelectedItem[] SelectEntities(
        Workspace workspace, IList<Point2D> pc,
        bool append, SelectionChangedEventArgs e,
        bool applySelection, bool optionA, bool optionB, out int[] items,
        actionType forcedAction
        )
    {

        items = null;

        if (applySelection == false)
        {
            // When the selection is not applied, the polygon must be closed and consist of at least 3 points.
            if (pc.Count < 3 || pc[0] != pc.Last())
            {
                throw new devDept.Eyeshot.EyeshotException(StringTable.lha(873816710));
            }
        }

        // Nothing to select for an empty workspace or a degenerate polygon.
        if (workspace.Entities.Count == 0 || pc.Count <= 3 || Math.Abs(Utility.PolygonArea(pc)) < 1e-6)
        {
            // No selected items
            if (applySelection == false)
            {
                // A closed triangle arrives as four entries (A, B, C, A), so three entries such as
                // A, B, A enclose no area and end up here, as does zero area from collinear
                // points.
                return new SelectedItem[0];
            }
            else
            {
                return null;
            }
        }

        // Bounds start inverted so the first polygon point replaces both; afterwards min and max
        // enclose the polygon in viewport pixels.
        Point2D min = Point2D.MaxValue;
        Point2D max = Point2D.MinValue;
        Utility.UpdateMinMax((Transformation)null, pc, pc.Count, min, max);

        var activeViewport = workspace.GetActiveViewport();

        // Polygon height in pixels, truncated; the visible-only rectangle uses it without
        // conversion.
        var height = (int)(max.Y - min.Y);

        SelectedItem[] selectedItems;

        double[] mvp = null;
        int[] viewport = null;
        List<Segment2D> pSegments = null;


        // forcedAction overrides the workspace's mode unless it is None.
        actionType action = forcedAction != actionType.None ? forcedAction : workspace.ActionMode;

        // Edge segments, the camera matrix and the viewport frame are needed only by the polygon
        // modes, since the visible-only mode works from a screen rectangle. A closed polygon of n
        // entries yields n-1 segments, the last one returning to the start.
        if (action != actionType.SelectVisibleByPolygon)
        {
            pSegments = new List<Segment2D>();

            for (int i = 0; i < pc.Count - 1; i++)
            {
                pSegments.Add(new Segment2D(pc[i], pc[i + 1]));
            }

            mvp = activeViewport.Camera.GetModelViewProjectionMatrix(false);
            viewport = new int[] { 0, 0, activeViewport.Size.Width, activeViewport.Size.Height };
        }

        // Freeze Points if empty, copying pc.
        if (action != actionType.SelectByPolygon && Points.Count == 0)
        {
            // Copying keeps Reset and later clicks from altering the caller's list; the fan over i
            // = 2..Count-1 matches what AddPoint builds, e.g. four entries give triangles (0,1,2)
            // and (0,2,3).
            Points = new List<Point2D>(pc);

            if (Points.Count >= 2)
            {
                for (int i = 2; i < Points.Count; i++)
                {
                    Triangles.Add(0);
                    Triangles.Add(i - 1);
                    Triangles.Add(i);
                }
            }
        }

        switch (action)
        {
            case actionType.SelectVisibleByPolygon:
                // The box corners are passed as (min X, max Y) and (max X, min Y) through ViewportToScreen
                // before the rectangle is built.
                Point corner1 = activeViewport.ViewportToScreen(new Point((int)min.X, (int)max.Y));
                Point corner2 = activeViewport.ViewportToScreen(new Point((int)max.X, (int)min.Y));
                // Width comes from the converted corners, while height is the polygon's
                // unconverted pixel height; with min (10,20) and max (110,70) the rectangle is 50
                // high.
                Rectangle rect = new Rectangle(corner1.X, corner1.Y, corner2.X - corner1.X, height);

                if (applySelection)
                {
                    workspace.ProcessSelectionVisibleOnly(rect, false, append, e, true, false);
                }
                else
                {
                    return workspace.GeItemsUnderMouseCursor(workspace.GetActiveViewport(), rect, workspace.GetActiveEntities(), workspace.ToSelectionScope(workspace.GetSelectionFilter()), optionA, optionB, workspace.GetAssemblySelectionType() == Workspace.assemblySelectionType.Leaf);
                }
                break;

            case actionType.SelectByPolygon:
            case actionType.SelectByPolygonEnclosed:
                // SelectByPolygon counts an entity that crosses the polygon;
                // SelectByPolygonEnclosed requires all of its vertices inside.
                IsInScreenDelegate isInScreen = action == actionType.SelectByPolygon
                    ? (ent, p) => ent.IsCrossingScreenPolygon((ScreenPolygonParams)p)
                    : (IsInScreenDelegate)((ent, p) => ent.AllVerticesInScreenPolygon((ScreenPolygonParams)p));

                // selectedItems feeds the apply or return step below, and the item indices go to
                // the out parameter.
                items = workspace.CollectPolygonSelection(pc, pSegments, viewport, mvp, min, max, workspace.GetSelectionSourceEntities(), optionA, optionB, workspace.ComputeFullTransformation(), out selectedItems, isInScreen, workspace.BlockReferenceStack);

                if (applySelection)
                {
                    workspace.ApplySelectionItems(append, selectedItems, e, false);
                }
                else
                {
                    return selectedItems;
                }
                break;
        }

        // Reached after a selection was applied, or for an action mode that neither case handles.
        return null;
    }

    internal void DrawCursor(RenderContextBase renderContext, Viewport viewport, Point mouseLocation, Workspace workspace, bool draft, Color color, bool stippling)
    {
        // Nothing to draw before the first point, or while a viewport other than the lasso's own
        // is active.
        if (!HasPoints() || workspace.GetActiveViewportIndex() != activeViewportIndex)
        {
            return;
        }

        Point point = viewport.ScreenToViewport(mouseLocation);
        Point2D point2D = new Point2D(point.X, point.Y);

        if (stippling)
        {
            renderContext.SetLineStipple(1, 0x0F0F, viewport.Camera);
            renderContext.EnableLineStipple(true);
        }

        DrawPolygon(renderContext, draft, color, point2D, workspace.GetActiveViewport());

        if (stippling)
        {
            renderContext.EnableLineStipple(false);
        }

        // Near the first point, an 8-pixel square around the cursor shows that a click here would
        // close the lasso, using the same 10-unit threshold as AddPoint; an X of -1 skips it.
        if (point2D.X != -1.0 && Point2D.Distance(point2D, Points[0]) < 10.0)
        {
            // Draft mode draws with XOR; otherwise the colour is drawn fully opaque.
            if (draft)
            {
                renderContext.EnableXOR(true);
            }
            else
            {
                renderContext.SetColorWireframe(Color.FromArgb(byte.MaxValue, color), false);
            }

            renderContext.DrawLineStrip(new Point3D[]
            {
                new Point3D(point2D.X - 4.0, point2D.Y - 4.0, 0.0),
                new Point3D(point2D.X + 4.0, point2D.Y - 4.0, 0.0),
                new Point3D(point2D.X + 4.0, point2D.Y + 4.0, 0.0),
                new Point3D(point2D.X - 4.0, point2D.Y + 4.0, 0.0),
                new Point3D(point2D.X - 4.0, point2D.Y - 4.0, 0.0)
            });

            if (draft)
            {
                renderContext.EnableXOR(false);
            }
        }
    }

    /// <summary>
    /// Draws the outline, a rubber-band line from the last point to the mouse, and then the
    /// translucent fill.
    /// </summary>
    private void DrawPolygon(RenderContextBase renderContext, bool draft, Color color, Point2D mousePosition, Viewport viewport)
    {
        int[] viewFrame = viewport.GetViewFrame();

        if (draft)
        {
            renderContext.EnableXOR(true);
        }
        else
        {
            renderContext.SetColorWireframe(Color.FromArgb(byte.MaxValue, color), false);
        }

        renderContext.DrawLineStrip(Points.ToArray());

        if (mousePosition.X != -1.0)
        {
            renderContext.DrawLine(Points[Points.Count - 1], mousePosition);
        }

        if (draft)
        {
            renderContext.EnableXOR(false);
        }

        // The fill uses the colour with its own alpha, unlike the opaque outline.
        renderContext.SetColorWireframe(color, false);

        // Highlights actual selection (fills polygon)
        if (Points.Count > 1)
        {
            // State is pushed here and popped in reverse order below, so the fill leaves depth,
            // blend and shader settings as it found them.
            renderContext.PushDepthStencilState();
            renderContext.PushBlendState();
            renderContext.PushShader();

            renderContext.SetShader(shaderType.NoLights, null, false);

            WriteStencil(renderContext, mousePosition);

            // After WriteStencil, the full-viewport quad shows only where this stencil state
            // passes, which limits the fill to the lasso.
            renderContext.SetState(depthStencilStateType.StencilOddCnd, false);

            renderContext.SetState(blendStateType.AlphaBlendKeepStencil, false);

            renderContext.DrawQuad(new RectangleF(0, 0, viewFrame[2], viewFrame[3]));

            renderContext.PopShader();
            renderContext.PopBlendState();
            renderContext.PopDepthStencilState();
        }
    }


    /// <summary>
    /// Marks the inside of the lasso in the stencil by drawing the fan triangles with colour writes
    /// off: each triangle toggles the stencil, so for a concave or self-crossing outline the pixels
    /// covered an odd number of times are inside, the usual even-odd fill.
    /// </summary>
    private void WriteStencil(RenderContextBase renderContext, Point2D mousePosition)
    {
        // stencil is required!
        if (!renderContext.HasStencil())
        {
            return;
        }

        renderContext.SetColorMask(colorMaskFlags.None);

        // The stencil is cleared to 0 first so the toggles start from a known state.
        renderContext.ClearDepthStencil(false, true, 0);
        renderContext.SetState(depthStencilStateType.StencilAlwaysToggleCnd, false);

        renderContext.PushRasterizerState();
        // Culling is off because fan triangles of a concave outline wind both ways, and each of
        // them must toggle.
        renderContext.SetState(rasterizerStateType.NoBackfaceCull, false);

        int c = Triangles.Count;
        // mousePosition is null when called from DrawMaskOverlay, so the preview triangle is left
        // out there.
        if (Points.Count > 1 && mousePosition != null)
        {
            c += 3; // temp triangle
        }
        Point2D[] vertices = new Point2D[c];
        int i = 0;
        // Triangles always grows by full triples, so three vertices are copied per step and the
        // loop stops exactly at Triangles.Count.
        while (i < Triangles.Count)
        {
            vertices[i] = Points[Triangles[i]];
            vertices[i + 1] = Points[Triangles[i + 1]];
            vertices[i + 2] = Points[Triangles[i + 2]];
            i += 3;
        }

        // Adds a temporary triangle that connects the first point of the polyline with the last from the client
        if (Points.Count > 1 && mousePosition != null)
        {
            vertices[i++] = Points[0];
            vertices[i++] = Points[Points.Count - 1];
            vertices[i++] = mousePosition;
        }

        renderContext.DrawTriangles2D(vertices);

        renderContext.PopRasterizerState();

        renderContext.SetState(depthStencilStateType.StencilIsTwoCnd, false);

        renderContext.DrawLineStrip(Points.ToArray());

        renderContext.SetColorMask(colorMaskFlags.All);

        renderContext.SetState(blendStateType.NoBlendColor, false);
    }

    /// <summary>
    /// Writes the finished lasso into the stencil and leaves the stencil test on, so later drawing
    /// is masked to the lasso until DisableStencilTest is called.
    /// </summary>
    public void DrawMaskOverlay(RenderContextBase renderContext, Size clientWindowSize, bool polygonOutline)
    {
        // stencil is required!
        if (!renderContext.HasStencil())
        {
            return;
        }

        renderContext.DisableClipPlanes();

        renderContext.PushMatrices();
        // A pixel-aligned orthographic projection over the client window places Points, which are
        // in viewport pixels, where they were clicked.
        renderContext.SetMatrices(Camera.myOrtho(renderContext, 0, clientWindowSize.Width, 0, clientWindowSize.Height - 1, -1, 1), null);

        WriteStencil(renderContext, null);

        renderContext.PopMatrices();

        renderContext.SetState(polygonOutline ? depthStencilStateType.StencilToggleCndMaskOutline : depthStencilStateType.StencilToggleCndMask, false);
    }


    /// <summary>
    /// Writes the lasso into the stencil of the viewport's control for the selection pass that
    /// draws <paramref name="data"/>, so only what the lasso encloses is drawn after it; with
    /// <paramref name="disableStencilTest"/> the stencil test is turned off again at once.
    /// </summary>
    internal void DrawLasso(devDept.Eyeshot.Environment.DrawSceneParams data, bool polygonOutline, bool disableStencilTest)
    {
        Viewport viewport = data.Viewport;
        // The parent environment's client size is preferred; a viewport without a parent falls
        // back to its own size.
        Size clientSize = viewport.ParentEnvironment != null ? viewport.ParentEnvironment.ClientSize : viewport.Size;

        DrawMaskOverlay(data.RenderContext, clientSize, polygonOutline);

        if (disableStencilTest)
            DisableStencilTest(data.RenderContext);
    }

    /// <summary>
    /// Turns stencil testing off again, ending the mask that DrawMaskOverlay left active.
    /// </summary>
    public void DisableStencilTest(RenderContextBase renderContext)
    {
        renderContext.SetState(depthStencilStateType.WithoutStencilWriteDepthTest, false);
    }
}
