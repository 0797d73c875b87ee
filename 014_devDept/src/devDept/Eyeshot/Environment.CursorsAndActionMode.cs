/*
 * Drives the WPF Eyeshot control's interaction state: background-work progress and completion, the
 * action mode (zoom, pan, rotate, selection) and the cursors that go with it, mouse-down dispatch,
 * selection filters, and a pick cursor built in memory. Setting ActionMode runs CoerceActionMode,
 * which calls ApplyActionMode; that updates currentAction, the toolbar buttons and the cursor from
 * GetCursorTypeForAction. HandleMouseDown starts navigation through the TryStart methods, which
 * set ActionMode while ActionInProgress is true so that only currentAction changes. When the
 * control also hosts a Windows Forms focus target (IsWpfOnly false), each cursor change is
 * mirrored into the Forms cursor map and focusTarget.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Represents the basic Eyeshot user control.
    /// <para>
    /// It is the Wpf implementation.
    /// </para>
    /// </summary>
    public abstract partial class Environment : EnvironmentBase
    {
        #region [Methods]

        #region [Private]

        /// <summary>
        /// Progress callback from the background worker. Updates the progress bar, then forwards
        /// the percentage to the control's own ProgressChanged listeners.
        /// </summary>
        internal void OnBackgroundProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Once cancellation has been requested, late progress reports are dropped so the bar
            // does not move after Cancel.
            if (backgroundWorker.CancellationPending) return;

            progressBarControl.Value = e.ProgressPercentage;

            // UserState carries either a SettingRecord, which gives both a label and an enabled
            // flag, or a plain string label.
            if (e.UserState is SettingRecord record)
            {
                progressBarControl.Text = record.GetLabel();

                progressBarControl.SetEnabled(record.IsEnabled());
            }
            else
            {
                progressBarControl.Text = (string) e.UserState;
            }

            // Repaints only when the progress bar reports that it needs it, so frequent reports do
            // not each force a frame.
            if (progressBarControl.ShouldRepaint())
                RefreshView();

            FireProgressChanged(new ProgressChangedEventArgs(e.ProgressPercentage));
        }

        /// <summary>
        /// With hardware acceleration the frame is drawn to the back buffer and presented at once.
        /// Otherwise Invalidate only schedules a normal paint.
        /// </summary>
        internal void RefreshView()
        {
            if (controlData.isHardwareAccelerated)
            {
                PaintBackBuffer();
                SwapBuffers();
            }
            else
            {
                Invalidate();
            }            
        }

        /// <summary>
        /// Completion callback from the background worker. Hides the progress bar, notifies
        /// currentWork and raises exactly one of WorkFailed, WorkCancelled or WorkCompleted, in
        /// that priority order.
        /// </summary>
        internal void OnBackgroundWorkCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The zoom-fit runs before Hide, while the bar's Visible and StyleMode still describe
            // the work that just ended.
            if (!progressBarControl.Visible || progressBarControl.StyleMode == ProgressBar.styleType.Circular)
                GetViewports()[GetActiveViewportIndex()].ZoomFitInternal();

            progressBarControl.Hide(this);

            // An error wins over cancellation: a cancelled worker that also threw is reported as
            // failed.
            if (e.Error != null)
            {
                currentWork.WorkFailed(this);

                FireWorkFailed(new WorkFailedEventArgs(e.Error));
            }
            else if (e.Cancelled)
            {
                currentWork.WorkCancelled(this);

                FireWorkCancelled(new System.EventArgs());
            }
            else
            {
                currentWork.WorkCompleted(this);

                // Listeners get a final 100% progress before WorkCompleted, even if the worker
                // never reported 100 itself.
                FireProgressChanged(new ProgressChangedEventArgs(100));

                FireWorkCompleted(new WorkCompletedEventArgs(currentWork));
            }

            // A handler above may already have started new work; in that case IsBusy is true and
            // currentWork is kept.
            if (!IsBusy) currentWork = null;

            if (!GetRenderPending())
            {
                RefreshView2();
            }
        }

        /// <summary>
        /// Throws ArgumentException when the button is the left button with no modifier key. Any
        /// other button, or left with a modifier, passes.
        /// </summary>
        internal static void ValidateMouseButton(MouseButton button)
        {
            if (button.Button == mouseButtonsZPR.Left && button.ModifierKey == modifierKeys.None)
                throw new ArgumentException(StringTable.GetString(1541966972));
        }

        /// <summary>
        /// The rotate, zoom and pan getters and setters below all read or replace settings on the
        /// active viewport only. Other viewports keep their own. CheckViewports runs first so the
        /// index lookup has a viewport to use.
        /// </summary>
        internal RotateSettings GetRotateSettings()
        {
            CheckViewports();
            return GetViewports()[GetActiveViewportIndex()].Rotate;
        }

        internal void SetRotateSettings(RotateSettings settings)
        {
            CheckViewports();
            GetViewports()[GetActiveViewportIndex()].Rotate = settings;
        }

        internal ZoomSettings GetZoomSettings()
        {
            CheckViewports();
            return GetViewports()[GetActiveViewportIndex()].Zoom;
        }

        internal void SetZoomSettings(ZoomSettings settings)
        {
            CheckViewports();
            GetViewports()[GetActiveViewportIndex()].Zoom = settings;
        }

        internal PanSettings GetPanSettings()
        {
            CheckViewports();
            return GetViewports()[GetActiveViewportIndex()].Pan;
        }

        internal void SetPanSettings(PanSettings settings)
        {
            CheckViewports();
            GetViewports()[GetActiveViewportIndex()].Pan = settings;
        }

        /// <summary>
        /// Treats 8 as the default pick tolerance; ResetPickBoxSize restores the same value.
        /// </summary>
        private bool IsNonDefaultPickBoxSize()
        {
            return PickTolerance != 8;
        }

        private void ResetPickBoxSize()
        {
            PickTolerance = 8;
        }

        internal void SetCursorTypeMap(Dictionary<cursorType, Cursor> map)
        {
            cursorTypeMap = map;
        }

        /// <summary>
        /// Fills the cursor map with one entry per cursorType. ResetCursorTypes runs first because
        /// Dictionary.Add throws on a key that is already present. The Default entry takes whatever
        /// ActiveCursor is at this moment.
        /// </summary>
        internal void InitializeCursorTypes()
        {
            ResetCursorTypes();

            CursorTypes.Add(cursorType.Default, ActiveCursor);
            CursorTypes.Add(cursorType.ZoomWindow, zoomWindowCursor);
            CursorTypes.Add(cursorType.Zoom, zoomCursor);
            CursorTypes.Add(cursorType.Pan, panCursor);
            CursorTypes.Add(cursorType.Rotate, rotateCursor);
            CursorTypes.Add(cursorType.Pick, pickCursor);
            CursorTypes.Add(cursorType.Cross, Cursors.Cross);
            CursorTypes.Add(cursorType.Arrow, Cursors.Arrow);
            CursorTypes.Add(cursorType.Hand, Cursors.Hand);
            CursorTypes.Add(cursorType.Help, Cursors.Help);
            CursorTypes.Add(cursorType.IBeam, Cursors.IBeam);
            CursorTypes.Add(cursorType.No, Cursors.No);
            CursorTypes.Add(cursorType.UpArrow, Cursors.UpArrow);
            CursorTypes.Add(cursorType.AppStarting, Cursors.AppStarting);
            CursorTypes.Add(cursorType.SizeAll, Cursors.SizeAll);
            CursorTypes.Add(cursorType.SizeNESW, Cursors.SizeNESW);
            CursorTypes.Add(cursorType.SizeNS, Cursors.SizeNS);
            CursorTypes.Add(cursorType.SizeNWSE, Cursors.SizeNWSE);
            CursorTypes.Add(cursorType.SizeWE, Cursors.SizeWE);
            CursorTypes.Add(cursorType.Wait, Cursors.Wait);
            CursorTypes.Add(cursorType.PanEast, Cursors.ScrollE);
            CursorTypes.Add(cursorType.PanNE, Cursors.ScrollNE);
            CursorTypes.Add(cursorType.PanNorth, Cursors.ScrollN);
            CursorTypes.Add(cursorType.PanNW, Cursors.ScrollNW);
            CursorTypes.Add(cursorType.PanSE, Cursors.ScrollSE);
            CursorTypes.Add(cursorType.PanSouth, Cursors.ScrollS);
            CursorTypes.Add(cursorType.PanSW, Cursors.ScrollSW);
            CursorTypes.Add(cursorType.PanWest, Cursors.ScrollW);
        }

        /// <summary>
        /// Disposes any existing map before replacing it, so a second call does not leave the old
        /// CursorMap undisposed.
        /// </summary>
        internal void ResetCursorTypes()
        {
            if (CursorTypes != null)
            {
                ((CursorMap) CursorTypes).Dispose();
                SetCursorTypeMap(null);
            }

            SetCursorTypeMap(new CursorMap(this));

            // When a Forms focus target is hosted, the new map gets an empty Forms cursor
            // dictionary, which ApplyCursorType and SetCursorType later rely on.
            if (!IsWpfOnly())
                ((CursorMap) CursorTypes).SetCursorMap(new Dictionary<cursorType, System.Windows.Forms.Cursor>());
        }

        /// <summary>
        /// Returns the cursor that was mapped before, for the caller to restore. If the type had no
        /// entry, GetCursorForType falls back, so ActiveCursor is returned.
        /// </summary>
        internal Cursor ReplaceCursor(cursorType type, Cursor cursor)
        {
            Cursor previous = GetCursorForType(type) as Cursor;
            CursorTypes[type] = cursor;
            return previous;
        }

        /// <summary>
        /// Unmapped types fall back to the default cursor rather than returning null.
        /// </summary>
        internal object GetCursorForType(cursorType type)
        {
            Cursor cursor;
            if (CursorTypes.TryGetValue(type, out cursor))
                return cursor;

            return ActiveCursor;
        }

        /// <summary>
        /// Saves the current WPF and Forms cursors before changing them. The returned container can
        /// be given to RestoreCursor2 to undo the change.
        /// </summary>
        internal CursorContainer ApplyCursorType(cursorType type)
        {
            CursorContainer previous = SaveCursorState();

            if (!IsWpfOnly() && focusTarget != null && GetFormsCursorMap().GetCursorMap() != null)
                focusTarget.Cursor = GetFormsCursorMap().GetCursor(type);

            if (CursorTypes != null)
                Cursor = (Cursor) GetCursorForType(type);

            return previous;
        }

        /// <summary>
        /// Coerce callback for ActionModeProperty. It applies the side effects of the new mode
        /// every time a value is set, then returns the value unchanged.
        /// </summary>
        private static object CoerceActionMode(DependencyObject d, object baseValue)
        {
            ApplyActionMode((actionType) baseValue, (Environment) d);
            return baseValue;
        }

        private static void OnActionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Makes action the current action. NextAction is set to the action being replaced and is
        /// then compared with it. Side effects are skipped while ActionInProgress is set.
        /// </summary>
        private static void ApplyActionMode(actionType action, Environment environment)
        {
            // BeginNavigationAction sets ActionInProgress around its ActionMode assignment. The
            // temporary zoom, pan or rotate only records currentAction here, leaving NextAction,
            // the toolbars and the cursor to the caller.
            if (environment.ActionInProgress)
            {
                environment.currentAction = action;
                return;
            }

            environment.NextAction = environment.currentAction;
            environment.currentAction = action;

            // With no viewports, currentAction and NextAction are still updated, but nothing
            // visual can be updated.
            if (environment.GetViewports().Count == 0) return;

            environment.GetViewports()[environment.GetActiveViewportIndex()].SetNavigationState(environment.currentAction != actionType.None);

            environment.SetCursor(environment.GetDefaultCursor());

            // Throws only after currentAction and the cursor have already changed, when a
            // selection mode is requested while the object manipulator is active.
            if (environment.IsSelectionAction(action) && environment.GetObjectManipulator() != null && environment.GetObjectManipulator().IsActive())
                throw new EyeshotException(StringTable.GetString(1541967040));

            UpdateToolBarButtons(environment);

            environment.ResetDragState();

            // Applies only to a real change of mode outside navigation: a leftover selection
            // polygon is discarded. The control is repainted only when a visible toolbar may need
            // to redraw and a selection mode is entered or left.
            if (environment.NextAction != environment.currentAction && !environment.IsNavigating())
            {
                environment.LightingState.ClearPolygon();

                if (environment.IsLoaded &&
                    environment.GetViewports()[environment.GetActiveViewportIndex()].ToolBars.Count(toolBar => toolBar.Visible) > 0 &&
                    (environment.IsSelectionAction(environment.currentAction) || environment.IsSelectionAction(environment.NextAction)))
                {
                    environment.Invalidate();
                }
            }
        }

        /// <summary>
        /// Presses the toolbar button matching the current navigation action on the active
        /// viewport. Selection and other actions map to no button, so no button is pressed for
        /// them.
        /// </summary>
        internal static void UpdateToolBarButtons(Environment environment)
        {
            Type buttonType;

            switch (environment.currentAction)
            {
                case actionType.Zoom:
                    buttonType = typeof(ZoomToolBarButton);
                    break;
                case actionType.Pan:
                    buttonType = typeof(PanToolBarButton);
                    break;
                case actionType.Rotate:
                    buttonType = typeof(RotateToolBarButton);
                    break;
                case actionType.ZoomWindow:
                    buttonType = typeof(ZoomWindowToolBarButton);
                    break;
                case actionType.MagnifyingGlass:
                    buttonType = typeof(MagnifyingGlassToolBarButton);
                    break;
                default:
                    buttonType = null;
                    break;
            }

            foreach (ToolBar toolBar in environment.GetViewports()[environment.GetActiveViewportIndex()].ToolBars)
            {
                if (toolBar == null || !toolBar.Visible) continue;

                ToolBarButtonList buttons = toolBar.Buttons;

                // Default buttons are released only when hidden lines are disabled. With hidden
                // lines enabled, button states and the cursor below are left alone.
                if (!environment.HiddenLinesEnabled && buttons != null)
                {
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        ToolBarButton button = buttons[i];
                        if (button.IsDefaultButton())
                            button.Release();
                    }
                }

                if (buttonType != null)
                {
                    ToolBarButton activeButton = null;

                    for (int i = 0; i < buttons.Count; i++)
                    {
                        // Matches the exact runtime type, so a subclass of a navigation button is
                        // not pressed. Only the first matching button in each toolbar is used.
                        if (buttons[i].GetType() == buttonType)
                        {
                            activeButton = buttons[i];
                            break;
                        }
                    }

                    if (activeButton != null)
                        activeButton.Press();
                }
            }

            if (!environment.HiddenLinesEnabled)
                environment.ApplyCursorType(environment.GetCursorTypeForAction());
        }

        /// <summary>
        /// Stores the chain of block references the user has entered. Each reference is checked to
        /// lie in the entity list of the level above it. Example: A pushed, then B: Reverse yields
        /// A first, A must be in Entities, then B must be in Blocks[A.BlockName].Entities.
        /// </summary>
        internal void SetBlockReferenceStack(Stack<BlockReference> stack)
        {
            if (stack != null)
            {
                IList<Entity> entities = Entities;

                foreach (BlockReference blockReference in stack.Reverse())
                {
                    // Throws before BlockReferenceStack is assigned, so an invalid stack leaves
                    // the previous one in place. A null stack skips the check and clears the
                    // stack.
                    if (!entities.Contains(blockReference))
                        throw new EyeshotException(StringTable.GetString(1541966980));

                    entities = Blocks[blockReference.BlockName].Entities;
                }
            }

            BlockReferenceStack = stack;

            UpdateVisibleSelection();
        }

        internal assemblySelectionType GetAssemblySelection()
        {
            return assemblySelection;
        }

        /// <summary>
        /// Changing the assembly selection mode resets the active viewport camera's captured view
        /// so it is rebuilt under the new mode.
        /// </summary>
        internal void SetAssemblySelection(assemblySelectionType value)
        {
            assemblySelection = value;

            if (GetViewports().Count > 0)
                GetViewports()[GetActiveViewportIndex()].Camera.GetRenderData().ResetCapturedView();
        }

        internal selectionFilterType GetSelectionFilter()
        {
            return selectionFilter;
        }

        /// <summary>
        /// Clears cached selection images in every viewport, even when the value is unchanged.
        /// Then, only on a real change, removes selections made under the previous filter from the
        /// scene entities and from every block's entities.
        /// </summary>
        internal void SetSelectionFilter(selectionFilterType value)
        {
            bool changed = selectionFilter != value;
            selectionFilterType previous = selectionFilter;
            selectionFilter = value;

            foreach (Viewport viewport in GetViewports())
                viewport.Camera.GetRenderData().SelectionImage.Clear();

            if (!changed) return;

            switch (previous)
            {
                case selectionFilterType.Entity:
                    ClearEntitySelection(Entities);
                    foreach (Block block in Blocks)
                        ClearEntitySelection(block.Entities);
                    break;
                case selectionFilterType.Face:
                    ClearFaceSelection(Entities);
                    foreach (Block block in Blocks)
                        ClearFaceSelection(block.Entities);
                    break;
                case selectionFilterType.Edge:
                    ApplyEdgeSelection(Entities);
                    foreach (Block block in Blocks)
                        ApplyEdgeSelection(block.Entities);
                    break;
                case selectionFilterType.Vertex:
                    ApplyVertexSelection(Entities);
                    foreach (Block block in Blocks)
                        ApplyVertexSelection(block.Entities);
                    break;
            }
        }

        private void ClearEntitySelection(IList<Entity> entities)
        {
            foreach (Entity entity in entities)
                entity.Selected = false;
        }

        private void ClearFaceSelection(IList<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                // Face selections are cleared by their permanent sub-item status, and the entity's
                // own selected flag is also reset.
                entity.ClearSubItemsSelection(selectionStatusType.Permanent);
                entity.Selected = false;
            }
        }

        private void ApplyEdgeSelection(IList<Entity> entities)
        {
        }

        private void ApplyVertexSelection(IList<Entity> entities)
        {
        }

        /// <summary>
        /// For the non-drag actions listed, any in-progress rubber-band painting is stopped. Box,
        /// polygon and zoom-window modes keep IsPainting so an ongoing drag survives.
        /// </summary>
        private void ResetDragState()
        {
            switch (currentAction)
            {
                case actionType.None:
                case actionType.Zoom:
                case actionType.Pan:
                case actionType.Rotate:
                case actionType.SelectByPick:
                case actionType.SelectVisibleByPick:
                    IsPainting = false;
                    break;
            }
        }

        /// <summary>
        /// Maps the current action to its cursor. Pick and box or polygon selection show the
        /// default cursor while the object manipulator is active, so the manipulator's handles are
        /// not hidden behind a selection cursor.
        /// </summary>
        internal cursorType GetCursorTypeForAction()
        {
            switch (currentAction)
            {
                case actionType.Zoom:
                    return cursorType.Zoom;
                case actionType.Pan:
                    return cursorType.Pan;
                case actionType.Rotate:
                    return cursorType.Rotate;
                case actionType.SelectByPick:
                case actionType.SelectVisibleByPick:
                case actionType.SelectVisibleByPickDynamic:
                case actionType.SelectVisibleByPickLabel:
                    return objectManipulator.IsActive() ? cursorType.Default : cursorType.Pick;
                case actionType.ZoomWindow:
                    return cursorType.ZoomWindow;
                case actionType.SelectByBox:
                case actionType.SelectByPolygon:
                case actionType.SelectVisibleByBox:
                case actionType.SelectVisibleByPolygon:
                case actionType.SelectByBoxEnclosed:
                case actionType.SelectByPolygonEnclosed:
                    return objectManipulator.IsActive() ? cursorType.Default : cursorType.Cross;
                default:
                    return cursorType.Default;
            }
        }

        internal bool IsSelectionAction(actionType action)
        {
            return IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction();
        }

        internal void RestoreCursor2(CursorContainer container)
        {
            ApplyCursorContainer(container);
        }

        /// <summary>
        /// Stores the cursor for type in both maps when a Forms target is hosted; the Forms copy is
        /// converted by ToFormsCursor.
        /// </summary>
        internal void SetCursorType(cursorType type, Cursor cursor)
        {
            if (!IsWpfOnly())
            {
                cursorType mappedType;
                GetFormsCursorMap().GetCursorMap()[type] = ToFormsCursor(cursor, out mappedType);
            }

            CursorTypes[type] = cursor;
        }

        /// <summary>
        /// The Forms cursor slot is null in WPF-only mode or when there is no focus target.
        /// </summary>
        internal CursorContainer SaveCursorState()
        {
            return new CursorContainer(Cursor, !IsWpfOnly() && focusTarget != null ? focusTarget.Cursor : null);
        }

        internal bool IsNavigating()
        {
            return cursorLocked;
        }

        /// <summary>
        /// Navigation state is kept in cursorLocked and also pushed to the active viewport, so at
        /// least one viewport must exist.
        /// </summary>
        internal void SetNavigating(bool value)
        {
            cursorLocked = value;
            GetViewports()[GetActiveViewportIndex()].SetNavigationState(cursorLocked);
        }

        /// <summary>
        /// Builds an in-memory .cur file with one monochrome image. The six-byte header holds
        /// reserved 0, type 2 (cursor) and image count 1. Then comes a 16-byte directory entry, a
        /// 40-byte BITMAPINFOHEADER with a two-color palette, and finally the XOR image rows
        /// followed by the AND mask rows.
        /// </summary>
        private MemoryStream BuildPickCursorStream(bool[,] image, bool[,] mask)
        {
            int width = image.GetUpperBound(0) + 1;
            int height = image.GetUpperBound(1) + 1;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write((ushort) 0);
            writer.Write((ushort) 2);
            writer.Write((ushort) 1);

            WriteIconHeader(writer, width, height);
            // The bitmap height is doubled because the image and the mask share one DIB, one above
            // the other.
            WriteBitmapInfoHeader(writer, width, height * 2);
            WritePixelData(writer, image);
            WritePixelData(writer, mask);

            writer.Flush();
            // The stream is rewound so consumers such as the Cursor constructor read it from the
            // start.
            stream.Position = 0;

            return stream;
        }

        private void WriteIconHeader(BinaryWriter writer, int width, int height)
        {
            // Directory entry: width and height as bytes, 2 palette colors, a reserved byte, then
            // the hotspot at half the pick box size. Example: PickBoxSize 8 puts the hotspot at
            // (4,4).
            writer.Write((byte) (width % 256));
            writer.Write((byte) (height % 256));
            writer.Write((byte) 2);
            writer.Write((byte) 0);
            writer.Write((ushort) (PickBoxSize / 2));
            writer.Write((ushort) (PickBoxSize / 2));
            // Byte size of the image data: 40-byte header plus 8 bytes of palette plus both
            // bitmaps. For 32x32: one 4-byte word per row, so 48 + 4*32*2 = 304.
            writer.Write((uint) (48 + DivideRoundUp(width, 32) * 4 * height * 2));
            writer.Flush();
            // Offset of the image data: 6 header bytes plus this 16-byte entry, which is 22 once
            // these last 4 bytes are counted.
            writer.Write((uint) writer.BaseStream.Position + 4u);
        }

        private void WriteBitmapInfoHeader(BinaryWriter writer, int width, int height)
        {
            // BITMAPINFOHEADER fields: header size 40, width, doubled height, 1 plane, 1 bit per
            // pixel, no compression, image size, zero resolution, 2 colors used, 0 important.
            writer.Write(40u);
            writer.Write(width);
            writer.Write(height);
            writer.Write((short) 1);
            writer.Write((short) 1);
            writer.Write(0u);
            writer.Write((uint) (DivideRoundUp(width, 32) * 4 * height));
            writer.Write(0);
            writer.Write(0);
            writer.Write(2u);
            // Palette: the first entry is black and the last is white, each stored as a four-byte
            // RGBQUAD.
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(16777215u);
        }

        /// <summary>
        /// Packs one bit per pixel, most significant bit first, and pads each row to a whole 32-bit
        /// word as DIB rows require.
        /// </summary>
        private void WritePixelData(BinaryWriter writer, bool[,] pixels)
        {
            int width = pixels.GetUpperBound(0) + 1;
            int height = pixels.GetUpperBound(1) + 1;

            uint word = 0u;
            int bit = 31;

            // DIB rows are stored bottom-up, so the loop starts at the last row.
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < width; x++)
                {
                    word |= (uint) ((pixels[x, y] ? 1 : 0) << bit--);

                    if (bit < 0)
                    {
                        // BinaryWriter writes little-endian, so the bytes are swapped to put the
                        // byte holding the leftmost pixels first.
                        writer.Write(SwapBytes(word));
                        word = 0u;
                        bit = 31;
                    }
                }

                // Flushes a partly filled word at the end of a row. For a width of 40, each row
                // takes two words, the second holding 8 pixels and 24 zero bits.
                if (bit != 31)
                {
                    writer.Write(SwapBytes(word));
                    word = 0u;
                    bit = 31;
                }
            }
        }

        /// <summary>
        /// Integer ceiling division for non-negative values. Example: 33/32 gives 1 with remainder
        /// 1, so the result is 2.
        /// </summary>
        private int DivideRoundUp(int value, int divisor)
        {
            int result = value / divisor;

            if (value % divisor != 0)
                result++;

            return result;
        }

        private uint SwapBytes(uint value)
        {
            return value >> 24 | value << 8 & 16711680u | value >> 8 & 65280u | value << 24;
        }

        /// <summary>
        /// Mouse-down entry point. Input is offered first to toolbars, then to the progress bar,
        /// then to the viewport's interactive element, and any of them can consume it. Navigation,
        /// drag or selection starts only if none did.
        /// </summary>
        internal void HandleMouseDown(MouseButtonEventArgs e)
        {
            if (GetViewports().Count == 0) return;

            MouseEventArgs args = EnvironmentBase.ToFormsMouseEventArgs(this, e);

            // Records the mode in force at press time before any handler below changes ActionMode.
            pendingAction = ActionMode;

            focusHandler.RegisterButtonDown(args.Button);

            if (IsWpfOnly())
                renderSurface.Focus();
            else
                focusTarget.Focus();

            SetMouseLocation(args.Location);

            MouseEventArgs viewportArgs = args;

            // Returns when the press does not fall in the active viewport; otherwise viewportArgs
            // holds viewport-relative coordinates. args keeps control coordinates for the
            // toolbars.
            if (!TryGetViewportMouseArgs(GetActiveViewportIndex(), ref viewportArgs)) return;

            Viewport viewport = GetViewports()[GetActiveViewportIndex()];

            foreach (ToolBar toolBar in viewport.ToolBars)
            {
                if (toolBar.Visible && toolBar.OnMouseDown(this, args)) return;
            }

            if (progressBarControl.ShouldRepaint() && progressBarControl.OnMouseDown(this, args)) return;

            if (viewport.interactiveElement != null && viewport.interactiveElement.OnMouseDown(e, viewport)) return;

            bool navigationButton = IsNavigationMouseDown(args);

            // Navigation can start when no drag is painting, during polygon selection (which spans
            // several clicks), or when a navigation button interrupts a drag. In that last case
            // the drag and any partial polygon are dropped.
            if (!IsPainting || IsSelectByPolygonAction() || navigationButton)
            {
                if (navigationButton)
                {
                    IsPainting = false;

                    if (IsSelectByPolygonAction())
                        LightingState.ClearPolygon();
                }

                StartZoomPanRotate(viewportArgs, viewport);
            }

            if (args.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // With the left button, an active object manipulator gets the press before any
                // drag or selection can start.
                if (objectManipulator.IsActive() && objectManipulator.OnMouseDown(e, viewport)) return;

                if (IsDragAction())
                {
                    PrepareDrag(GetActiveViewportIndex());

                    IsPainting = true;
                    lastMouseDownPoint = viewportArgs.Location;
                    currentMouseLocation = viewportArgs.Location;

                    // Box and zoom-window drags confine the pointer to the viewport. A visible
                    // border moves the origin in by one pixel and shrinks the clip by two. Polygon
                    // selection is not clipped.
                    if (!IsSelectByPolygonAction())
                    {
                        int borderSize = 0;
                        Point origin;

                        if (borderSettings.Visible)
                        {
                            origin = PointToScreenControl(new Point(1, 1));
                            borderSize = 2;
                        }
                        else
                        {
                            origin = PointToScreenControl(new Point(0, 0));
                        }

                        ClipCursor(new Rectangle(new Point(origin.X + viewport.Location.X, origin.Y + viewport.Location.Y), new Size(viewport.Size.Width - borderSize, viewport.Size.Height - borderSize)));
                    }
                }
                else if (!IsNavigating())
                {
                    SelectOnMouseButton(args.Button);
                }
            }
            else if (!IsNavigating())
            {
                SelectOnMouseButton(args.Button);
            }

            // Hides the cursor when the viewport's navigation uses hidden-cursor mode, and
            // restores it when a navigation continues without that mode.
            if (viewport.Navigation.IsHiddenCursorMode(focusHandler, focusDispatcher))
            {
                if (!cursorHidden)
                    BeginHiddenCursorNavigation();
            }
            else if (IsNavigating() && cursorHidden)
            {
                SetHiddenCursorNavigation(false);
            }
        }

        /// <summary>
        /// Only zoom uses this helper; pan and rotate run the same test inline.
        /// </summary>
        private bool IsNavigationButtonPressed(ZoomSettings zoom)
        {
            return zoom.Enabled && IsButtonAndModifierPressed(zoom.MouseButton);
        }

        /// <summary>
        /// The pressed buttons must equal the configured button exactly, so holding a second button
        /// fails the test. The modifier can match through the dispatcher or through the Forms
        /// modifier state.
        /// </summary>
        private bool IsButtonAndModifierPressed(MouseButton button)
        {
            if ((int) System.Windows.Forms.Control.MouseButtons != (int) button.Button)
                return false;

            return focusDispatcher.IsModifierPressed(button.ModifierKey) || (int) System.Windows.Forms.Control.ModifierKeys == (int) button.ModifierKey;
        }

        /// <summary>
        /// Remembers the interrupted action in previousAction and switches ActionMode while
        /// ActionInProgress is set. ApplyActionMode therefore only records the action, and the
        /// cursor is then set here directly.
        /// </summary>
        private void BeginNavigationAction(actionType action, cursorType cursor)
        {
            SetNavigating(true);
            previousAction = currentAction;
            ActionInProgress = true;
            ActionMode = action;
            ActionInProgress = false;
            ApplyCursorType(cursor);
        }

        /// <summary>
        /// With checkOnly the method only reports whether the zoom button and modifier are pressed.
        /// Otherwise it starts zooming from the press point and returns true without checking the
        /// button. Pan and rotate below follow the same pattern.
        /// </summary>
        private bool TryStartZoom(MouseEventArgs e, Viewport viewport, bool checkOnly)
        {
            if (checkOnly)
                return IsNavigationButtonPressed(GetZoomSettings());

            BeginNavigationAction(actionType.Zoom, cursorType.Zoom);
            lastMouseDownPoint = e.Location;
            return true;
        }

        private bool TryStartPan(MouseEventArgs e, Viewport viewport, bool checkOnly)
        {
            if (checkOnly)
                return GetPanSettings().Enabled && IsButtonAndModifierPressed(GetPanSettings().MouseButton);

            BeginNavigationAction(actionType.Pan, cursorType.Pan);
            lastMouseDownPoint = e.Location;
            return true;
        }

        private bool TryStartRotate(MouseEventArgs e, Viewport viewport, bool checkOnly)
        {
            if (checkOnly)
                return GetRotateSettings().Enabled && IsButtonAndModifierPressed(GetRotateSettings().MouseButton);

            BeginNavigationAction(actionType.Rotate, cursorType.Rotate);
            // Rotation needs its starting point and the manipulator, so it is initialised at the
            // press location with the configured rotation mode.
            viewport.InitRotation(e.Location, objectManipulator, GetRotateSettings().RotationMode);
            lastMouseDownPoint = e.Location;
            return true;
        }

        /// <summary>
        /// Disposes the entities cached for selection display and fast zoom. SelectedEntities
        /// becomes null, while FastZoomEntities becomes an empty array.
        /// </summary>
        internal void DisposeEntities()
        {
            if (SelectedEntities != null)
            {
                foreach (Entity entity in SelectedEntities)
                    entity.Dispose();

                SelectedEntities = null;
            }

            if (FastZoomEntities != null)
            {
                foreach (Entity entity in FastZoomEntities)
                    entity.Dispose();

                FastZoomEntities = new Entity[0];
            }
        }

        #endregion

        #region [Protected]

        /// <summary>
        /// Polygon selection counts as a drag action, so it also sets IsPainting in
        /// HandleMouseDown.
        /// </summary>
        protected bool IsDragAction()
        {
            return currentAction == actionType.ZoomWindow || currentAction == actionType.SelectVisibleByBox || currentAction == actionType.SelectByBox || currentAction == actionType.SelectByBoxEnclosed || IsSelectByPolygonAction();
        }

        #endregion

        #region [Public]

        #region [Events]

        /// <summary>
        /// Occurs when the background work has completed.
        /// </summary>
        [Category("Environment"), Description("Occurs when the background work has completed.")]
        public event WorkCompletedEventHandler WorkCompleted
        {
            add { workCompletedHandler += value; }
            remove { workCompletedHandler -= value; }
        }

        /// <summary>
        /// Occurs when the background work is cancelled.
        /// </summary>
        [Category("Environment"), Description("Occurs when the background work is cancelled.")]
        public event WorkCancelledEventHandler WorkCancelled
        {
            add { workCancelledHandler += value; }
            remove { workCancelledHandler -= value; }
        }

        /// <summary>
        /// Occurs when the background work has failed.
        /// </summary>
        [Category("Environment"), Description("Occurs when the background work has failed.")]
        public event WorkFailedEventHandler WorkFailed
        {
            add { workFailedHandler += value; }
            remove { workFailedHandler -= value; }
        }

        /// <summary>
        /// Each Fire method raises its event only when at least one handler is subscribed.
        /// </summary>
        protected void FireWorkCompleted(WorkCompletedEventArgs e)
        {
            if (workCompletedHandler != null) workCompletedHandler(this, e);
        }

        protected void FireWorkCancelled(EventArgs e)
        {
            if (workCancelledHandler != null) workCancelledHandler(this, e);
        }

        protected void FireWorkFailed(WorkFailedEventArgs e)
        {
            if (workFailedHandler != null) workFailedHandler(this, e);
        }

        #endregion

        #region [Properties]

        [Category("Environment - Selection")]
        public int PickBoxSize
        {
            // Returns the pick tolerance scaled to the display. Example: tolerance 8 at a scaling
            // height of 1.5 gives 12.
            get { return (int) (PickTolerance * devDept.Geometry.Utility.GetScalingLevel().Height); }
            set
            {
                // The value is clamped to 4..32 before being stored. Both the WPF and Forms pick
                // cursors are then rebuilt so the box drawn matches the new size.
                devDept.Geometry.Utility.LimitRange(4, ref value, 32);

                PickTolerance = value;

                pickCursor = new Cursor(LoadPickCursor());
                ReplaceCursor(cursorType.Pick, pickCursor);

                if (!IsWpfOnly())
                {
                    GetFormsCursorMap().PickCursor = new System.Windows.Forms.Cursor(LoadPickCursor());
                    GetFormsCursorMap().SwapCursor(cursorType.Pick, GetFormsCursorMap().PickCursor);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool MultipleSelection
        {
            get { return isWorkRunning; }
            set { isWorkRunning = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Dictionary<cursorType, Cursor> CursorTypes
        {
            // Null until ResetCursorTypes has created the map.
            get { return cursorTypeMap; }
        }

        [Browsable(false)]
        public actionType ActionMode
        {
            get { return (actionType) GetValue(ActionModeProperty); }
            // SetCurrentValue leaves any binding on ActionModeProperty in place and still runs
            // CoerceActionMode, which applies the new mode.
            set { SetCurrentValue(ActionModeProperty, value); }
        }

        #endregion

        #region [Cursors]

        /// <summary>
        /// Sets the cursor on the WPF control and, when hosted, a converted copy on the Forms focus
        /// target.
        /// </summary>
        public void SetCursor(Cursor cursor)
        {
            if (!IsWpfOnly() && focusTarget != null)
            {
                cursorType mappedType;
                focusTarget.Cursor = ToFormsCursor(cursor, out mappedType);
            }

            Cursor = cursor;
        }

        /// <summary>
        /// Makes cursor the default in every map. It is shown immediately only when ActionMode is
        /// None; during other actions it is used once the action ends.
        /// </summary>
        public void SetDefaultCursor(Cursor cursor)
        {
            ActiveCursor = cursor;

            if (!IsWpfOnly())
            {
                cursorType mappedType;
                GetFormsCursorMap().DefaultCursor = ToFormsCursor(cursor, out mappedType);

                ReplaceCursor(cursorType.Default, ActiveCursor);
                GetFormsCursorMap().SwapCursor(cursorType.Default, GetFormsCursorMap().DefaultCursor);

                if (ActionMode == actionType.None)
                {
                    Cursor = ActiveCursor;
                    if (focusTarget != null)
                        focusTarget.Cursor = GetFormsCursorMap().DefaultCursor;
                }
            }
            else
            {
                ReplaceCursor(cursorType.Default, ActiveCursor);

                if (ActionMode == actionType.None)
                    Cursor = ActiveCursor;
            }
        }

        public Cursor GetDefaultCursor()
        {
            return ActiveCursor;
        }

        /// <summary>
        /// Draws a square outline of PickBoxSize pixels in a 32x32 cursor. The XOR bit is set on
        /// the inner ring, at 1 and size-2, which shows as white. The mask is opaque on both the
        /// inner and outer rings, at 0 and size-1, so the outer ring shows black. For size 8,
        /// columns 0 and 7 are black, 1 and 6 are white, and 2 to 5 are transparent.
        /// </summary>
        public override Stream LoadPickCursor()
        {
            int width = 32;
            int height = 32;

            bool[,] image = new bool[width, height];
            bool[,] mask = new bool[width, height];

            int size = PickBoxSize;

            for (int y = 0; y < image.GetUpperBound(1) + 1; y++)
            {
                for (int x = 0; x < image.GetUpperBound(0) + 1; x++)
                {
                    image[x, y] = (x == 1 && y > 0 && y < size - 1) ||
                                  (y == 1 && x > 0 && x < size - 1) ||
                                  (x == size - 2 && y > 0 && y < size - 1) ||
                                  (y == size - 2 && x > 0 && x < size - 1);

                    mask[x, y] = !((x <= 1 && y < size) ||
                                   (y <= 1 && x < size) ||
                                   (x == size - 2 && y < size) ||
                                   (y == size - 2 && x < size) ||
                                   (x == size - 1 && y < size) ||
                                   (y == size - 1 && x < size));
                }
            }

            return BuildPickCursorStream(image, mask);
        }

        #endregion

        #endregion

        #endregion
    }
}
