/*
 * Turns mouse-down and mouse-move events into viewport navigation and selection. The viewport
 * under the pointer is found, made active, and the event coordinates are converted to it.
 * Toolbars, the progress bar and the view-cube icon get the first chance to consume a click. After
 * that, a zoom, pan or rotate is started, or a drag or click selection. On each move, the delta
 * between mouseDownPoint and lastMousePoint is applied to the camera and mouseDownPoint is then
 * advanced, or hover, dynamic selection and dragging are handled instead.
 * currentAction/ActionMode, isPickEnabled and the Moving flag, set by UpdateMovingState, carry
 * state between these handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SC = System.ComponentModel;
using WF = System.Windows.Forms;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Actions that record the down point and track the pointer while the button is held;
		/// polygon selections count as drag actions.
		/// </summary>
		protected bool IsDragAction()
		{
			return currentAction == actionType.ZoomWindow ||
				   currentAction == actionType.SelectVisibleByBox ||
				   currentAction == actionType.SelectByBox ||
				   currentAction == actionType.SelectByBoxEnclosed ||
				   IsSelectByPolygonAction();
		}

		internal void ProcessMouseDown(MouseEventArgs e)
		{
			#region Viewport under mouse
			// With no viewports, nothing is done, including focus and the bookkeeping below.
			if (Viewports2.Count == 0)
				return;

			// Saved before any branch below can change ActionMode.
			previousAction = ActionMode;
			sceneHandler.ijc(e.Button);

			if (UsesNativeRenderer())
				designImage.Focus();
			else
				winFormsControl.Focus();

			// Must run before GetActiveViewport, since it sets the active index to the viewport
			// under the pointer.
			UpdateViewportUnderMouse(e.Location);

			Viewport mouseDownViewport;

			var me = e;
			// me holds viewport-local coordinates for camera work, while e keeps control
			// coordinates for toolbars and icons; a press outside the active viewport stops here.
			if (!ConvertMouseToViewport(GetActiveViewport(), ref me))
				return;

			#endregion

			mouseDownViewport = GetActiveViewport();

			#region Toolbar Mouse click

			// Toolbars, then the progress bar, then the view-cube icon are tested; the first that
			// handles the click ends processing, so they take precedence over navigation and
			// selection.
			foreach (ToolBar tb in mouseDownViewport.ToolBars)
				if (tb.Visible && tb.tcj(this, e))
					return;

			#endregion

			#region ProgressBar Mouse Down
			if (progressBar.sul() && progressBar.sva(this, e))
				return;
			#endregion

			#region ViewCubeIcon Mouse Down
			if (mouseDownViewport.upi != null && mouseDownViewport.upi.umy(e, mouseDownViewport))
				return;
			#endregion

			#region ZoomPanRotate Mouse down

			bool mouseDownViewportBeforeZPR = IsNavigationButton(e);

			// Navigation starts when no pick is pending, during polygon selection, or when a
			// navigation button is pressed; that button also cancels a pending pick and, for
			// polygon selection, calls SelectionProcessor.eit().
			if (!isPickEnabled || IsSelectByPolygonAction() || mouseDownViewportBeforeZPR)
			{
				if (mouseDownViewportBeforeZPR)
				{
					isPickEnabled = false;
					if (IsSelectByPolygonAction())
						SelectionProcessor.eit();
				}

				StartZoomPanRotate(me, mouseDownViewport);
			}
			#endregion

			#region Turbo Mouse Down
			if (!Turbo.Enabled)
			{
				// Without Turbo, EntityCache is built from ptn() once, only while no animation
				// timer runs; with Turbo, the drag start is recorded instead.
				if (EntityCache == null && !HasAnimationTimer())
				{
					EntityCache = ptn();
				}
			}
			else
			{
				if (Turbo.DetailedDrawingDelay > 0)
					hoverTimer.Stop();

				dragStartPoint = me.Location;
			}
			// The hover timer is stopped on both Turbo paths.
			hoverTimer.Stop();
			#endregion

			if (e.Button == MouseButtons.Left)
			{
				#region Rotation center getting

				// objectManipulator.sqh may consume the left click, ending processing before any
				// selection starts.
				if (objectManipulator.sqn() && objectManipulator.sqh(e, mouseDownViewport))
					return;

				#endregion

				#region Starting mouse location
				if (IsDragAction())
				{
					// Down and last points start equal, so the first drag frame has zero extent.
					isPickEnabled = true;
					mouseDownPoint = me.Location;
					lastMousePoint = me.Location;

					if (!IsSelectByPolygonAction())
					{
						int offs = 0;

						Point clipStartingPoint;

						// With a visible border, the clip rectangle is moved in by 1 pixel and
						// shrunk by 2. For example, a viewport at (10,20) of size 300x200 clips to
						// screen(1,1)+(10,20) with size 298x198.
						if (borderOptions.Visible)
						{
							clipStartingPoint = PointToScreenControl(new Point(1, 1));
							offs = 2;
						}
						else
						{
							clipStartingPoint = PointToScreenControl(new Point(0, 0));
						}

						ClipCursor(new Rectangle(new Point(clipStartingPoint.X + mouseDownViewport.Location.X, clipStartingPoint.Y + mouseDownViewport.Location.Y),
							new Size(mouseDownViewport.Size.Width - offs, mouseDownViewport.Size.Height - offs)));
					}
				}
				else if (!IsFrozen())
				{
					// A left click on a non-drag action selects at once, unless IsFrozen() is
					// true.
					ProcessSelectionClick(e.Button);
				}

				#endregion
			}
			else
			{
				if (!IsFrozen())
					ProcessSelectionClick(e.Button);
			}

			#region NavigationManager

			// A navigation request that is not yet active starts navigation and returns;
			// otherwise, when IsFrozen() is true and navigation is active, the cursor is shown
			// again.
			if (mouseDownViewport.Navigation.snj(sceneHandler, keyboardHandler))
			{
				if (!isNavigationActive)
				{
					StartNavigation();
					return;
				}
			}
			else if (IsFrozen() && isNavigationActive)
			{
				SetCursorHidden(false);
			}
			#endregion
		}

		/// <summary>
		/// Converts WPF arguments to Forms arguments and reuses the Forms handler.
		/// </summary>
		internal void ProcessMouseDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			ProcessMouseDown(EnvironmentBase.ToFormsKeyEventArgs(this, e));
		}

		/// <summary>
		/// Called twice by StartZoomPanRotate: with isPostEvent true it only tests whether zoom is
		/// enabled and its button and modifier are pressed; with false it switches to zoom mode.
		/// </summary>
		private bool ZoomMouseAction(MouseEventArgs e, Viewport mouseDownViewport, bool isPostEvent)
		{
			if (isPostEvent)
			{
				if (ZoomSettingsInternal.Enabled)
				{
					if ((WF.Control.MouseButtons == (MouseButtons)ZoomSettingsInternal.MouseButton.Button) && (keyboardHandler.kbj(ZoomSettingsInternal.MouseButton.ModifierKey) || WF.Control.ModifierKeys == (Keys)ZoomSettingsInternal.MouseButton.ModifierKey))
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				// The current action is saved in ActionMode2 before ActionMode changes; isUndoing
				// is raised only around that assignment.
				SetFrozen(true);
				ActionMode2 = currentAction;
				isUndoing = true;

				ActionMode = actionType.Zoom;

				isUndoing = false;

				UpdateCursor(cursorType.Zoom);
				mouseDownPoint = e.Location;

				return true;
			}
		}

		private bool RotateMouseAction(MouseEventArgs e, Viewport mouseDownViewport, bool isPostEvent)
		{
			if (isPostEvent)
			{
				if (RotateSettingsInternal.Enabled)
				{
					if ((WF.Control.MouseButtons == (MouseButtons)RotateSettingsInternal.MouseButton.Button) && (keyboardHandler.kbj(RotateSettingsInternal.MouseButton.ModifierKey) || WF.Control.ModifierKeys == (Keys)RotateSettingsInternal.MouseButton.ModifierKey))
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				SetFrozen(true);
				ActionMode2 = currentAction;
				isUndoing = true;

				ActionMode = actionType.Rotate;

				isUndoing = false;

				UpdateCursor(cursorType.Rotate);
				// Fixes the rotation origin at the press point through uwf, as StartZoomPanRotate
				// does again for the left button.
				mouseDownViewport.uwf(e.Location, objectManipulator, RotateSettingsInternal.RotationMode);
				mouseDownPoint = e.Location;
				return true;
			}
		}

		internal void DisposeSelectionEntities()
		{
			if (SimplifiedEntities != null)
			{
				foreach (devDept.Eyeshot.Entities.Entity ent in SimplifiedEntities)
					ent.Dispose();

				SimplifiedEntities = null;
			}

			if (entitySnapshot != null)
			{
				foreach (devDept.Eyeshot.Entities.Entity ent in entitySnapshot)
					ent.Dispose();

				// Left as an empty array rather than null after disposal.
				entitySnapshot = new devDept.Eyeshot.Entities.Entity[0];
			}

		}

		protected internal void StartZoomPanRotate(MouseEventArgs e, Viewport viewport)
		{
			if (isFpsVisible)
				RedrawScene();

			Dictionary<int, Delegate> actions = new Dictionary<int, Delegate>();

			// Keys are the modifier priority plus 1, 2 or 3. With equal priorities, the keys are
			// 1, 2 and 3, and descending order tries rotate, then pan, then zoom.
			actions.Add((ModifierKeyExtensions.GetPriority(ZoomSettingsInternal.MouseButton.ModifierKey) + 1), new Func<MouseEventArgs, Viewport, bool, bool>(ZoomMouseAction));
			actions.Add((ModifierKeyExtensions.GetPriority(PanSettingsInternal.MouseButton.ModifierKey) + 2), new Func<MouseEventArgs, Viewport, bool, bool>((args, vp, isPostEvent) =>
			{
				if (isPostEvent)
				{
					if (PanSettingsInternal.Enabled)
					{
						if ((WF.Control.MouseButtons == (MouseButtons)PanSettingsInternal.MouseButton.Button) && (keyboardHandler.kbj(PanSettingsInternal.MouseButton.ModifierKey) || WF.Control.ModifierKeys == (Keys)PanSettingsInternal.MouseButton.ModifierKey))
						{
							return true;
						}
					}
					return false;
				}
				else
				{
					SetFrozen(true);
					ActionMode2 = currentAction;
					isUndoing = true;
					ActionMode = actionType.Pan;
					isUndoing = false;
					UpdateCursor(cursorType.Pan);
					mouseDownPoint = args.Location;
					return true;
				}
			}));
			actions.Add((ModifierKeyExtensions.GetPriority(RotateSettingsInternal.MouseButton.ModifierKey) + 3), new Func<MouseEventArgs, Viewport, bool, bool>(RotateMouseAction));

			foreach (var x in actions.OrderByDescending(a => a.Key))
			{
				// Each entry is first called in test mode; the first that matches is called again
				// to apply and the loop stops, so at most one mode is entered and none if nothing
				// matches.
				var result = (bool)x.Value.DynamicInvoke(new object[]{ e, viewport, true });
				if (result)
				{
					x.Value.DynamicInvoke(new object[]{ e, viewport, false });
					break;
				}
			}

			#region Updating of mouse location

			// For a left-button rotation, the origin is set again. Otherwise both points are set
			// equal, so the first move gives a zero delta.
			if (e.Button == MouseButtons.Left && currentAction == actionType.Rotate)
			{
				viewport.uwf(e.Location, objectManipulator, RotateSettingsInternal.RotationMode);
				mouseDownPoint = e.Location;
			}
			else
			{
				mouseDownPoint = e.Location;
				lastMousePoint = e.Location;
			}

			#endregion

			// Moving is only computed at the start of a movement, not recomputed while one is
			// under way.
			if (!Moving)
				UpdateMovingState(viewport, e);
		}

		private void StartNavigation()
		{
			isSelectionChanged = true;
			// Setting isSelectionChanged makes the next OnMouseMove2 return early.
			SetCursorHidden(true);
			sceneHandler.ija(this);
			sceneHandler.ijh();
		}

		internal void StartRotation(MouseEventArgs e, Viewport viewport, rotationType rotationType)
		{
			if (!RotateSettingsInternal.Enabled)
				return;

			// The RotationNavigator kept here is what EndRotation restores, so calls must pair
			// StartRotation then EndRotation.
			selectionMemento = new RotationNavigator(this);

			currentAction = actionType.Rotate;
			RotateSettingsInternal.RotationMode = rotationType;
			// Any center other than a fixed point is forced to the viewport center.
			if (RotateSettingsInternal.RotationCenter != rotationCenterType.Point)
				RotateSettingsInternal.RotationCenter = rotationCenterType.ViewportCenter;
			viewport.upt = e.Location;
			viewport.uwf(e.Location, objectManipulator, RotateSettingsInternal.RotationMode);
			mouseDownPoint = e.Location;

			UpdateMovingState(viewport, e);
		}

		internal void EndRotation(Viewport viewport)
		{
			if (!RotateSettingsInternal.Enabled)
				return;

			viewport.upt = Point.Empty;
			selectionMemento.Restore(this);
		}

		internal int UpdateViewportUnderMouse(Point mousePos)
		{
			bool viewportStatusChanged = false;

			int newIndex = GetViewportUnderMouse(mousePos);

			// Every viewport other than the new one gets uqr(false, false, 0, 1), including the
			// case where the pointer is over none (-1).
			for (int i = 0; i < (Viewports2.Count); i++)
			{
				if (newIndex != i)
				{
					Viewports2[i].uqr(false, false, 0, 1);
				}
			}

			// When the pointer is over no viewport, the active index is left unchanged and -1 is
			// returned.
			if (newIndex != -1)
			{
				if (GetActiveViewportIndex() != newIndex)
				{
					viewportStatusChanged = true;

					// Navigation modes are tied to one viewport, so they are reset to None when
					// the pointer enters another.
					if (currentAction == actionType.Pan ||
						currentAction == actionType.Zoom ||
						currentAction == actionType.ZoomWindow ||
						currentAction == actionType.Rotate ||
						currentAction == actionType.MagnifyingGlass)
					{
						ActionMode = actionType.None;
					}

					RedrawViewport(GetActiveViewportIndex());
				}

				SetActiveViewportIndex(newIndex);
				GetActiveViewport().uqr(false, true, 0, 1);
			}

			// A full repaint happens only when the active viewport changed.
			if (viewportStatusChanged)
			{
				PaintBackBuffer();
				DrawScene(GetActiveViewport(), 1, GetScaleFactor(), RectangleF.Empty, true, true, false);
			}

			return newIndex;
		}

		protected internal virtual int GetViewportUnderMouse(Point mousePos)
		{
			int newIndex = -1;

			for (int i = 0; i < (Viewports2.Count); i++)
			{
				Point pt;
				// The first viewport in list order that contains the point wins where viewports
				// overlap.
				if (Viewports2[i].utv(mousePos, out pt))
				{
					newIndex = i;
					break;
				}
			}

			return newIndex;
		}

		private bool ConvertMouseArgs(int index, ref MouseEventArgs newArgs)
		{
			return ConvertMouseToViewport(Viewports2[index], ref newArgs);
		}

		internal static bool ConvertMouseToViewport(Viewport viewport, ref MouseEventArgs newArgs)
		{
			Point pt;
			bool ret = viewport.utv(newArgs.Location, out pt);
			// The arguments are replaced even when the point is outside; only the return value
			// tells the caller which case occurred.
			newArgs = new MouseEventArgs(newArgs.Button, newArgs.Clicks, pt.X, pt.Y, newArgs.Delta);
			return ret;
		}

		internal void OnMouseMove2(MouseEventArgs e)
		{
			sceneHandler.iiz(this, e.Location);

			// The flag is cleared so that only one move is swallowed after StartNavigation, while
			// every move is skipped as long as isNavigationTimerRunning is true.
			if (isSelectionChanged || isNavigationTimerRunning)
			{
				isSelectionChanged = false;
				return;
			}

			if (IsErrorInPaint())
				return;

			#region mouseUpViewport computation

			if (Viewports2.Count == 0)
				return;

			bool isAnyMouseMoveConsuming;	//for toolbar and vc
			bool isStateChanged;

			Point eventLocation = e.Location;

			var me = e;
			ConvertMouseToViewport(GetActiveViewport(), ref me);
			Viewport mouseUpViewport = GetActiveViewport();

			#endregion

			#region Drag selection processing

			isStateChanged = false;
			isAnyMouseMoveConsuming = false;

			// isPickEnabled marks a drag selection in progress. The rubber band follows the
			// pointer unless a size change just happened, and that change is consumed here.
			if (isPickEnabled)
			{
				if (!isSizeChanging)
				{
					lastMousePoint = me.Location;
				}

				isSizeChanging = false;

				if (IsAnimating())
					Invalidate();
				else
					PaintBackBuffer();

				if (!IsAnimating())
					SwapBuffers();
			}

			#endregion

			#region ToolBars

			else
			{
				#region SelectVisibleByPickDynamic and MagnifyingGlass

				if (ActionMode == actionType.MagnifyingGlass || ActionMode == actionType.SelectVisibleByPickDynamic)
				{
					bool isMouseOverGUIElement = IsOverUiElement(mouseUpViewport, e);

					// sbh receives whether the pointer is over a UI element, and only off UI does
					// sbd get the location and possibly report a change.
					if (ActionMode == actionType.MagnifyingGlass)
					{
						if (isMouseOverGUIElement)
						{
							MagnifyingGlass.sbh(true);
						}
						else
						{
							MagnifyingGlass.sbh(false);
							isStateChanged |= MagnifyingGlass.sbd(this, e.Location);
						}
					}
					else if (ActionMode == actionType.SelectVisibleByPickDynamic && !Moving && !isHoverEnabled)
					{
						isStateChanged |= ProcessVisibleSelection(e, isMouseOverGUIElement, mouseUpViewport, ref isStateChanged);
					}
				}
				#endregion

				#region ToolBars

				// Every visible toolbar receives the move, and any one consuming it marks the
				// whole move as consumed.
				foreach (ToolBar toolBar in mouseUpViewport.ToolBars)
				{
					if (toolBar.Visible)
						isAnyMouseMoveConsuming |= toolBar.__n61b38e418d0256e0f93064e8(this, e);
				}

				#endregion

				#region ProgressBar
				if (progressBar.sul() || backgroundWorker.IsBusy)
					isAnyMouseMoveConsuming |= progressBar.__n61b38e418d0256e0f93064e8(this, e);
				#endregion

				UpdateToolTip(mouseUpViewport, e.Location);
			}

			#endregion

			#region NavigationManager
			bool nm = mouseUpViewport.Navigation.snj(sceneHandler, keyboardHandler);

			if (!Moving && nm && !isNavigationActive)
				StartNavigation();

			#endregion

			#region Panning and Zooming

			if (Moving || nm)
			{
				#region DetailMode 

				lastMousePoint = me.Location;

				// Delta is down minus current: down (100,50) and now (110,40) gives dx=-10, dy=10.
				int dx = mouseDownPoint.X - lastMousePoint.X;
				int dy = mouseDownPoint.Y - lastMousePoint.Y;

				switch (currentAction)
				{
				case actionType.None:
					if (nm)
					{
						GetCamera().nug(this, keyboardHandler, sceneHandler, 1d);
						InvalidateActiveViewport();
					}

					break;

				case actionType.Rotate:
					if (RotateSettingsInternal.Enabled)
					{
						if (mouseUpViewport.upi != null && mouseUpViewport.upi.Visible && mouseUpViewport.upi.Dragging)
						{
							mouseUpViewport.upi.una(e, mouseUpViewport, e.Location, dx, dy);
						}
						else
						{
							mouseUpViewport.uwg(me.Location, dx, dy, false);
						}

						InvalidateActiveViewport();
					}

					// The origin is advanced even when rotation is disabled, while zoom and pan
					// advance it only when enabled.
					mouseDownPoint = lastMousePoint;

					break;

				case actionType.Zoom:
					if (ZoomSettingsInternal.Enabled)
					{
						// Zoom uses only the vertical delta.
						ZoomCamera(dy, false);
						InvalidateActiveViewport();
						mouseDownPoint = lastMousePoint;
					}

					break;

				case actionType.Pan:
					if (PanSettingsInternal.Enabled)
					{
						PanCamera(mouseDownPoint, lastMousePoint, false);
						InvalidateActiveViewport();
						mouseDownPoint = lastMousePoint;
					}

					break;
				}
				#endregion
			}
			else
			{
				#region Dragging
				if (mouseUpViewport.upi != null)
					isStateChanged |= mouseUpViewport.upi.umz(e, mouseUpViewport, isAnyMouseMoveConsuming);

				// The object manipulator only drags or hovers outside magnifier, pan, zoom, rotate
				// and zoom-window modes.
				if (ActionMode != actionType.MagnifyingGlass && objectManipulator.sqn() && ActionMode != actionType.Pan && currentAction != actionType.Zoom && currentAction != actionType.Rotate && currentAction != actionType.ZoomWindow)
				{
					if (objectManipulator.Dragging)
						isStateChanged |= objectManipulator.OnDrag(ref mouseDownPoint, me.Location, mouseUpViewport);
					else
						isStateChanged |= objectManipulator.src(this, mouseUpViewport, eventLocation, isAnyMouseMoveConsuming);
				}

				if (isStateChanged)
				{
					if (IsAnimating())
						Invalidate();
					else
					{
						PaintBackBuffer();
						SwapBuffers();
					}
				}
				#endregion
			}
			#endregion

			#region MouseState update
			// Any pressed button, dynamic pick, consumed move, previous lock, state change or
			// camera move requests a redraw.
			if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed ||
				System.Windows.Input.Mouse.RightButton == System.Windows.Input.MouseButtonState.Pressed ||
				System.Windows.Input.Mouse.MiddleButton == System.Windows.Input.MouseButtonState.Pressed ||
				currentAction == actionType.SelectVisibleByPickDynamic ||
				isAnyMouseMoveConsuming || isSelectionLocked || isStateChanged || Moving)
			{
				RequestRedrawIfNative();
			}

			// Remembering this move's consumption makes the next move redraw once more after the
			// pointer leaves a toolbar or the progress bar.
			isSelectionLocked = isAnyMouseMoveConsuming;
			#endregion
		}

		internal void OnMouseMove2(System.Windows.Input.MouseEventArgs e)
		{
			OnMouseMove2(EnvironmentBase.ToFormsKeyEventArgs(this, e));
		}

		private bool ProcessVisibleSelection(MouseEventArgs e, bool isMouseOverGUIElement, Viewport mouseUpViewport, ref bool viewportStatusChanged)
		{
			bool appliedChanges = false;

			// Over a UI element nothing is selected, and only isNavigationEnabled is set.
			if (isMouseOverGUIElement)
			{
				isNavigationEnabled = true;
			}
			else
			{
				isNavigationEnabled = false;
				// The caller's state flag is set on every move off UI, whether or not the
				// selection changed.
				viewportStatusChanged = true;

				// The pick rectangle is centred on the pointer: PickBoxSize 10 at (50,50) gives
				// (45,45,10,10).
				Rectangle selRectangle = new Rectangle((e.X - (PickBoxSize / 2)), e.Y - (PickBoxSize / 2), PickBoxSize, PickBoxSize);

				CollectRemovedItems(false, mouseUpViewport, pop, true);
				ProcessSelectionVisibleOnly(selRectangle, true, false, pop, true, true);

				// A change is reported only when no animation runs and pop gained or lost items.
				if (!IsAnimating() && !isAnimating)
				{
					if (pop.AddedItems.Count > 0 || pop.RemovedItems.Count > 0)
					{
						appliedChanges = (pop.AddedItems.Count > 0 || pop.RemovedItems.Count > 0);
					}
				}
			}

			return appliedChanges;
		}

		private void RenderSelectedItems(Viewport mouseUpViewport)
		{
			// Nothing to draw when the temporary selection added no items.
			if (pop.AddedItems.Count == 0)
				return;

			#region FrontClipping
			bool isCurrentViewport = DrawSceneParams.IsCurrentViewport(this, mouseUpViewport);

			mouseUpViewport.uqr(true, isCurrentViewport, 0.001F, 1);
			renderContext.SetState((devDept.Graphics.depthStencilStateType)393216);
			renderContext.ClearDepthStencil(true, false, 0);

			#endregion

			List<devDept.Eyeshot.Entities.Entity> addedItems = new List<devDept.Eyeshot.Entities.Entity>(pop.AddedItems.Count);

			for (int i = 0; i < pop.AddedItems.Count; i++)
			{
				SelectedItem selectedItem = pop.AddedItems[i];

				// Block references are drawn as they are; other items are wrapped in NestedEntity
				// with the layers, blocks and materials needed to draw them.
				if (selectedItem.Item is devDept.Eyeshot.Entities.BlockReference)
					addedItems.Add(selectedItem.Item as devDept.Eyeshot.Entities.Entity);
				else
					addedItems.Add(new NestedEntity(selectedItem, Layers, Blocks, Materials2));
			}

			if (addedItems.Count > 0)
			{
				renderContext.ProcessClippingPlanes(clippingPlanes, true);

				// Vertex filtering draws an overlay; other filters render a temporary depth-only
				// pass through RenderSelectionPass.
				if (GetSelectionFilterType() == selectionFilterType.Vertex)
				{
					RenderVertexSelection(mouseUpViewport, addedItems);
				}
				else
				{
					DrawSceneParams paramz = new DrawSceneParams(){Viewport = mouseUpViewport, DrawScale = 1, LineWeightFactor = 1, DrawOverlay = false, DrawShadowPass = false, DrawTransparent = false};
					paramz.ZoomRect = default(RectangleF);
					paramz.DrawReflections = false;
					paramz.ZBufferOnly = true;
					paramz.Entities = addedItems;
					paramz.RenderContext = renderContext;
					paramz.SelectionStatus = selectionStatusType.Temporary;
					DrawSceneParams par = paramz;

					renderContext.UpdateActiveLights(lightSettings);

					// Shader parameters are created on demand, with environment mapping only for
					// Rendered display with mapping enabled.
					if (renderContext.ShadersSupported)
					{
						if (par.ShaderParams == null)
						{
							par.ShaderParams = CreateShaderParams(par);
						}

						if (mouseUpViewport.uot == displayType.Rendered)
							par.ShaderParams.PrepareForRender(par.RenderContext, RenderedSettings2.EnvironmentMapping ? graphicsEnvironment : null);

						par.RenderContext.GetShaderAndEnable(par.ShaderParams);

						devDept.Graphics.RenderContextBase.UpdateShaders(StandardShaders, par.ShaderParams);
					}

					DrawStereoPasses(new DrawSceneDelegate(RenderSelectionPass), par);
				}

				// Clip planes enabled above are disabled only on this path, which is the only one
				// that enables them.
				renderContext.DisableClipPlanes();
			}

			// Closes the uqr bracket opened at the start, with different numeric arguments.
			mouseUpViewport.uqr(true, isCurrentViewport, 0f, 0.001f);
		}

		private void RenderVertexSelection(Viewport mouseUpViewport, List<devDept.Eyeshot.Entities.Entity> addedItems)
		{
			SetupCamera(mouseUpViewport, false, RectangleF.Empty, CameraEyePosType.Center, true);
			DrawSelectionOverlay(mouseUpViewport, addedItems, true, selectionStatusType.Temporary);
		}

		/// <summary>
		/// Returns false here, so RenderSelectionPass always falls through to normal drawing unless
		/// an override handles the face data and returns true.
		/// </summary>
		public virtual bool GetTemporarySelectionFaceData(Stack<devDept.Eyeshot.Entities.BlockReference> parents, devDept.Eyeshot.Entities.Entity ent, List<SelectionInfoSubItems> faceSelInfo, selectionStatusType selStatus)
		{
			return false;
		}

		private void RenderSelectionPass(DrawSceneParams paramz)
		{
			if (paramz.Entities.Count > 0)
			{
				// Only the first entity is checked, and only a Mesh wrapped in a NestedEntity with
				// selection sub-items reaches the override.
				NestedEntity ts = paramz.Entities[0] as NestedEntity;
				if (ts != null)
				{
					List<SelectionInfoSubItems> faceSelInfo = null;
					devDept.Eyeshot.Entities.Entity ent = ts.InnerEntity;

					devDept.Eyeshot.Entities.Mesh msh = ent as devDept.Eyeshot.Entities.Mesh;
					if (msh != null)
						faceSelInfo = msh.GetSelectionSubItems();

					if (faceSelInfo != null && GetTemporarySelectionFaceData(ts.ParentStack, ent, faceSelInfo, paramz.SelectionStatus))
					{
						return;
					}
				}
			}

			renderContext.ProcessLightAttributes(false, false);

			SetupCamera(paramz.Viewport, paramz.PlanarReflections, paramz.ZoomRect, paramz.CameraEyePos, true);

			// Edge draws unlit wires, Entity draws the display mode plus entities unless
			// wireframe, and Face draws entities only; other filters draw nothing after camera
			// setup.
			switch (GetSelectionFilterType())
			{
			case selectionFilterType.Edge:
				renderContext.SetState((devDept.Graphics.depthStencilStateType)393216);
				paramz.RenderContext.SetLighting(false);
				renderContext.InitializeCurrentWireColor();
				qll(paramz, GetDisplayModeSettings(paramz.Viewport.uot), false);
				break;
			case selectionFilterType.Entity:
				DrawDisplayMode(paramz);
				if (paramz.Viewport.DisplayMode != displayType.Wireframe)
				{
					DrawEntities(paramz, true, default(DrawPassKind), true);
				}
				break;
			case selectionFilterType.Face:
				DrawEntities(paramz, true, default(DrawPassKind), true);
				break;
			}
		}
		
		private bool IsOverUiElement(Viewport mouseUpViewport, MouseEventArgs e)
		{
			var vps = mouseUpViewport.ToolBars.Count(tb => tb.bcr(e.Location) == tb.unq);
			if (vps > 0)
				return true;

			// The view cube counts only when both umx and Contains accept the point.
			return (mouseUpViewport.ViewCubeIcon != null && mouseUpViewport.ViewCubeIcon.umx(mouseUpViewport, mouseUpViewport.GetViewFrame(), e.Location) && mouseUpViewport.ViewCubeIcon.Contains(e.Location)) || ProgressBar.Contains(e.Location);
		}
		
		private void UpdateToolTip(Viewport viewport, Point mouseLocation)
		{
			ToolBar tb = null;

			foreach (ToolBar tb1 in viewport.ToolBars)
				if (tb1.Contains(mouseLocation))
				{
					tb = tb1;
					break;
				}

			// The tooltip is enabled for the first toolbar under the pointer whose nlk() is false,
			// or for a visible, active progress bar under the pointer whose nlk() is false.
			if ((tb != null && !tb.nlk()) || (ProgressBar.Visible && ProgressBar.sul() && ProgressBar.Contains(mouseLocation) && !ProgressBar.nlk()))
				EnableToolTip(true);
			else
				EnableToolTip(false);
		}

		protected internal bool Moving
		{
			get { return isSelectionCleared; }
		}
		internal void SetMoving(bool value)
		{
			isSelectionCleared = value;
		}

		internal void EndMoving(int newIndex)
		{
			// The end event is raised while Moving is still true, then the flag is cleared.
			RaiseCameraMoveEnd(newIndex);
			SetMoving(false);
		}

		private void UpdateMovingState(Viewport viewport, MouseEventArgs e)
		{
			bool dragEventsNavMode = (currentAction == actionType.Zoom ||
									  currentAction == actionType.Pan ||
									  currentAction == actionType.Rotate);

			bool dragEvents = IsMovingButton(e);
			// Moving starts as true only for zoom, pan or rotate with a moving button held.
			SetMoving(dragEventsNavMode && dragEvents);

			// With no action, a navigation request from Navigation.snj also counts as moving.
			SetMoving(Moving ||
				(currentAction == actionType.None && viewport.Navigation.snj(sceneHandler, keyboardHandler)));

			// The start event is raised only when viewport.utk() is false.
			if (Moving && !viewport.utk())
				RaiseCameraMoveStart(GetActiveViewportIndex());
		}

		private bool IsMovingButton(MouseEventArgs e)
		{
			return ((e.Button & MouseButtons.Left) != MouseButtons.None && sceneHandler.ijd(MouseButtons.Left)) || IsNavigationButton(e);
		}
		
		private bool IsNavigationButton(MouseEventArgs e)
		{
			// Each mode matches when its button bit is in the event, sceneHandler.ijd reports it
			// held, and the modifier keys equal the configured ones exactly.
			if ((e.Button & (MouseButtons)ZoomSettingsInternal.MouseButton.Button) != MouseButtons.None &&
				sceneHandler.ijd((MouseButtons)ZoomSettingsInternal.MouseButton.Button) &&
				WF.Control.ModifierKeys == (Keys)ZoomSettingsInternal.MouseButton.ModifierKey)
				return true;

			if ((e.Button & (MouseButtons)PanSettingsInternal.MouseButton.Button) != MouseButtons.None &&
				sceneHandler.ijd((MouseButtons)PanSettingsInternal.MouseButton.Button) &&
				WF.Control.ModifierKeys == (Keys)PanSettingsInternal.MouseButton.ModifierKey)
				return true;

			if ((e.Button & (MouseButtons)RotateSettingsInternal.MouseButton.Button) != MouseButtons.None &&
				sceneHandler.ijd((MouseButtons)RotateSettingsInternal.MouseButton.Button) &&
				WF.Control.ModifierKeys == (Keys)RotateSettingsInternal.MouseButton.ModifierKey)
				return true;

			// With no button in the event, any mode configured with button None counts as
			// navigation.
			if (e.Button == MouseButtons.None)
			{
				return ZoomSettingsInternal.MouseButton.Button == mouseButtonsZPR.None ||
					   PanSettingsInternal.MouseButton.Button == mouseButtonsZPR.None ||
					   RotateSettingsInternal.MouseButton.Button == mouseButtonsZPR.None;
			}

			return false;
		}

		/// <summary>
		/// Occurs when a Zoom/Pan/Rotate camera movement begins.
		/// </summary>
		[SC.Description("Occurs when a Zoom/Pan/Rotate camera movement begins.")]
		public event CameraMoveEventHandler CameraMoveBegin
		{
			add { cameraMoveStartedHandler += value; }
			remove { cameraMoveStartedHandler -= value; }
		}
	}
}
