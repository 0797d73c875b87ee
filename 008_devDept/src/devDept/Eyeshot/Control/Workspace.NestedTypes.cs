/*
 * Picks what lies under a screen rectangle by reading a color-id image of a viewport, and holds
 * small helper types used by the workspace. GetSelectedItems asks PickEntityIndices for pixel
 * indices plus an index-to-item map, then MapToSelectedItems turns each index into its
 * SelectedItem. PickEntityIndices either draws a fresh selection pass and captures the back
 * buffer, or reuses the image cached on the camera's ZBufferData. ClampPickBox trims the rectangle
 * before any pixels are scanned. The rest covers copying labels and the document to another
 * workspace, context-menu handlers for Mouse3D and rotate settings, printer margin math, cursor
 * and rotation state holders, block-editing data, event args and delegates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Label = devDept.Eyeshot.Control.Labels.Label;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
		/// <summary>
		/// Returns an empty array, never null, when nothing can be picked; otherwise one
		/// SelectedItem for each index, in the order the pixel scan reported them.
		/// </summary>
		internal devDept.Eyeshot.SelectedItem[] GetSelectedItems(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<Entity> entities, Workspace.DrawPass2 selectionFilterMode, bool selectableOnly, bool selectSubEntities, bool autoComputeMatrix)
        {
            Dictionary<int, devDept.Eyeshot.SelectedItem> map;
            int[] visible = PickEntityIndices(viewport, selectionBox, firstOnly, entities, selectionFilterMode, selectableOnly, selectSubEntities, autoComputeMatrix, out map);

            // PickEntityIndices returns null only when the label or entity count is zero, and then
            // map is null too.
            if (visible == null)
                return new devDept.Eyeshot.SelectedItem[] { };

            List<devDept.Eyeshot.SelectedItem> selItems = MapToSelectedItems(visible, map);

            return selItems.ToArray();
        }

        /// <summary>
        /// On return, map is null on the empty path, whatever DrawSelectionPass filled in on the
        /// redraw path, or the map stored with the cached image on the reuse path.
        /// </summary>
        private int[] PickEntityIndices(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<Entity> entities, Workspace.DrawPass2 selectionFilterMode, bool selectableOnly, bool selectSubEntities, bool autoComputeMatrix, out Dictionary<int, devDept.Eyeshot.SelectedItem> map)
        {
            // The exception is thrown while anvt is set, before any drawing or pixel reads.
            if (this.anvt)
                throw new EyeshotException(ResourceStrings.GetString(984975904));

            // aplg.MakeCurrent runs before the selection pass and the back buffer capture below.
            this.aplg.MakeCurrent();

			int entitiesCount;

			// In Labels mode the count comes from the viewport's labels, so an empty entities list
			// still allows label picking.
			if (selectionFilterMode == Workspace.DrawPass2.Labels)
			{
				entitiesCount = viewport.Labels.Count;
			}
			else
			{
				entitiesCount = entities.Count;
			}

			map = null;
			if (entitiesCount == 0) 
				return null;

            // selectEntities is what IsLabelTarget returns; inner selection covers every other
            // mode except Lights.
            bool selectEntities = IsLabelTarget(selectionFilterMode);
            bool isInnerSelectionActive = !selectEntities && selectionFilterMode != Workspace.DrawPass2.Lights;

            byte[] rgbValues;
            int stride, bpp;

            // A new selection pass is drawn when any one holds: selectEntities, inner selection
            // with no inner image cached yet, a ZoomWindow action, ZBufferData reporting a changed
            // view for the current model-view-projection matrix, or a cached image built with a
            // different selectableOnly. Otherwise the cached image is read.
            if (selectEntities || isInnerSelectionActive && (viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage == null) || this.ActionMode == devDept.Eyeshot.actionType.ZoomWindow || viewport.Camera.ZBufferData.ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), autoComputeMatrix) ||
                (selectableOnly != viewport.Camera.ZBufferData.SelectionImage.SelectableOnly))
            {
                DrawSelectionPass(viewport, entities, viewport.DisplayMode, selectionFilterMode, ref map, selectableOnly, selectSubEntities, autoComputeMatrix);

                // Lights and inner selection capture the whole viewport rectangle with the matrix,
                // so the box is applied afterwards in GetVisibleEntitiesFromBackBuffer.
                if (selectionFilterMode == Workspace.DrawPass2.Lights || isInnerSelectionActive)
                {
                    double[] matrix = viewport.Camera.GetModelViewProjectionMatrix(false);
                    rgbValues = viewport.Camera.ZBufferData.CaptureBackbuffer(this.aplg, viewport, this.GetActiveViewportIndex(), this.InstanceId, true, map, selectableOnly, matrix, new Rectangle(viewport.Location, viewport.Size), autoComputeMatrix, out stride, out bpp, isInnerSelectionActive);
                }
                else
                {
                    // The remaining modes capture only the clamped box, so it must be trimmed
                    // first.
                    ClampPickBox(viewport, ref selectionBox);
                    rgbValues = viewport.Camera.ZBufferData.CaptureBackbuffer(this.aplg, viewport, this.GetActiveViewportIndex(), this.InstanceId, false, map, selectableOnly, null, selectionBox, autoComputeMatrix, out stride, out bpp, false);

                    // The captured image begins at the box corner, so the box moves to the origin
                    // before scanning; a 10x10 box at (200,150) becomes (0,0,10,10). This path
                    // returns at once, without the viewport coordinate conversion.
                    selectionBox.Location = new Point(0, 0);
                    return this.aplg.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
                }
            }
            else
            {
                // Reuse path: inner selection reads the cached inner image and its map, the other
                // modes read the main image and map.
                if (isInnerSelectionActive)
                {
                    rgbValues = viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage;
                    map = (Dictionary<int, devDept.Eyeshot.SelectedItem>)viewport.Camera.ZBufferData.SelectionImage.InnerIdItemsMap;
                }
                else
                {
                    rgbValues = viewport.Camera.ZBufferData.SelectionImage.Image;
					map = (Dictionary<int, devDept.Eyeshot.SelectedItem>)viewport.Camera.ZBufferData.SelectionImage.IdItemsMap;
				}

                // Stride and bpp come from the cache so rows are indexed the same way as when the
                // image was captured.
                stride = viewport.Camera.ZBufferData.SelectionImage.Stride;
                bpp = viewport.Camera.ZBufferData.SelectionImage.Bpp;
            }

            return GetVisibleEntitiesFromBackBuffer(viewport, rgbValues, stride, bpp, selectionBox, firstOnly);
        }

        /// <summary>
        /// When map is null the list stays empty even if visible holds indices. Each index must be
        /// a key of map, because the Dictionary indexer throws KeyNotFoundException for a missing
        /// key.
        /// </summary>
        private List<devDept.Eyeshot.SelectedItem> MapToSelectedItems(int[] visible, Dictionary<int, devDept.Eyeshot.SelectedItem> map)
        {
			List<devDept.Eyeshot.SelectedItem> selItems = new List<devDept.Eyeshot.SelectedItem>(visible.Length);

            if (map != null)
            {
                for (int i = 0; i < visible.Length; i++)
                {
                    selItems.Add(map[visible[i]]);
                }
            }

            return selItems;
        }

		/// <summary>
		/// Gets the indices of the entities, blocks, labels, light widgets or entity's geometry elements (triangles, edges or vertices) visible in the scene.
		/// </summary>
		/// <param name="viewport">Viewport whose framebuffer will be scanned.</param>
		/// <param name="rgbValues">Image of the ColorId buffer.</param>
		/// <param name="selectionBox">Rectangle that determines which pixels to inspect.</param>
		/// <param name="firstOnly">If true only the first item encountered is returned.</param>
		/// <returns>An array containing the indices of the entities or entity's geometry elements visible in the scene.</returns>
		protected internal virtual int[] GetVisibleEntitiesFromBackBuffer(Viewport viewport, byte[] rgbValues, int stride, int bpp, Rectangle selectionBox, bool firstOnly)
        {
            // The box is clamped in screen coordinates first, then moved into viewport-relative
            // coordinates.
            ClampPickBox(viewport, ref selectionBox);

            selectionBox.Location = viewport.ScreenToViewport(selectionBox.Location);

            // A box that still has a negative corner or no area after clamping yields an empty
            // array instead of a scan.
            if (selectionBox.X < 0 || selectionBox.Y < 0 || selectionBox.Width <= 0 || selectionBox.Height <= 0)
                return new int[0];

            return this.aplg.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
        }

        /// <summary>
        /// Trims the box against zero on the left and top, and against the viewport's right and
        /// bottom edges in screen coordinates.
        /// </summary>
        private void ClampPickBox(Viewport viewport, ref Rectangle selectionBox)
        {
            if (selectionBox.X < 0)
            {
                // A box that starts left of zero keeps only its visible part; with Width 5 and X -2
                // the width becomes 3 and X becomes 0.
                selectionBox.Width = selectionBox.Width + selectionBox.X;
                selectionBox.X = 0;
            }
            else if (selectionBox.Right > viewport.Location.X + viewport.Size.Width - 1)
            {
                // For a viewport at X 0 with width 100 and a box at X 90 with width 20, Right is
                // 110, above 99, so the width becomes 10 and the box ends at 100.
                selectionBox.Width = viewport.Location.X + viewport.Size.Width - selectionBox.X;
            }

            if (selectionBox.Y < 0)
            {
                // Same as the horizontal case: with Height 5 and Y -3 the height becomes 2.
                selectionBox.Height = selectionBox.Height + selectionBox.Y;
                selectionBox.Y = 0;
            }
            else if (selectionBox.Bottom > viewport.Location.Y + viewport.Size.Height - 1)
            {
                selectionBox.Height = viewport.Location.Y + viewport.Size.Height - selectionBox.Y;
            }
        }

        public Color GetPixel(int x, int y)
        {
            return this.aplg.GetPixel(x, y);
        }

		/// <summary>
		/// Labels are copied before the document.
		/// </summary>
		public void CopyTo(Workspace destination, bool replaceRootBlock = true)
		{
			CopyLabelsTo(destination);
			this.Document.CopyTo(destination.Document, replaceRootBlock);
		}

		private protected void CopyLabelsTo(Workspace destination)
		{
			// The destination needs at least one viewport to receive the labels.
			if (destination.Viewports2.Count == 0)
				destination.Viewports2.Add(new Viewport());

			// Clones come from this workspace's active viewport and are appended to the
			// destination's active viewport; labels already there are kept.
			foreach (Label v in this.GetActiveViewport().Labels)
			{
				destination.GetActiveViewport().Labels.Add((Label)v.Clone());
			}
		}

		public void Purge()
        {
            // The current item is cleared before antc.Purge runs.
            SetCurrent(null, true);
            this.antc.Purge();
        }

		private bool IsNotInContextMenu(object a) => !ContextMenu.Items.Contains(a);

		private void ToggleRotateEnabled(object sender, RoutedEventArgs e)
        {
            // The chained assignment flips the menu check and writes the new value to the setting,
            // so the two stay equal; Invalidate then redraws.
            this.GetActiveViewport().Rotate.Enabled = ansl.IsChecked = !ansl.IsChecked;

            Invalidate();
        }

        private void ToggleMouse3DEnabled(object sender, RoutedEventArgs e)
        {
            Mouse3D.Enabled = ansm.IsChecked = !ansm.IsChecked;
        }

        private void UpdateSpeedFactorChecks(object sender, RoutedEventArgs e)
        {
            double speedFactor = Mouse3D.SpeedFactor;
            // Only the item whose index equals the speed factor, truncated by the int cast, gets a
            // check; a factor of 2.7 checks item 2, and a factor beyond the item count checks
            // none.
            for (int i = 0; i < ansk.Items.Count; i++)
            {
                ((MenuItem)ansk.Items[i]).IsChecked = i == (int)speedFactor;
            }
        }

        private void UpdateCenterOfRotationChecks(object sender, RoutedEventArgs e)
        {
            // Syncs the check marks with the Mouse3D settings; at most one of the three visibility
            // items is checked.
            ansp.IsChecked = Mouse3D.AutoCenterOfRotation;

			var visibilityMode = Mouse3D.CenterOfRotationVisibilityMode;
			ansq.IsChecked = visibilityMode == centerOfRotationVisibilityType.OnPan;
			ansr.IsChecked = visibilityMode == centerOfRotationVisibilityType.OnMouse3D;
			anss.IsChecked = visibilityMode == centerOfRotationVisibilityType.Always;
        }

        private void SetCenterOfRotationOff(object sender, RoutedEventArgs e)
        {
            // This handler sets the OnPan mode.
            Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.OnPan;
            Invalidate();
        }


		private void SetCenterOfRotationAlways(object sender, RoutedEventArgs e)
        {
            Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.Always;
            Invalidate();
        }

        private void ToggleLockHorizon(object sender, RoutedEventArgs e)
        {
            // Same flip pattern as the rotate toggle, but with no Invalidate.
            Mouse3D.LockHorizon = anso.IsChecked = !anso.IsChecked;
        }

        private bool IsSameWorkspace(WeakReference<IWorkspaceInternal> other)
        {
            // Returns false when the weak target has been collected.
            return other.TryGetTarget(out IWorkspaceInternal iwi) && iwi == this;
        }

        private void RedrawWorkspace()
        {
            // The redraw goes through the camera-changed event for the active viewport.
            RaiseCameraChanged(GetActiveViewportIndex());
        }

        /// <summary>
        /// Holds the page margins shifted so they are measured from the printer's printable area
        /// instead of the paper edge.
        /// </summary>
        private sealed class PrintMarginsInfo
        {
            public readonly Rectangle Margins;
            public readonly int HorizontalOffset;
            public readonly int VerticalOffset;

            private const int PHYSICALOFFSETX = 112;
            private const int PHYSICALOFFSETY = 113;

            [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
            private static extern int GetDeviceCaps(IntPtr hdc, int index);

            public PrintMarginsInfo(PrintPageEventArgs e)
            {
                // GetHdc locks the Graphics until ReleaseHdc, so both offsets are read and the
                // handle released before DpiX and DpiY are used.
                IntPtr hdc = e.Graphics.GetHdc();
                HorizontalOffset = GetDeviceCaps(hdc, PHYSICALOFFSETX);
                VerticalOffset = GetDeviceCaps(hdc, PHYSICALOFFSETY);
                e.Graphics.ReleaseHdc(hdc);

                // Converts device pixels to hundredths of an inch: 50 pixels at 600 dpi gives
                // 8.33, truncated to 8.
                HorizontalOffset = (int)(HorizontalOffset * 100d / e.Graphics.DpiX);
                VerticalOffset = (int)(VerticalOffset * 100d / e.Graphics.DpiY);

                Margins = e.MarginBounds;
                // Subtracting the physical offsets makes the margins relative to the printable
                // area's origin.
                Margins.Offset(-HorizontalOffset, -VerticalOffset);
            }
        }

        /// <summary>
        /// Base for batches; ItemId is the only shared field.
        /// </summary>
        private abstract class BatchBase
        {
            public int ItemId;
        }

        /// <summary>
        /// The vertex, triangle and normal lists are readonly references that start empty and are
        /// filled in place.
        /// </summary>
        private sealed class MeshBatch : BatchBase
        {
            public int StartRow;
            public int EndRow;
            public int StartColumn;
            public int EndColumn;
            public readonly List<Point3D> Vertices = new List<Point3D>();
            public readonly List<IndexTriangle> Triangles = new List<IndexTriangle>();
            public readonly List<Vector3D> Normals = new List<Vector3D>();
        }

        private sealed class LineBatch : BatchBase
        {
            public readonly List<float> Values = new List<float>();
        }

        /// <summary>
        /// Keeps the previous states between calls so each call can react to a change only.
        /// </summary>
        internal sealed class MovingStateTracker
        {
            internal bool LastState;
            internal bool LastCursorState;

            internal void UpdateCursor(Workspace workspace, bool state)
            {
                // The default cursor is applied only on a rising state while the workspace is not
                // Moving; the action's cursor comes back on a falling state while an action is
                // active.
                if (!workspace.Moving && state && !LastCursorState)
                {
                    workspace.ApplyCursorType(cursorType.Default);
                }
                else if (!state && workspace.ActionMode != actionType.None && LastCursorState)
                {
                    workspace.ApplyCursorType(workspace.GetCursorTypeForAction());
                }

                LastCursorState = state;
            }

            internal void DetectChange(Workspace workspace, bool state, out bool changed)
            {
                // XOR of new and last state: with LastState false and state true, changed is true;
                // a second call with true gives false.
                changed = state ^ LastState;
                LastState = state;
            }
        }

        /// <summary>
        /// Both fields are nullable, so null means that value was not saved.
        /// </summary>
        private sealed class SavedCursorState
        {
            public actionType? ActionMode;
            public Workspace.CursorContainer? Cursor;
        }

        /// <summary>
        /// Snapshot of the active viewport's rotation mode and center plus the workspace's action
        /// mode.
        /// </summary>
        private struct RotateSession
        {
            public rotationType RotationMode;
            public actionType ActionMode;
            public rotationCenterType RotationCenter;

            public RotateSession(Workspace workspace)
            {
                RotationMode = workspace.GetActiveViewport().Rotate.RotationMode;
                ActionMode = workspace.ActionMode;
                RotationCenter = workspace.GetActiveViewport().Rotate.RotationCenter;
            }

            /// <summary>
            /// Values go back to whichever viewport is active at restore time.
            /// </summary>
            internal void RestoreState(Workspace workspace)
            {
                workspace.GetActiveViewport().Rotate.RotationMode = RotationMode;
                workspace.GetActiveViewport().Rotate.RotationCenter = RotationCenter;
                workspace.ActionMode = ActionMode;
            }
        }

        [Serializable]
        internal sealed class CurrentBlockRefData : IDisposable
        {
            public int EntityIndex;
            public ParentBlockReference ParentSceneBlockReference;
            public BlockReference BlockReference;
            public IList<Entity> Fast;
            public BlockReference TurboParentSceneBlockReference;
            /// <summary>
            /// EdgeFast starts as an empty array rather than null.
            /// </summary>
            public Entity[] EdgeFast = new Entity[0];

            public CurrentBlockRefData(int entityIndex, BlockReference blockReference, ParentBlockReference parentSceneBlockReference, BlockReference turboParentSceneBlockReference)
            {
                EntityIndex = entityIndex;
                ParentSceneBlockReference = parentSceneBlockReference;
                BlockReference = blockReference;
                TurboParentSceneBlockReference = turboParentSceneBlockReference;
            }

            public void Dispose()
            {
                // Both block references are disposed without a null check, so they must be set
                // before Dispose runs.
                ParentSceneBlockReference.Dispose();
                TurboParentSceneBlockReference.Dispose();
                ReleaseFastEntities();
            }

            /// <summary>
            /// Can run more than once: after the first call Fast is null and EdgeFast is empty, so
            /// later calls dispose nothing.
            /// </summary>
            internal void ReleaseFastEntities()
            {
                if (Fast != null)
                {
                    foreach (Entity entity in Fast)
                    {
                        entity.Dispose();
                    }

                    Fast = null;
                }

                if (EdgeFast != null)
                {
                    foreach (Entity entity in EdgeFast)
                    {
                        entity.Dispose();
                    }

                    EdgeFast = new Entity[0];
                }
            }
        }

        public struct CursorContainer : ICursorContainer
        {
            public System.Windows.Input.Cursor Cursor;
            public System.Windows.Forms.Cursor CursorWF;

            public CursorContainer(System.Windows.Input.Cursor cursor, System.Windows.Forms.Cursor cursorWf)
            {
                Cursor = cursor;
                CursorWF = cursorWf;
            }
        }

        public class ErrorOccurredEventArgs : EventArgs
        {
            private string message;
            private string stackTrace;
            private object objectNotCompiled;

            /// <summary>
            /// ObjectNotCompiled is the graphics data's Parent, or null when no graphics data is
            /// given.
            /// </summary>
            public ErrorOccurredEventArgs(string message, string stackTrace, EntityGraphicsData graphicsDataWithError)
            {
                this.message = message;
                this.stackTrace = stackTrace;

                if (graphicsDataWithError != null)
                {
                    objectNotCompiled = graphicsDataWithError.Parent;
                }
            }

            public string Message
            {
                get { return message; }
            }

            public string StackTrace
            {
                get { return stackTrace; }
            }

            public object ObjectNotCompiled
            {
                get { return objectNotCompiled; }
            }
        }

        [Serializable]
        internal sealed class OpenBlockData : IDisposable
        {
            public Block Block;
            /// <summary>
            /// Stack of block-reference data; it starts empty.
            /// </summary>
            public Stack<Workspace.CurrentBlockRefData> CurrentBlockReferencesData;
            public Camera Camera;

            public OpenBlockData(Block block)
            {
                this.Block = block;
                CurrentBlockReferencesData = new Stack<Workspace.CurrentBlockRefData>();
            }

            public void Dispose()
            {
                // Camera may still be null here, hence the conditional call.
                this.Camera?.Dispose();
            }
        }

        /// <summary>
        /// Deriving from HandledEventArgs lets a handler set Handled.
        /// </summary>
        public class ViewChangedEventArgs : HandledEventArgs
        {
            private viewType viewType;

            public ViewChangedEventArgs(viewType viewType)
            {
                this.viewType = viewType;
            }

            public viewType ViewType
            {
                get { return viewType; }
            }
        }

        internal delegate void DrawSceneHandler(DrawSceneParams data);

        private delegate void EntityAction(Entity entity);

        internal delegate void DrawSceneCallback(DrawSceneParams data);

        internal delegate void VoidAction();

        public delegate void BoundingBoxChangedHandler(object sender);

        public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

        public delegate void DesignTimeFuncHandler();

        public delegate void ErrorEventHandler(object sender, Workspace.ErrorOccurredEventArgs args);

        public delegate void NavigationTimerHandler(object sender, EventArgs e);

        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        public delegate void ViewChangedEventHandler(object sender, Workspace.ViewChangedEventArgs e);

        public enum assemblySelectionType
        {
            Branch = 0,
            Leaf = 1,
        }
    }
}
