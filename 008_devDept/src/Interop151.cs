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
/// Managed view of one native record. ReadFrom and WriteTo copy every field one to one with
/// NativeRecordBuffer, so a field added to one struct must be added to the other and to both copy
/// methods.
/// </summary>
internal struct NativeRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeStyle Kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Row;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Column;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Layer;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Style;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Weight;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Alpha;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Red;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Green;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Blue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Group;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Owner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Order;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Visible;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Locked;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Offset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBounds Bounds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Mode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ByteBuffer Matrix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Step;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeRange Range;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeVector Vector;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeShape Shape;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Capacity;

    /// <summary>
    /// Frees only the string written by WriteTo; the other fields are plain values and need no
    /// release.
    /// </summary>
    internal void ReleaseNative(ref NativeRecordBuffer buffer)
    {
        buffer.FreeNativeString();
    }

    internal void ReadFrom(ref NativeRecordBuffer buffer)
    {
        Id = buffer.Id;
        // A zero pointer reads back as a null Name, so null survives a round trip through the
        // buffer.
        Name = buffer.Name == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(buffer.Name);
        Kind = buffer.Kind;
        Flags = buffer.Flags;
        Left = buffer.Left;
        Top = buffer.Top;
        Right = buffer.Right;
        Bottom = buffer.Bottom;
        Row = buffer.Row;
        Column = buffer.Column;
        Depth = buffer.Depth;
        Layer = buffer.Layer;
        Style = buffer.Style;
        Weight = buffer.Weight;
        Alpha = buffer.Alpha;
        Red = buffer.Red;
        Green = buffer.Green;
        Blue = buffer.Blue;
        Group = buffer.Group;
        Owner = buffer.Owner;
        Order = buffer.Order;
        Visible = buffer.Visible;
        Locked = buffer.Locked;
        Scale = buffer.Scale;
        Offset = buffer.Offset;
        Tag = buffer.Tag;
        Bounds = buffer.Bounds;
        Mode = buffer.Mode;
        Matrix = buffer.Matrix;
        Start = buffer.Start;
        Length = buffer.Length;
        Step = buffer.Step;
        Range = buffer.Range;
        Vector = buffer.Vector;
        Shape = buffer.Shape;
        Index = buffer.Index;
        Count = buffer.Count;
        Capacity = buffer.Capacity;
    }

    internal void WriteTo(ref NativeRecordBuffer buffer)
    {
        buffer.Id = Id;
        // Name is copied into unmanaged memory here; the buffer owns it until ReleaseNative frees
        // it, so each WriteTo must be paired with exactly one release or the string leaks.
        buffer.Name = Name == null ? IntPtr.Zero : StringMarshaller.ToHGlobalAnsi(Name);
        buffer.Kind = Kind;
        buffer.Flags = Flags;
        buffer.Left = Left;
        buffer.Top = Top;
        buffer.Right = Right;
        buffer.Bottom = Bottom;
        buffer.Row = Row;
        buffer.Column = Column;
        buffer.Depth = Depth;
        buffer.Layer = Layer;
        buffer.Style = Style;
        buffer.Weight = Weight;
        buffer.Alpha = Alpha;
        buffer.Red = Red;
        buffer.Green = Green;
        buffer.Blue = Blue;
        buffer.Group = Group;
        buffer.Owner = Owner;
        buffer.Order = Order;
        buffer.Visible = Visible;
        buffer.Locked = Locked;
        buffer.Scale = Scale;
        buffer.Offset = Offset;
        buffer.Tag = Tag;
        buffer.Bounds = Bounds;
        buffer.Mode = Mode;
        buffer.Matrix = Matrix;
        buffer.Start = Start;
        buffer.Length = Length;
        buffer.Step = Step;
        buffer.Range = Range;
        buffer.Vector = Vector;
        buffer.Shape = Shape;
        buffer.Index = Index;
        buffer.Count = Count;
        buffer.Capacity = Capacity;
    }

    /// <summary>
    /// Unmanaged mirror of NativeRecord, field for field in the same order, with the name held as a
    /// pointer to an ANSI string instead of a managed string.
    /// </summary>
    internal struct NativeRecordBuffer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeStyle Kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Left;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Top;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Right;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Bottom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Row;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Column;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Depth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Layer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Style;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Weight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Alpha;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Red;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Green;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Blue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Group;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Owner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Order;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Visible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Locked;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Scale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Offset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeBounds Bounds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Mode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ByteBuffer Matrix;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Start;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Step;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeRange Range;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeVector Vector;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeShape Shape;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Index;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Capacity;

        /// <summary>
        /// The pointer is not reset to zero after freeing, so calling this twice on the same buffer
        /// frees the same memory twice.
        /// </summary>
        internal void FreeNativeString()
        {
            if (Name != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Name);
            }
        }
    }
}

