using System.Linq;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public partial class ObjectManipulator
    {
        /// <summary>The workspace whose selected entities the handles edit.</summary>
        internal Workspace OwnerWorkspace { get; set; }

        /// <summary>The viewport the handles were last compiled for.</summary>
        internal Viewport ParentViewport { get; set; }

        /// <summary>The environment whose selected entities the handles edit.</summary>
        internal Environment Owner { get; set; }

        /// <summary>
        /// Gets the handles ready to be drawn in <paramref name="owner"/>: they are compiled again
        /// before they are next drawn.
        /// </summary>
        internal void CompileNavigationSymbol(Environment owner, devDept.Graphics.TextureBase texture)
        {
            Owner = owner;
            foreach (Entity ent in Entities)
                ent.RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// Gets the handles ready to be drawn in the workspace <paramref name="owner"/>: they are
        /// compiled again before they are next drawn.
        /// </summary>
        internal void CompileNavigationSymbol(Workspace owner, devDept.Graphics.TextureBase texture)
        {
            OwnerWorkspace = owner;
            foreach (Entity ent in Entities)
                ent.RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// A mouse release ends the drag of a handle; true when one was being dragged.
        /// </summary>
        internal bool OnMouseUp(System.Windows.Forms.MouseEventArgs e, Viewport viewport)
        {
            bool wasDragging = Dragging;
            Dragging = false;
            return wasDragging;
        }

        /// <summary>
        /// Starts editing the entities selected in the owner workspace from the given
        /// transformation and shows the handles.
        /// </summary>
        public void Enable(Transformation initialTransformation)
        {
            Enable(initialTransformation, OwnerWorkspace.Document.Entities.Where(ent => ent.Selected).ToList());
        }

        /// <summary>Puts the handles on the workspace's layer of internal elements.</summary>
        internal void CheckAndFixDefaultLayerName(Workspace owner)
        {
            foreach (Entity ent in Entities)
                ent.LayerName = owner.Document.internalElementsLayerName;
        }

        /// <summary>
        /// The translation handle the mouse took (0, 1, 2 for x, y, z; -1 for none) and the one
        /// under the mouse.
        /// </summary>
        private int draggedAxis = -1;
        private int hoveredAxis = -1;

        /// <summary>
        /// Gets the translation handle of the given axis: its part settings, and its ends in control
        /// pixels, from the manipulator origin to <see cref="Size"/> pixels along the axis.
        /// </summary>
        private bool GetAxisOnScreen(Viewport viewport, int axis, out System.Drawing.PointF start, out System.Drawing.PointF end, out double pixelsPerUnit)
        {
            start = end = System.Drawing.PointF.Empty;
            pixelsPerUnit = 0;

            if (transformation == null)
                return false;

            Point3D origin = transformation * Point3D.Origin;
            Vector3D direction = transformation * (axis == 0 ? Vector3D.AxisX : axis == 1 ? Vector3D.AxisY : Vector3D.AxisZ);
            if (!direction.Normalize())
                return false;

            Point3D a = viewport.WorldToScreen(origin);
            Point3D b = viewport.WorldToScreen(new Point3D(origin.X + direction.X, origin.Y + direction.Y, origin.Z + direction.Z));
            pixelsPerUnit = System.Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            if (pixelsPerUnit == 0)
                return false;

            // Viewport pixels count up from the bottom; control pixels down from the top.
            System.Drawing.Rectangle r = viewport.GetViewportRectangle();
            start = new System.Drawing.PointF((float)(r.Left + a.X), (float)(r.Bottom - a.Y));
            double k = Size / pixelsPerUnit;
            end = new System.Drawing.PointF((float)(r.Left + a.X + (b.X - a.X) * k), (float)(r.Bottom - a.Y - (b.Y - a.Y) * k));
            return true;
        }

        private ObjectManipulatorPartProperties GetTranslatePart(int axis)
        {
            return axis == 0 ? TranslateX : axis == 1 ? TranslateY : TranslateZ;
        }

        /// <summary>
        /// Gets the selectable translation handle within 5 pixels of <paramref name="location"/>, -1 for none.
        /// </summary>
        private int GetAxisAt(Viewport viewport, System.Drawing.Point location)
        {
            if (!Visible)
                return -1;

            for (int axis = 0; axis < 3; axis++)
            {
                ObjectManipulatorPartProperties part = GetTranslatePart(axis);
                if (part != null && (!part.Visible || !part.Selectable))
                    continue;

                if (!GetAxisOnScreen(viewport, axis, out var start, out var end, out _))
                    continue;

                double dx = end.X - start.X, dy = end.Y - start.Y;
                double t = ((location.X - start.X) * dx + (location.Y - start.Y) * dy) / (dx * dx + dy * dy);
                t = System.Math.Max(0, System.Math.Min(1, t));
                double px = start.X + t * dx - location.X, py = start.Y + t * dy - location.Y;

                if (px * px + py * py <= 25)
                    return axis;
            }

            return -1;
        }

        /// <summary>
        /// A left press on a translation handle starts dragging it. Returns whether the press was on a handle.
        /// </summary>
        internal bool OnMouseDown(System.Windows.Forms.MouseEventArgs e, Viewport viewport)
        {
            draggedAxis = e.Button == System.Windows.Forms.MouseButtons.Left ? GetAxisAt(viewport, e.Location) : -1;
            Dragging = draggedAxis >= 0;
            return Dragging;
        }

        /// <summary>
        /// Moves the edited entities along the dragged handle by the part of the mouse movement from
        /// <paramref name="lastLocation"/> that lies along the handle on screen, then makes
        /// <paramref name="location"/> the last one. Returns whether anything moved.
        /// </summary>
        internal bool OnDrag(ref System.Drawing.Point lastLocation, System.Drawing.Point location, Viewport viewport)
        {
            if (!Dragging || draggedAxis < 0 || !GetAxisOnScreen(viewport, draggedAxis, out var start, out var end, out double pixelsPerUnit))
                return false;

            double dx = end.X - start.X, dy = end.Y - start.Y;
            double length = System.Math.Sqrt(dx * dx + dy * dy);
            double along = ((location.X - lastLocation.X) * dx + (location.Y - lastLocation.Y) * dy) / length;
            lastLocation = location;

            if (along == 0)
                return false;

            double distance = along / pixelsPerUnit;
            if (TranslationStep > 0)
                distance = System.Math.Round(distance / TranslationStep) * TranslationStep;

            Vector3D direction = transformation * (draggedAxis == 0 ? Vector3D.AxisX : draggedAxis == 1 ? Vector3D.AxisY : Vector3D.AxisZ);
            direction.Normalize();
            TransformBy(new Translation(direction.X * distance, direction.Y * distance, direction.Z * distance));
            return true;
        }

        /// <summary>
        /// Follows the mouse over the handles; <paramref name="overOtherElement"/> means another
        /// element on top already has the mouse. Returns whether the handle under the mouse changed.
        /// </summary>
        internal bool OnMouseHover(Workspace workspace, Viewport viewport, System.Drawing.Point location, bool overOtherElement)
        {
            int axis = overOtherElement ? -1 : GetAxisAt(viewport, location);
            if (axis == hoveredAxis)
                return false;

            hoveredAxis = axis;
            return true;
        }
    
        /// <summary>
        /// The ends of the translation handles in viewport pixels (y up), made by <see cref="Prepare"/>;
        /// null for a handle not drawn.
        /// </summary>
        private readonly Point3D[][] handlesOnViewport = new Point3D[3][];

        /// <summary>
        /// Where the transformation label goes, in viewport pixels (y up), set by
        /// <see cref="ComputeLabelPosition"/>.
        /// </summary>
        private System.Drawing.PointF labelPosition;

        /// <summary>
        /// Projects the visible translation handles on the viewport of <paramref name="data"/>;
        /// while dragging with <see cref="ShowDraggedItemOnly"/> only the dragged one.
        /// </summary>
        internal void Prepare(Workspace.DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;
            System.Drawing.Rectangle r = viewport.GetViewportRectangle();

            for (int axis = 0; axis < 3; axis++)
            {
                handlesOnViewport[axis] = null;

                ObjectManipulatorPartProperties part = GetTranslatePart(axis);
                if (part != null && !part.Visible || Dragging && ShowDraggedItemOnly && axis != draggedAxis)
                    continue;

                if (!GetAxisOnScreen(viewport, axis, out var start, out var end, out _))
                    continue;

                handlesOnViewport[axis] = new[] { new Point3D(start.X - r.Left, r.Bottom - start.Y, 0), new Point3D(end.X - r.Left, r.Bottom - end.Y, 0) };
            }
        }

        /// <summary>
        /// Draws the handles found by <see cref="Prepare"/> in their part colors, the hovered or
        /// dragged one in the selection color of the workspace.
        /// </summary>
        internal void DrawInternal(Workspace.DrawSceneParams data)
        {
            DrawHandles(data, true);
        }

        /// <summary>
        /// Draws the handles for the selection pass, all in the color the pass has set, so that
        /// the pixels read back tell whether the manipulator is under the mouse. With
        /// <paramref name="prepare"/> the handles are projected first (see <see cref="Prepare"/>);
        /// with <paramref name="drawLabel"/> the transformation label is drawn too.
        /// </summary>
        internal void DrawForSelection(Workspace.DrawSceneParams data, bool prepare, bool drawLabel)
        {
            if (prepare)
                Prepare(data);

            DrawHandles(data, false);

            if (drawLabel)
                DrawLabel(data);
        }

        private void DrawHandles(Workspace.DrawSceneParams data, bool colored)
        {
            Graphics.RenderContextBase renderContext = data.RenderContext;
            Viewport viewport = (Viewport)data.Viewport;

            renderContext.PushMatrices();
            viewport.SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(Graphics.shaderType.NoLights);
            renderContext.SetLineSize(3f * data.DrawScale, false, false);

            for (int axis = 0; axis < 3; axis++)
            {
                if (handlesOnViewport[axis] == null)
                    continue;

                if (colored)
                {
                    ObjectManipulatorPartProperties part = GetTranslatePart(axis);
                    bool active = axis == draggedAxis || axis == hoveredAxis;
                    System.Drawing.Color color = active && data.Workspace != null ? data.Workspace.Selection.Color : part != null ? part.Color : System.Drawing.Color.Black;
                    renderContext.SetColorWireframe(color);
                }

                renderContext.DrawLines(handlesOnViewport[axis]);
            }

            renderContext.SetLineSize(1f, false, false);
            renderContext.PopMatrices();
        }

        /// <summary>
        /// Turns the label position from normalized device coordinates (as <see cref="GetLabelPosition"/>
        /// gives it) into pixels of the viewport frame { x, y, width, height }.
        /// </summary>
        internal void ComputeLabelPosition(Graphics.RenderContextBase renderContext, double[] ndcPosition, int[] viewFrame)
        {
            labelPosition = new System.Drawing.PointF((float)((ndcPosition[0] + 1) / 2 * viewFrame[2]), (float)((ndcPosition[1] + 1) / 2 * viewFrame[3]));
        }

        /// <summary>
        /// Draws the move of the handles' origin, as "X, Y, Z", at the label position.
        /// </summary>
        internal void DrawLabel(Workspace.DrawSceneParams data)
        {
            if (transformation == null || LabelFont == null)
                return;

            Point3D move = transformation * Point3D.Origin;
            string text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###}, {1:0.###}, {2:0.###}", move.X, move.Y, move.Z);
            OverlayImage.DrawText(data.RenderContext, text, LabelFont, TransformationLabelTextColor, data.DrawScale, labelPosition.X, labelPosition.Y);
        }
}
}
