/*
 * Handles keyboard navigation, cursor selection, action-mode switching, selection-filter changes
 * and the generated pick-box cursor for the workspace. IsInputKey claims Tab, Shift+Tab and the
 * zoom, pan and rotate shortcuts; keyboard rotation is then driven by a 10 ms thread-pool timer
 * whose tick hands the rotate-and-redraw step to the UI dispatcher and disposes the timer once
 * rotation speed is zero. CursorTypes maps each cursorType to a WPF cursor, and outside browser
 * workspaces a parallel WinForms cursor map feeds ParentForm.Cursor, so most cursor setters update
 * both. Setting ActionMode runs ActionModeChanged from the coerce callback, which updates lock
 * state, toolbar buttons and the cursor. GetCursorStream draws the pick square into bit arrays,
 * and WriteCursor serializes them into an in-memory .cur stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Rendering;
using Point = System.Windows.Point;
using System.Windows;
using System.Windows.Media;
using System.Security;
using System.IO;
using System.Threading;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Shortcut keys

		#region Overrides

		/// <summary>
		/// Returning true makes WinForms deliver the key to this control instead of treating it as
		/// a dialog navigation key. The base implementation is never consulted, so any key not
		/// matched below is reported as not an input key.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// Keys.LButton | Keys.Back has the same numeric value as Keys.Tab, so this branch
			// handles Shift+Tab, which steps the active viewport backwards.
			if (keyData == (Keys.LButton | Keys.Back | Keys.Shift )) {
				// On the first viewport the key is still consumed, but the index does not wrap
				// round to the last viewport.
				if (this.GetActiveViewportIndex() == 0) {
					return true;
				} 
				// Finds the active index among 1..Count-1 and moves one step back; for example,
				// with 4 viewports and viewport 2 active, viewport 1 becomes active and the
				// control repaints.
				for (int i=this.Viewports2.Count-1; i > 0; i--) {
					if (this.GetActiveViewportIndex() == i) {
						this.SetActiveViewportIndex(i - 1);
						this.Invalidate();
						return true;
					}
				}
			}
            else if (keyData == Keys.Tab)
			{
                // On the last viewport Tab is consumed without wrapping round to viewport 0.
                if (this.GetActiveViewportIndex() == this.Viewports2.Count - 1)
				{
					return true;
				}
				// Moves one step forward; for example, with 3 viewports and viewport 0 active,
				// viewport 1 becomes active.
				for (int i = 0; i < this.Viewports2.Count - 1; i++)
				{
					if (this.GetActiveViewportIndex() == i)
					{
						this.SetActiveViewportIndex(i + 1);
						this.Invalidate();
						return true;
					}
				}
			}

            // With Ctrl held only the zoom and pan shortcuts are claimed, and without it only the
            // rotate shortcuts. keyData carries modifier bits, so the ShortcutKeys values must
            // include the matching modifiers to compare equal.
            if (keyboardUtility.CheckModifier(modifierKeys.Ctrl))
            {
                if (this.GetActiveViewport().Zoom.Enabled == true)
                {
                    if (keyData == this.ShortcutKeys.ZoomIn || keyData == this.ShortcutKeys.ZoomOut)
                        return true;
                }

                if (this.GetActiveViewport().Pan.Enabled == true)
                {
                    if (keyData == this.ShortcutKeys.PanUp || keyData == this.ShortcutKeys.PanDown || keyData == this.ShortcutKeys.PanLeft || keyData == this.ShortcutKeys.PanRight)
                        return true;
                }
            }
            else
            {
                if (this.GetActiveViewport().Rotate.Enabled == true)
                {
                    if (keyData == this.ShortcutKeys.RotateUp || keyData == this.ShortcutKeys.RotateDown || keyData == this.ShortcutKeys.RotateLeft || keyData == this.ShortcutKeys.RotateRight)
                        return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Releasing any of the four rotate shortcuts clears anxo; every release is then forwarded
		/// so the keyboard utility's pressed-key and modifier state stays in step. With no
		/// viewports nothing is recorded.
		/// </summary>
		internal void ProcessKeyUp( System.Windows.Forms.KeyEventArgs e )
		{
			if (Viewports2.Count == 0)
				return;

			if (e.KeyData == this.ShortcutKeys.RotateUp || e.KeyData == this.ShortcutKeys.RotateDown || e.KeyData == this.ShortcutKeys.RotateLeft || e.KeyData == this.ShortcutKeys.RotateRight )
					this.anxo = false;

			this.keyboardUtility.ProcessKeyReleased( e.KeyCode, e.Modifiers );
		}

        /// <summary>
        /// Creates the timer only while anxq is null. A due time of 0 fires the first tick at once
        /// and the 10 ms period repeats it on a thread-pool thread, which is why the tick checks
        /// dispatcher access.
        /// </summary>
        void EnsureNavigationTimerCreated()
        {
            if ( anxq == null )
                anxq = new System.Threading.Timer(OnNavigationTimerTick, null, 0, 10);
        }

        /// <summary>
        /// Add and remove are lock-free: each reads anxr, builds a combined or reduced delegate and
        /// publishes it with CompareExchange.
        /// </summary>
        public event NavigationTimerHandler NavigationTimerTick
        {
            add
            {
                NavigationTimerHandler oldHandler;
                NavigationTimerHandler currentHandler = anxr;
                do
                {
                    oldHandler = currentHandler;
                    NavigationTimerHandler newHandler = (NavigationTimerHandler)Delegate.Combine(oldHandler, value);
                    // CompareExchange returns the value it found; if that differs from oldHandler
                    // another thread changed anxr in between, so the loop retries against the
                    // newer value.
                    currentHandler = Interlocked.CompareExchange( ref anxr, newHandler, oldHandler );
                } while ( currentHandler != oldHandler );
            }

            remove
            {
                NavigationTimerHandler oldHandler;
                NavigationTimerHandler currentHandler = anxr;
                do
                {
                    oldHandler = currentHandler;
                    NavigationTimerHandler newHandler = (NavigationTimerHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange( ref anxr, newHandler, oldHandler );
                } while ( currentHandler != oldHandler );
            }
        }

		/// <summary>
		/// Runs on the timer's thread; the active viewport's keyboardRotationSpeed decides whether
		/// rotation continues or the timer is torn down.
		/// </summary>
		private void OnNavigationTimerTick(object navigationTimerTag)
		{
            Viewport selectedViewport = GetActiveViewport();

			// while the keyboard rotation is in progress keep rotating, otherwise stop the timer
			if (selectedViewport.keyboardRotationSpeed.LengthSquared > 0)
			{
	            // Dispatcher.Invoke blocks this timer thread until the local function has run the
	            // rotate, redraw and notify steps on the UI thread, then the tick returns.
	            if ( !Dispatcher.CheckAccess() )
	            {
	                Dispatcher.Invoke( (Action)RenderTimerCallback );
	                return;
	            }

				// Rotates one step per tick around lastPickPoint using the current keyboard state,
				// then redraws only the active viewport.
				selectedViewport.Rotate( this, keyboardUtility, lastPickPoint, 1 );
				RedrawActiveViewport();

	            // Subscribers are notified after each redraw and receive the timer's state object
	            // as sender.
	            if ( anxr != null )
	                anxr( navigationTimerTag, new EventArgs() );
			}
			else
			{
                // Exchange swaps the field to null atomically, so only one caller obtains the
                // timer to dispose even if ticks overlap; anxp is then cleared.
                System.Threading.Timer timer = Interlocked.Exchange( ref anxq, null );
                if ( timer != null )
                    timer.Dispose();
                anxp = false;
			}

            // Local function to call UI dispatcher
            void RenderTimerCallback()
            {
				selectedViewport.Rotate( this, keyboardUtility, lastPickPoint, 1 );
				RedrawActiveViewport();

				if ( anxr != null )
					anxr( navigationTimerTag, new EventArgs() );
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Validates clicked mouse button to be sure that mouse manipulation is not started when ModifierKey is not set.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If clicked mouse buttton is <see cref="mouseButtonsZPR.Left"/> and modifier key is <see cref="modifierKeys.None"/>.
        /// </exception>
        internal static void ValidateMouseButton(MouseButton mouseButton)
        {
            // Left button with no modifier is reserved for adding to and removing from the
            // selection; every other button and modifier combination passes.
            if (mouseButton.Button == mouseButtonsZPR.Left && mouseButton.ModifierKey == modifierKeys.None)
                throw new ArgumentException("Invalid mouse button. When mouse button is 'Left' ModifierKey cannot be set to 'None' to avoid conflicts with add/remove selection."); 
        }

        [Category( "Workspace - Selection" )]
        public int PickBoxSize
        {
            // The stored size is unscaled and the getter multiplies it by the scaling height; for
            // example, a stored 8 at scaling 1.5 reads back as 12, so a value read may differ from
            // the value set.
            get { return (int)(ActiveCursorIndex * GetScalingLevel().Height); }
            set
            {
                // Clamps to 4..32 before storing; for example, 40 is stored as 32 and 2 as 4.
                devDept.Geometry.Utility.LimitRange(4, ref value, 32);
                ActiveCursorIndex = value;

                // While anxs is set only the size is stored; otherwise the WPF pick cursor and,
                // outside browser workspaces, the WinForms pick cursor are each rebuilt from a
                // newly generated stream.
                if (!anxs)
                {
                    LoadPickCursor();

                    if (!IsWebBrowserWorkspace())
                    {
                        // The previous WinForms pick cursor is disposed before the new one
                        // replaces it in the cursor map.
                        GetCursorTypes().PickCursor?.Dispose();
                        GetCursorTypes().PickCursor = new System.Windows.Forms.Cursor( GetCursorStream() );
						GetCursorTypes().ReplaceCursor( cursorType.Pick, GetCursorTypes().PickCursor );
                    }

                    // The new cursor is shown at once only when a select-by-pick mode is active;
                    // other modes pick it up when they next apply the Pick cursor.
                    if (IsSelectByPickAction())
                        SetCursor(pickCursor);
                }
            }
        }

		internal void LoadPickCursor()
		{
            // Does nothing while anxs is set, matching the PickBoxSize setter.
            if (anxs)
                return;
			
            // Frees the previous WPF pick cursor first; the new one is then built from a freshly
            // drawn stream, with the constructor's second argument asking WPF to scale it with
            // DPI.
            FreeCursor(ref pickCursor);

            using (Stream s = GetCursorStream())
			{
				pickCursor = new System.Windows.Input.Cursor(s, true);
            }

            // Registers the new cursor under Pick, and SetCursorType frees any different cursor
            // previously stored there.
            SetCursorType(cursorType.Pick, pickCursor);
        }

        /// <summary>
        /// Checks that the PickBoxSize value has been changed or not
        /// </summary>
        /// <returns>bool</returns>
        private bool IsValidPickBoxSizeValue()
        {
            // 8 is the size SetDefaultPickBoxSize writes, so any other stored value counts as
            // changed. The comparison uses the unscaled ActiveCursorIndex, not the scaled
            // PickBoxSize.
            return ActiveCursorIndex != 8;
        }

        /// <summary>
        /// Set to its default size
        /// </summary>
        private void SetDefaultPickBoxSize()
        {
            ActiveCursorIndex = 8;
        }

        /// <summary>
        /// Applies every Workspace item that lets us modify how MultipleSelection feature works
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool MultipleSelection
        {
            get { return anxt; }
            set { anxt = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<cursorType, System.Windows.Input.Cursor> CursorTypes
        {
            // At runtime this holds a CursorCollection, which RecreateCursorTypes relies on when
            // it casts the value.
            get { return this.anxu; }
            internal set { this.anxu = value; }
        }

		/// <summary>
		/// Sets the cursors for the workspace ZPR navigation action modes.
		/// Eyeshot provides default cursors that can be overridden.
		/// </summary>
		internal void InitializeCursorTypes()
		{
			// Recreating first gives an empty collection; Dictionary.Add throws on a key already
			// present, so calling the Add sequence on the old collection would fail.
			this.RecreateCursorTypes();

			// The first six entries use the workspace's own cursors (current, zoom window, zoom,
			// pan, rotate, pick); the rest map to stock WPF cursors, with the eight pan directions
			// using the matching scroll cursors.
			CursorTypes.Add( cursorType.Default, CurrentCursor );
			CursorTypes.Add( cursorType.ZoomWindow, zoomWindowCursor );
			CursorTypes.Add( cursorType.Zoom, zoomCursor );
			CursorTypes.Add( cursorType.Pan, panCursor );
			CursorTypes.Add( cursorType.Rotate, rotateCursor );
			CursorTypes.Add( cursorType.Pick, pickCursor );

			CursorTypes.Add( cursorType.Cross, System.Windows.Input.Cursors.Cross );
			CursorTypes.Add( cursorType.Arrow, System.Windows.Input.Cursors.Arrow );
			CursorTypes.Add( cursorType.Hand, System.Windows.Input.Cursors.Hand );
			CursorTypes.Add( cursorType.Help, System.Windows.Input.Cursors.Help );
			CursorTypes.Add( cursorType.IBeam, System.Windows.Input.Cursors.IBeam );
			CursorTypes.Add( cursorType.No, System.Windows.Input.Cursors.No );
			CursorTypes.Add( cursorType.UpArrow, System.Windows.Input.Cursors.UpArrow );
			CursorTypes.Add( cursorType.AppStarting, System.Windows.Input.Cursors.AppStarting );
			CursorTypes.Add( cursorType.SizeAll, System.Windows.Input.Cursors.SizeAll );
			CursorTypes.Add( cursorType.SizeNESW, System.Windows.Input.Cursors.SizeNESW );
			CursorTypes.Add( cursorType.SizeNS, System.Windows.Input.Cursors.SizeNS );
			CursorTypes.Add( cursorType.SizeNWSE, System.Windows.Input.Cursors.SizeNWSE );
			CursorTypes.Add( cursorType.SizeWE, System.Windows.Input.Cursors.SizeWE );
			CursorTypes.Add( cursorType.Wait, System.Windows.Input.Cursors.Wait );
			CursorTypes.Add( cursorType.PanEast, System.Windows.Input.Cursors.ScrollE );
			CursorTypes.Add( cursorType.PanNE, System.Windows.Input.Cursors.ScrollNE );
			CursorTypes.Add( cursorType.PanNorth, System.Windows.Input.Cursors.ScrollN );
			CursorTypes.Add( cursorType.PanNW, System.Windows.Input.Cursors.ScrollNW );
			CursorTypes.Add( cursorType.PanSE, System.Windows.Input.Cursors.ScrollSE );
			CursorTypes.Add( cursorType.PanSouth, System.Windows.Input.Cursors.ScrollS );
			CursorTypes.Add( cursorType.PanSW, System.Windows.Input.Cursors.ScrollSW );
			CursorTypes.Add( cursorType.PanWest, System.Windows.Input.Cursors.ScrollW );
		}

		/// <summary>
		/// Create and optionally Dispose CursorTypes dictionary.
		/// </summary>
		internal void RecreateCursorTypes()
		{
			// The existing collection is disposed before a new one replaces it.
			if (this.CursorTypes != null)
			{
				((CursorCollection)this.CursorTypes).Dispose();
                CursorTypes = null;
			}
			CursorTypes = new CursorCollection( this );

			// Only non-browser workspaces get the WinForms cursor map; ApplyCursorType checks that
			// map for null before touching ParentForm.
			if (!IsWebBrowserWorkspace())
			{
				((CursorCollection)this.CursorTypes).SetCursorMap(new Dictionary<cursorType, System.Windows.Forms.Cursor>());
            }
		}
  
		/// <summary>
		/// Sets a cursorType to a chosen cursor.
		/// </summary>
		/// <param name="cursorType"> cursorType </param>
		/// <param name="cursor"> cursor </param>
		internal void SetCursorType(cursorType cursorType, System.Windows.Input.Cursor cursor)
		{
			// Delete old cursor object
			System.Windows.Input.Cursor oldCursor = GetCursorType( cursorType ) as System.Windows.Input.Cursor;
			// The old cursor is freed only when it differs from the new one, so reassigning the
			// same cursor does not dispose the cursor that stays stored.
			if (cursor != oldCursor)
			{
				this.CursorTypes[cursorType] = cursor;
                FreeCursor( ref oldCursor );
			}
		}

		/// <summary>
		/// Sets a cursorType to a chosen cursor if has not been already set by the user.
		/// </summary>
		/// <param name="cursorType"> cursorType </param>
		/// <param name="cursor"> cursor </param>
		internal void SetCursorTypeIfMissing(cursorType cursorType, System.Windows.Input.Cursor cursor)
		{
			// A key that is present but maps to null counts as missing and is overwritten.
			if (this.CursorTypes.ContainsKey(cursorType) && this.CursorTypes[cursorType] != null)
				return;

			this.SetCursorType(cursorType, cursor);
		}

		/// <summary>
		/// Returns the cursor corresponding to the passed cursor type.
		/// </summary>
		/// <param name="cursorType"> cursorType </param>
		/// <returns>System.Windows.Input.Cursor</returns>
		internal object GetCursorType(cursorType cursorType)
		{
			// A missing key falls back to CurrentCursor instead of null, so callers get a cursor
			// whenever CurrentCursor is set.
			System.Windows.Input.Cursor cursor;
			if (this.CursorTypes.TryGetValue(cursorType, out cursor))
				return cursor;

			return this.CurrentCursor;
		}

		/// <summary>
		/// Applies the cursor corresponding to the passed cursor type and returns the previous cursors.
		/// </summary>
		/// <param name="cursorType"> cursorType </param>
		internal CursorContainer ApplyCursorType(cursorType cursorType)
		{
			// While anxs is set the cursors are only captured, so a later RestoreCursors with the
			// result leaves them unchanged.
			if (anxs)
				return CaptureCursors();

			// Captured before any change so the caller can restore both cursors afterwards.
			CursorContainer previousCursors = CaptureCursors();

			// ParentForm receives the WinForms equivalent only outside browser workspaces and only
			// when the WinForms cursor map exists.
			if (!IsWebBrowserWorkspace() && ParentForm != null && GetCursorTypes().GetCursorMap() != null)
				ParentForm.Cursor = GetCursorTypes().GetCursor(cursorType);

			if (CursorTypes != null)
				this.Cursor = (System.Windows.Input.Cursor)GetCursorType(cursorType);

			return previousCursors;
		}

        #region ActionMode

        [Browsable(false)]
        public actionType ActionMode
        {
            // SetCurrentValue changes the value without replacing an existing binding or style
            // setter on ActionModeProperty.
            get { return (actionType)GetValue(ActionModeProperty); }
            set { SetCurrentValue(ActionModeProperty, value); }
        }

        /// <summary>
        /// The mode-change work runs in the coerce callback, which WPF invokes on each assignment,
        /// including one that repeats the current mode; the changed callback below only fires on a
        /// real change and is empty.
        /// </summary>
        private static object OnCoerceActionModeChanged( DependencyObject d, object baseValue )
		{
			ActionModeChanged( (actionType)baseValue, (Workspace)d );
			return baseValue;
		}

        static void OnActionModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
        }

        private static void ActionModeChanged(actionType mode, Workspace workspace)
        {
			// While anyb is set the new mode is only recorded in anxz, with no lock, cursor or
			// toolbar side effects.
			if ( workspace.anyb )
			{
				workspace.anxz = mode;
				return;
			}

			// The outgoing mode is saved in DefaultAction before anxz is overwritten, so the test
			// at the end can detect a real change. For example, switching from Pan to Rotate gives
			// DefaultAction Pan and anxz Rotate, so the viewport controller is reset unless the
			// workspace is locked.
			workspace.DefaultAction = workspace.anxz;
			workspace.anxz = mode;
            if (workspace.Viewports2.Count == 0)
                return;

            // The active viewport is locked for any mode other than None.
            workspace.GetActiveViewport().SetLocked( workspace.anxz != actionType.None );
            
            // Sets the default cursor first; UpdateToolBarButtons then applies the mode-specific
            // cursor unless hidden lines are enabled.
            workspace.SetCursor(workspace.GetDefaultCursor());

			// A selection mode cannot be entered while the active manipulator has started.
			if( workspace.IsSelectByAction( mode ) && workspace.ActiveManipulator != null && workspace.ActiveManipulator.IsStarted() )
				throw new EyeshotException( "Action modes cannot be changed while performing a manipulation." );
			UpdateToolBarButtons( workspace );
			workspace.ClearSelectionActionMode();

            if ( workspace.DefaultAction != workspace.anxz )
            {
                if ( !workspace.IsLocked() )
                    workspace.ViewportController.Reset();
            }
        }

        /// <summary>
        /// This will set the proper visual indication for the action mode (i.e. which brush to apply for the corresponding mode).
        /// </summary>
        /// <param name="workspace"></param>
        internal static void UpdateToolBarButtons(Workspace workspace)
        {
            // Maps anxz to a toolbar button class; modes without a button leave useItType null, so
            // no button is pressed down.
            Type useItType;
            ToolBarButtonList buttons;
            ToolBarButton btn;
            int i;

            switch (workspace.anxz)
            {
                default:
                    useItType = null;
                    break;
                case actionType.Zoom:
                    useItType = typeof(ZoomToolBarButton);
                    break;
                case actionType.Pan:
                    useItType = typeof(PanToolBarButton);
                    break;
                case actionType.Rotate:
                    useItType = typeof(RotateToolBarButton);
                    break;
                case actionType.ZoomWindow:
                    useItType = typeof(ZoomWindowToolBarButton);
                    break;
                case actionType.MagnifyingGlass:
                    useItType = typeof(MagnifyingGlassToolBarButton);
                    break;
            }

			foreach ( ToolBar tb in workspace.GetActiveViewport().ToolBars )
			{
                if (tb != null && tb.Visible)
				{
                    buttons = tb.Buttons;
					// Unless hidden lines are enabled, every default button is first released so
					// that only the matching button ends up pressed.
					if (!workspace.IsHiddenLinesEnabled)
					{
                        if (buttons != null)
						    for (i = 0; i < buttons.Count; i++)
						    {
							    ToolBarButton temp = buttons[i];
							    if (temp.IsDefaultButton())
								    temp.SetUpPressed();
						    }
					}

					btn = null;
                    // Picks the first button whose exact runtime type equals useItType; a subclass
                    // of that button type does not match.
                    if (useItType != null)
					{
                        for (int j = 0; j < buttons.Count; j++)
                            if (buttons[j].GetType() == useItType)
                            {
                                btn = buttons[j];
                                break;
                            }
                        if (btn != null)
                        {
                            btn.SetDownPressed();
                        }
					}
				}
			}

			// The mode's cursor is applied only when hidden lines are not enabled.
			if (!workspace.IsHiddenLinesEnabled)
                workspace.ApplyCursorType( workspace.GetCursorTypeForAction() );
		}

		/// <summary>
		/// A null stack is accepted without checks. Otherwise each block reference must belong to
		/// the entity list of the one before it.
		/// </summary>
		internal void SetSelectionStack( Stack<BlockReference> value )
		{
			if ( value != null ) // sanity check
			{
                // A Stack enumerates top first, so Reverse walks from the bottom. For example,
                // after pushing A then B, A must be in Entities and B must be in
                // Blocks[A.BlockName].Entities.
                IEnumerable<BlockReference> stackEnumerator = value.Reverse();
				IList<Entity> parentList = Entities;
				foreach( BlockReference br in stackEnumerator )
				{
					if ( !parentList.Contains( br ) )
						throw new EyeshotException( "The specified Stack of BlockReference cannot be assigned to CurrentAssembly since it is not consistent with the model structure." );

					parentList = Blocks[br.BlockName].Entities;
				}
			}

			// The stack is stored only after the whole chain passes, then the visible selection is
			// refreshed.
			anyd = value;
			UpdateVisibleSelection();
        }

		internal assemblySelectionType GetAssemblySelection() { return anyc; }

        internal void SetAssemblySelection(assemblySelectionType value)
        {
            this.anyc = value;

            // Resetting the captured z-buffer view means the next pick in the active viewport
            // recaptures with the new assembly selection.
            if (this.Viewports2.Count > 0)
				this.GetActiveViewport().Camera.ZBufferData.ResetCapturedView();
        }

        private void ValidateSelectionFilterMode(selectionFilterType value)
        {
            var valueIsValid = false;

            // Accepted values are Entity, Curve or Region alone, any non-empty combination of
            // Vertex, Edge and Face, and SketchInnerPoint, SketchCurve or both. Anything else
            // throws.
            switch (value)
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
                case selectionFilterType.Region:
                case selectionFilterType.SketchInnerPoint:
                case selectionFilterType.SketchCurve:
                case selectionFilterType.SketchInnerPoint | selectionFilterType.SketchCurve:

                    valueIsValid = true;
                    break;
            }

            if (!valueIsValid)
            {
                // Lists every enum member whose bits overlap the value; for example, Entity | Face
                // yields "Cannot combine 'Entity' with 'Face'".
                selectionFilterType[] values = (selectionFilterType[])Enum.GetValues(typeof( selectionFilterType ));
                var sb = new System.Text.StringBuilder("The specified SelectionFilterMode value is not supported. ");
                var separator = "Cannot combine ";
                foreach (var item in values)
                {
                    if ((value & item) != 0)
                    {
                        sb.Append(string.Format("{0}'{1}'", separator, item));
                        separator = " with ";
                    }
                }
                throw new EyeshotException(sb.ToString());
            }
        }

        internal selectionFilterType GetSelectionFilter()
        {
            return anye;
        }

        
        internal void SetSelectionFilter(selectionFilterType value)
        {
			// Validation runs only when the value changes, so reassigning the current value never
			// throws.
			bool modeChanged = this.anye != value;
            selectionFilterType oldMode = anye;
            if (modeChanged)
                ValidateSelectionFilterMode(value);

            anye = value;

			// Selection images are cleared in every viewport on each call, even when the mode is
			// unchanged.
			foreach( Viewport vp in this.Viewports2 )
				vp.Camera.ZBufferData.SelectionImage.Clear();

            // On a real change the selection made under the old mode is cleared from the entities
            // of every block.
            if (modeChanged )
            {
                // clear selection
                switch (oldMode)
                {
                    case selectionFilterType.Entity:
                        foreach (Block b in Blocks) ClearEntitySelection(b.Entities);
                        break;
                    case selectionFilterType.Face:
                        foreach (Block b in Blocks) ClearFaceSelection(b.Entities);
                        break;
                    case selectionFilterType.Edge:
                        foreach (Block b in Blocks) ClearEdgeSelection(b.Entities);
                        break;
                    case selectionFilterType.Vertex:
                        foreach (Block b in Blocks) ClearVertexSelection(b.Entities);
                        break;
                    default:
                        // For combined or sketch modes a multicast delegate is built from a no-op
                        // start. For example, an old mode of Vertex | Face clears faces first and
                        // then Brep vertices, in the order the handlers are added.
                        EntityAction clearSelection = (e) => {  };
						if ( oldMode == selectionFilterType.Curve )
						{
							clearSelection = ClearCompositeCurveSelection;
						}
						else if ( oldMode == selectionFilterType.Region )
						{
							clearSelection = ClearRegionSelection;
						}
                        else
						{
							if ((oldMode & selectionFilterType.SketchInnerPoint) != 0)
								clearSelection += ClearSketchSelection;
							if ((oldMode & selectionFilterType.SketchCurve) != 0)
                                clearSelection += delegate(Entity e) { if (e is SketchEntity) ((SketchEntity) e).ClearSketchCurvesSelection(selectionStatusType.Fast); };
							if ((oldMode & selectionFilterType.Face) != 0)
								clearSelection += delegate( Entity e ) { e.ClearSelectionFaces( selectionStatusType.Fast ); };
							if ((oldMode & selectionFilterType.Edge) != 0)
                                clearSelection += ClearBrepEdgesSelection;
							if ((oldMode & selectionFilterType.Vertex) != 0)
                                clearSelection += ClearBrepVerticesSelection;
                        }
                        // ClearSelection runs the combined delegate on each entity and then
                        // deselects it.
                        foreach (Block b in Blocks) ClearSelection(b.Entities, clearSelection);
                        break;
                }
            }
        }

		internal bool HasEdgeOrVertexFilter()
        {
            selectionFilterType type = this.GetSelectionFilter();

			// type ^ Vertex is non-zero whenever type is not exactly Vertex, so this is true only
			// when Vertex is combined with another flag. For example, Vertex alone gives false and
			// Vertex | Face gives true.
			if ( (type ^ selectionFilterType.Vertex) != 0 && (type & selectionFilterType.Vertex) != 0 )
				return( true );

			// The same test for Edge: Edge | Face gives true, Edge alone gives false.
			if ( (type ^ selectionFilterType.Edge) != 0 && (type & selectionFilterType.Edge) != 0 )
				return( true );

			return( false );
        }

        void ClearSelection(IList<Entity> list, EntityAction clearSelection)
        {
            foreach (Entity ent in list)
            {
                clearSelection(ent);
                ent.Selected = false;
            }
        }

        void ClearEntitySelection(IList<Entity> list)
        {
            foreach (Entity ent in list)
            {
                ent.Selected = false;
            }
        }

        void ClearFaceSelection(IList<Entity> list)
        {
            foreach (Entity ent in list)
            {
                ent.ClearSelectionFaces(selectionStatusType.Fast);
                ent.Selected = false;
            }
        }

        /// <summary>
        /// Only Brep entities are touched; other entities keep their Selected state.
        /// </summary>
        void ClearEdgeSelection(IList<Entity> list)
        {
            foreach (Entity ent in list)
                if (ent is Brep)
                {
                    ((Brep) ent).ClearEdgesSelection(selectionStatusType.Fast);
                    ent.Selected = false;
                }
        }
        void ClearVertexSelection(IList<Entity> list)
        {
            foreach (Entity ent in list)
                if (ent is Brep)
                {
                    ((Brep) ent).ClearVerticesSelection(selectionStatusType.Fast);
                    ent.Selected = false;
                }
        }

        internal void ClearSelectionActionMode()
        {
            // Navigation and pick modes stop any camera movement; drag-style modes and all others
            // leave it running.
            switch (anxz)
            {
                case actionType.None:
                case actionType.Zoom:
                case actionType.Pan:
                case actionType.Rotate:
                case actionType.SelectByPick:
                case actionType.SelectVisibleByPick:
                    ClearSelectionStatus();
                    break;
                case actionType.ZoomWindow:
                case actionType.MagnifyingGlass:
                case actionType.SelectByBox:
                case actionType.SelectByPolygon:
                    break;
                default:
                    break;
            }
        }

		void ClearSelectionStatus()
		{
			// When the camera is moving it is marked stopped and the controller is reset; with a
			// WPF back buffer the frame is repainted and swapped so the stopped view shows.
			if ( IsCameraMoving )
			{
				IsCameraMoving = false;
				ViewportController.Reset();
				if ( wpfBackBuffer != null )
				{
					PaintBackBuffer();
					SwapBuffers();
				}
			}
		}

		internal cursorType GetCursorTypeForAction()
        {
            switch( anxz )
            {
                case actionType.Zoom:
                    return ( cursorType.Zoom );
                case actionType.Pan:
                    return ( cursorType.Pan );
                case actionType.Rotate:
                    return ( cursorType.Rotate );
                case actionType.SelectByPick:
                case actionType.SelectVisibleByPick:
                case actionType.SelectVisibleByPickDynamic:
				case actionType.SelectVisibleByPickLabel:
					// While anww has started, pick and box or polygon modes show the default
					// cursor instead of the pick or cross cursor.
					if ( anww.IsStarted() )
						return( cursorType.Default );
					return( cursorType.Pick );
                case actionType.ZoomWindow:
                    return ( cursorType.ZoomWindow );
                case actionType.SelectByBox:
                case actionType.SelectByPolygon:
                case actionType.SelectVisibleByBox:
                case actionType.SelectByBoxEnclosed:
                case actionType.SelectVisibleByBoxEnclosed:
				case actionType.SelectVisibleByPolygon:
					if ( anww.IsStarted() )
						return( cursorType.Default );
					return( cursorType.Cross );
                default:
                    return( cursorType.Default );
            }
        }

        /// <summary>
		/// Check if it is a selection action type.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal bool IsSelectByAction(actionType value)
        {
            return this.IsSelectByPickAction() || this.IsSelectByBoxAction() || this.IsSelectByPolygonAction();
        }
		internal object GetDefaultCursorObject()
        {
			// Non-browser workspaces return the WinForms default cursor and browser workspaces the
			// WPF CurrentCursor, hence the object return type.
			if ( !IsWebBrowserWorkspace() )
				return GetCursorTypes().DefaultCursor;
			return this.CurrentCursor;
        }

        internal void RestoreCursors(CursorContainer value)
        {
            ApplyCursorContainer(value);
        }

		/// <summary>
		/// Writes the converted WinForms cursor into the WinForms map (outside browser workspaces)
		/// and the WPF cursor into CursorTypes; both indexers add the key or replace its entry.
		/// </summary>
		internal void RestoreCursors(cursorType cursorIndex, System.Windows.Input.Cursor cursor)
		{
			if (!IsWebBrowserWorkspace())
			{
				cursorType key;
				GetCursorTypes().GetCursorMap()[cursorIndex] = ToWinFormsCursor(cursor, out key);
            }
			this.CursorTypes[cursorIndex] = cursor;
		}

        /// <summary>
        /// Sets the WinForms cursor on ParentForm, when there is one outside a browser workspace,
        /// as well as this control's WPF cursor.
        /// </summary>
        public void SetCursor(System.Windows.Input.Cursor cursor)
        {
            if (!IsWebBrowserWorkspace() && ParentForm != null)
            {
                cursorType key;
                ParentForm.Cursor = ToWinFormsCursor(cursor, out key);
            }

            this.Cursor = cursor;
        }

		/// <summary>
		/// Captures the current cursors.
		/// </summary>
		internal CursorContainer CaptureCursors()
		{
			// The second cursor is null in browser workspaces or when there is no parent form.
			return new CursorContainer(this.Cursor, !IsWebBrowserWorkspace() && ParentForm != null ? ParentForm.Cursor : null);
		}

		/// <summary>
		/// Stores the cursor as CurrentCursor and updates the Default entry in both cursor maps; it
		/// is shown at once only while ActionMode is None.
		/// </summary>
		public void SetDefaultCursor(System.Windows.Input.Cursor cursor)
		{
			this.CurrentCursor = cursor;

			if ( !IsWebBrowserWorkspace() )
			{
				cursorType key;
				GetCursorTypes().DefaultCursor = this.ToWinFormsCursor( cursor, out key );
				SetCursorType(cursorType.Default, this.CurrentCursor);
				GetCursorTypes().ReplaceCursor(cursorType.Default, GetCursorTypes().DefaultCursor);

				// The non-browser path sets both the control and ParentForm cursors and returns,
				// so the final check below only applies to browser workspaces.
				if (ActionMode == actionType.None)
				{
					this.Cursor = this.CurrentCursor;
					if (ParentForm != null)
						ParentForm.Cursor = GetCursorTypes().DefaultCursor;
                    return;

				}
			}
			else
			{
                SetCursorType(cursorType.Default, this.CurrentCursor);
			}

			if ( ActionMode == actionType.None )
			{
				this.Cursor = this.CurrentCursor;
			}
        }

        public System.Windows.Input.Cursor GetDefaultCursor()
        {
			return this.CurrentCursor;
        }

		internal bool IsLocked()
		{
			return anyg;
		}

		internal void SetLocked( bool value )
		{
			// The flag is stored and pushed to the active viewport, so at least one viewport must
			// exist.
			anyg = value;

			GetActiveViewport().SetLocked( anyg );
		}
        #endregion

        #region Bitmap

        /// <summary>
        /// Create Bitmap used for WPF cursor.
        /// The method is valid for cursors with same height and width, that are in 16 px step after reaching width of 32 px.
        /// (scaling with dpi is not possible)
        /// </summary>
        /// <returns>The windows forms Bitmap loaded from a memory stream.</returns>
		internal override Stream GetCursorStream()
		{
			// The canvas is always 32 x 32 pixels, while cHeight comes from the scaled
			// PickBoxSize.
			const int MAX_WIDTH = 32;
            const int MAX_HEIGHT = 32;

			bool[,] image = new bool[MAX_WIDTH, MAX_HEIGHT];
			bool[,] mask = new bool[MAX_WIDTH, MAX_HEIGHT];

			int cHeight = this.PickBoxSize;

			// Init image and mask arrays
			for (int y = 0; y < image.GetUpperBound(1) + 1; y++)
				for (int x = 0; x < image.GetUpperBound(0) + 1; x++)
				{
					// Image bits form a one-pixel square outline on rows and columns 1 and
					// cHeight-2; for cHeight 8 the lines run at 1 and 6 and span 1..6.
					image[x, y] = (x == 1 && y > 0 && y < cHeight - 1)
							||   (y == 1 && x > 0 && x < cHeight - 1)
							||   (x == cHeight - 2 && y > 0 && y < cHeight - 1)
							||   (y == cHeight - 2 && x > 0 && x < cHeight - 1);

					// Mask bits are false on rows and columns 0, 1, cHeight-2 and cHeight-1 and
					// true everywhere else. Under the icon AND/XOR rule a true mask leaves the
					// screen showing, so for cHeight 8 columns 1 and 6 draw white, columns 0 and 7
					// draw black, and the interior stays transparent.
					mask[x, y] = !((x <= 1 && y < cHeight)
						  || (y <= 1 && x < cHeight)
						  || (x == cHeight - 2 && y < cHeight)
						  || (y == cHeight - 2 && x < cHeight)
						  || (x == cHeight - 1 && y < cHeight)
						  || (y == cHeight - 1 && x < cHeight));
				}
			return WriteCursor(image, mask);
		}

        /// <summary>
        /// Create a memory stream for a pickbox
        /// </summary>
        /// <param name="image">Array of bits that represent pickbox image</param>
        /// <param name="mask">Array of bits that represent pickbox mask</param>
        /// <returns></returns>

		MemoryStream WriteCursor(bool[,] image, bool[,] mask)
        {
            // Width and height come from the arrays, so they are 32 x 32 here.
            int cursorWidth = image.GetUpperBound(0) + 1;
            int cursorHeight = image.GetUpperBound(1) + 1;

            // Converts image data from bit arrays and writes to memory stream.

            var stream = new MemoryStream();
            var bw = new BinaryWriter(stream);

            // Image Header (ICONDIR structure):
            // -----------------------------------
            // Bytes 1-2: nothing <WORD idReserved (0)>
            // Bytes 3-4: Resource type, 2 for cursors <WORD idType (2)>
            // Bytes 5-6: Number of icons in directory <WORD idCount (1)> 
            bw.Write((ushort)0); // idReserved
            // BinaryWriter writes little-endian WORDs, which matches the icon file header layout.
            bw.Write((ushort)2); // idType
            bw.Write((ushort)1); // idCount
			
			// Image entry (CURSORDIRENTRY structure):
            // -----------------------------------
            // Byte 1   : Width of image
            // Byte 2   : Height of image
            // Byte 3   : Colors in palette <BYTE bColorCount>
            // Byte 4   : reserved (0) <BYTE bReserved (0)>
            // Bytes 5-6: X hotspot coordinates <WORD xHotspot>
            // Bytes 7-8: Y hotspot coordinates <WORD yHotspot>
            // Bytes 9-12 : Image size <DWORD dwBytesInRes>
            // Bytes 13-16: Image offset <DWORD dwImageOffset>
            bw.Write((byte)(cursorWidth % 256));
            // A width or height of 256 is written as 0, which is how the format encodes 256.
            bw.Write((byte)(cursorHeight % 256));
            bw.Write((byte)2); // <BYTE bColorCount>
            bw.Write((byte)0); // <BYTE bReserved (0)>
			// The hotspot sits at the centre of the square; for example, a PickBoxSize of 8 gives
			// (4, 4).
			bw.Write((ushort)(this.PickBoxSize / 2)); // <WORD xHotspot> the number of pixels from the left
            bw.Write((ushort)(this.PickBoxSize / 2)); // <WORD yHotspot> the number of pixels from the top
            // 12 * 4 covers the 40-byte BITMAPINFOHEADER plus two 4-byte palette entries. Each of
            // the two bit planes has rows padded to whole 32-bit words; for 32 x 32 that is 48 + 1
            // * 4 * 32 * 2 = 304 bytes.
            bw.Write((uint)(12 * 4 + (GetNumberForValueOrNextMultiple(cursorWidth, 32) * 4 * cursorHeight * 2))); // how long are the two encoded images (image and mask)
            bw.Flush();
            // The header and entry written so far take 18 bytes; adding the 4 bytes of this field
            // gives 22, where the bitmap data begins. Flush ensures Position counts every byte
            // written.
            bw.Write((uint)bw.BaseStream.Position + 4); // offset is the current position + 32 bits      
                        
            // Image data (RGBQUAD structure):
            // -----------------------------------
            // BITMAPINFOHEADER (https://en.wikipedia.org/wiki/BMP_file_format):
            // Bytes 1-4: the size of BITMAPINFOHEADER in bytes.
            // Bytes 5-8: the width of the bitmap.
            // Bytes 9-12: the height of the bitmap.
            // Bytes 13-14: the number of color planes being used.
            // Bytes 15-16: the number of bits-per-pixel.
            // Bytes 17-20: the compression method being used.
            // Bytes 21-24: the size of the raw bitmap data (including padding).
            // Bytes 25-28: horizontal resolution of the image.
            // Bytes 29-32:vertical resolution of the image.
            // Bytes 33-36: the number of colors in the color palette.
            // Bytes 37-40: the number of important colors used.
            bw.Write((uint)40);                                                                         // 1. <DWORD biSize>
            bw.Write(cursorWidth);                                                                      // 2. <LONG biWidth>
            // Height is doubled because the bitmap stacks the XOR image and the AND mask.
            bw.Write(cursorHeight * 2);                                                                 // 3. <LONG biHeight> 
            bw.Write((short)1);                                                                         // 4. <WORD biPlanes>
            // One bit per pixel, indexing the two-entry palette below.
            bw.Write((short)1);                                                                         // 5. <WORD biBitCount>
            bw.Write((uint)0);                                                                          // 6. <DWORD biCompression>
            bw.Write((uint)(GetNumberForValueOrNextMultiple(cursorWidth, 32) * 4 * cursorHeight * 2));  // 7. <DWORD biSizeImage>
            bw.Write(0);                                                                                // 8. <LONG biXPelsPerMeter>
            bw.Write(0);                                                                                // 9. <LONG biYPelsPerMeter>
            bw.Write((uint)2);                                                                          // 10. <DWORD biClrUsed>
            bw.Write((uint)0);                                                                          // 11. <DWORD biClrImportant>
            // Palette index 0 is black and index 1 is white, so a set image bit draws white.
            bw.Write((uint)0);                                                                          // 12. <RGBQUAD bmiColors[1]> black
            bw.Write((uint)0xFFFFFF);                                                                   // 13. <RGBQUAD bmiColors[2]> white

            // Encode the colors and mask arrays into byte arrays and send to a memory stream.
            WriteCursorArray(bw, image);
            // The AND mask follows the XOR image, in the order the cursor format expects.
            WriteCursorArray(bw, mask);

            // Write bytes to the stream, then reset to the first position and return
            bw.Flush();
            // Rewinds the stream so readers start at the header.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Serializes a bit array into bytes and writes it to the specified writer.
        /// </summary>
        /// <param name="bw">Writer object</param>
        /// <param name="array">bit array</param>
        void WriteCursorArray(BinaryWriter bw, bool[,] array)
        {
            // Rows are written from the last row up to row 0, since BMP data is stored bottom-up.
            // Pixels are packed most significant bit first into 32-bit words.
            uint bit32 = 0;
            int bits = 31;

            // encode the array into a 32bit encoded stream
            for (int i = array.GetUpperBound(1); i >= 0; i--)
            {
             	for (int j = 0; j < array.GetUpperBound(0) + 1; j++)
               	{
                  	// bits counts down from 31, so the leftmost pixel of each word lands in the
                  	// top bit.
                  	bit32 |= (uint)((array[j, i] ? 1 : 0) << bits--);
                  	// A full word is byte-swapped before writing, because BinaryWriter emits
                  	// little-endian and the leftmost pixels must come first in the stream.
                  	if (bits < 0)
					{
						// write 32bit encoded data into writer
                     	bw.Write(ByteSwap(bit32));
                     	bit32 = 0;
                     	bits = 31;
                  	}
               	}

                // A partly filled word at the end of a row is flushed so each row occupies whole
                // 4-byte words; with a width of 32 this never triggers.
                if (bits != 31)
                {
                	// write 32bit encoded data into writer
                   	bw.Write(ByteSwap(bit32));
                   	bit32 = 0;
                   	bits = 31;
                }
            }
		}

		int GetNumberForValueOrNextMultiple(int number, int multipleOf )
		{
			// Ceiling division despite the variable name; for example, (32, 32) gives 1, (33, 32)
			// gives 2 and (0, 32) gives 0.
			var reminder = number / multipleOf;
			if ( number % multipleOf != 0 )
				reminder++;
			return reminder;
		}

		uint ByteSwap( uint inData )
        {
            // Reverses the four bytes; for example, 0x11223344 becomes 0x44332211.
            return ( ( inData >> 24 ) & 0x000000ff ) | ( ( inData << 8 ) & 0x00ff0000 ) |
                ( ( inData >> 8 ) & 0x0000ff00 ) | ( ( inData << 24 ) & 0xff000000 );
        }
        #endregion

        protected bool IsDragAction()
		{
			// True for zoom window and for the box and polygon selection modes, which are all
			// driven by dragging.
			return anxz == actionType.ZoomWindow || anxz == actionType.SelectVisibleByBox || anxz == actionType.SelectByBox || anxz == actionType.SelectByBoxEnclosed || anxz == actionType.SelectVisibleByBoxEnclosed || IsSelectByPolygonAction();
		}
	}
}
