/*
 * Handles keyboard and cursor input for a workspace control, and manages its action mode,
 * selection filter and the refresh of file thumbnails. Each key press in OnKeyDown goes first to
 * zoom, then pan, then rotate, then navigation and finally the configurable shortcuts, and the
 * first category that matches stops the later camera categories. KeyTracker records which keys are
 * down so that the first press and its auto-repeats are treated differently. Held navigation keys
 * are driven by a 10 ms thread-pool timer, which hands its work to the UI thread and disposes
 * itself once no motion is left. Cursors are kept in a dictionary keyed by cursor type, and a
 * replaced custom cursor can be released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Serialization;


namespace devDept.Eyeshot.Control
{
	using Cursor = System.Windows.Forms.Cursor;
	/// <summary>
	/// Base class to handling Workspaces.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{


		#region IWorkspaceInternal

		/// <summary>
		/// Updates the thumbnails of the specified files.
		/// </summary>
		/// <param name="worker">The worker.</param>
		/// <param name="serializer">The serializer.</param>
		/// <param name="files">The files.</param>
		/// <param name="viewport">The map or viewport.</param>
		/// <param name="updateThumbnails">if set to <c>true</c> [update thumbnails].</param>
		/// <param name="logoColor">The logo color.</param>
		/// <param name="sbLog">The log.</param>
		/// <param name="bw">The background worker to check for cancellation.</param>
		/// <param name="bwArgs">The background worker arguments to check for cancellation.</param>
		void IWorkspaceInternal.UpdateThumbnails(WriteMultiFile worker,
												 FileSerializer serializer,
												 List<string> files,
												 IViewport viewport,
												 bool updateThumbnails,
												 Color logoColor,
												 StringBuilder sbLog,
												 BackgroundWorker bw,
												 System.ComponentModel.DoWorkEventArgs bwArgs)
		{
			// Returns before the null check, so a null file list is only rejected when thumbnails
			// are actually requested.
			if (!updateThumbnails)
				return;

			if (files == null)
				throw new EyeshotException(StringTable.lha(873630471));

			// Only a Design workspace builds thumbnails; other workspace kinds return without
			// doing anything.
			if (this is not Design workspace)
				return;

			// A separate offscreen Design control renders the thumbnails, so this workspace's own
			// scene and camera are left untouched.
			Design workspaceThumbnails = new Design();

			// The helper control never shows a wait cursor and never zooms to fit by itself; each
			// file is zoomed explicitly after it is loaded.
			workspaceThumbnails.WaitCursorMode = waitCursorType.Never;
			workspaceThumbnails.ZoomFitMode = zoomFitType.None;

			if (viewport != null)
			{
				// With a viewport given, the helper control takes its size and uses that viewport;
				// otherwise it falls back to 1024x768 with its own default viewports.
				workspaceThumbnails.Size = viewport.Size;
				workspaceThumbnails.Viewports.Add((Viewport)viewport);
				workspace.UpdateViewportsSizeAndLocation();
			}
			else
			{
				workspaceThumbnails.Size = new Size(1024, 768);
				workspaceThumbnails.InitializeViewports();
			}

			// The control and its graphics are created before the loop so that CaptureScene has a
			// rendering surface.
			workspaceThumbnails.CreateControl();
			workspaceThumbnails.CreateGraphics();


			for (int i = 0; i < files.Count; ++i)
			{
				var file = files[i];

				// Progress is reported as item i of files.Count, and the loop stops at the first
				// point where the worker reports cancellation.
				if (!worker.UpdateProgressAndCheckCancelled(i, files.Count, worker.UpdatingThumbnailsText, bw, bwArgs, false, Path.GetFileName(file)))
					break;

				// A file that already yields a 256-pixel thumbnail is skipped, so only files
				// without one are loaded and rendered.
				var bmp = Extensions.GetThumbnail(file, 256);
				if (bmp != null)
					continue;

				var readMulti = new ReadMultiFile(file, serializer, false);
				readMulti.DoWork();

				// The loaded file is added to the helper document and zoomed to fit, so the
				// 256-pixel capture frames the whole model.
				readMulti.AddTo(workspaceThumbnails.Document, null);
				workspaceThumbnails.ZoomFit();

				// An empty logo color is replaced by white before the capture.
				var updateThumbnail = new ThumbnailSaveWork(file, readMulti.FileSerializer, workspaceThumbnails.ActiveViewport.CaptureScene(256, logoColor.IsEmpty ? Color.White : logoColor));
				updateThumbnail.DoWork();
				// Messages from the save are collected in sbLog, one line per file, and do not
				// stop the loop.
				if (!string.IsNullOrEmpty(updateThumbnail.Log))
					sbLog.AppendLine(updateThumbnail.Log);

				// Clearing after each file keeps one file's entities out of the next file's
				// thumbnail.
				workspaceThumbnails.Clear();
			}

			workspaceThumbnails.Dispose();
		}


		#endregion //IWorkspaceInternal

		/// <summary>
		/// Gets or sets the keyboard shortcuts settings.
		/// </summary>
		[Category("Workspace")]
		[Description("Keyboard shortcuts.")]
		public ShortcutKeysSettings ShortcutKeys
		{
			get { return shortcutKeys; }
			set { shortcutKeys = value; }
		}

		#region ShouldSerialize&Reset

		/// <summary>
		/// Follows the WinForms ShouldSerialize/Reset naming pattern that the designer and
		/// PropertyGrid use to decide whether the property is persisted and how to reset it.
		/// </summary>
		bool ShouldSerializeShortcutKeys() { return ShortcutKeys.ShouldSerialize(); }

		internal void ResetShortcutKeys() => ShortcutKeys = new ShortcutKeysSettings();

		#endregion //ShouldSerialize&Reset


		#region Zoom, Pan and Rotate (with keyboard)

		/// <summary>
		/// flipX, when true, first moves the rotation center to the center of projection at
		/// mid-viewport. flipY picks a vertical turn instead of a horizontal one. Example:
		/// RotateLeftBy(5, false) passes amount -5, and in turntable mode this becomes
		/// RotateCamera2(5, 0, false).
		/// </summary>
		void RotateCameraByAngle(double amount, bool flipX, bool flipY)
		{
			if (Viewports.Count == 0)
				return;

			var viewport = GetActiveViewport();
			var cam = viewport.Camera;

			if (flipX)
				viewport.SetRotationCenterToCenterOfProjection(viewport.Size.Width / 2, viewport.Size.Height / 2);

			// Turntable mode goes through RotateCamera2 with the amount truncated to an int and
			// negated, so fractional keyboard steps lose their fractional part.
			if (viewport.Rotate.RotationMode == rotationType.Turntable)
			{
				if (flipY)
					RotateCamera2(0, (int)-amount, false);
				else
					RotateCamera2((int)-amount, 0, false);
			}
			else
			{
				// Outside turntable mode, a horizontal turn spins about the Z axis and a vertical
				// turn about the Y axis, around the current rotation center.
				var axis = flipY ? Vector3D.AxisY : Vector3D.AxisZ;

				// Rotate the camera about the rotation center.
				cam.RotateByAngle(viewport.GetViewFrame(), viewport.Rotate.RotationCenter, axis, amount, true, false, out _, out _, out _);
			}

			// After any rotation the clipping planes are refitted, the 3D mouse wheel is
			// re-initialized for this viewport, and CameraChanged is raised for the active
			// viewport index.
			AdjustNearAndFarPlanes();
			Mouse3D.InitializeWheel(viewport);

			RaiseCameraChanged(GetActiveViewportIndex());

			return;
		}

		/// <summary>
		/// A positive amount zooms in and a negative one zooms out, as ZoomOutBy relies on. When
		/// invalidateZRange is true, the Z range is invalidated before the zoom and the Z-buffer
		/// data is marked dirty after it.
		/// </summary>
		void ZoomCameraBy(int amount, bool invalidateZRange)
		{
			if (Viewports.Count == 0)
				return;

			if (invalidateZRange)
				GetActiveViewport().Camera.InvalidateZRange(true);

			ZoomCamera(amount, false);

			AdjustNearAndFarPlanes();

			if (invalidateZRange)
				GetActiveViewport().Camera.ZBufferData.Dirty = true;

		}

		/// <summary>
		/// amount is a pixel offset applied from the origin (0,0), so the pan depends only on the
		/// offset. The Z range is invalidated first when requested.
		/// </summary>
		void PanCameraBy(Point amount, bool invalidateZRange)
		{
			if (Viewports.Count == 0)
				return;

			if (invalidateZRange)
				GetActiveViewport().Camera.InvalidateZRange(true);

			PanCamera(new Point(0, 0), amount, false);

			AdjustNearAndFarPlanes();
		}

		/// <summary>
		/// Zoom in the viewport of a preset amount.
		/// </summary>
		/// <param name="amount">the amount of zoom in pixels</param>
		public void ZoomIn(int amount)
		{
			// The public zoom and pan methods pass true to invalidate the Z range on every call.
			// The keyboard path passes false because OnKeyDown invalidates it only on the first,
			// non-repeated press.
			ZoomInBy(amount, true);
		}
		/// <summary>
		/// Zoom out the viewport of a preset amount.
		/// </summary>
		/// <param name="amount">the amount of zoom in pixels</param>
		public void ZoomOut(int amount)
		{
			ZoomOutBy(amount, true);
		}

		/// <summary>
		/// Pans left the viewport of a preset amount.
		/// </summary>
		/// <param name="amount">the amount of pan in pixels</param>
		public void PanLeft(int amount)
		{
			PanLeftBy(amount, true);
		}

		/// <summary>
		/// Pans right the viewport of a preset amount.
		/// </summary>
		/// <param name="amount">the amount of pan in pixels</param>
		public void PanRight(int amount)
		{
			PanRightBy(amount, true);
		}

		/// <summary>
		/// Pans down the viewport of a preset amount.
		/// </summary>
		/// <param name="amount">the amount of pan in pixels</param>
		public void PanDown(int amount)
		{
			PanDownBy(amount, true);
		}

		/// <summary>
		/// Pans up the viewport of a preset amount.
		/// </summary>
		/// <param name="amount">the amount of pan in pixels</param>
		public void PanUp(int amount)
		{
			PanUpBy(amount, true);
		}

		#region RotateOnKeys
		/// <summary>
		/// In these four wrappers, left and up negate the step while right and down keep its sign.
		/// invalidateZRange is passed on as RotateCameraByAngle's flipX argument, which recenters
		/// the rotation.
		/// </summary>
		internal void RotateLeftBy(double amount, bool invalidateZRange)
		{
			RotateCameraByAngle(-amount, invalidateZRange, false);
		}
		internal void RotateRightBy(double amount, bool invalidateZRange)
		{
			RotateCameraByAngle(amount, invalidateZRange, false);
		}
		internal void RotateDownBy(double amount, bool invalidateZRange)
		{
			RotateCameraByAngle(amount, invalidateZRange, true);
		}
		internal void RotateUpBy(double amount, bool invalidateZRange)
		{
			RotateCameraByAngle(-amount, invalidateZRange, true);
		}
		#endregion

		#region ZoomOnKeys
		void ZoomInBy(int amount, bool invalidateZRange)
		{
			ZoomCameraBy(amount, invalidateZRange);
		}

		/// <summary>
		/// Zooming out is zooming in by the negated amount; ZoomOut(10) ends in ZoomCameraBy(-10,
		/// true).
		/// </summary>
		void ZoomOutBy(int amount, bool invalidateZRange)
		{
			ZoomInBy(-amount, invalidateZRange);
		}
		#endregion

		#region PanOnKeys
		/// <summary>
		/// Left and up are expressed through right and down with negated amounts. Example:
		/// PanLeft(10) pans by Point(-10, 0) and PanUp(10) pans by Point(0, -10).
		/// </summary>
		void PanLeftBy(int amount, bool invalidateZRange)
		{
			PanRightBy(-amount, invalidateZRange);
		}

		void PanRightBy(int amount, bool invalidateZRange)
		{
			PanCameraBy(new Point(amount, 0), invalidateZRange);
		}
		void PanDownBy(int amount, bool invalidateZRange)
		{
			PanCameraBy(new Point(0, amount), invalidateZRange);
		}

		void PanUpBy(int amount, bool invalidateZRange)
		{
			PanDownBy(-amount, invalidateZRange);
		}
		#endregion

		#endregion //Zoom, Pan and Rotate (with keyboard)


		#region Key and KeyboardShortcuts

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyDown"></see> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"></see> that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// All key handling, including the shortcuts, needs at least one viewport; with none,
			// only the base event is raised.
			if (Viewports.Count > 0)
			{
				// invalidate records that a camera move or navigation step happened, which at the
				// end saves the view and repaints. Shortcut actions clear it because they repaint
				// by themselves.
				bool invalidate = false;

				var viewport = GetActiveViewport();

				#region Zoom

				if (viewport.Zoom.Enabled)
				{
					var zoomChange = GetZoomKeyAction(e);
					if (zoomChange != ZoomKeyAction.None)
					{
						// KeyTracker.PressKey runs only later, so IsKeyDown is false on the first
						// press and true on auto-repeats. The Z range is therefore invalidated
						// once per key hold, not on every repeat.
						if (!KeyTracker.IsKeyDown(e.KeyCode))
							viewport.Camera.InvalidateZRange(true);

						switch (zoomChange)
						{
							case ZoomKeyAction.ZoomIn:
								ZoomInBy(viewport.Zoom.KeysStep, false);
								invalidate = true;
								break;
							case ZoomKeyAction.ZoomOut:
								ZoomOutBy(viewport.Zoom.KeysStep, false);
								invalidate = true;
								break;
						}
					}
				}

				#endregion

				#region Pan

				// Pan is tried only when no zoom key matched, and rotate only when neither zoom
				// nor pan did, so each press moves the camera in at most one way.
				if (!invalidate && viewport.Pan.Enabled)
				{
					var panChange = GetPanKeyAction(e);

					if (panChange != NavigationDirection.None)
					{
						if (!KeyTracker.IsKeyDown(e.KeyCode))
							viewport.Camera.InvalidateZRange(true);

						switch (panChange)
						{
							case NavigationDirection.Left:
								PanLeftBy(viewport.Pan.KeysStep, false);
								invalidate = true;
								break;
							case NavigationDirection.Right:
								PanRightBy(viewport.Pan.KeysStep, false);
								invalidate = true;
								break;
							case NavigationDirection.Up:
								PanUpBy(viewport.Pan.KeysStep, false);
								invalidate = true;
								break;
							case NavigationDirection.Down:
								PanDownBy(viewport.Pan.KeysStep, false);
								invalidate = true;
								break;
						}
					}
				}

				#endregion

				#region Rotate

				if (!invalidate && viewport.Rotate.Enabled)
				{
					var rotChange = GetRotateKeyAction(e);
					if (rotChange != NavigationDirection.None)
					{
						// The rotation center is recentred on a fresh press, or on a repeat that
						// arrives while IsShortcutEnabled is false. IsShortcutEnabled then stays
						// true until the rotate key is released in OnKeyUp.
						if (!KeyTracker.IsKeyDown(e.KeyCode) || !IsShortcutEnabled)
							viewport.SetRotationCenterToCenterOfProjection(viewport.Size.Width / 2, viewport.Size.Height / 2);

						IsShortcutEnabled = true;
					}

					// This switch sits outside the direction check; a None result matches no case
					// and leaves invalidate unchanged.
					switch (rotChange)
					{
						case NavigationDirection.Left:
							RotateLeftBy(viewport.Rotate.KeysStep, false);
							invalidate = true;
							break;
						case NavigationDirection.Right:
							RotateRightBy(viewport.Rotate.KeysStep, false);
							invalidate = true;
							break;
						case NavigationDirection.Up:
							RotateUpBy(viewport.Rotate.KeysStep, false);
							invalidate = true;
							break;
						case NavigationDirection.Down:
							RotateDownBy(viewport.Rotate.KeysStep, false);
							invalidate = true;
							break;
					}
				}
				else
				{
					// Reached when an earlier category already handled the key or rotation is
					// disabled, so the next rotate press recenters again.
					IsShortcutEnabled = false;
				}

				#endregion

				// The key is recorded after the zoom, pan and rotate checks, which is what lets
				// those checks tell a first press from a repeat.
				KeyTracker.PressKey(e.KeyCode, e.Modifiers);


				//Navigation
				if (!invalidate && IsNavigationKey(e.KeyCode) && !e.Handled && NavigationTimer == null)
				{
					// When no timer is running yet, one navigation step is applied right away. The
					// else-if branch below then starts the timer to continue the motion while the
					// key is held.
					viewport.NavigationKeyDown(this, KeyTracker, InputTracker, 1d);
					invalidate = true;

					IsNavigationActive = true;
				}


				//Ungroup
				if ((e.KeyData == ShortcutKeys.UngroupSelection) && !e.Handled)
				{
					// Only the group of the first selected grouped entity is ungrouped; the loop
					// stops after one Ungroup call.
					foreach (Entity entity in Entities)
						if (entity.Selected && entity.GroupIndex != -1)
						{
							CurrentBlock.Ungroup(entity.GroupIndex);
							break;
						}

					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//Select All
				else if ((e.KeyData == ShortcutKeys.SelectAll) && !e.Handled)
				{
					Entities.SelectAll();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//Invert Selection
				else if ((e.KeyData == ShortcutKeys.InvertSelection) && !e.Handled)
				{
					Entities.InvertSelection();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//ZoomFit
				else if ((e.KeyData == ShortcutKeys.ZoomFit) && !e.Handled)
				{
					ZoomFit();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//Cut Selection
				else if ((e.KeyData == ShortcutKeys.CutSelection) && !e.Handled)
				{
					Entities.CutSelection();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//Copy Selection
				else if ((e.KeyData == ShortcutKeys.CopySelection) && !e.Handled)
				{
					// When HasPendingRepaint is true, this places text on the clipboard built from
					// a string-table entry, the assembly version and StatusText, and does not copy
					// entities or mark the key Handled. A clipboard failure is swallowed.
					if (HasPendingRepaint())
					{
						Assembly assembly = Assembly.GetAssembly(typeof(Workspace));
						AssemblyName assemblyName = assembly.GetName();
						try
						{
							Clipboard.SetText(StringTable.lha(873630572) + assemblyName.Version + System.Environment.NewLine + StatusText);
						}
						catch (Exception)
						{
						}
					}
					else
					{
						Entities.CopySelection();
						e.Handled = true;
					}
				}
				//Paste Selection
				else if ((e.KeyData == ShortcutKeys.PasteSelection) && !e.Handled)
				{
					Entities.Paste();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//Group
				else if ((e.KeyData == ShortcutKeys.GroupSelection) && !e.Handled)
				{
					CurrentBlock.GroupSelection();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				//Delete
				else if ((e.KeyData == ShortcutKeys.DeleteSelection) && !e.Handled)
				{
					Entities.DeleteSelected();
					ClearAndRepaint();
					invalidate = false;
					e.Handled = true;
				}
				else if ((e.KeyData == ShortcutKeys.CancelBackgroundWork) && !e.Handled)
				{
					CancelWork();
					e.Handled = true;
				}
				else if (IsNavigationKey(e.KeyCode))
				{
					StartNavigationTimer();
				}

				if (invalidate)
				{
					// Any camera move from a key saves the view in the viewport's saved-view
					// history before repainting.
					viewport.SavedViews.Save();
					Invalidate();
				}
			}

			base.OnKeyDown(e);
		}

		/// <summary>
		/// Determines whether the specified key is a navigation key.
		/// </summary>
		/// <param name="a">a.</param>
		/// <returns>
		///   <c>true</c> if the specified key is a navigation key; otherwise, <c>false</c>.
		/// </returns>
		bool IsNavigationKey(Keys a)
		{
			// Always false when the active viewport's navigation mode is None. The comparison uses
			// KeyCode, so modifiers held with a navigation key do not stop it from matching.
			return GetActiveViewport().Navigation.Mode != devDept.Eyeshot.Camera.navigationType.None && (a == ShortcutKeys.NavigationBackward || a == ShortcutKeys.NavigationDown || a == ShortcutKeys.NavigationUp || a == ShortcutKeys.NavigationForward || a == ShortcutKeys.NavigationLeft || a == ShortcutKeys.NavigationRight);
		}

		/// <summary>
		/// Gets the rotation direction of the specified keys.
		/// </summary>
		/// <param name="a">a.</param>
		/// <returns>NavigationDirection.</returns>
		NavigationDirection GetRotateKeyAction(KeyEventArgs a)
		{
			// The first matching shortcut wins, in the order up, down, right, left. If two rotate
			// shortcuts share the same key data, only the earlier one can fire.
			NavigationDirection retVal = NavigationDirection.None;

			if (a.KeyData == ShortcutKeys.RotateUp)
			{
				retVal = NavigationDirection.Up;
			}
			else if (a.KeyData == ShortcutKeys.RotateDown)
			{
				retVal = NavigationDirection.Down;
			}
			else if (a.KeyData == ShortcutKeys.RotateRight)
			{
				retVal = NavigationDirection.Right;
			}
			else if (a.KeyData == ShortcutKeys.RotateLeft)
			{
				retVal = NavigationDirection.Left;
			}

			return retVal;
		}

		/// <summary>
		/// Gets the zoom action of the specified keys.
		/// </summary>
		/// <param name="a">a.</param>
		/// <returns>ZoomKeyAction.</returns>
		ZoomKeyAction GetZoomKeyAction(KeyEventArgs a)
		{
			// Returns None unless KeyData equals exactly the ZoomIn or ZoomOut shortcut, modifiers
			// included.
			ZoomKeyAction retVal = ZoomKeyAction.None;

			if (a.KeyData == ShortcutKeys.ZoomIn)
			{
				retVal = ZoomKeyAction.ZoomIn;
			}
			else if (a.KeyData == ShortcutKeys.ZoomOut)
			{
				retVal = ZoomKeyAction.ZoomOut;
			}

			return retVal;
		}

		/// <summary>
		/// Gets the pan direction of the specified keys.
		/// </summary>
		/// <param name="a">a.</param>
		/// <returns>NavigationDirection.</returns>
		NavigationDirection GetPanKeyAction(KeyEventArgs a)
		{
			// Checks up, down, right, left in that order against the exact KeyData and returns
			// None when none matches.
			NavigationDirection retVal = NavigationDirection.None;

			if (a.KeyData == ShortcutKeys.PanUp)
			{
				retVal = NavigationDirection.Up;
			}
			else if (a.KeyData == ShortcutKeys.PanDown)
			{
				retVal = NavigationDirection.Down;
			}
			else if (a.KeyData == ShortcutKeys.PanRight)
			{
				retVal = NavigationDirection.Right;
			}
			else if (a.KeyData == ShortcutKeys.PanLeft)
			{
				retVal = NavigationDirection.Left;
			}

			return retVal;
		}

		/// <summary>
		/// Determines whether [is input key] [the specified key data].
		/// </summary>
		/// <remarks>Invalidating needed for tab index and ctrl + action.</remarks>
		/// <param name="keyData">The key data.</param>
		/// <returns>
		///   <c>true</c> if [is input key] [the specified key data]; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsInputKey(Keys keyData)
		{
			// Shift+Tab moves to the previous viewport and Tab to the next, without wrapping
			// around. At the first viewport Shift+Tab, or at the last Tab, returns true with no
			// change, so focus stays in the control. Example: with 3 viewports and index 1 active,
			// Tab makes index 2 active and repaints.
			if (keyData == (Keys.Tab | Keys.Shift))
			{
				if (GetActiveViewportIndex() == 0)
					return true;
				for (int i = Viewports.Count - 1; i > 0; i--)
				{
					if (GetActiveViewportIndex() == i)
					{
						SetActiveViewportIndex(i - 1);
						Invalidate();
						return true;
					}
				}
			}
			else if (keyData == Keys.Tab)
			{
				if (GetActiveViewportIndex() == Viewports.Count - 1)
					return true;
				for (int i = 0; i < Viewports.Count - 1; i++)
				{
					if (GetActiveViewportIndex() == i)
					{
						SetActiveViewportIndex(i + 1);
						Invalidate();
						return true;
					}
				}
			}

			// With Ctrl held, zoom and pan shortcuts are claimed as input keys when enabled.
			// Without Ctrl only the rotate shortcuts are considered, so that OnKeyDown receives
			// them instead of the form using them for focus navigation.
			if (KeyTracker.IsModifierDown(modifierKeys.Ctrl))
			{
				if (GetActiveViewport().Zoom.Enabled)
				{
					if (keyData == ShortcutKeys.ZoomIn || keyData == ShortcutKeys.ZoomOut)
					{
						return true;
					}
				}
				if (GetActiveViewport().Pan.Enabled)
				{
					if (keyData == ShortcutKeys.PanUp || keyData == ShortcutKeys.PanDown || keyData == ShortcutKeys.PanLeft || keyData == ShortcutKeys.PanRight)
					{
						return true;
					}
				}
			}
			else if (GetActiveViewport().Rotate.Enabled)
			{
				if (keyData == ShortcutKeys.RotateUp || keyData == ShortcutKeys.RotateDown || keyData == ShortcutKeys.RotateLeft || keyData == ShortcutKeys.RotateRight)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyUp"></see> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"></see> that contains the event data.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (Viewports.Count == 0)
				return;

			#region Invalidate target correction flag
			// Releasing any rotate shortcut clears IsShortcutEnabled, so the next rotate press
			// recenters the rotation center.
			if (e.KeyData == ShortcutKeys.RotateUp || e.KeyData == ShortcutKeys.RotateDown || e.KeyData == ShortcutKeys.RotateLeft || e.KeyData == ShortcutKeys.RotateRight)
				IsShortcutEnabled = false;

			#endregion


			// The release is recorded even when the key was not a shortcut, keeping KeyTracker in
			// step with the presses recorded in OnKeyDown.
			KeyTracker.ReleaseKey(e.KeyCode, e.Modifiers);
			base.OnKeyUp(e);
		}

		#endregion //Key and KeyboardShortcuts


		#region Timer

		void StartNavigationTimer()
		{
			// The timer fires at once and then every 10 ms on a thread-pool thread. The null check
			// keeps a single timer alive across key repeats.
			if (NavigationTimer == null)
				NavigationTimer = new System.Threading.Timer(OnNavigationTimerTick, null, 0, 10);
		}

		/// <summary>
		/// Occurs when [navigation timer tick].
		/// </summary>
		public event NavigationTimerHandler NavigationTimerTick;

		void OnNavigationTimerTick(object state)
		{
			// The state object carries this workspace, the timer state and the active viewport.
			// Off the UI thread, RefreshViewport is what runs.
			var timerState = new NavigationTimerState();
			timerState.Target = this;
			timerState.Sender = state;
			timerState.TargetViewport = GetActiveViewport();

			var selectedViewport = timerState.TargetViewport;

			// A nonzero motion direction means a navigation key is still in effect; a zero length
			// ends the timer.
			if (selectedViewport.KeyboardMotionDirection.LengthSquared > 0)
			{
				// Accesses a UI thread so the timer must run on the main thread.
				if (InvokeRequired)
				{
					// Invoke blocks the timer thread until the UI thread has run RefreshViewport,
					// and then this tick returns.
					Invoke(new MethodInvoker(timerState.RefreshViewport));
					return;
				}
				else
				{
					// On the UI thread one navigation step runs with a factor of 1, the current
					// view is redrawn, and NavigationTimerTick is raised with the timer state as
					// sender.
					selectedViewport.NavigationKeyDown(this, KeyTracker, InputTracker, 1);

					RedrawCurrent();

					if (NavigationTimerTick != null)
						NavigationTimerTick(state, EventArgs.Empty);
				}
			}
			else
			{
				// Interlocked.Exchange lets only one tick take and dispose the timer even if
				// callbacks overlap. Setting the field to null lets OnKeyDown and
				// StartNavigationTimer start a new one.
				var timer = Interlocked.Exchange(ref NavigationTimer, null);
				if (timer != null)
					timer.Dispose();
				IsNavigationActive = false;
			}
		}

		#endregion //Timer


		#region MouseButton

		/// <summary>
		/// A left-button binding with no modifier key is rejected with an ArgumentException; any
		/// other button, or left with a modifier, is accepted.
		/// </summary>
		internal static void ValidateMouseButton(MouseButton value)
		{
			// The left button requires a modifier key.
			if (value.Button == mouseButtonsZPR.Left && value.ModifierKey == modifierKeys.None)
				throw new ArgumentException(StringTable.lha(873630559));
		}

		#endregion //MouseButton


		#region Pick

		internal Cursor zoomWindowCursor;
		internal Cursor zoomCursor;
		internal Cursor panCursor;
		internal Cursor rotateCursor;
		internal Cursor pickBoxCursor;

		internal void LoadPickCursor()
		{
			// The previous pick cursor is released before a new one is built from the stream. The
			// stream is only needed while the Cursor is constructed, so it is disposed right
			// after.
			ReleaseCursor(ref pickBoxCursor);

			// A resource is being used so we must close the stream and dispose of the resume.
			using (Stream pickCursorStream = CreatePickBoxCursorStream())
			{
				pickBoxCursor = new Cursor(pickCursorStream);
			}

			// dispose is true, so a different cursor already stored under Pick is released when it
			// is replaced.
			SetCursorType(cursorType.Pick, pickBoxCursor, true);
		}

		#region PickBoxSize

		[Category("Workspace - Selection")]
		public int PickBoxSize
		{
			// The pick box size is kept in CursorIndex; serialization treats 8 as the default.
			get { return CursorIndex; }
			set
			{
				// The value is kept between 4 and 32 before it is stored. The pick cursor is
				// rebuilt at the new size and shown at once only if the current action is a pick
				// selection.
				Utility.LimitRange(4, ref value, 32);
				CursorIndex = value;
				LoadPickCursor();

				if (IsSelectByPickAction())
					SetCursor(pickBoxCursor);

			}
		}

		#region ShouldSerialize&Reset

		bool ShouldSerializePickBoxSize() { return CursorIndex != 8; }

		void ResetPickBoxSize() => CursorIndex = 8;

		#endregion //ShouldSerialize&Reset

		#endregion //PickBoxSize

		#region MultipleSelection

		/// <summary>
		/// Use multiple selection when returning picked entities.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MultipleSelection
		{
			// Reads and writes IsNavigationPaused.
			get { return IsNavigationPaused; }
			set { IsNavigationPaused = value; }
		}

		#endregion //MultipleSelection

		#endregion //Pick

		#region CursorTypes

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Dictionary<cursorType, Cursor> CursorTypes
		{
			get { return CursorMap; }
			internal set { CursorMap = value; }
		}

		internal void PopulateCursorTypes()
		{
			// Starts from an empty dictionary, so the Add calls below cannot hit duplicate keys.
			// The custom cursor fields are stored as they are and may still be null.
			ResetCursorTypes();

			CursorTypes.Add(cursorType.Default, CurrentCursor);
			CursorTypes.Add(cursorType.ZoomWindow, zoomWindowCursor);
			CursorTypes.Add(cursorType.Zoom, zoomCursor);
			CursorTypes.Add(cursorType.Pan, panCursor);
			CursorTypes.Add(cursorType.Rotate, rotateCursor);
			CursorTypes.Add(cursorType.Pick, pickBoxCursor);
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
			CursorTypes.Add(cursorType.Wait, Cursors.WaitCursor);
			CursorTypes.Add(cursorType.PanEast, Cursors.PanEast);
			CursorTypes.Add(cursorType.PanNE, Cursors.PanNE);
			CursorTypes.Add(cursorType.PanNorth, Cursors.PanNorth);
			CursorTypes.Add(cursorType.PanNW, Cursors.PanNW);
			CursorTypes.Add(cursorType.PanSE, Cursors.PanSE);
			CursorTypes.Add(cursorType.PanSouth, Cursors.PanSouth);
			CursorTypes.Add(cursorType.PanSW, Cursors.PanSW);
			CursorTypes.Add(cursorType.PanWest, Cursors.PanWest);

		}

		internal void ResetCursorTypes() => CursorTypes = new Dictionary<cursorType, Cursor>();

		internal void SetCursorType(cursorType key, Cursor value, bool dispose)
		{
			// GetCursorType falls back to CurrentCursor for a missing key, so the old value
			// compared here may be the current cursor and not a stored entry.
			Cursor oldValue = GetCursorType(key) as Cursor;

			// Can't just return since changing the dictionary element will leave the old cursor undisposed.
			if (value != oldValue)
			{
				// Storing happens only when the cursor differs, so passing the same instance with
				// dispose true never releases the cursor that was just stored.
				CursorTypes[key] = value;

				if (dispose)
					ReleaseCursor(ref oldValue);
			}
		}

		internal void AddCursorTypeIfMissing(cursorType key, Cursor value)
		{
			// A key that is present but mapped to null also counts as missing and is filled in.
			if (!CursorTypes.ContainsKey(key) || CursorTypes[key] == null)
				SetCursorType(key, value, true);
		}

		/// <summary>
		/// Retrieves the current cursor based on its type.
		/// </summary>
		/// <param name="key">Cursor type.</param>
		/// <returns>A Cursor class.</returns>
		internal object GetCursorType(cursorType key)
		{
			if (CursorTypes.TryGetValue(key, out Cursor retVal))
				return retVal;

			// Unknown types resolve to CurrentCursor, so callers always get a cursor back whenever
			// the dictionary exists.
			return CurrentCursor;
		}

		/// <summary>
		/// Changes the current cursor based on its type and returns the prevoious one.
		/// </summary>
		/// <param name="key">Cursor type.</param>
		/// <returns>A Cursor container.</returns>
		internal CursorContainer SetCursorForType(cursorType key)
		{
			// The container is created before the cursor changes, so it holds the previous cursor
			// for the caller to restore. With a null dictionary the cursor stays as it is.
			CursorContainer retVal = CreateCursorContainer();

			if (CursorTypes != null)
			{
				Cursor = (Cursor)GetCursorType(key);
			}

			return retVal;
		}

		#endregion //CursorTypes

		#region ActionMode

		/// <summary>
		/// Default viewport action mode.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public actionType ActionMode
		{
			get { return currentAction; }
			set
			{
				ApplyActionMode(value, this);
			}
		}

		static void ApplyActionMode(actionType aValue, Workspace workspace)
		{
			// While an action is pending, only the requested mode is recorded; DefaultAction, the
			// cursor and the toolbars are left as they are.
			if (workspace.IsActionPending)
			{
				workspace.currentAction = aValue;
			}
			else
			{
				// The outgoing mode becomes DefaultAction, which is later compared with the new
				// mode to decide whether the lasso selector is reset.
				workspace.DefaultAction = workspace.currentAction;
				workspace.currentAction = aValue;

				//Nothing to do if there is no viewport
				if (workspace.Viewports.Count == 0)
					return;

				// The argument is true for any mode other than None.
				workspace.GetActiveViewport().FixIfNoRotationEnabled(workspace.currentAction != actionType.None);

				workspace.SetCursor(workspace.GetDefaultCursor());

				// Switching to a selection action while the manipulator is editing throws. By then
				// currentAction, DefaultAction and the cursor have already been changed.
				if (workspace.IsSelectAction2(aValue))
				{
					if (workspace.Manipulator != null && workspace.Manipulator.IsEditing())
						throw new EyeshotException(StringTable.lha(873630675));
				}

				//Make sure that the default button is checked whenever the action mode is changed.
				UpdateToolBarButtons(workspace);

				workspace.RenderIfNeeded();

				// The lasso selector is reset only when the mode actually changed and navigation
				// is not active.
				if (workspace.DefaultAction != workspace.currentAction)
				{
					//Restores the default viewport action mode (when possible)
					if (!workspace.IsNavigationActive2())
						workspace.lassoSelector.Reset();
				}
			}
		}
		#endregion //ActionMode

		#region AssemblySelectionType

		internal static void UpdateToolBarButtons(Workspace aWS)
		{
			//Get the correct type for the button
			Type buttonType = aWS.ActionMode switch
			{
				actionType.Zoom => typeof(ZoomToolBarButton),
				actionType.Pan => typeof(PanToolBarButton),
				actionType.Rotate => typeof(RotateToolBarButton),
				actionType.ZoomWindow => typeof(ZoomWindowToolBarButton),
				actionType.MagnifyingGlass => typeof(MagnifyingGlassToolBarButton),
				_ => null,
			};

			//Make sure the action mode buttons are checked
			foreach (ToolBar tlbBar in aWS.GetActiveViewport().ToolBars)
			{
				if (tlbBar != null && tlbBar.Visible)
				{
					ToolBarButtonList btnList = tlbBar.Buttons;

					// Default buttons are untoggled before the matching mode button is turned on,
					// and only while hidden lines are not enabled.
					if (!aWS.IsHiddenLinesEnabled)
					{
						if (btnList != null)
							for (int j = 0; j < btnList.Count; j++)
							{
								ToolBarButton toolBarButton = btnList[j];
								if (toolBarButton.IsDefaultButton())
									toolBarButton.ResetToggle();
							}
					}

					ToolBarButton btnToCheck = null;

					if (buttonType != null)
					{
						// Button types are compared exactly, so a subclass of the mode button type
						// is not matched, and only the first match in each toolbar is turned on.
						for (int j = 0; j < btnList.Count; j++)
						{
							if (btnList[j].GetType() == buttonType)
							{
								btnToCheck = btnList[j];
								break;
							}
						}

						if (btnToCheck != null)
							btnToCheck.ToggleOnIfNotSelected();
					}

				}
			}

			if (!aWS.IsHiddenLinesEnabled)
				aWS.SetCursorForType(aWS.GetCursorType());
		}

		#region BlockReferencePath

		internal void SetActiveBlockPath(Stack<BlockReference> blockReferencePath)
		{
			if (blockReferencePath != null)
			{
				// A Stack enumerates from the top, so Reverse walks from the outermost reference
				// inward. Example: with A pushed and then B, A must be in Entities and B in
				// Blocks[A.BlockName].Entities; otherwise it throws.
				IEnumerable<BlockReference> bRef = blockReferencePath.Reverse();
				IList<Entity> ents = Entities;

				foreach (BlockReference blockRef in bRef)
				{
					if (!ents.Contains(blockRef))
						throw new EyeshotException(StringTable.lha(873629719));

					ents = Blocks[blockRef.BlockName].Entities;
				}
			}

			// A null path skips the check and is stored as it is; in both cases the visible
			// selection is then refreshed.
			BlockReferenceStack = blockReferencePath;

			UpdateVisibleSelection();
		}

		#endregion //BlockReferencePath

		#endregion //AssemblySelectionType

		internal assemblySelectionType GetAssemblySelectionType()
		{
			return assemblySelection;
		}

		internal void SetAssemblySelectionType(assemblySelectionType value)
		{
			assemblySelection = value;

			// The captured Z-buffer view of the active viewport is reset so the next selection
			// pass reflects the new assembly selection type.
			if (Viewports.Count > 0)
				GetActiveViewport().Camera.ZBufferData.ResetCapturedView();
        }

		private void ValidateSelectionFilter(selectionFilterType value)
		{
			// ok starts as true and becomes false only for the listed filters and flag
			// combinations, so any other value is treated as not allowed. Example: Entity | Face
			// matches no case and throws.
			bool ok = true;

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
				case selectionFilterType.Sketch:
				case selectionFilterType.SketchProfile:
				case selectionFilterType.Sketch | selectionFilterType.SketchProfile:
					ok = false;
					break;
			}

			if (ok)
			{
				selectionFilterType[] vals = (selectionFilterType[])Enum.GetValues(typeof(selectionFilterType));
				StringBuilder sb = new StringBuilder(StringTable.lha(873629817));

				string sep = string.Empty;

				foreach (selectionFilterType val in vals)
				{
					// The message lists every enum member whose bits overlap the value, joined by
					// a string-table separator. A member with value zero never overlaps and is
					// never listed.
					if ((value & val) != 0)
					{
						sb.Append($"{sep}{val}");
						sep = StringTable.lha(873895944);
					}
				}

				throw new EyeshotException(sb.ToString());
			}
		}

		internal selectionFilterType GetSelectionFilter()
		{
			return SelectionFilter;
		}

		internal void SetSelectionFilter(selectionFilterType value)
		{
			//Deselects entities that don't match the new filter
			bool doUnselectInvisible = SelectionFilter != value;

			var oldType = SelectionFilter;

			//Validates the new value
			if (doUnselectInvisible)
				ValidateSelectionFilter(value);

			//Set the new filter
			SelectionFilter = value;

			//Make sure the SelectionImage is recalculated.
			foreach (Viewport viewport in Viewports)
				viewport.Camera.ZBufferData.SelectionImage.Clear();

			//Handle simple selections.
			if (doUnselectInvisible)
			{
				// Deselection follows the old filter, clearing what could be selected under it in
				// every block. Single-flag filters use dedicated helpers; combined or other
				// filters go to the default branch.
				switch (oldType)
				{
					case selectionFilterType.Entity:
						foreach (Block block in Blocks)
							DeselectAll(block.Entities);
						break;
					case selectionFilterType.Face:
						foreach (Block block in Blocks)
							ClearFacesAndDeselect(block.Entities);
						break;
					case selectionFilterType.Edge:
						foreach (Block block in Blocks)
							ClearEdgesAndDeselect(block.Entities);
						break;
					case selectionFilterType.Vertex:
						foreach (Block block in Blocks)
							ClearVerticesAndDeselect(block.Entities);
						break;
					default:
						{
							// The no-op start gives the multicast delegate a base for +=, so
							// combined flags chain their clears. Example: an old filter of Vertex
							// | Face runs the face clear and then the vertex clear on each entity.
							// An old filter outside every check below leaves only the no-op.
							EntityAction deselect = _ => { };

							if (oldType == selectionFilterType.Curve)
								deselect = DelegateCache.Instance.ClearCompositeCurveSelection;
							else if (oldType == selectionFilterType.Region)
								deselect = DelegateCache.Instance.ClearRegionSelection;
							else
							{
								if ((oldType & selectionFilterType.Sketch) != 0 || (oldType & selectionFilterType.SketchProfile) != 0)
								{
									deselect += ent =>
										{
											if (ent is SketchEntity sketchEnt)
												sketchEnt.ClearSketchCurvesSelection(selectionStatusType.Permanent);
										};
								}

								if ((oldType & selectionFilterType.Face) != 0)
									deselect += DelegateCache.Instance.ClearFaceSelection;

								if ((oldType & selectionFilterType.Edge) != 0)
									deselect += DelegateCache.Instance.ClearBrepEdgesSelection;

								if ((oldType & selectionFilterType.Vertex) != 0)
									deselect += DelegateCache.Instance.ClearBrepVerticesSelection;
							}

							foreach (Block block in Blocks)
								InvokeAndDeselect(block.Entities, deselect);
							break;
						}
				}
			}
		}

		bool HasActiveSelectionFilter()
		{
			// The current filter is mapped to a selection scope, and the result tells whether any
			// selection flags are set for that scope.
			return HasSelectionFlags(ToSelectionScope(GetSelectionFilter()));
		}
	}
}
