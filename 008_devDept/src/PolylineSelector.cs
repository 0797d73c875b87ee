using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

/// <summary>
/// Collects a free polygon clicked in one viewport, keeps a triangle fan over its points for the
/// translucent fill, and turns the closed polygon into a selection.
/// </summary>
internal sealed class PolylineSelector
{
    private int viewportIndex;

    /// <summary>
    /// Points are in viewport coordinates. TriangleIndices holds triples into Points that form a
    /// fan from point 0.
    /// </summary>
    internal List<Point2D> Points = new List<Point2D>();
    internal List<int> TriangleIndices = new List<int>();

    public PolylineSelector()
    {
    }

    public void Reset()
    {
        Points.Clear();
        TriangleIndices.Clear();
    }

    /// <summary>
    /// Returns true only when a left click closes the polygon; every other click returns false,
    /// including one that resets.
    /// </summary>
    public bool HandleMouse(MouseEventArgs e, Workspace workspace, Viewport viewport)
    {
        Point location = viewport.ToViewportPoint(e.Location);
        Point2D point = new Point2D(location.X, location.Y);
        // A right click drops the whole polygon drawn so far.
        if (e.Button == MouseButtons.Right)
        {
            Reset();
        }
        else
        {
            if (e.Button != MouseButtons.Left)
            {
                return false;
            }
            // The first point ties the polygon to the viewport that is active at that moment.
            if (Points.Count == 0)
            {
                viewportIndex = workspace.GetActiveViewportIndex();
            }
            if (Points.Count > 0)
            {
                // Moving to another viewport in the middle of a polygon throws it away, because
                // its points belong to the first viewport's coordinates.
                if (workspace.GetActiveViewportIndex() != viewportIndex)
                {
                    Reset();
                    return false;
                }
                // A click within 10 pixels of the first point closes the polygon by repeating that
                // point, so a closed polygon ends with its start point.
                if (Point2D.Distance(point, Points[0]) < 10d)
                {
                    Points.Add(Points[0]);
                    return true;
                }
            }
            // Each new point past the second adds the fan triangle (0, last, new). For example,
            // adding the fourth point, index 3, adds (0, 2, 3).
            if (Points.Count >= 2)
            {
                TriangleIndices.Add(0);
                TriangleIndices.Add(Points.Count - 1);
                TriangleIndices.Add(Points.Count);
            }
            Points.Add(point);
        }
        return false;
    }