[Guid("035f3ab4-482e-4e50-b41f-8a7f8bd8960b")]
internal partial class NativeHandle4 : NativeHandleBase
{
    public NativeHandle4(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// A zero handle gives null rather than a wrapper around nothing, so callers must check the
    /// result for null.
    /// </summary>
    public static explicit operator NativeHandle4(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeHandle4(handle);
        }
        return null;
    }

    public IntPtr GetHandle()
    {
        IntPtr handle;
        GetHandleCore(out handle);
        return handle;
    }

    public int GetIndex()
    {
        int index;
        GetIndexCore(out index);
        return index;
    }

    public void SetIndex(int index)
    {
        SetIndexCore(index);
    }
}


internal sealed class WeightedItem
{
    private readonly PdfRectangle item;
    private readonly double weight;

    internal WeightedItem(PdfRectangle item, double weight)
    {
        this.item = item;
        this.weight = weight;
    }

    public PdfRectangle GetItem()
    {
        return item;
    }

    public double GetWeight()
    {
        return weight;
    }
}

[Guid("D80DD70C-8D2F-4751-94A1-03C79B3556DB")]
internal sealed class NativeSurface3 : SharpDX.ComObject
{
    public NativeSurface3(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeSurface3(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeSurface3(handle);
        }
        return null;
    }
}

/// <summary>
/// Managed counterpart of NativeNameBuffer; a null Name maps to a zero pointer both ways.
/// </summary>
internal struct NativeNameRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;

    internal void Release(ref NativeNameBuffer buffer)
    {
        buffer.FreeText();
    }

    internal void ReadFrom(ref NativeNameBuffer buffer)
    {
        Name = buffer.Text == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(buffer.Text);
        Flags = buffer.Flags;
        Length = buffer.Length;
    }

    internal void WriteTo(ref NativeNameBuffer buffer)
    {
        // Allocates unmanaged memory for the text; Release must run once per WriteTo to free it.
        buffer.Text = Name == null ? IntPtr.Zero : StringMarshaller.ToHGlobalAnsi(Name);
        buffer.Flags = Flags;
        buffer.Length = Length;
    }

    internal struct NativeNameBuffer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Text;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;

        /// <summary>
        /// Frees only a non-zero pointer but leaves it set, so a second call would free it again.
        /// </summary>
        internal void FreeText()
        {
            if (Text != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Text);
            }
        }
    }
}

[Guid("6E8C49FB-A371-4770-B440-29086022B741")]
internal sealed partial class NativeDocument2 : NativeDocumentBase
{
    public NativeDocument2(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// Passes a zero handle to the base, and the session then fills this instance in from the
    /// result.
    /// </summary>
    public NativeDocument2(Session session, ActionResult result) : base(IntPtr.Zero)
    {
        session.CreateResultDocument(result, this);
    }

    public static explicit operator NativeDocument2(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeDocument2(handle);
        }
        return null;
    }

    public ActionResult GetResult()
    {
        ActionResult result;
        GetResultCore(out result);
        return result;
    }
}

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
    /// covered by the fan is incremented once per triangle, so for a concave shape the overlapping
    /// triangles leave a non-zero count inside, and the outline is then decremented. Without
    /// stencil support nothing is masked.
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
        renderContext.SetState(depthStencilStateType.AlwaysStencilIncrement);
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
