/*
 * Turns raw mouse-down and mouse-move input into viewport activation, toolbar and manipulator
 * handling, selection, zoom, pan or rotate camera moves, and the drawing of the dynamic-selection
 * highlight. HandleMouseDown activates the viewport under the cursor and lets toolbars and
 * overlays consume the click first. It then calls StartZoomPanRotate, which tries the zoom, pan
 * and rotate handlers in priority order and sets the action mode, cursor, press points and Moving
 * flag. HandleMouseMove uses the press and last points stored there to apply deltas to the camera
 * while Moving or navigating; otherwise it feeds hover state to the magnifier, pick selection,
 * toolbars and the object manipulator. The WPF overloads convert their arguments to WinForms ones
 * and reuse the same paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;
// Mouse event callbacks
#pragma warning disable CS1591

namespace devDept.Eyeshot.Control;

public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
{
	[Description("Occurs when a Zoom/Pan/Rotate camera movement begins.")]
	public event CameraMoveEventHandler CameraMoveBegin
	{
		// Subscriptions are kept on CameraMoveStarted, so both event names share one invocation
		// list.
		add { CameraMoveStarted += value; }
		remove { CameraMoveStarted -= value; }
	}

	[Description("Occurs when a Zoom/Pan/Rotate camera movement ends.")]
	public event CameraMoveEventHandler CameraMoveEnd
	{
		add { CameraMoveProgress += value; }
		remove { CameraMoveProgress -= value; }
	}

	internal void HandleMouseDown(MouseEventArgs e)
	{
		// With no viewports there is nothing to hit-test or activate, so the click is ignored.
		if (Viewports2.Count == 0)
		{
			return;
		}
		// Saves ActionMode in anyk before the zoom, pan or rotate handlers below can replace it.
		ansc = mouseInputType.Standard;
		anyk = ActionMode;
		aple.gym(e.Button);
		if (apmn())
		{
			apla.Focus();
		}
		else
		{
			aplc.Focus();
		}
		// The viewport under the cursor must become active first, because every later
		// GetActiveViewport call in this method relies on it.
		UpdateViewportUnderMouse(e.Location);
		MouseEventArgs viewportArgs = e;
		// viewportArgs holds coordinates local to the active viewport, while e keeps control
		// coordinates for toolbars, aoal and anhq. If anmu rejects the point, the click ends here.
		if (!TranslateMouseToViewport(GetActiveViewport(), ref viewportArgs))
		{
			return;
		}
		Viewport viewport = GetActiveViewport();
		// The first visible toolbar that handles the click consumes it, and so can aoal and anhq
		// below, so none of these also start a camera move or a selection.
		foreach (ToolBar toolBar in viewport.ToolBars)
		{
			if (toolBar.Visible && toolBar.amuy(this, e))
			{
				return;
			}
		}
		if (aoal.amar() && aoal.ambj(this, e))
		{
			return;
		}
		if (viewport.anhq != null && viewport.anhq.anfb(e, viewport))
		{
			return;
		}
		bool zoomPanRotateButton = IsZoomPanRotateButton(e);
		// A camera move is attempted when none is under way, during polygon selection, or whenever
		// the pressed button and modifiers match a zoom, pan or rotate setting. In that last case
		// a running drag flag is cleared, and gxm is called if polygon selection is active.
		if (!IsCameraMoving || IsSelectByPolygonAction() || zoomPanRotateButton)
		{
			if (zoomPanRotateButton)
			{
				IsCameraMoving = false;
				if (IsSelectByPolygonAction())
				{
					ViewportController.gxm();
				}
			}
			StartZoomPanRotate(viewportArgs, viewport);
		}
		// Pressing the rotate button turns off automatic centre of rotation on Mouse3D before alkr
		// gets the event.
		if ((int)e.Button == (int)GetActiveViewport().Rotate.MouseButton.Button)
		{
			Mouse3D.AutoCenterOfRotation = false;
			Mouse3D.alkr(viewport, e);
		}
		// Without Turbo, transparent entities are re-sorted at press time; with Turbo, the local
		// press point is kept in anxy instead.
		if (!Turbo.Enabled)
		{
			SortEntitiesForTransparency2();
		}
		else
		{
			if (Turbo.DetailedDrawingDelay > 0)
			{
				anzd.Stop();
			}
			anxy = viewportArgs.Location;
		}
		anzd.Stop();
		// The left button goes to the object manipulator first. In a drag action it starts a
		// camera drag anchored at the press point; otherwise it selects unless interaction is
		// locked. Other buttons select directly when unlocked.
		if (e.Button == MouseButtons.Left)
		{
			if (objectManipulator.alxf() && objectManipulator.alwx(e, viewport))
			{
				return;
			}
			if (IsDragAction())
			{
				IsCameraMoving = true;
				LastMouseDownPoint = viewportArgs.Location;
				LastMousePoint = viewportArgs.Location;
			}
			else if (!IsLocked())
			{
				ProcessMouseSelection(e.Button);
			}
		}
		else if (!IsLocked())
		{
			ProcessMouseSelection(e.Button);
		}
		// When altc reports active navigation, it is stopped unless a double click is pending;
		// otherwise a pending double click releases the interaction lock.
		if (viewport.Navigation.altc(aple, apld))
		{
			if (!IsDoubleClickPending)
			{
				StopNavigation();
			}
		}
		else if (IsLocked() && IsDoubleClickPending)
		{
			SetInteractionLock(false);
		}
	}

	internal void HandleMouseDown(System.Windows.Input.MouseButtonEventArgs e)
	{
		HandleMouseDown(WorkspaceBase.ToWinFormsMouseArgs(this, e));
	}

	/// <summary>
	/// StartZoomPanRotate uses this in two modes. With checkOnly it only tests that zoom is enabled
	/// and that the buttons currently held (not e.Button) equal its setting, with the modifier
	/// accepted by aalh or by exact match. Without checkOnly it enters zoom mode.
	/// </summary>
	private bool TryZoomAction(MouseEventArgs e, Viewport viewport, bool checkOnly)
	{
		if (checkOnly)
		{
			if (viewport.Zoom.Enabled && (int)System.Windows.Forms.Control.MouseButtons == (int)viewport.Zoom.MouseButton.Button && (apld.aalh(viewport.Zoom.MouseButton.ModifierKey) || (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Zoom.MouseButton.ModifierKey))
			{
				return true;
			}
			return false;
		}
		// Locks interaction, keeps the previous action in anyh and sets the cursor; anyb is true
		// only for the duration of the ActionMode assignment. TryPanAction and TryRotateAction
		// follow the same steps.
		SetLocked(true);
		anyh = currentAction;
		anyb = true;
		ActionMode = actionType.Zoom;
		anyb = false;
		ApplyCursorType(cursorType.Zoom);
		LastMouseDownPoint = e.Location;
		return true;
	}

	private bool TryPanAction(MouseEventArgs e, Viewport viewport, bool checkOnly)
	{
		if (checkOnly)
		{
			if (viewport.Pan.Enabled && (int)System.Windows.Forms.Control.MouseButtons == (int)viewport.Pan.MouseButton.Button && (apld.aalh(viewport.Pan.MouseButton.ModifierKey) || (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Pan.MouseButton.ModifierKey))
			{
				return true;
			}
			return false;
		}
		SetLocked(true);
		anyh = currentAction;
		anyb = true;
		ActionMode = actionType.Pan;
		anyb = false;
		ApplyCursorType(cursorType.Pan);
		LastMouseDownPoint = e.Location;
		return true;
	}

	private bool TryRotateAction(MouseEventArgs e, Viewport viewport, bool checkOnly)
	{
		if (checkOnly)
		{
			if (viewport.Rotate.Enabled && (int)System.Windows.Forms.Control.MouseButtons == (int)viewport.Rotate.MouseButton.Button && (apld.aalh(viewport.Rotate.MouseButton.ModifierKey) || (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Rotate.MouseButton.ModifierKey))
			{
				return true;
			}
			return false;
		}
		SetLocked(true);
		anyh = currentAction;
		anyb = true;
		ActionMode = actionType.Rotate;
		anyb = false;
		ApplyCursorType(cursorType.Rotate);
		// Rotation also passes the press point, the manipulator and the rotation mode to anpi
		// before the press point is recorded.
		viewport.anpi(e.Location, objectManipulator, viewport.Rotate.RotationMode);
		LastMouseDownPoint = e.Location;
		return true;
	}

	/// <summary>
	/// Disposes every entity in anym and anyn. anym ends as null while anyn ends as an empty array,
	/// so readers of anyn afterwards see zero items rather than null.
	/// </summary>
	internal void DisposeEntities()
	{
		if (anym != null)
		{
			Entity[] entities = anym;
			foreach (Entity entity in entities)
			{
				entity.Dispose();
			}
			anym = null;
		}
		if (anyn != null)
		{
			Entity[] entities = anyn;
			foreach (Entity entity2 in entities)
			{
				entity2.Dispose();
			}
			anyn = new Entity[0];
		}
	}

	protected internal void StartZoomPanRotate(MouseEventArgs e, Viewport viewport)
	{
		if (IsWorkerBusy)
		{
			PaintAllViewports();
		}
		// Each key is the modifier priority plus a fixed 1, 2 or 3, so at equal priority rotate is
		// tried before pan and pan before zoom. If ToPriority returned 0 for all three, the keys
		// would be 1, 2 and 3, giving the order rotate, pan, zoom.
		Dictionary<int, Delegate> dictionary = new Dictionary<int, Delegate>();
		dictionary.Add(ModifierKeyExtensions.ToPriority(viewport.Zoom.MouseButton.ModifierKey) + 1, new Func<MouseEventArgs, Viewport, bool, bool>(TryZoomAction));
		dictionary.Add(ModifierKeyExtensions.ToPriority(viewport.Pan.MouseButton.ModifierKey) + 2, new Func<MouseEventArgs, Viewport, bool, bool>(TryPanAction));
		dictionary.Add(ModifierKeyExtensions.ToPriority(viewport.Rotate.MouseButton.ModifierKey) + 3, new Func<MouseEventArgs, Viewport, bool, bool>(TryRotateAction));
		// Only the first handler whose check passes runs, and it is invoked a second time with
		// checkOnly false. If none passes, ActionMode stays unchanged.
		foreach (KeyValuePair<int, Delegate> entry in dictionary.OrderByDescending((KeyValuePair<int, Delegate> pair) => pair.Key))
		{
			if ((bool)entry.Value.DynamicInvoke(e, viewport, true))
			{
				entry.Value.DynamicInvoke(e, viewport, false);
				break;
			}
		}
		// A left press in rotate mode re-anchors the rotation through anpi and keeps
		// LastMousePoint. Otherwise both points are set to the press point, so the first move
		// starts from a zero delta.
		if (e.Button == MouseButtons.Left && currentAction == actionType.Rotate)
		{
			viewport.anpi(e.Location, objectManipulator, viewport.Rotate.RotationMode);
			LastMouseDownPoint = e.Location;
		}
		else
		{
			LastMouseDownPoint = e.Location;
			LastMousePoint = e.Location;
		}
		// Moving is recomputed only when not already set, so an ongoing move is not cancelled by a
		// second press.
		if (!Moving)
		{
			UpdateMovingState(viewport, e);
		}
	}

	/// <summary>
	/// anyp makes the next HandleMouseMove return early exactly once. Interaction is then locked
	/// and aple is told through gyk and gyr.
	/// </summary>
	private void StopNavigation()
	{
		anyp = true;
		SetInteractionLock(true);
		aple.gyk(this);
		aple.gyr();
	}

	/// <summary>
	/// Starts a rotation from code and does nothing when rotate is disabled. The RotateSession
	/// created here is what EndRotate restores, so EndRotate must follow this call. Unless the
	/// centre is TemporaryTarget, it is forced to ObservedGeometry.
	/// </summary>
	internal void BeginRotate(MouseEventArgs e, Viewport viewport, rotationType rotationMode)
	{
		if (!viewport.Rotate.Enabled)
		{
			return;
		}
		anyo = new RotateSession(this);
		anyb = true;
		ActionMode = actionType.Rotate;
		anyb = false;
		viewport.Rotate.RotationMode = rotationMode;
		if (viewport.Rotate.RotationCenter != rotationCenterType.TemporaryTarget)
		{
			viewport.Rotate.RotationCenter = rotationCenterType.ObservedGeometry;
		}
		// anib keeps the press point until EndRotate resets it to Point.Empty.
		viewport.anib = e.Location;
		viewport.anpi(e.Location, objectManipulator, viewport.Rotate.RotationMode);
		LastMouseDownPoint = e.Location;
		UpdateMovingState(viewport, e);
	}

	internal void EndRotate(Viewport viewport)
	{
		if (viewport.Rotate.Enabled)
		{
			viewport.anib = Point.Empty;
			anyo.RestoreState(this);
		}
	}

	/// <summary>
	/// Returns the index of the viewport under the point, or -1. Every viewport other than the hit
	/// one gets anjn(false, false, …). The back buffer and scene are repainted only when the active
	/// index changed or Mouse3D.alks reports a change.
	/// </summary>
	internal int UpdateViewportUnderMouse(Point location)
	{
		bool changed = false;
		int viewportUnderMouse = GetViewportUnderMouse(location);
		for (int i = 0; i < Viewports2.Count; i++)
		{
			if (viewportUnderMouse != i)
			{
				Viewports2[i].anjn(false, false, 0f, 1f);
			}
		}
		// On a miss, every viewport has already had the false call above, and the active index
		// stays as it was.
		if (viewportUnderMouse != -1)
		{
			if (GetActiveViewportIndex() != viewportUnderMouse)
			{
				changed = true;
				// Switching viewports cancels pan, zoom, zoom-window, rotate and magnifier modes,
				// and the old viewport is repainted before the active index moves.
				if (currentAction == actionType.Pan || currentAction == actionType.Zoom || currentAction == actionType.ZoomWindow || currentAction == actionType.Rotate || currentAction == actionType.MagnifyingGlass)
				{
					ActionMode = actionType.None;
				}
				PaintViewport(GetActiveViewportIndex());
			}
			SetActiveViewportIndex(viewportUnderMouse);
			GetActiveViewport().anjn(false, true, 0f, 1f);
			changed |= Mouse3D.alks(GetActiveViewport());
		}
		if (changed)
		{
			PaintBackBuffer();
			DrawScene(GetActiveViewport(), 1f, GetScaleFactor2(), RectangleF.Empty, true, true, false);
		}
		return viewportUnderMouse;
	}

	/// <summary>
	/// Returns the first index whose anmu accepts the point, so with overlapping viewports the
	/// lowest index wins. The result is -1 when none accepts it or the list is empty.
	/// </summary>
	protected internal virtual int GetViewportUnderMouse(Point mousePos)
	{
		int result = -1;
		for (int i = 0; i < Viewports2.Count; i++)
		{
			Point p;
			if (Viewports2[i].anmu(mousePos, out p))
			{
				result = i;
				break;
			}
		}
		return result;
	}

	private bool TranslateMouseToViewport(int viewportIndex, ref MouseEventArgs e)
	{
		return TranslateMouseToViewport(Viewports2[viewportIndex], ref e);
	}

	/// <summary>
	/// e is always replaced by a copy at the point computed by anmu, keeping button, clicks and
	/// delta, even when the result is false.
	/// </summary>
	internal static bool TranslateMouseToViewport(Viewport viewport, ref MouseEventArgs e)
	{
		bool result = viewport.anmu(e.Location, out var p);
		e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
		return result;
	}

	internal virtual void HandleMouseMove(MouseEventArgs e)
	{
		// aple.gyj sees every move, including the ones swallowed by the early returns below.
		aple.gyj(this, e.Location);
		// Swallows the move right after StopNavigation, or any move while anxp is set. Clearing
		// anyp makes only one move get skipped.
		if (anyp || anxp)
		{
			anyp = false;
			return;
		}
		if (IsErrorInPaint())
		{
			return;
		}
		if (Viewports2.Count == 0)
		{
			return;
		}
		Point location = e.Location;
		MouseEventArgs viewportArgs = e;
		// Unlike mouse-down, the result is ignored here, so moves outside the viewport still go on
		// with translated coordinates.
		TranslateMouseToViewport(GetActiveViewport(), ref viewportArgs);
		Viewport viewport = GetActiveViewport();
		bool uiHandled = false;
		bool needsRedraw = false;
		// During a drag started by a drag action, each move redraws, through Invalidate when an
		// animation timer exists or else by painting and swapping directly. LastMousePoint follows
		// the cursor unless IsMouseCaptured, which is cleared after one move.
		if (IsCameraMoving)
		{
			if (!IsMouseCaptured)
			{
				LastMousePoint = viewportArgs.Location;
			}
			IsMouseCaptured = false;
			if (HasAnimationTimer())
			{
				Invalidate();
			}
			else
			{
				PaintBackBuffer();
			}
			if (!HasAnimationTimer())
			{
				SwapBuffers();
			}
		}
		else
		{
			// Hover features run only while anwd is 0. The magnifier is hidden over UI and
			// otherwise follows the cursor, and dynamic pick selection runs only when no move and
			// no anyt is in progress.
			if ((ActionMode == actionType.MagnifyingGlass || ActionMode == actionType.SelectVisibleByPickDynamic) && anwd == 0)
			{
				bool overUi = IsMouseOverUi(viewport, e);
				if (ActionMode == actionType.MagnifyingGlass)
				{
					if (overUi)
					{
						MagnifyingGlass.alfi(true);
					}
					else
					{
						MagnifyingGlass.alfi(false);
						needsRedraw |= MagnifyingGlass.alfe(this, e.Location);
					}
				}
				else if (ActionMode == actionType.SelectVisibleByPickDynamic && !Moving && !anyt)
				{
					needsRedraw |= ProcessPickSelection(e, overUi, viewport, ref needsRedraw);
				}
			}
			// uiHandled becomes true if any visible toolbar, or aoal, reports it handled the move.
			// It later drives refreshes and is stored in IsRedoEnabled.
			foreach (ToolBar toolBar in viewport.ToolBars)
			{
				if (toolBar.Visible)
				{
					uiHandled |= toolBar.__n2c5f128bd4e36b90c88c5681(this, e);
				}
			}
			if (aoal.amar() || backgroundWorker.IsBusy)
			{
				uiHandled |= aoal.__n2c5f128bd4e36b90c88c5681(this, e);
			}
			UpdateToolTipState(viewport, e.Location);
		}
		bool navigating = viewport.Navigation.altc(aple, apld);
		if (!Moving && navigating && !IsDoubleClickPending)
		{
			StopNavigation();
		}
		// Deltas are press point minus current point. With the press at (100,100) and the cursor
		// at (110,95), dx is -10 and dy is 5; zoom uses only dy, while pan uses both points.
		// Re-anchoring afterwards makes each later move incremental.
		if (Moving || navigating)
		{
			LastMousePoint = viewportArgs.Location;
			int dx = LastMouseDownPoint.X - LastMousePoint.X;
			int dy = LastMouseDownPoint.Y - LastMousePoint.Y;
			if (dx != 0 || dy != 0)
			{
				switch (currentAction)
				{
				case actionType.None:
					// With no action set, the navigation mode reported by altc drives the camera
					// through anir.
					if (navigating)
					{
						viewport.anir(this, apld, aple, 1.0);
						RedrawActiveViewport();
					}
					break;
				case actionType.Rotate:
					if (viewport.Rotate.Enabled)
					{
						// A visible anhq that is being dragged receives the move in control
						// coordinates; otherwise anpj rotates the viewport by the delta.
						if (viewport.anhq != null && viewport.anhq.Visible && viewport.anhq.Dragging)
						{
							viewport.anhq.anfd(e, viewport, e.Location, dx, dy);
						}
						else
						{
							viewport.anpj(viewportArgs.Location, dx, dy, false);
						}
						RedrawActiveViewport();
					}
					// For rotate the anchor moves even when rotation is disabled, while zoom and
					// pan re-anchor only when enabled.
					LastMouseDownPoint = LastMousePoint;
					break;
				case actionType.Zoom:
					if (viewport.Zoom.Enabled)
					{
						ZoomCamera(dy, false);
						RedrawActiveViewport();
						LastMouseDownPoint = LastMousePoint;
					}
					break;
				case actionType.Pan:
					if (viewport.Pan.Enabled)
					{
						PanCamera(LastMouseDownPoint, LastMousePoint, false);
						RedrawActiveViewport();
						LastMouseDownPoint = LastMousePoint;
					}
					break;
				}
			}
		}
		else
		{
			// Without camera movement, anhq and the object manipulator get hover or drag updates.
			// The manipulator is skipped in magnifier, pan, zoom, rotate and zoom-window modes.
			if (viewport.anhq != null)
			{
				needsRedraw |= viewport.anhq.anfc(e, viewport, uiHandled);
			}
			if (ActionMode != actionType.MagnifyingGlass && objectManipulator.alxf() && ActionMode != actionType.Pan && currentAction != actionType.Zoom && currentAction != actionType.Rotate && currentAction != actionType.ZoomWindow)
			{
				// While dragging, OnDrag gets LastMouseDownPoint by reference, so it can move the
				// drag anchor itself.
				needsRedraw = (objectManipulator.Dragging ? (needsRedraw | objectManipulator.OnDrag(ref LastMouseDownPoint, viewportArgs.Location, viewport)) : (needsRedraw | objectManipulator.alxu(this, viewport, location, uiHandled)));
			}
			if (needsRedraw)
			{
				if (HasAnimationTimer())
				{
					Invalidate();
				}
				else
				{
					PaintBackBuffer();
					SwapBuffers();
				}
			}
		}
		// A native refresh happens when any button is down, during dynamic pick selection, when UI
		// handled this move or the previous one (IsRedoEnabled still holds the previous uiHandled
		// here), when a redraw is needed, or while moving.
		if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed || System.Windows.Input.Mouse.RightButton == System.Windows.Input.MouseButtonState.Pressed || System.Windows.Input.Mouse.MiddleButton == System.Windows.Input.MouseButtonState.Pressed || currentAction == actionType.SelectVisibleByPickDynamic || uiHandled || IsRedoEnabled || needsRedraw || Moving)
		{
			RefreshIfNative();
		}
		IsRedoEnabled = uiHandled;
	}

	internal void HandleMouseMove(System.Windows.Input.MouseEventArgs e)
	{
		HandleMouseMove(WorkspaceBase.ToWinFormsMouseArgs(this, e));
	}

	/// <summary>
	/// Over UI this only marks the viewport dirty and returns false. Otherwise it clears the
	/// previous dynamic selection in anyr, selects visible items in a PickBoxSize square around the
	/// cursor and requests a refresh. It returns whether anyr gained or lost items, but only
	/// without an animation timer and while anza is false.
	/// </summary>
	private bool ProcessPickSelection(MouseEventArgs e, bool overUi, Viewport viewport, ref bool needsRefresh)
	{
		bool result = false;
		if (overUi)
		{
			IsViewportDirty = true;
		}
		else
		{
			IsViewportDirty = false;
			needsRefresh = true;
			// With PickBoxSize 5 and the cursor at (40,60), integer halving gives a 5×5 box
			// starting at (38,58).
			Rectangle pBox = new Rectangle(e.X - PickBoxSize / 2, e.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);
			ClearPreviousSelection(false, viewport, anyr, true);
			ProcessSelectionVisibleOnly(pBox, true, false, anyr, true, true);
			if (!HasAnimationTimer() && !anza)
			{
				result = anyr.AddedItems.Count > 0 || anyr.RemovedItems.Count > 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Draws only depth for the entities in anyr.AddedItems and returns at once when there are
	/// none. The anjn calls before and after the pass bracket it with different range values.
	/// </summary>
	private void DrawSelectionZBuffer(Viewport viewport, BlockKeyedCollection blocks)
	{
		if (anyr.AddedItems.Count == 0)
		{
			return;
		}
		bool isCurrent = DrawSceneParams.IsCurrentViewport(this, viewport);
		viewport.anjn(true, isCurrent, 0.001f, 1f);
		aplg.SetState(depthStencilStateType.DepthNoneStencilNone);
		// The depth-stencil buffer is cleared only when dynamic compositing is not in use for this
		// viewport.
		if (!UseDynamicSelectionCompositing(viewport))
		{
			aplg.ClearDepthStencil(true, false, 0);
		}
		List<Entity> list = new List<Entity>(anyr.AddedItems.Count);
		for (int i = 0; i < anyr.AddedItems.Count; i++)
		{
			SelectedItem selectedItem = anyr.AddedItems[i];
			// Block references are drawn as they are; any other selected item is wrapped in a
			// NestedEntity resolved against the workspace layers, blocks and materials.
			if (selectedItem.Item is BlockReference br)
			{
				list.Add(br);
			}
			else
			{
				list.Add(new NestedEntity(selectedItem, Layers, Blocks, WorkspaceMaterials, true));
			}
		}
		if (list.Count > 0)
		{
			aplg.ProcessClippingPlanes(ClippingPlanes, true);
			DrawSceneParams drawParams = new DrawSceneParams
			{
				Viewport = viewport,
				DrawScale = 1f,
				LineWeightFactor = GetScaleFactor2(),
				DrawOverlay = false,
				DesignTime = false,
				SwapBuffer = false,
				ZoomRect = RectangleF.Empty,
				CaptureSurface = false,
				ZBufferOnly = true,
				Entities = list,
				Blocks = blocks,
				RenderContext = aplg,
				SelectionStatus = selectionStatusType.Static,
				SkipSsao = true
			};
			aplg.UpdateActiveLights(LightSources);
			// With shaders, parameters are created on demand and, in Rendered display, prepared
			// with the environment map only when EnvironmentMapping is on.
			if (aplg.ShadersSupported)
			{
				if (drawParams.ShaderParams == null)
				{
					drawParams.ShaderParams = CreateShaderParams(drawParams);
				}
				if (viewport.anha == displayType.Rendered)
				{
					drawParams.ShaderParams.PrepareForRender(drawParams.RenderContext, RenderedDisplaySettings.EnvironmentMapping ? Environment : null);
				}
				shaderType shaderAndEnable = drawParams.RenderContext.GetShaderAndEnable(drawParams.ShaderParams);
				RenderContextBase.UpdateShaders(StandardShaders, drawParams.ShaderParams);
				drawParams.RenderContext.SetShader(shaderAndEnable, drawParams.ShaderParams, true);
			}
			// Each stereo pass runs DrawSelectionPass, and clip planes are disabled once all
			// passes are done.
			InvokeWithStereoPasses(DrawSelectionPass, drawParams);
			aplg.DisableClipPlanes();
		}
		viewport.anjn(true, isCurrent, 0f, 0.001f);
	}

	private void DrawSelectedEntities(DrawSceneParams drawParams)
	{
		SetupViewportCamera((Viewport)drawParams.Viewport, false, RectangleF.Empty, CameraEyePosType.Center, true);
		DrawSelectionVertices(drawParams, true, selectionStatusType.Static);
	}

	/// <summary>
	/// Override point: returning true makes DrawSelectionPass skip its normal drawing for a nested
	/// Brep, Solid or Mesh with face selection data. The base version always returns false.
	/// </summary>
	public virtual bool GetTemporarySelectionFaceData(Stack<BlockReference> parents, Entity ent, List<SelectionInfoSubItems> faceSelInfo, selectionStatusType selStatus)
	{
		return false;
	}

	private void SetSelectionColors(Color color, Color colorDynamic)
	{
		Selection.Color = color;
		Selection.ColorDynamic = colorDynamic;
	}

	/// <summary>
	/// Saves both colours in the out parameters and sets both to selectionWithoutHaloColor.
	/// DrawSelectionPass restores them with SetSelectionColors after drawing vertices.
	/// </summary>
	private void SaveAndClearSelectionColors(out Color color, out Color colorDynamic)
	{
		color = Selection.Color;
		colorDynamic = Selection.ColorDynamic;
		Selection.Color = (Selection.ColorDynamic = RenderContextBase.selectionWithoutHaloColor);
	}

	private void DrawSelectionPass(DrawSceneParams drawParams)
	{
		bool withHalo = false;
		// Only the first entity is checked for face data, and only when it is a NestedEntity.
		if (drawParams.Entities.Count > 0 && drawParams.Entities[0] is NestedEntity { entity: var entity } nestedEntity)
		{
			List<SelectionInfoSubItems> list = null;
			if (entity is Brep brep)
			{
				list = brep.FacesSelectionInfo;
			}
			else if (entity is Solid solid)
			{
				list = solid.FacesSelectionInfo;
			}
			else if (entity is Mesh mesh)
			{
				list = mesh.FacesSelectionInfo;
			}
			if (list != null && GetTemporarySelectionFaceData(nestedEntity.parents, entity, list, drawParams.SelectionStatus))
			{
				return;
			}
		}
		Color color = default(Color);
		Color colorDynamic = default(Color);
		Viewport viewport = (Viewport)drawParams.Viewport;
		// With halo compositing, drawing goes to the compositing target, cleared over this
		// viewport's rectangle, and is blended back on top at the end using the halo colours.
		if (UseDynamicSelectionCompositing(viewport))
		{
			withHalo = true;
			aplg.dynamicSelectionCompositing?.SetTarget();
			aplg.dynamicSelectionCompositing?.Clear(new Rectangle(viewport.Location, drawParams.Viewport.Size), ClippingPlanes);
			drawParams.isDrawingDynamicWithHalo = true;
		}
		aplg.ProcessLightAttributes(false, false);
		SetupViewportCamera(viewport, drawParams.PlanarReflections, drawParams.ZoomRect, drawParams.CameraEyePos, true);
		// Edge and Curve draw unlit wires without depth through aoli. Entity draws the main scene
		// unless compositing, then a pass outside Wireframe. Face-like filters run one DrawPass.
		// Any other value is treated as flags, and the Vertex, Edge and Face bits each add their
		// own pass, in that order.
		switch (GetSelectionFilter())
		{
		case selectionFilterType.Edge:
		case selectionFilterType.Curve:
			aplg.SetState(depthStencilStateType.DepthNoneStencilNone);
			drawParams.RenderContext.SetLighting(false);
			aplg.InitializeCurrentWireColor();
			aoli(drawParams, GetDisplayModeSettings(drawParams.Viewport.DisplayMode), false);
			break;
		case selectionFilterType.Entity:
			if (!withHalo)
			{
				DrawMainScene(drawParams);
			}
			if (drawParams.Viewport.DisplayMode != displayType.Wireframe)
			{
				if (withHalo)
				{
					// While compositing, ShowEdges is turned off around the pass and set back to
					// true afterwards.
					FlatDisplaySettings.ShowEdges = false;
				}
				DrawPass(drawParams, !withHalo, DrawPassFlags.ShowEdges);
				if (withHalo)
				{
					FlatDisplaySettings.ShowEdges = true;
				}
			}
			break;
		case selectionFilterType.Face:
		case selectionFilterType.Surface:
		case selectionFilterType.Subentity:
		case selectionFilterType.StartPoint:
		case selectionFilterType.BoundaryEdge:
			if (withHalo)
			{
				FlatDisplaySettings.ShowEdges = false;
			}
			DrawPass(drawParams, true, DrawPassFlags.ShowEdges);
			if (withHalo)
			{
				FlatDisplaySettings.ShowEdges = true;
			}
			break;
		default:
			if ((GetSelectionFilter() & selectionFilterType.Vertex) != 0)
			{
				if (withHalo)
				{
					SaveAndClearSelectionColors(out color, out colorDynamic);
				}
				DrawSelectedEntities(drawParams);
				if (withHalo)
				{
					SetSelectionColors(color, colorDynamic);
				}
			}
			if ((GetSelectionFilter() & selectionFilterType.Edge) != 0)
			{
				aplg.SetState(depthStencilStateType.DepthNoneStencilNone);
				drawParams.RenderContext.SetLighting(false);
				aplg.InitializeCurrentWireColor();
				aoli(drawParams, GetDisplayModeSettings(drawParams.Viewport.DisplayMode), false);
			}
			if ((GetSelectionFilter() & selectionFilterType.Face) != 0)
			{
				if (withHalo)
				{
					FlatDisplaySettings.ShowEdges = false;
				}
				DrawPass(drawParams, !withHalo, DrawPassFlags.ShowEdges);
				if (withHalo)
				{
					FlatDisplaySettings.ShowEdges = true;
				}
			}
			break;
		}
		if (withHalo)
		{
			aplg.dynamicSelectionCompositing?.ResetTarget();
			aplg.dynamicSelectionCompositing?.Update(Selection.HaloInnerColorDynamic, Selection.HaloOuterColorDynamic, Selection.ColorDynamic, ScaleColorBrightness(Selection.ColorDynamic, 0.3), Selection.HaloWidthPolygons, Selection.HaloWidthWires);
			aplg.dynamicSelectionCompositing?.DrawOnTopOfCurrentTarget(((Viewport)drawParams.Viewport).anjt(), ClippingPlanes);
			drawParams.isDrawingDynamicWithHalo = false;
		}
	}

	/// <summary>
	/// True when any toolbar's amuv accepts the point, when the ViewCube both passes anfa and
	/// contains the point, or when the progress bar contains it.
	/// </summary>
	private bool IsMouseOverUi(Viewport viewport, MouseEventArgs e)
	{
		MouseEventArgs mouseEventArgs = e;
		if (viewport.ToolBars.Count((ToolBar toolBar) => toolBar.amuv(mouseEventArgs.X, mouseEventArgs.Y)) <= 0 && (viewport.ViewCubeIcon == null || !viewport.ViewCubeIcon.anfa(viewport, viewport.GetViewFrame(), mouseEventArgs.Location) || !viewport.ViewCubeIcon.Contains(mouseEventArgs.Location)))
		{
			return ProgressBar.Contains(mouseEventArgs.Location);
		}
		return true;
	}

	/// <summary>
	/// Only the first toolbar containing the point counts. Tooltips turn on for it when its akaf is
	/// false, or over a visible progress bar that passes amar and whose akaf is false.
	/// </summary>
	private void UpdateToolTipState(Viewport viewport, Point location)
	{
		ToolBar hoveredToolBar = null;
		foreach (ToolBar toolBar in viewport.ToolBars)
		{
			if (toolBar.Contains(location))
			{
				hoveredToolBar = toolBar;
				break;
			}
		}
		if ((hoveredToolBar != null && !hoveredToolBar.akaf()) || (ProgressBar.Visible && ProgressBar.amar() && ProgressBar.Contains(location) && !ProgressBar.akaf()))
		{
			EnableToolTip(true);
		}
		else
		{
			EnableToolTip(false);
		}
	}

	/// <summary>
	/// Backed by anys, which is written only through SetMoving.
	/// </summary>
	protected internal bool Moving => anys;

	internal void SetMoving(bool moving)
	{
		anys = moving;
	}

	/// <summary>
	/// Completes the camera move for the viewport before clearing the flag.
	/// </summary>
	internal void StopMovingAt(int viewportIndex)
	{
		CompleteCameraMove(viewportIndex);
		SetMoving(false);
	}

	internal bool IsMovingOrBusy()
	{
		return Moving || anyt;
	}

	/// <summary>
	/// Moving becomes true when zoom, pan or rotate is active and a navigation button is held, or
	/// when no action is set and altc reports navigation. The second call ORs into the first, so
	/// either condition is enough. The camera-moving event fires only when anmj is false.
	/// </summary>
	private void UpdateMovingState(Viewport viewport, MouseEventArgs e)
	{
		bool isNavigationAction = currentAction == actionType.Zoom || currentAction == actionType.Pan || currentAction == actionType.Rotate;
		bool buttonPressed = IsNavigationButtonPressed(e);
		SetMoving(isNavigationAction & buttonPressed);
		SetMoving(Moving | (currentAction == actionType.None && viewport.Navigation.altc(aple, apld)));
		if (Moving && !viewport.anmj())
		{
			RaiseCameraMoving(GetActiveViewportIndex());
		}
	}

	/// <summary>
	/// Counts the left button when aple.gyn confirms it, or any press matching a zoom, pan or
	/// rotate setting.
	/// </summary>
	private bool IsNavigationButtonPressed(MouseEventArgs e)
	{
		if (((e.Button & MouseButtons.Left) != 0 && aple.gyn(MouseButtons.Left)) || IsZoomPanRotateButton(e))
		{
			return true;
		}
		return false;
	}

	private bool IsZoomPanRotateButton(MouseEventArgs e)
	{
		Viewport viewport = GetActiveViewport();
		// A setting matches when e.Button shares a bit with its button, aple.gyn confirms that
		// button, and ModifierKeys equal its modifier exactly. Unlike the Try checks, aalh is not
		// consulted here.
		if ((((int)e.Button & (int)viewport.Zoom.MouseButton.Button) != 0 && aple.gyn((MouseButtons)viewport.Zoom.MouseButton.Button) && (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Zoom.MouseButton.ModifierKey) || (((int)e.Button & (int)viewport.Pan.MouseButton.Button) != 0 && aple.gyn((MouseButtons)viewport.Pan.MouseButton.Button) && (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Pan.MouseButton.ModifierKey) || (((int)e.Button & (int)viewport.Rotate.MouseButton.Button) != 0 && aple.gyn((MouseButtons)viewport.Rotate.MouseButton.Button) && (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Rotate.MouseButton.ModifierKey))
		{
			return true;
		}
		// An event with no button, such as a plain move, counts as a match when any of the three
		// settings has no button.
		if ((int)e.Button == 0 && ((int)viewport.Zoom.MouseButton.Button == 0 || (int)viewport.Pan.MouseButton.Button == 0 || viewport.Rotate.MouseButton.Button == mouseButtonsZPR.None))
		{
			return true;
		}
		return false;
	}
}