    public void EndSelectionByIndices(Workspace workspace, IList<Point2D> polygon, bool invert, out int[] selectedIndices, List<int> previousIndices)
    {
        // The previous selection is wrapped as the baseline, so the indices that come back reflect
        // the change from it.
        SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.ConvertIndicesToItems(previousIndices, workspace.GetSelectionEntities()));
        EndSelection(workspace, polygon, invert, args);
        workspace.GetSelectionIndices(args, out selectedIndices, previousIndices);
    }

    public void EndSelection(Workspace workspace, IList<Point2D> polygon, bool invert, SelectionChangedEventArgs args)
    {
        ApplySelection(workspace, polygon, invert, args, actionType.None);
        // Resets after applying, so the next click starts a new polygon.
        Reset();
    }

    public bool HasPoints()
    {
        return Points.Count > 0;
    }

    internal void ApplySelection(Workspace workspace, IList<Point2D> polygon, bool invert, SelectionChangedEventArgs args, actionType action)
    {
        // Does nothing for an empty scene, a polygon of three or fewer points, or one with
        // near-zero area. A closed triangle has four points because the first is repeated, so
        // three points cannot enclose anything.
        if (workspace.Entities.Count == 0 || polygon.Count <= 3 || Math.Abs(devDept.Geometry.Utility.PolygonArea(polygon)) < devDept.Geometry.Utility.TOL6)
        {
            return;
        }
        Point2D min = Point2D.MaxValue;
        Point2D max = Point2D.MinValue;
        devDept.Geometry.Utility.UpdateMinMax(null, polygon, polygon.Count, min, max);
        Viewport viewport = workspace.GetActiveViewport();
        // Pixel height of the polygon's bounding box, reused as the height of the screen rectangle
        // in the visible-only mode.
        int height = (int)(max.Y - min.Y);
        int[] viewFrame = null;
        List<Segment2D> segments = null;
        double[] modelViewProjection = null;
        // An explicit action overrides the workspace's current mode; None falls back to it.
        actionType mode = action == actionType.None ? workspace.ActionMode : action;
        if (mode != actionType.SelectVisibleByPolygon)
        {
            segments = new List<Segment2D>();
            // Builds polygon edges from consecutive points. The last segment returns to the start
            // only because a closed polygon repeats its first point.
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                segments.Add(new Segment2D(polygon[i], polygon[i + 1]));
            }
            modelViewProjection = viewport.Camera.GetModelViewProjectionMatrix(false);
            viewFrame = new int[] { 0, 0, viewport.Size.Width, viewport.Size.Height };
        }
        // When the polygon is passed in rather than clicked, its points and fan are rebuilt here
        // so the fill can still be drawn for the modes that use it.
        if (mode != actionType.SelectByPolygon && Points.Count == 0)
        {
            Points = new List<Point2D>(polygon);
            if (Points.Count >= 2)
            {
                // The same fan as HandleMouse builds: for 5 points it adds (0,1,2), (0,2,3),
                // (0,3,4).
                for (int k = 2; k < Points.Count; k++)
                {
                    TriangleIndices.Add(0);
                    TriangleIndices.Add(k - 1);
                    TriangleIndices.Add(k);
                }
            }
        }
        switch (mode)
        {
            case actionType.SelectVisibleByPolygon:
                // The Y values are swapped on purpose: max Y in viewport space maps to the top
                // edge on screen, because the viewport Y axis runs the other way.
                Point topLeft = viewport.ToScreenPoint(new Point((int)min.X, (int)max.Y));
                Point bottomRight = viewport.ToScreenPoint(new Point((int)max.X, (int)min.Y));
                Rectangle bounds = new Rectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, height);
                workspace.ProcessSelectionVisibleOnly(bounds, false, invert, args, true, false);
                break;

            case actionType.SelectByPolygon:
                {
                    int[] indices = workspace.GetCrossingScreenPolygonIndices(polygon, segments, viewFrame, modelViewProjection, min, max, false, out var crossingItems);
                    // For leaf assembly selection the items come straight from the hit test;
                    // otherwise the indices are mapped back through the selection parents.
                    IList<SelectedItem> items = workspace.GetAssemblySelection() == Workspace.assemblySelectionType.Leaf ? crossingItems : SelectedItem.ConvertIndicesToItems(indices, workspace.SelectionParents, workspace.GetSelectionEntities());
                    workspace.ApplySelectionItems(invert, items, args, false);
                    break;
                }
            case actionType.SelectByPolygonEnclosed:
                {
                    int[] indices = workspace.GetEnclosedScreenPolygonIndices(polygon, segments, viewFrame, modelViewProjection, min, max, false, out var enclosedItems);
                    IList<SelectedItem> items = workspace.GetAssemblySelection() == Workspace.assemblySelectionType.Leaf ? enclosedItems : SelectedItem.ConvertIndicesToItems(indices, workspace.SelectionParents, workspace.GetSelectionEntities());
                    workspace.ApplySelectionItems(invert, items, args, false);
                    break;
                }
        }
    }

    internal void DrawPreview(RenderContextBase renderContext, Viewport viewport, Point mousePosition, Workspace workspace, bool xor, Color color, bool dashed)
    {
        // Draws nothing until a point exists, or while a different viewport is active from the one
        // the polygon began in.
        if (!HasPoints() || workspace.GetActiveViewportIndex() != viewportIndex)
        {
            return;
        }
        Point location = viewport.ToViewportPoint(mousePosition);
        Point2D cursor = new Point2D(location.X, location.Y);
        if (dashed)
        {
            // 0xF0F is a 16-bit stipple pattern that gives a dashed look; stippling is turned off
            // again right after the outline.
            renderContext.SetLineStipple(1, 0xF0F, viewport.Camera);
            renderContext.EnableLineStipple(true);
        }
        DrawOutline(renderContext, xor, color, cursor, workspace.GetActiveViewport());
        if (dashed)
        {
            renderContext.EnableLineStipple(false);
        }
        // An X of -1 marks a cursor outside the viewport. Within 10 pixels of the start point, an
        // 8-pixel square is drawn to show that a click here will close the polygon.
        if (!(cursor.X == -1.0) && Point2D.Distance(cursor, Points[0]) < 10.0)
        {
            if (xor)
            {
                renderContext.EnableXOR(true);
            }
            else
            {
                renderContext.SetColorWireframe(Color.FromArgb(255, color), false);
            }
            renderContext.DrawLineStrip(new Point3D[] { new Point3D(cursor.X - 4.0, cursor.Y - 4.0, 0.0), new Point3D(cursor.X + 4.0, cursor.Y - 4.0, 0.0), new Point3D(cursor.X + 4.0, cursor.Y + 4.0, 0.0), new Point3D(cursor.X - 4.0, cursor.Y + 4.0, 0.0), new Point3D(cursor.X - 4.0, cursor.Y - 4.0, 0.0) });
            if (xor)
            {
                renderContext.EnableXOR(false);
            }
        }
    }

    private void DrawOutline(RenderContextBase renderContext, bool xor, Color color, Point2D cursor, Viewport viewport)
    {
        int[] viewFrame = viewport.GetViewFrame();
        if (xor)
        {
            renderContext.EnableXOR(true);
        }
        else
        {
            renderContext.SetColorWireframe(Color.FromArgb(255, color), false);
        }
        renderContext.DrawLineStrip(Points.ToArray());
        // A rubber-band line from the last point to the cursor, skipped when the cursor is
        // outside.
        if (cursor.X != -1.0)
        {
            renderContext.DrawLine(Points[Points.Count - 1], cursor);
        }
        if (xor)
        {
            renderContext.EnableXOR(false);
        }
        // Sets the translucent fill color; unlike the outline, its alpha is kept.
        renderContext.SetColorWireframe(color, false);
        if (Points.Count > 1)
        {
            // The states pushed here are popped in reverse order below, so the render context
            // returns to the state it had before the preview.
            renderContext.PushDepthStencilState();
            renderContext.PushBlendState();
            renderContext.PushShader();
            renderContext.SetShader(shaderType.NoLights, null, false);
            WriteStencilMask(renderContext, cursor);
            // Fills only the pixels whose stencil is not zero, which are the pixels inside the
            // polygon, by drawing one full-viewport quad.
            renderContext.SetState(depthStencilStateType.NoDepthTestStencilNotEqual);
            renderContext.SetState(blendStateType.AlphaBlend);
            renderContext.DrawQuad(new RectangleF(0, 0, viewFrame[2], viewFrame[3]));
            renderContext.PopShader();
            renderContext.PopBlendState();
            renderContext.PopDepthStencilState();
        }
    }

    /// <summary>
    /// Writes the polygon's inside into the stencil buffer without touching color. Every pixel
    /// covered by the fan is toggled once per triangle, so for a concave shape the overlapping
    /// triangles leave an odd, non-zero count inside and an even, zero count outside, and the
    /// outline is then decremented. Without stencil support nothing is masked.
    /// </summary>
    private void WriteStencilMask(RenderContextBase renderContext, Point2D cursor)
    {
        if (!renderContext.HasStencil())
        {
            return;
        }
        renderContext.SetColorMask(colorMaskFlags.None);
        // Clears the stencil to 0 so each frame's count starts fresh.
        renderContext.ClearDepthStencil(false, true, 0);
        renderContext.SetState(depthStencilStateType.StencilAlwaysToggleCnd);
        renderContext.PushRasterizerState();
        // Triangles are drawn double-sided because a fan over a concave polygon has both windings;
        // culling would drop half of them.
        renderContext.SetState(rasterizerStateType.DoubleSided, false);
        int count = TriangleIndices.Count;
        // Adds a closing triangle (0, last, cursor) so the fill follows the rubber band.
        // ApplyStencilMask passes a null cursor to leave it out.
        if (Points.Count > 1 && cursor != null)
        {
            count += 3;
        }
        Point2D[] triangles = new Point2D[count];
        int index = 0;
        while (index < TriangleIndices.Count)
        {
            triangles[index] = Points[TriangleIndices[index]];
            triangles[index + 1] = Points[TriangleIndices[index + 1]];
            triangles[index + 2] = Points[TriangleIndices[index + 2]];
            index += 3;
        }
        if (Points.Count > 1 && cursor != null)
        {
            triangles[index++] = Points[0];
            triangles[index++] = Points[Points.Count - 1];
            triangles[index++] = cursor;
        }
        renderContext.DrawTriangles2D(triangles);
        renderContext.PopRasterizerState();
        renderContext.SetState(depthStencilStateType.AlwaysStencilDecrement);
        renderContext.DrawLineStrip(Points.ToArray());
        renderContext.SetColorMask(colorMaskFlags.All);
        renderContext.SetState(blendStateType.Opaque);
    }

    public void ApplyStencilMask(RenderContextBase renderContext, Size size, bool outside)
    {
        if (!renderContext.HasStencil())
        {
            return;
        }
        renderContext.DisableClipPlanes();
        renderContext.PushMatrices();
        // Sets a pixel orthographic projection so the 2D viewport points land in the right place
        // on the stencil.
        renderContext.SetMatrices(Camera.myOrtho(renderContext, 0.0, size.Width, 0.0, size.Height - 1, -1.0, 1.0), null);
        WriteStencilMask(renderContext, null);
        renderContext.PopMatrices();
        // Later drawing then passes only inside the polygon, or only outside it when outside is
        // true.
        renderContext.SetState(outside ? depthStencilStateType.StencilTestNotEqual : depthStencilStateType.StencilTestEqual);
    }

    /// <summary>
    /// Returns to the default depth-stencil state that ApplyStencilMask changed.
    /// </summary>
    public void ResetStencil(RenderContextBase renderContext)
    {
        renderContext.SetState(depthStencilStateType.Default);
    }
}
