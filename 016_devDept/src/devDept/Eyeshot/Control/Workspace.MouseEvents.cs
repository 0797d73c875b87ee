/*
 * Maps each interaction mode to a cursor, switches the workspace between action modes, resets
 * selection state when the selection filter changes, builds the pick-box cursor as an in-memory
 * .cur image, and routes a mouse press to toolbars, zoom/pan/rotate or selection. Setting
 * ActionMode goes through a dependency-property coercion into ApplyActionMode, which updates the
 * viewport, the cursor and the toolbar button states, and may repaint. A shared counter
 * (actionIndex) can suppress this: the TryBegin* methods raise it while switching to Zoom, Pan or
 * Rotate, so only currentAction changes and they set the cursor themselves. ProcessMouseDown gives
 * toolbars, the progress bar and the viewport's gfw the first chance at a press, then starts
 * navigation, then selection. Cursors live in two places: the WPF Cursor through CursorTypes, and,
 * when the native renderer flag is off, the hosted Forms control through the cursor manager's map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using cc = System.Windows.Forms.Control;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
        #region Public methods

        #region SetCursor

        /// <summary>
        /// Clears the registry through RecreateCursorTypes before filling it. The Default entry
        /// takes whatever CurrentCursor is at this moment; SetDefaultCursor replaces it later.
        /// </summary>
        internal void InitializeCursorTypes()
        {
            RecreateCursorTypes();
            CursorTypes.Add(cursorType.Default, CurrentCursor);
            CursorTypes.Add(cursorType.ZoomWindow, CursorFirst);
            CursorTypes.Add(cursorType.Zoom, CursorSecond);
            CursorTypes.Add(cursorType.Pan, CursorThird);
            CursorTypes.Add(cursorType.Rotate, CursorFourth);
            CursorTypes.Add(cursorType.Pick, CursorFallback);
            CursorTypes.Add(cursorType.Cross, System.Windows.Input.Cursors.Cross);
            CursorTypes.Add(cursorType.Arrow, System.Windows.Input.Cursors.Arrow);
            CursorTypes.Add(cursorType.Hand, System.Windows.Input.Cursors.Hand);
            CursorTypes.Add(cursorType.Help, System.Windows.Input.Cursors.Help);
            CursorTypes.Add(cursorType.IBeam, System.Windows.Input.Cursors.IBeam);
            CursorTypes.Add(cursorType.No, System.Windows.Input.Cursors.No);
            CursorTypes.Add(cursorType.UpArrow, System.Windows.Input.Cursors.UpArrow);
            CursorTypes.Add(cursorType.AppStarting, System.Windows.Input.Cursors.AppStarting);
            CursorTypes.Add(cursorType.SizeAll, System.Windows.Input.Cursors.SizeAll);
            CursorTypes.Add(cursorType.SizeNESW, System.Windows.Input.Cursors.SizeNESW);
            CursorTypes.Add(cursorType.SizeNS, System.Windows.Input.Cursors.SizeNS);
            CursorTypes.Add(cursorType.SizeNWSE, System.Windows.Input.Cursors.SizeNWSE);
            CursorTypes.Add(cursorType.SizeWE, System.Windows.Input.Cursors.SizeWE);
            CursorTypes.Add(cursorType.Wait, System.Windows.Input.Cursors.Wait);
            CursorTypes.Add(cursorType.PanEast, System.Windows.Input.Cursors.ScrollE);
            CursorTypes.Add(cursorType.PanNE, System.Windows.Input.Cursors.ScrollNE);
            CursorTypes.Add(cursorType.PanNorth, System.Windows.Input.Cursors.ScrollN);
            CursorTypes.Add(cursorType.PanNW, System.Windows.Input.Cursors.ScrollNW);
            CursorTypes.Add(cursorType.PanSE, System.Windows.Input.Cursors.ScrollSE);
            CursorTypes.Add(cursorType.PanSouth, System.Windows.Input.Cursors.ScrollS);
            CursorTypes.Add(cursorType.PanSW, System.Windows.Input.Cursors.ScrollSW);
            CursorTypes.Add(cursorType.PanWest, System.Windows.Input.Cursors.ScrollW);
        }

        /// <summary>
        /// Disposes any previous registry before a new one replaces it. When the native renderer
        /// flag is off, the new registry gets an empty Forms cursor map, which ApplyActionCursor
        /// checks for before it sets the hosted control's cursor.
        /// </summary>
        internal void RecreateCursorTypes()
        {
            if (CursorTypes != null)
            {
                ((CursorRegistry)CursorTypes).Dispose();
                CursorTypes = null;
            }

            CursorTypes = new CursorRegistry(this);

            if (!UsesNativeRendererFlag())
            {
                ((CursorRegistry)CursorTypes).SetCursorMap(new Dictionary<cursorType, System.Windows.Forms.Cursor>());
            }
        }

        /// <summary>
        /// Writes only when the cursor differs from what GetCursorType returns now, which may be
        /// the CurrentCursor fallback. When c is true, that previous cursor is then passed to
        /// ReleaseCursor.
        /// </summary>
        internal void SetCursorType(cursorType a, System.Windows.Input.Cursor b, bool c)
        {
            System.Windows.Input.Cursor d = GetCursorType(a) as System.Windows.Input.Cursor;
            if (b != d)
            {
                CursorTypes[a] = b;

                if (c)
                {
                    ReleaseCursor(ref d);
                }
            }
        }

        /// <summary>
        /// Fills a slot only when the key is absent or maps to null, and releases the cursor that
        /// was returned before.
        /// </summary>
        internal void SetCursorTypeIfMissing(cursorType a, System.Windows.Input.Cursor b)
        {
            if (!(CursorTypes.ContainsKey(a)) || CursorTypes[a] == null)
            {
                this.SetCursorType(a, b, true);
            }
        }

        /// <summary>
        /// Returns the registered cursor for a, or CurrentCursor when a has no entry. The return
        /// type is object, so callers cast it.
        /// </summary>
        internal object GetCursorType(cursorType a)
        {
            System.Windows.Input.Cursor b;
            if (CursorTypes.TryGetValue(a, out b))
            {
                return b;
            }
            return this.CurrentCursor;
        }

        /// <summary>
        /// Captures the current WPF and Forms cursors before changing them, so the caller can
        /// restore them with RestoreCursors. The Forms cursor is only set when the renderer flag is
        /// off, a hosted control exists and the cursor map has been created.
        /// </summary>
        internal CursorContainer ApplyActionCursor(cursorType a)
        {
            var b = CaptureCursorState();

            if ((this.UsesNativeRendererFlag() == false) && this.HostedControl != null && this.GetCursorManager().GetCursorMap() != null)
            {
                this.HostedControl.Cursor = this.GetCursorManager().GetCursor(a);
            }

            if (CursorTypes != null)
            {
                this.Cursor = (System.Windows.Input.Cursor)GetCursorType(a);
            }

            return b;
        }
        #endregion

        #region IncrementActionDepth and DecrementActionDepth

        /// <summary>
        /// Nesting counter for suppressing refresh. Push and Pop must come in pairs around a
        /// change.
        /// </summary>
        internal void PushRefreshSuppression() { this.actionIndex++; }
        /// <summary>
        /// Clamped at zero, so an extra Pop cannot leave the counter negative.
        /// </summary>
        internal void PopRefreshSuppression() { if (this.actionIndex > 0) { this.actionIndex--; } }
        internal bool IsRefreshSuppressed() { return this.actionIndex > 0; }
        /// <summary>
        /// Example: AutoRefresh is false but design mode is on and the counter is 0, so this gives
        /// true. The same state with the counter at 1 gives false.
        /// </summary>
        internal bool ShouldAutoRefresh() { return (this.AutoRefresh || this.IsDesignMode()) && !this.IsRefreshSuppressed(); }
        #endregion

        #region ActionMode

        /// <summary>
        /// Gets/sets current action mode.
        /// </summary>
        [Browsable(false)]
        public actionType ActionMode
        {
            get { return (actionType)GetValue(ActionModeProperty); }
            // SetCurrentValue changes the value without removing a binding on ActionModeProperty,
            // and it routes through CoerceActionMode.
            set { SetCurrentValue(ActionModeProperty, value); }
        }

        /// <summary>
        /// Applies the mode here in the coercion callback rather than in OnActionModeChanged, then
        /// returns the value unchanged.
        /// </summary>
        private static object CoerceActionMode(DependencyObject a, object b)
        {
            ApplyActionMode((actionType)b, (Workspace)a);
            return b;    // OK: Returned value is same as input value.
        }

        private static void OnActionModeChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            // Nothing to do here.
        }

        /// <summary>
        /// While refresh is suppressed, only currentAction changes. PreviousAction, the cursor, the
        /// toolbars and the polygon selection stay as they were, so a temporary switch to Zoom, Pan
        /// or Rotate from TryBegin* leaves PreviousAction alone.
        /// </summary>
        private static void ApplyActionMode(actionType a, Workspace b)
        {
            if (b.IsRefreshSuppressed())
            {
                b.currentAction = a;
                return;
            }

            b.PreviousAction = b.currentAction;
            b.currentAction = a;

            // You can happen to work with the Workspace.ActionMode property even if the workspace has no viewports added yet.
            if (b.Viewports.Count == 0) return;

            // Tells the active viewport through goj whether any action other than None is now set.
            b.ActiveViewport().goj(b.currentAction != actionType.None);

            // Resets to the default cursor first. UpdateToolBarButtons below puts the
            // action-specific cursor back unless hidden lines are enabled.
            b.SetCursor(b.GetDefaultCursor());

            // The throw happens after currentAction and PreviousAction have already been updated.
            if (b.IsSelectByAction(a) && b.Manipulator != null && b.Manipulator.ezf()) throw new EyeshotException(ResourceStrings.GetString(-579723));

            UpdateToolBarButtons(b);
            b.RefreshAfterAction();

            // Calls cqs on the polygon selection only when the mode really changed and no
            // navigation is in progress.
            if (b.PreviousAction != b.currentAction && b.IsNavigationActive == false)
            {
                b.PolygonSelection.cqs();
            }
        }

        /// <summary>
        /// Chooses the toolbar button type for the current action; every other action maps to null,
        /// so no button is picked. Only visible toolbars of the active viewport are visited.
        /// </summary>
        internal static void UpdateToolBarButtons(Workspace a)
        {
            System.Type u;
            switch (a.currentAction)
            {
                case actionType.Zoom:
                    u = typeof(ZoomToolBarButton);
                    break;
                case actionType.Pan:
                    u = typeof(PanToolBarButton);
                    break;
                case actionType.Rotate:
                    u = typeof(RotateToolBarButton);
                    break;
                case actionType.ZoomWindow:
                    u = typeof(ZoomWindowToolBarButton);
                    break;
                case actionType.ZoomToFit:
                    u = typeof(MagnifyingGlassToolBarButton);
                    break;
                default:
                    u = null;
                    break;
            }

            for (int i = 0; i < a.ActiveViewport().ToolBars.Count; i++)
            {
                ToolBar p = a.ActiveViewport().ToolBars[i];
                if (p != null && p.Visible)
                {
                    ToolBarButtonList m = p.Buttons;

                    // With hidden lines disabled, every default button of the toolbar gets fvz
                    // before the matching one gets fvy.
                    if (a.IsHiddenLinesEnabled == false && m != null)
                        foreach (ToolBarButton n in m)
                            if (n.IsDefaultButton())
                                n.fvz();

                    ToolBarButton q = null;

                    if (u != null)
                    {
                        // The comparison uses the exact runtime type, so a subclass of the chosen
                        // button type does not match. Only the first match in each toolbar is
                        // used.
                        for (int o = 0; o < m.Count; o++)
                        {
                            if (m[o].GetType() == u)
                            {
                                q = m[o];
                                break;
                            }
                        }

                        if (q != null)
                        {
                            q.fvy();
                        }
                    }
                }
            }

            // The action cursor is applied once, after all toolbars have been handled, and only
            // when hidden lines are disabled.
            if (a.IsHiddenLinesEnabled == false)
            {
                a.ApplyActionCursor(a.GetActionCursorType());
            }
        }

        /// <summary>
        /// The stack holds the nested block references from the outside in. Reverse walks it from
        /// the first pushed (outermost) reference to the top. Each reference must be in the entity
        /// list of the level above, starting from Entities. Example: push A, then B, where B is
        /// inside A's block; A is checked in Entities and B in Blocks[A.BlockName].Entities.
        /// </summary>
        internal void SetActiveBlockPath(Stack<BlockReference> a)
        {
            if (a != null)
            {
                IEnumerable<BlockReference> c = a.Reverse();
                IList<Entity> d = this.Entities;

                foreach (BlockReference b in c)
                {
                    if (d.Contains(b) == false)
                    {
                        // Throws before BlockStack is assigned, so an invalid path leaves the
                        // previous path in place. A null stack skips the check and clears the
                        // path.
                        throw new EyeshotException(ResourceStrings.GetString(-579671));
                    }

                    d = this.Blocks[b.BlockName].Entities;
                }
            }

            BlockStack = a;
            UpdateVisibleSelection();
        }
        #endregion

        #region AssemblySelectionType

        /// <summary>
        /// Defines how items groups resulting from assembly analysis are selected when using mouse.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal assemblySelectionType AssemblySelectionState
        {
            get { return assemblySelection; }
            set
            {
                assemblySelection = value;

                // Resets the captured z-buffer view only on the active viewport, and only when
                // there is at least one viewport.
                if (Viewports.Count > 0)
                {
                    this.ActiveViewport().Camera.ZBufferData.ResetCapturedView();
                }
            }
        }

        #endregion

        #region SelectionFilter

        /// <summary>
        /// Lists the flag combinations that are accepted. Any other value, for example Entity |
        /// Face, falls through and throws.
        /// </summary>
        private void ValidateSelectionFilter(selectionFilterType a)
        {
            bool b = true;
            switch (a)
            {
                case selectionFilterType.Entity:
                case selectionFilterType.Vertex:
                case selectionFilterType.Edge:
                case selectionFilterType.Vertex | selectionFilterType.Edge:
                case selectionFilterType.Face:
                case selectionFilterType.Vertex | selectionFilterType.Face:
                case selectionFilterType.Edge | selectionFilterType.Face:
                case selectionFilterType.Vertex | selectionFilterType.Edge | selectionFilterType.Face:
                case selectionFilterType.Curve:
                case selectionFilterType.ControlPoint:
                case selectionFilterType.Fit:
                case selectionFilterType.CurveSeg:
                case selectionFilterType.Fit | selectionFilterType.CurveSeg:
                    b = false;
                    break;
            }

            if (b)
            {
                // Builds the message from every defined flag that shares a bit with the rejected
                // value, in enum order.
                selectionFilterType[] c = (selectionFilterType[])Enum.GetValues(typeof(selectionFilterType));
                StringBuilder d = new StringBuilder(ResourceStrings.GetString(-579645));
                // The separator starts empty and is set after the first name is added, so it only
                // appears between names.
                string e = string.Empty;
                foreach (selectionFilterType f in c)
                {
                    if ((a & f) != 0)
                    {
                        d.Append($"{e}{f}");
                        e = ResourceStrings.GetString(-572524);
                    }
                }

                throw new EyeshotException(d.ToString());
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal selectionFilterType SelectionFilter
        {
            get { return this.selectionFilter; }
            set
            {
                // Validation and clearing of the old selection run only when the value changes.
                // The selection images are cleared on every set, even when the value is the same.
                bool b = (this.selectionFilter == value) == false;

                // Keeps the old filter, because the selection to clear is the one made under that
                // filter.
                selectionFilterType c = this.selectionFilter;

                if (b) ValidateSelectionFilter(value);

                this.selectionFilter = value;

                foreach (Viewport a in this.Viewports)
                {
                    a.Camera.ZBufferData.SelectionImage.Clear();
                }

                if (b)
                {
                    switch (c)
                    {
                        // For single-kind filters, a specific helper clears that kind of selection
                        // on the entities of each block in Blocks.
                        case selectionFilterType.Entity:
                            foreach (Block a in Blocks)
                            {
                                this.DeselectEntities(a.Entities);
                            }
                            break;
                        case selectionFilterType.Face:
                            foreach (Block a in Blocks)
                            {
                                this.ClearFacesSelection(a.Entities);
                            }
                            break;
                        case selectionFilterType.Edge:
                            foreach (Block a in Blocks)
                            {
                                this.ClearEdgesSelection2(a.Entities);
                            }
                            break;
                        case selectionFilterType.Vertex:
                            foreach (Block a in Blocks)
                            {
                                this.ClearVerticesSelection2(a.Entities);
                            }
                            break;
                        default:
                            // Starts as a do-nothing handler. Curve and ControlPoint replace it;
                            // the other filters add to it with +=, so each bit in a combined
                            // filter adds its own clearing step. Example: an old Edge | Face
                            // filter runs both the face clearing and ClearBrepSelection on each
                            // entity.
                            EntityActionHandler t = (Entity d) => { };
                            if (c == selectionFilterType.Curve)
                            {
                                t = DefaultToolBarFilters.Instance.ClearCurveSelection;
                            }
                            else if (c == selectionFilterType.ControlPoint)
                            {
                                t = DefaultToolBarFilters.Instance.ClearRegionSelection;
                            }
                            else
                            {
                                // Fit and CurveSeg share one handler, so Fit | CurveSeg adds it
                                // only once.
                                if (((c & selectionFilterType.Fit) != 0) || ((c & selectionFilterType.CurveSeg) != 0))
                                {
                                    t += (Entity d) =>
                                        {
                                            SketchEntity e = d as SketchEntity;
                                            if (e != null) { e.ClearSketchCurvesSelection(selectionStatusType.Undefined); }
                                        };
                                }

                                if ((c & selectionFilterType.Face) != 0)
                                {
                                    t += (Entity d) => { d.ClearSelectionFaces(selectionStatusType.Undefined); };
                                }

                                if ((c & selectionFilterType.Edge) != 0)
                                {
                                    t += DefaultToolBarFilters.Instance.ClearBrepSelection;
                                }

                                if ((c & selectionFilterType.Vertex) != 0)
                                {
                                    t += (Entity d) =>
                                        {
                                            Brep e = d as Brep;
                                            if (e != null) { e.ClearVerticesSelection(selectionStatusType.Undefined); }
                                        };
                                }
                            }

                            // ApplySelectionAction also sets Selected to false after the handler
                            // runs on each entity.
                            foreach (Block a in Blocks)
                            {
                                this.ApplySelectionAction(a.Entities, t);
                            }
                            break;
                    }
                }
            }
        }

        private bool HasCustomSelectionFilter()
        {
            return this.IsSelectionFlagSet(this.ToSelectionFilterFlags(SelectionFilter));
        }

        /// <summary>
        /// Gives true when the Edge or Boundary bits are present along with some other bits.
        /// Example: Edge alone gives false; Edge combined with another flag gives true.
        /// </summary>
        private bool IsSelectionFlagSet(SubItemKind a)
        {
            if ((a != SubItemKind.Edge) && ((a & SubItemKind.Edge) == SubItemKind.Edge))
            {
                return true;
            }

            if ((a != SubItemKind.Boundary) && ((a & SubItemKind.Boundary) == SubItemKind.Boundary))
            {
                return true;
            }

            return false;
        }

        private void ApplySelectionAction(IList<Entity> a, EntityActionHandler b)
        {
            foreach (var c in a)
            {
                b(c);
                c.Selected = false;
            }
        }

        private void DeselectEntities(IList<Entity> a)
        {
            foreach (var c in a)
            {
                c.Selected = false;
            }
        }

        private void ClearFacesSelection(IList<Entity> a)
        {
            foreach (var c in a)
            {
                c.ClearSelectionFaces(selectionStatusType.Undefined);
                c.Selected = false;
            }
        }

        /// <summary>
        /// Only Brep entities are touched; any other entity keeps its Selected state.
        /// </summary>
        private void ClearEdgesSelection2(IList<Entity> a)
        {
            foreach (var c in a)
            {
                if (c is Brep)
                {
                    ((Brep)c).ClearEdgesSelection(selectionStatusType.Undefined);
                    c.Selected = false;
                }
            }
        }

        /// <summary>
        /// As with edges, only Brep entities are cleared and deselected.
        /// </summary>
        private void ClearVerticesSelection2(IList<Entity> a)
        {
            foreach (var c in a)
            {
                if (c is Brep)
                {
                    ((Brep)c).ClearVerticesSelection(selectionStatusType.Undefined);
                    c.Selected = false;
                }
            }
        }

        /// <summary>
        /// Only None, Zoom, Pan, Rotate, SelectByPick and SelectVisibleByPick lead to
        /// FlushPendingPaint; every other action returns without painting.
        /// </summary>
        private void RefreshAfterAction()
        {
            switch (this.currentAction)
            {
                case actionType.None:
                case actionType.Zoom:
                case actionType.Pan:
                case actionType.Rotate:
                case actionType.SelectByPick:
                case actionType.SelectVisibleByPick:
                    break;
                default:
                    return;
            }

            this.FlushPendingPaint();
        }

        /// <summary>
        /// Does nothing unless IsZoomLocked, which ProcessMouseDown sets when a drag action starts.
        /// It clears that lock, calls cqs on the polygon selection, and repaints and swaps buffers
        /// only when a render context exists.
        /// </summary>
        private void FlushPendingPaint()
        {
            if (this.IsZoomLocked)
            {
                this.IsZoomLocked = false;
                this.PolygonSelection.cqs();
                if (this.ActiveRenderContext != null)
                {
                    PaintBackBuffer();
                    SwapBuffers();
                }
            }
        }
        #endregion

        #region Cursors

        /// <summary>
        /// Pick-style actions use the Pick cursor and box or polygon actions use Cross. In either
        /// case the cursor falls back to Default while objectManipulator2.ezf() is true.
        /// </summary>
        internal cursorType GetActionCursorType()
        {
            switch (this.currentAction)
            {
                case actionType.Zoom:
                    return cursorType.Zoom;
                case actionType.Pan:
                    return cursorType.Pan;
                case actionType.Rotate:
                    return cursorType.Rotate;
                case actionType.SelectVisibleByPick:
                case actionType.SelectByPick:
                case actionType.SelectByPickNoPre:
                case actionType.ZoomToolTip:
                    if (this.objectManipulator2.ezf())
                    {
                        return cursorType.Default;
                    }

                    return cursorType.Pick;
                case actionType.ZoomWindow:
                    return cursorType.ZoomWindow;
                case actionType.SelectByBox:
                case actionType.SelectByPolygon:
                case actionType.SelectVisibleByBox:
                case actionType.SelectVisibleByPolygon:
                case actionType.SelectVisibleAll:
                case actionType.SelectByWindow:
                    if (this.objectManipulator2.ezf())
                    {
                        return cursorType.Default;
                    }

                    return cursorType.Cross;
                default:
                    return cursorType.Default;
            }
        }

        internal bool IsSelectByAction(actionType a)
        {
            return (IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction());
        }

        internal void RestoreCursors(CursorContainer a)
        {
            this.ApplyCursorContainer(a);
        }

        /// <summary>
        /// The Forms map is updated only when the native renderer flag is off, and the cursor type
        /// returned by ToFormsCursor is discarded. The WPF registry entry is written in both cases.
        /// </summary>
        internal void SetCursorFor(cursorType a, System.Windows.Input.Cursor b)
        {
            if (this.UsesNativeRendererFlag() == false)
            {
                cursorType d;
                this.GetCursorManager().GetCursorMap()[a] = this.ToFormsCursor(b, out d);
            }

            CursorTypes[a] = b;
        }

        /// <summary>
        /// Sets the cursor at once without changing the registry. The hosted Forms control gets the
        /// converted cursor only when it exists and the renderer flag is off.
        /// </summary>
        public void SetCursor(System.Windows.Input.Cursor cursor)
        {
            if (this.UsesNativeRendererFlag() == false && this.HostedControl != null)
            {
                cursorType a;
                this.HostedControl.Cursor = this.ToFormsCursor(cursor, out a);
            }

            this.Cursor = cursor;
        }

        internal CursorContainer CaptureCursorState()
        {
            // The Forms part is null when the native renderer is in use or there is no hosted
            // control.
            return new CursorContainer(this.Cursor, (this.UsesNativeRendererFlag() == false && this.HostedControl != null) ? this.HostedControl.Cursor : null);
        }

        /// <summary>
        /// CurrentCursor is set first, because the Default registry entry and the fallback in
        /// GetCursorType both read it.
        /// </summary>
        public void SetDefaultCursor(System.Windows.Input.Cursor cursor)
        {
            this.CurrentCursor = cursor;

            if (this.UsesNativeRendererFlag() == false)
            {
                cursorType a;
                this.GetCursorManager().DefaultCursor = this.ToFormsCursor(cursor, out a);

                // In the non-native path the previous Default cursor is released (true) and
                // replaced in the cursor manager. The native path below replaces it without
                // releasing it.
                this.SetCursorType(cursorType.Default, this.CurrentCursor, true);
                this.GetCursorManager().ReplaceCursor(cursorType.Default, this.GetCursorManager().DefaultCursor);

                if (this.ActionMode == actionType.None)
                {
                    this.Cursor = this.CurrentCursor;
                    if (this.HostedControl != null)
                    {
                        this.HostedControl.Cursor = this.GetCursorManager().DefaultCursor;
                    }
                }
            }
            else
            {
                this.SetCursorType(cursorType.Default, this.CurrentCursor, false);
            }

            // Applies the new default at once only while no action is active; otherwise the
            // action's cursor stays until the mode changes.
            if (this.ActionMode == actionType.None)
            {
                this.Cursor = this.CurrentCursor;
            }
        }

        public System.Windows.Input.Cursor GetDefaultCursor()
        {
            return this.CurrentCursor;
        }

        #endregion

        #region PickBox

        [DebuggerBrowsable(DebuggerBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsNavigationActive
        {
            // Setting this also passes the flag to the active viewport through goj.
            get { return isCursorChanged; }
            set
            {
                isCursorChanged = value;
                ActiveViewport().goj(isCursorChanged);
            }
        }

        /// <summary>
        /// Draws the pick box inside a fixed 32x32 grid, so a PickBoxSize above 32 is clipped. In
        /// c, true marks white pixels: a square outline one pixel in from the edge. In r, true
        /// marks transparent pixels; it is false on indices 0, 1, size-2 and size-1. Example with
        /// size 8: columns and rows 1 and 6 (inside the 1..6 range) are white; 0 and 7 are opaque
        /// with c false, so they show black; 2 to 5 are transparent.
        /// </summary>
        internal override System.IO.Stream LoadDefaultCursorStream()
        {
            int b = 32;
            bool[,] c = new bool[b, 32];
            bool[,] r = new bool[b, 32];
            int size = PickBoxSize;

            for (int i = 0; i < c.GetUpperBound(1) + 1; i++)
            {
                for (int j = 0; j < c.GetUpperBound(0) + 1; j++)
                {
                    c[j, i] = ((j == 1 && i > 0 && i < size - 1) ||
                            (i == 1 && j > 0 && j < size - 1) ||
                            (j == size - 2 && i > 0 && i < size - 1) ||
                            (i == size - 2 && j > 0 && j < size - 1));

                    r[j, i] = !((j <= 1 && i < size) ||
                            (i <= 1 && j < size) ||
                            (j == size - 2 && i < size) ||
                            (i == size - 2 && j < size) ||
                            (j == size - 1 && i < size) ||
                            (i == size - 1 && j < size));
                }
            }

            return BuildCursorStream(c, r);
        }

        /// <summary>
        /// Converts a couple of boolean matrices that represent a picking region and related binary mask to a MemoryStream that holds an image in cur file format.
        /// </summary>
        /// <param name="a">Boolean matrix representing where to show white pixels.</param>
        /// <param name="b">Boolean matrix representing the transparency mask.</param>
        /// <returns>Returns the MemoryStream holding the cur image</returns>
        private System.IO.MemoryStream BuildCursorStream(bool[,] a, bool[,] b)
        {
            // The first dimension is the width (x index j) and the second is the height.
            int c = a.GetUpperBound(0) + 1;
            int d = a.GetUpperBound(1) + 1;

            System.IO.MemoryStream g = new System.IO.MemoryStream();
            System.IO.BinaryWriter e = new System.IO.BinaryWriter(g);
            e.Write((ushort)0);                 // Reserved
            e.Write((ushort)2);                 // Type (2 = cursor, 1 = icon)
            e.Write((ushort)1);                 // Count

            WriteCursorHeader(e, c, d);
            // The height is doubled because the DIB height covers both masks. The XOR image mask a
            // is written first, then the AND transparency mask b.
            WriteBitmapInfoHeader(e, c, d * 2);
            WritePixelMask(e, a);
            WritePixelMask(e, b);

            e.Flush();
            g.Position = 0;

            return g;
        }

        /// <summary>
        /// Writes an ICONDIRENTRY structure in cur file section
        /// </summary>
        /// <param name="a">Reference to the BinaryWriter writing the cur file.</param>
        /// <param name="b">Cursor width.</param>
        /// <param name="c">Cursor height.</param>
        private void WriteCursorHeader(System.IO.BinaryWriter a, int b, int c)
        {
            // In the .cur format a width or height byte of 0 stands for 256, which is what the %
            // 256 gives for 256.
            a.Write((byte)(b % 256));           // Width
            a.Write((byte)(c % 256));           // Height

            a.Write((byte)2);                   // ColorCount
            a.Write((byte)0);                   // Reserved
            a.Write((ushort)(PickBoxSize / 2));       // Planes - Horizontal coordinate of hotspot in number of pixels from the left.
            a.Write((ushort)(PickBoxSize / 2));       // BitCount - Vertical coordinate of the hotspot in number of pixels from the top.

            // 48 is the 40-byte header plus the 8-byte two-color palette. Each mask row is padded
            // to whole 32-bit words. Example: 32x32 gives 48 + 1*4*32*2 = 304 bytes.
            a.Write((uint)(48 + CeilingDivide(b, 32) * 4 * c * 2));  // BytesInRes
            // Flushes so BaseStream.Position includes everything written. At this point that is 6
            // header bytes plus 12 entry bytes, so 18, and adding 4 for the offset field itself
            // gives 22, where the BITMAPINFOHEADER starts.
            a.Flush();

            a.Write((uint)a.BaseStream.Position + 4);    // ImageOffset
        }

        /// <summary>
        /// Writes a BITMAPINFOHEADER structure in cur file section
        /// </summary>
        /// <param name="a">Reference to the BinaryWriter writing the cur file.</param>
        /// <param name="b">Cursor width.</param>
        /// <param name="c">Cursor height.</param>
        private void WriteBitmapInfoHeader(System.IO.BinaryWriter a, int b, int c)
        {
            a.Write((uint)40);      // biSize (Specifies the number of bytes required by the structure.)
            a.Write(b);             // biWidth (Specifies the width of the bitmap, in pixels. )
            a.Write(c);             // biHeight (Specifies the height of the bitmap, in pixels. Set this member to 2 times the actual image height)
            a.Write((short)1);      // biPlanes (Specifies the number of planes for the target device. This value must be set to 1.)
            a.Write((short)1);      // biBitCount (Specifies the number of bits per pixel (bpp).)
            a.Write((uint)0);       // biCompression
            // Here c is already the doubled height, so this covers both masks. Example: 32 wide by
            // 64 gives 1*4*64 = 256, matching BytesInRes minus 48.
            a.Write((uint)(CeilingDivide(b, 32) * 4 * c));   // biSizeImage
            a.Write((int)0);        // biXPelsPerMeter
            a.Write((int)0);        // biYPelsPerMeter
            a.Write((uint)2);       // biClrUsed
            a.Write((uint)0);       // biClrImportant
            
            a.Write((uint)0);       // bmiColors in reverse Blue, Green, Red and Reserved order - black pixel
            a.Write((uint)16777215);// bmiColors - white pixel
        }

        /// <summary>
        /// Writes a boolean matrix in the cur file section.
        /// </summary>
        /// <param name="a">Reference to the BinaryWriter writing the cur file.</param>
        /// <param name="b">Boolean matrix to write.</param>
        private void WritePixelMask(System.IO.BinaryWriter a, bool[,] b)
        {
            // Packs pixels into a 32-bit word with the first pixel in the highest bit. Rows go
            // from the last index to the first, because a DIB with positive height is stored
            // bottom-up.
            uint c = 0;
            int e = 31;

            int f = b.GetUpperBound(0) + 1;
            int g = b.GetUpperBound(1) + 1;

            for (int i = g - 1; i >= 0; i--)
            {
                for (int j = 0; j < f; j++)
                {
                    // e is decremented after the shift, so the word is full once bit 0 is written
                    // and e becomes -1.
                    c |= (uint)(b[j, i] ? 1 : 0) << e--;
                    if (e < 0)
                    {
                        // BinaryWriter writes little-endian, so the bytes are reversed to put the
                        // first pixel's byte first. Example: only the first pixel set gives
                        // 0x80000000, reversed to 0x00000080, written as 80 00 00 00.
                        a.Write(ReverseByteOrder(c));
                        c = 0;
                        e = 31;
                    }
                }
                // Writes any partial word at the end of a row, so each row ends on a 32-bit
                // boundary as DIB rows require.
                if (e != 31)
                {
                    a.Write(ReverseByteOrder(c));
                    c = 0;
                    e = 31;
                }
            }
        }

        /// <summary>
        /// Calculate dividend and if there are any remainder increment.
        /// </summary>
        /// <param name="a">Dividend value.</param>
        /// <param name="b">Divisor value.</param>
        /// <returns>Resulting value in integer representation.</returns>
        private int CeilingDivide(int a, int b)
        {
            // Example: 33 and 32 give 1 with remainder 1, so the result is 2; 64 and 32 give 2.
            int c = a / b;
            if (a % b != 0) c++;

            return c;
        }

        /// <summary>
        /// Change input param from little-endian to big-endian representation and the other way round.
        /// </summary>
        /// <param name="a">Big-endian or little-endian integer representation.</param>
        /// <returns>Little-endian or big-endian integer representation.</returns>
        private uint ReverseByteOrder(uint a)
        {
            // Shifts bind tighter than &, and & tighter than |, so each byte moves to its mirrored
            // place. Example: 0x11223344 becomes 0x44332211.
            return a >> 24 | (a << 8) & 0xff0000 | (a >> 8) & 0xff00 | a << 24;
        }
        #endregion

        #region MouseDown

        /// <summary>
        /// Determine whether the current actionMode is one of the drag modes.
        /// </summary>
        /// <returns>A boolean value indicating whether the current actionMode is one of the drag modes or not.</returns>
        protected bool IsDragAction()
        {
            return this.currentAction == actionType.ZoomWindow || this.currentAction == actionType.SelectByBox || this.currentAction == actionType.SelectVisibleByBox ||
                    this.currentAction == actionType.SelectByWindow || IsSelectByPolygonAction();
        }

        /// <summary>
        /// Returns at once when there are no viewports. The previous mode is stored in lastAction
        /// and the button is passed to SceneController.cpe before anything else runs.
        /// </summary>
        internal void ProcessMouseDown(System.Windows.Forms.MouseEventArgs a)
        {
            if (this.Viewports.Count == 0)
            {
                return;
            }

            this.InputMode = mouseInputType.Standard;

            this.lastAction = this.ActionMode;
            this.SceneController.cpe(a.Button);

            if (this.UsesNativeRendererFlag())
            {
                ((System.Windows.UIElement)this.ImageHost).Focus();
            }
            else
            {
                this.HostedControl.Focus();
            }

            // The hovered viewport is updated from the raw location before the arguments are
            // converted for the active viewport. Conversion failure stops processing.
            this.UpdateHoveredViewport(a.Location);

            System.Windows.Forms.MouseEventArgs b = a;

            if (!this.ConvertMouseArgsForViewport(this.ActiveViewport(), ref b)) { return; }

            Viewport c = this.ActiveViewport();
            // Toolbars, the progress bar and gfw get the original, unconverted arguments. The
            // first that handles the press ends processing.
            foreach (ToolBar q in c.ToolBars)
            {
                if (q.Visible && q.fue(this, a))
                {
                    return;
                }
            }

            if (this.progressBar.fcr() && this.progressBar.fdp(this, a))
            {
                return;
            }
            
            if (c.gfw != null)
            {
                if (c.gfw.gdk(a, c))
                {
                    return;
                }
            }

            bool d = IsNavigationInput(a);

            // Navigation can start when no drag lock is set, during a polygon selection, or when
            // the input is navigation input. Navigation input also clears the lock and calls cqs
            // on any polygon selection in progress.
            if ((this.IsZoomLocked == false || IsSelectByPolygonAction()) || d)
            {
                if (d)
                {
                    this.IsZoomLocked = false;

                    if (IsSelectByPolygonAction())
                    {
                        this.PolygonSelection.cqs();
                    }
                }

                // Called for any button; a navigation mode is entered only when a configured
                // button and modifier match.
                StartZoomPanRotate(b, c);
            }

            // When the pressed button matches the rotation button, automatic center of rotation is
            // turned off before Mouse3D.emm runs.
            if ((int)a.Button == (int)this.ActiveViewport().Rotate.MouseButton.Button)
            {
                this.Mouse3D.AutoCenterOfRotation = false;
                this.Mouse3D.emm(c, a);
            }

            this.UpdateSortedEntities();
            this.formTimer.Stop();

            // With the left button, the manipulator gets the press first. A drag action sets the
            // zoom lock and records where the drag began. Otherwise a pick selection runs, but
            // only when no navigation is active.
            if (a.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.objectManipulator2.ezf() && this.objectManipulator2.eyw(a, c)) return;

                if (IsDragAction())
                {
                    this.IsZoomLocked = true;
                    this.lastMousePosition = b.Location;
                    this.mouseDownPosition = b.Location;
                }
                else if (this.IsNavigationActive == false)
                {
                    ProcessPickSelection(a.Button);
                }
            }
            else if (this.IsNavigationActive == false)
            {
                ProcessPickSelection(a.Button);
            }

            // When Navigation.euy accepts the press and no update is running, a navigation session
            // begins and the method returns. Otherwise, a navigation that is active during an
            // update gets its hold released.
            if (c.Navigation.euy(this.SceneController, this.FocusBridge))
            {
                if (this.isUpdating == false)
                {
                    BeginNavigationSession();
                    return;
                }
            }
            else if (this.IsNavigationActive && this.isUpdating)
            {
                SetNavigationHold(false);
            }
        }

        /// <summary>
        /// Converts the WPF arguments so both input stacks go through the same WinForms-based path.
        /// </summary>
        internal void ProcessMouseDown(System.Windows.Input.MouseButtonEventArgs a)
        {
            this.ProcessMouseDown(WorkspaceBase.ToWinFormsMouseArgs(this, a));
        }

        /// <summary>
        /// When c is true this only tests: zoom must be enabled, the buttons held right now (read
        /// from Control.MouseButtons, not from the event) must equal the configured button, and the
        /// modifier must be accepted by FocusBridge.bwk or match Control.ModifierKeys exactly. When
        /// c is false it enters zoom mode.
        /// </summary>
        private bool TryBeginZoom(System.Windows.Forms.MouseEventArgs a, Viewport b, bool c)
        {
            if (c)
            {
                if (b.Zoom.Enabled && (int)System.Windows.Forms.Control.MouseButtons == (int)b.Zoom.MouseButton.Button &&
                    (this.FocusBridge.bwk(b.Zoom.MouseButton.ModifierKey) || (int)System.Windows.Forms.Control.ModifierKeys == (int)b.Zoom.MouseButton.ModifierKey))
                {
                    return true;
                }

                return false;
            }

            this.IsNavigationActive = true;
            // Keeps the interrupted action in currentAction2.
            this.currentAction2 = this.currentAction;

            // Under suppression, ApplyActionMode only records Zoom, so the cursor is set by hand
            // on the next step.
            this.PushRefreshSuppression();
            this.ActionMode = actionType.Zoom;
            this.PopRefreshSuppression();

            this.ApplyActionCursor(cursorType.Zoom);

            this.lastMousePosition = a.Location;
            return true;
        }

        /// <summary>
        /// Same test and commit as TryBeginZoom, applied to the pan binding.
        /// </summary>
        private bool TryBeginPan(System.Windows.Forms.MouseEventArgs a, Viewport b, bool c)
        {
            if (c)
            {
                if (b.Pan.Enabled && (int)System.Windows.Forms.Control.MouseButtons == (int)b.Pan.MouseButton.Button &&
                    (this.FocusBridge.bwk(b.Pan.MouseButton.ModifierKey) || (int)System.Windows.Forms.Control.ModifierKeys == (int)b.Pan.MouseButton.ModifierKey))
                {
                    return true;
                }

                return false;
            }

            this.IsNavigationActive = true;
            this.currentAction2 = this.currentAction;

            this.PushRefreshSuppression();
            this.ActionMode = actionType.Pan;
            this.PopRefreshSuppression();

            this.ApplyActionCursor(cursorType.Pan);

            this.lastMousePosition = a.Location;
            return true;
        }

        /// <summary>
        /// Same as TryBeginZoom for rotation. On commit it also calls gnq on the viewport with the
        /// press location and rotation mode.
        /// </summary>
        private bool TryBeginRotate(System.Windows.Forms.MouseEventArgs a, Viewport b, bool c)
        {
            if (c)
            {
                if (b.Rotate.Enabled && (int)System.Windows.Forms.Control.MouseButtons == (int)b.Rotate.MouseButton.Button &&
                    (this.FocusBridge.bwk(b.Rotate.MouseButton.ModifierKey) || (int)System.Windows.Forms.Control.ModifierKeys == (int)b.Rotate.MouseButton.ModifierKey))
                {
                    return true;
                }

                return false;
            }

            this.IsNavigationActive = true;
            this.currentAction2 = this.currentAction;

            this.PushRefreshSuppression();
            this.ActionMode = actionType.Rotate;
            this.PopRefreshSuppression();

            this.ApplyActionCursor(cursorType.Rotate);

            b.gnq(a.Location, this.objectManipulator2, b.Rotate.RotationMode);
            this.lastMousePosition = a.Location;
            return true;
        }

        /// <summary>
        /// Starts zooming, panning or rotating the viewport.
        /// </summary>
        /// <param name="e">State of the mouse.</param>
        /// <param name="viewport">Viewport that will be zoomed or zoomed or refreshed.</param>
        protected internal void StartZoomPanRotate(System.Windows.Forms.MouseEventArgs e, Viewport viewport)
        {
            // Calls BeginFrame first when a redraw is pending.
            if (this.IsRedrawPending)
            {
                BeginFrame();
            }

            // Each key is the binding's modifier code plus 1, 2 or 3. Sorting by key from high to
            // low tests bindings with a higher modifier code first. With equal codes, Rotate (+3)
            // is tested before Pan (+2) and Pan before Zoom (+1). Only the first binding that
            // passes its test is committed.
            Dictionary<int, Delegate> v = new Dictionary<int, Delegate>();

            v.Add((int)(ModifierKeyExtensions.ToCode(viewport.Zoom.MouseButton.ModifierKey)) + 1,
                new Func<System.Windows.Forms.MouseEventArgs, Viewport, bool, bool>(TryBeginZoom));
            v.Add((int)(ModifierKeyExtensions.ToCode(viewport.Pan.MouseButton.ModifierKey)) + 2,
                new Func<System.Windows.Forms.MouseEventArgs, Viewport, bool, bool>(TryBeginPan));
            v.Add((int)(ModifierKeyExtensions.ToCode(viewport.Rotate.MouseButton.ModifierKey)) + 3,
                new Func<System.Windows.Forms.MouseEventArgs, Viewport, bool, bool>(TryBeginRotate));

            foreach (KeyValuePair<int, Delegate> u in v.OrderByDescending(a => a.Key))
            {
                if ((bool)u.Value.DynamicInvoke(new object[] { e, viewport, true }))
                {
                    u.Value.DynamicInvoke(new object[] { e, viewport, false });
                    break;
                }
            }
            
            // For a left-button press while in Rotate mode, gnq runs with this location and
            // mouseDownPosition is kept. In every other case both positions are reset to the press
            // location.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && this.currentAction == actionType.Rotate)
            {
                viewport.gnq(e.Location, this.objectManipulator2, viewport.Rotate.RotationMode);
                this.lastMousePosition = e.Location;
            }
            else
            {
                this.lastMousePosition = e.Location;
                this.mouseDownPosition = e.Location;
            }

            // The moving state is updated only when a move is not already in progress.
            if (!this.Moving)
            {
                UpdateMovingState(viewport, e);
            }
        }

        /// <summary>
        /// Locks input and holds navigation before the scene controller's cpc and cpj run, in that
        /// order.
        /// </summary>
        private void BeginNavigationSession()
        {
            this.IsInputLocked = true;
            SetNavigationHold(true);

            this.SceneController.cpc(this);
            this.SceneController.cpj();
        }
        #endregion

        #endregion
    }
}
