/*
 * Routes mouse input for the workspace control and builds the pick-box cursor image. A press first
 * goes to toolbars, the progress indicator, the view cube and the manipulator; if none of them
 * handles it, it can start zoom, pan or rotate, begin a drag rectangle or make a selection click.
 * Mouse moves then redraw the drag rectangle, drive the magnifying glass and dynamic pick
 * selection, or move the camera by the offset since the last move. The handlers share isDragging,
 * currentAction/ActionMode, LastMousePosition and MouseDownPosition, so a press sets up the state
 * that later moves consume.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using EntityCollection = System.Collections.Generic.List<devDept.Eyeshot.Entities.Entity>;
using System.Diagnostics.CodeAnalysis;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	using Cursor = System.Windows.Forms.Cursor;
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		/// <summary>
		/// State of the modifier keys, as the navigation bindings read it.
		/// </summary>
		internal ModifierKeyState KeyTracker;

		/// <summary>
		/// State of the mouse buttons and the cursor position the navigation works with.
		/// </summary>
		internal MouseInputState InputTracker;

		/// <summary>
		/// Set while a drag rectangle (zoom window or box selection) is being drawn.
		/// </summary>
		private bool isDragging;

		#region Methods

		/// <summary>
		/// The action runs before Selected is cleared, so it still sees each entity as selected.
		/// </summary>
		private void InvokeAndDeselect(IList<Entity> entities, EntityAction action)
		{
			foreach (Entity entity in entities)
			{
				action(entity);
				entity.Selected = false;
			}
		}

		private void DeselectAll(IList<Entity> entities)
		{
			foreach (Entity entity in entities)
				entity.Selected = false;
		}

		/// <summary>
		/// Permanent face selection is cleared on every entity in the list, not just on Brep
		/// entities.
		/// </summary>
		private void ClearFacesAndDeselect(IList<Entity> entities)
		{
			foreach (Entity entity in entities)
			{
				entity.ClearSelectionFaces(selectionStatusType.Permanent);
				entity.Selected = false;
			}
		}

		/// <summary>
		/// Only Brep entities are cleared and deselected; any other entity keeps its Selected flag.
		/// </summary>
		private void ClearEdgesAndDeselect(IList<Entity> entities)
		{
			foreach (Entity entity in entities)
			{
				if (entity is Brep brep)
				{
					brep.ClearEdgesSelection(selectionStatusType.Permanent);
					entity.Selected = false;
				}
			}
		}

		/// <summary>
		/// Same as the edge version: entities that are not Brep keep their selection.
		/// </summary>
		private void ClearVerticesAndDeselect(IList<Entity> entities)
		{
			foreach (Entity entity in entities)
			{
				if (entity is Brep brep)
				{
					brep.ClearVerticesSelection(selectionStatusType.Permanent);
					entity.Selected = false;
				}
			}
		}

		/// <summary>
		/// Flushes only for navigation and pick modes; box, polygon and zoom-window modes keep
		/// their rubber band until they finish.
		/// </summary>
		private void RenderIfNeeded()
		{
			switch (currentAction)
			{
				case actionType.None:
				case actionType.Zoom:
				case actionType.Pan:
				case actionType.Rotate:
				case actionType.SelectByPick:
				case actionType.SelectVisibleByPick:
					FlushPendingRender();
					break;
			}
		}

		/// <summary>
		/// Ends a drag and erases its rubber band by repainting the back buffer and swapping; with
		/// no render context only the state is reset.
		/// </summary>
		private void FlushPendingRender()
		{
			if (isDragging)
			{
				isDragging = false;
				lassoSelector.Reset();

				if (renderContext != null)
				{
					PaintBackBuffer();
					SwapBuffers();
				}
			}
		}

		/// <summary>
		/// Maps the current action to a cursor kind. Pick and box/polygon selection modes fall back
		/// to the default cursor while the manipulator is editing.
		/// </summary>
		internal cursorType GetCursorType()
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
					// While the manipulator is editing, selection modes show the default cursor.
					if (Manipulator.IsEditing())
						return cursorType.Default;
					return cursorType.Pick;

				case actionType.ZoomWindow:
					return cursorType.ZoomWindow;

				case actionType.SelectByBox:
				case actionType.SelectByPolygon:
				case actionType.SelectVisibleByBox:
				case actionType.SelectVisibleByPolygon:
				case actionType.SelectByBoxEnclosed:
				case actionType.SelectByPolygonEnclosed:
					if (Manipulator.IsEditing())
						return cursorType.Default;
					return cursorType.Cross;

				default:
					return cursorType.Default;
			}
		}

		/// <summary>
		/// The result comes from the three current-mode predicates combined by OR.
		/// </summary>
		internal bool IsSelectAction2(actionType action)
		{
			return IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction();
		}

		internal object GetDefaultCursorValue()
		{
			return CurrentCursor;
		}

		internal void SetCursorFromContainer(CursorContainer container)
		{
			SetCursor(container.Cursor);
		}

		internal void SetCursorForType(cursorType type, Cursor cursor)
		{
			CursorTypes[type] = cursor;
		}

		public void SetCursor(Cursor cursor)
		{
			Cursor = cursor;
		}

		internal CursorContainer CreateCursorContainer()
		{
			return new CursorContainer(Cursor);
		}

		/// <summary>
		/// The cursor is stored as the Default type, but it is applied at once only when no action
		/// mode is active, so a tool cursor that is showing stays in place.
		/// </summary>
		public void SetDefaultCursor(Cursor cursor)
		{
			CurrentCursor = cursor;
			SetCursorType(cursorType.Default, CurrentCursor, false);

			if (ActionMode == actionType.None)
				Cursor = CurrentCursor;
		}

		/// <summary>
		/// The 'as' cast gives null when the stored value is not a Cursor.
		/// </summary>
		public Cursor GetDefaultCursor()
		{
			return GetDefaultCursorValue() as Cursor;
		}

		internal bool IsNavigationActive2()
		{
			return IsCursorLocked;
		}

		/// <summary>
		/// Keeps IsCursorLocked and the active viewport's interacting flag in step.
		/// </summary>
		internal void SetNavigationActive(bool value)
		{
			IsCursorLocked = value;
			GetActiveViewport().SetInteracting(IsCursorLocked);
		}

		/// <summary>
		/// Builds a 32x32 one-bit cursor whose square frame scales with PickBoxSize and whose
		/// hotspot is at its centre.
		/// </summary>
		internal override System.IO.Stream CreatePickBoxCursorStream()
		{
			int maxSide = 32;

			bool[,] headlessPickBox = new bool[maxSide, maxSide];
			bool[,] headlessMask = new bool[maxSide, maxSide];

			int side = PickBoxSize;

			// Image bits form a hollow square on rows and columns 1 and side-2, spanning
			// 1..side-2. With PickBoxSize 8 this gives a 6x6 outline from (1,1) to (6,6).
			for (int x = 0; x < headlessPickBox.GetUpperBound(1) + 1; x++)
				for (int y = 0; y < headlessPickBox.GetUpperBound(0) + 1; y++)
					headlessPickBox[y, x] = y == 1 && x > 0 && x < side - 1 ||
					x == 1 && y > 0 && y < side - 1 ||
					y == side - 2 && x > 0 && x < side - 1 ||
					x == side - 2 && y > 0 && y < side - 1;

			// Mask bits are false (opaque) on rows and columns 0, 1, side-2 and side-1 within the
			// box, and true everywhere else. With side 8, rows 0 and 7 come out in palette colour
			// 0 and rows 1 and 6 in colour 1. The 4x4 interior and everything outside the box let
			// the screen show through.
			for (int x = 0; x < headlessMask.GetUpperBound(1) + 1; x++)
				for (int y = 0; y < headlessMask.GetUpperBound(0) + 1; y++)
					headlessMask[y, x] = !(y <= 1 && x < side ||
					x <= 1 && y < side ||
					y == side - 2 && x < side ||
					x == side - 2 && y < side ||
					y == side - 1 && x < side ||
					x == side - 1 && y < side);

			return BuildCursorBitmap(headlessPickBox, headlessMask);
		}

		/// <summary>
		/// Writes a complete single-image CUR file to memory. The DIB height is doubled because the
		/// image bits and the mask are stored one after the other in the same bitmap.
		/// </summary>
		private MemoryStream BuildCursorBitmap(bool[,] headlessPickBox, bool[,] headlessMask)
		{
			// Width comes from dimension 0 and height from dimension 1; for the 32x32 arrays both
			// are 32.
			int width = headlessPickBox.GetUpperBound(0) + 1;
			int height = headlessPickBox.GetUpperBound(1) + 1;

			MemoryStream ss = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ss);

			bw.Write((ushort)0);		// ICONDIR.idReserved: Reserved (must be 0)
			bw.Write((ushort)2);		// ICONDIR.idType: Resource Type (2 for cursors)
			bw.Write((ushort)1);		// ICONDIR.idCount: Specifies number of images in the file

			WriteBitmapHeader(bw, width, height);
			WriteDibHeader(bw, width, height * 2);
			WritePixelRows(bw, headlessPickBox);
			WritePixelRows(bw, headlessMask);

			bw.Flush();

			// Set the stream to the start before returning
			ss.Position = 0;

			return ss;
		}

		/// <summary>
		/// Writes the one directory entry. The two 16-bit fields carry the hotspot, here
		/// PickBoxSize/2 in both axes, e.g. (4,4) for size 8. The image size is 48 bytes of header
		/// and palette plus 1 word * 4 bytes * 32 rows * 2 bitmaps = 304.
		/// </summary>
		private void WriteBitmapHeader(BinaryWriter bw, int width, int height)
		{
			bw.Write((byte)(width % 256));	// ICOINFO[i].bWidth: Specifies image width in pixels. 
			bw.Write((byte)(height % 256));	// ICOINFO[i].bHeight: Specifies image height in pixels.
			bw.Write((byte)2);				// ICOINFO[i].bColorCount: Specifies number of colors in the color palette. Should be 0 if the image does not use a color palette.
			bw.Write((byte)0);				// ICOINFO[i].bReserved: Reserved ( must be 0)
			bw.Write((ushort)(PickBoxSize / 2));					// ICOINFO[i].wPlanes: In ICO format: Specifies color planes. 	In CUR format: Specifies the horizontal coordinates of the hotspot in number of pixels from the left.
			bw.Write((ushort)(PickBoxSize / 2));					// ICOINFO[i].wBitCount: In ICO format: Specifies bits per pixel 	In CUR format: Specifies the vertical coordinates of the hotspot in number of pixels from the top. 
			bw.Write((uint)(48 + (DivideRoundUp(width, 32) * 4 * height * 2)));	// image size
			// The flush makes BaseStream.Position count every byte written so far, because the
			// offset below is computed from it.
			bw.Flush();

			// The data offset is the current position plus the 4 bytes of this field. After the
			// 6-byte ICONDIR and 12 bytes of entry that is 18 + 4 = 22, where the DIB header
			// begins.
			bw.Write((uint)bw.BaseStream.Position + 4);
		}

		/// <summary>
		/// The height passed in is already doubled, so for 32x32 the image size is 1 * 4 * 64 = 256
		/// bytes. The palette is two entries, 0 and 0xFFFFFF, which the pixel bits index.
		/// </summary>
		private void WriteDibHeader(BinaryWriter bw, int width, int height)
		{
			bw.Write(40);				// BITMAPINFOHEADER.biSize: The number of bytes required by the structure. 
			bw.Write(width);			// BITMAPINFOHEADER.biWidth: The width of the bitmap, in pixels. 
			bw.Write(height);			// BITMAPINFOHEADER.biHeight: The height of the bitmap, in pixels. 
			bw.Write((short)1);			// BITMAPINFOHEADER.biPlanes: The number of planes for the target device. This value must be set to 1. 
			bw.Write((short)1);			// BITMAPINFOHEADER.biBitCount: The number of bits-per-pixel, 1 bit-per-pixel in this case.
			bw.Write(0);	// BITMAPINFOHEADER.biCompression: The type of compression for a compressed bottom-up bitmap . 0 means no compression 
			bw.Write((uint)(DivideRoundUp(width, 32) * 4 * height));   // BITMAPINFOHEADER.biSizeImage: The size, in bytes, of the image. This may be set to zero for BI_RGB bitmaps 
			bw.Write(0);		// BITMAPINFOHEADER.biXPelsPerMeter: The horizontal resolution, in pixels-per-meter, of the target device for the bitmap. 
			bw.Write(0);		// BITMAPINFOHEADER.biYPelsPerMeter: The vertical resolution, in pixels-per-meter, of the target device for the bitmap. 
			bw.Write((uint)2);	// BITMAPINFOHEADER.biClrUsed: The number of color indexes in the color table that are actually used by the bitmap. If this value is zero, the bitmap uses the maximum number of colors corresponding to the value of the biBitCount member for the compression mode specified by biCompression.
			bw.Write((uint)0);	// BITMAPINFOHEADER.biClrImportant: The number of color indexes that are required for displaying the bitmap. If this value is zero, all colors are required. 
			bw.Write((uint)0);	// Color value.
			bw.Write((uint)0xFFFFFF); // Color value.
		}

		/// <summary>
		/// Packs one bit per pixel into 32-bit words, filling from the high bit down and writing
		/// rows bottom-up. A partial word at a row's end is written as padding so each row is a
		/// whole number of words.
		/// </summary>
		private void WritePixelRows(BinaryWriter bw, bool[,] pixels)
		{
			uint word = 0;
			int bitsUsed = 31;
			int width = pixels.GetUpperBound(0) + 1;
			int height = pixels.GetUpperBound(1) + 1;

			// Bitmaps are normally stored "bottom-up",
			// meaning that the first scanline in the image data is the bottom row
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					// bitsUsed counts down from 31, so the first pixel of a row lands in the most
					// significant bit.
					word |= (uint)((pixels[x, y] ? 1 : 0) << bitsUsed--);

					if (bitsUsed < 0)
					{
						// BinaryWriter writes little-endian, so the word is byte-swapped to put
						// its high byte first. A lone first pixel gives 0x80000000, which is
						// written as bytes 80 00 00 00.
						bw.Write(SwapByteOrder(word));
						word = 0;
						bitsUsed = 31;
					}
				}
				// Add extra padding to make this a multiple of 32 bits
				if (bitsUsed != 31)
				{
					bw.Write(SwapByteOrder(word));
					word = 0;
					bitsUsed = 31;
				}

			}
		}

		/// <summary>
		/// Ceiling division for positive values: (32,32) gives 1 and (33,32) gives 2.
		/// </summary>
		private int DivideRoundUp(int a, int b)
		{
			var result = a / b;

			if (a % b != 0)
				result++;

			return result;
		}

		/// <summary>
		/// Reverses the four bytes: 0x11223344 becomes 0x44332211.
		/// </summary>
		private uint SwapByteOrder(uint value)
		{
			var b1 = (value >> 24) & 0xff;
			var b2 = (value >> 8) & 0xff00;
			var b3 = (value << 8) & 0xff0000;
			var b4 = (value << 24) & unchecked((uint)0xff000000);
			return b1 | b2 | b3 | b4;
		}

		/// <summary>
		/// These are the modes in which a left press starts a rubber-band rectangle or polygon
		/// instead of an immediate pick.
		/// </summary>
		protected bool IsDragAction()
		{
			return currentAction == actionType.ZoomWindow ||
				currentAction == actionType.SelectVisibleByBox ||
				currentAction == actionType.SelectByBox ||
				currentAction == actionType.SelectByBoxEnclosed ||
				IsSelectByPolygonAction();
		}

		/// <summary>
		/// Handlers are tried in a fixed order: toolbars, progress indicator, view cube, navigation
		/// start, manipulator, then drag or selection. The first that reports the event as handled
		/// ends it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// With no viewports there is nothing to map the press to.
			if (Viewports.Count == 0)
				return;

			_mouseInputType = mouseInputType.Standard;
			ToolAction = ActionMode;

			// The pressed buttons are recorded before the navigation binding is checked further
			// down.
			InputTracker.SetButtonsDown(e.Button);

			Focus();

			// The viewport under the cursor becomes active first, so the mapping and the handlers
			// below work on it.
			UpdateViewportHover(e.Location);

			MouseEventArgs argsMod = e;
			// argsMod carries viewport-relative coordinates; a press outside the active viewport
			// stops here.
			if (!MapMouseToViewport(GetActiveViewport(), ref argsMod))
				return;

			Viewport vpUnderMouse = GetActiveViewport();

			foreach (ToolBar tb in vpUnderMouse.ToolBars)
			{
				if (tb.Visible) // making sure toolbar is visible.
				{
					// Toolbars receive the unmapped event with control coordinates.
					if (tb.OnMouseDown(vpUnderMouse, e))
						return;
				}
			}

			if (ProgressIndicator.IsShown())
			{
				if (ProgressIndicator.OnMouseDown(this, e))
					return;
			}

			if (vpUnderMouse.ViewCubeIcon != null)
			{
				if (vpUnderMouse.ViewCubeIcon.OnMouseDown(e, vpUnderMouse))
					return;
			}

			// A button/modifier combination bound to navigation cancels any drag in progress and
			// resets the lasso.
			bool navButtons = MatchesNavigationButtons(e);

			// Zoom, pan or rotate may start only when no rubber band is open, unless the mode is
			// polygon selection or a navigation combination was pressed.
			if ((!isDragging || IsSelectByPolygonAction()) | navButtons)
			{
				if (navButtons)
				{
					isDragging = false;
					if (IsSelectByPolygonAction())
						lassoSelector.Reset();
				}

				StartZoomPanRotate(argsMod, vpUnderMouse);
			}

			// Pressing the rotate button pins the Mouse3D centre of rotation to the press point
			// and turns off auto-centring.
			if (e.Button == (MouseButtons)vpUnderMouse.Rotate.MouseButton.Button)
			{
				this.Mouse3D.AutoCenterOfRotation = false;
				this.Mouse3D.SetCenterOfRotation(vpUnderMouse, e);
			}

			UpdateSortedEntities();
			debouncingTimer.Stop();

			// A left press goes to the manipulator first. Drag modes record both corners at the
			// press point; other modes select at once unless navigation is active.
			if (e.Button == MouseButtons.Left)
			{
				if (Manipulator.IsEditing() && Manipulator.OnMouseDown(e, vpUnderMouse))
					return;

				if (IsDragAction())
				{
					isDragging = true;
					LastMousePosition = new Point(argsMod.X, argsMod.Y);
					MouseDownPosition = new Point(argsMod.X, argsMod.Y);
				}
				else if (!IsNavigationActive2())
					HandleSelectionClick(e.Button, null);
			}
			else if (!IsNavigationActive2())
				HandleSelectionClick(e.Button, null);

			// Navigation starts only once, and that press ends here. If the binding no longer
			// matches while navigation is active, navigation is turned off.
			if (vpUnderMouse.Navigation.IsActivatedBy(InputTracker, KeyTracker))
			{
				if (!navigationActive)
				{
					BeginNavigation();
					return;
				}
			}
			else if(IsNavigationActive2() && navigationActive)
				SetNavigationActive2(false);
		}

		/// <summary>
		/// With checkOnly true the method only tests the binding: zoom must be enabled, the pressed
		/// buttons must equal the bound button, and the modifier must match. With checkOnly false
		/// it switches to zoom mode and records the press point.
		/// </summary>
		private bool TryStartZoom(MouseEventArgs e, Viewport viewport, bool checkOnly)
		{
			if (checkOnly)
			{
				if (viewport.Zoom.Enabled)
				{
					if (System.Windows.Forms.Control.MouseButtons == (MouseButtons)viewport.Zoom.MouseButton.Button)
					{
						if (KeyTracker.IsModifierDown(viewport.Zoom.MouseButton.ModifierKey) || System.Windows.Forms.Control.ModifierKeys == (Keys)viewport.Zoom.MouseButton.ModifierKey)
							return true;
					}
				}

				return false;
			}

			SetNavigationActive(true);
			// PreviousAction keeps the mode that was active before zoom took over.
			PreviousAction = currentAction;
			IsActionPending = true;
			ActionMode = actionType.Zoom;
			IsActionPending = false;
			SetCursorForType(cursorType.Zoom);
			LastMousePosition = new Point(e.X, e.Y);

			return true;
		}

		/// <summary>
		/// Same two-phase scheme as TryStartZoom, for pan.
		/// </summary>
		private bool TryStartPan(MouseEventArgs e, Viewport viewport, bool checkOnly)
		{
			if (checkOnly)
			{
				if (viewport.Pan.Enabled)
				{
					if (System.Windows.Forms.Control.MouseButtons == (MouseButtons)viewport.Pan.MouseButton.Button)
					{
						if (KeyTracker.IsModifierDown(viewport.Pan.MouseButton.ModifierKey) || System.Windows.Forms.Control.ModifierKeys == (Keys)viewport.Pan.MouseButton.ModifierKey)
							return true;
					}
				}

				return false;
			}

			SetNavigationActive(true);
			PreviousAction = currentAction;
			IsActionPending = true;
			ActionMode = actionType.Pan;
			IsActionPending = false;
			SetCursorForType(cursorType.Pan);
			LastMousePosition = new Point(e.X, e.Y);

			return true;
		}

		/// <summary>
		/// Same two-phase scheme, for rotate; it also recomputes the rotation centre from the press
		/// point.
		/// </summary>
		private bool TryStartRotate(MouseEventArgs e, Viewport viewport, bool checkOnly)
		{
			if (checkOnly)
			{
				if (viewport.Rotate.Enabled)
				{
					if (System.Windows.Forms.Control.MouseButtons == (MouseButtons)viewport.Rotate.MouseButton.Button)
					{
						if (KeyTracker.IsModifierDown(viewport.Rotate.MouseButton.ModifierKey) || System.Windows.Forms.Control.ModifierKeys == (Keys)viewport.Rotate.MouseButton.ModifierKey)
							return true;
					}
				}

				return false;
			}

			SetNavigationActive(true);
			PreviousAction = currentAction;
			IsActionPending = true;
			ActionMode = actionType.Rotate;
			IsActionPending = false;
			SetCursorForType(cursorType.Rotate);

			viewport.SetRotationCenter(new Point(e.X, e.Y), Manipulator, viewport.Rotate.RotationMode);

			LastMousePosition = new Point(e.X, e.Y);

			return true;
		}

		/// <summary>
		/// Each mode gets the key modifier code plus 1, 2 or 3, and keys are tried from highest
		/// down. A binding with a higher modifier code is tested first; with equal codes the order
		/// is rotate, pan, zoom. The first binding that passes its check is started and the loop
		/// stops, so at most one mode begins.
		/// </summary>
		protected internal void StartZoomPanRotate(MouseEventArgs e, Viewport viewport)
		{
			if (IsBackgroundBusy)
				ClearAndDraw();

			var dictionary = new Dictionary<int, Delegate>();

			dictionary.Add(viewport.Zoom.MouseButton.ModifierKey.ToCode() + 1, new Func<MouseEventArgs, Viewport, bool, bool>(TryStartZoom));
			dictionary.Add(viewport.Pan.MouseButton.ModifierKey.ToCode() + 2, new Func<MouseEventArgs, Viewport, bool, bool>(TryStartPan));
			dictionary.Add(viewport.Rotate.MouseButton.ModifierKey.ToCode() + 3, new Func<MouseEventArgs, Viewport, bool, bool>(TryStartRotate));

			foreach (var pair in dictionary.OrderByDescending(p => p.Key))
			{
				if ((bool)pair.Value.DynamicInvoke(e, viewport, true))
				{
					pair.Value.DynamicInvoke(e, viewport, false);
					break;
				}
			}

			// Left-button rotate re-centres the rotation. Otherwise both positions are reset to
			// the press point so the first move measures its offset from there.
			if (e.Button == MouseButtons.Left && currentAction == actionType.Rotate)
			{
				viewport.SetRotationCenter(new Point(e.X, e.Y), Manipulator, viewport.Rotate.RotationMode);
				LastMousePosition = new Point(e.X, e.Y);
			}
			else
			{
				LastMousePosition = new Point(e.X, e.Y);
				MouseDownPosition = new Point(e.X, e.Y);
			}

			// The moving state is updated only when the camera is not already moving.
			if (!Moving)
				UpdateMovingState(viewport, e);
		}

		/// <summary>
		/// Setting IsSelectionChanged makes the next OnMouseMove clear it and return without
		/// processing. The cursor is centred and the input history cleared, so offsets start from
		/// zero.
		/// </summary>
		private void BeginNavigation()
		{
			IsSelectionChanged = true;
			SetNavigationActive2(true);

			InputTracker.CenterCursor(this);
			InputTracker.ClearHistory();
		}

		/// <summary>
		/// The workspace state is saved in CopyState, and EndRotation restores it. The rotation
		/// centre is forced to the viewport centre unless it is set to the cursor location.
		/// </summary>
		internal void StartRotation(MouseEventArgs e, Viewport viewport, rotationType rotationMode)
		{
			if (!viewport.Rotate.Enabled)
				return;

			CopyState = new RotationState(this);

			IsActionPending = true;
			ActionMode = actionType.Rotate;
			IsActionPending = false;

			viewport.Rotate.RotationMode = rotationMode;

			if (viewport.Rotate.RotationCenter != rotationCenterType.CursorLocation)
				viewport.Rotate.RotationCenter = rotationCenterType.ViewportCenter;

			viewport.lastRotationPoint = e.Location;	// Sets the point where rotation will occur: mouse down point.

			viewport.SetRotationCenter(new Point(e.X, e.Y), Manipulator, viewport.Rotate.RotationMode); // Recalculates rotation center.

			LastMousePosition = new Point(e.X, e.Y);

			UpdateMovingState(viewport, e);
		}

		internal void EndRotation(Viewport viewport)
		{
			if (!viewport.Rotate.Enabled)
				return;

			viewport.lastRotationPoint = Point.Empty;

			CopyState.RestoreState(this);
		}

		/// <summary>
		/// Every other viewport gets SetProjection2D(false, false, ...); the hovered one gets
		/// (false, true, ...). Returns the hovered index, or -1 when the cursor is outside all of
		/// them.
		/// </summary>
		internal int UpdateViewportHover(Point mousePos)
		{
			bool changed = false;

			int viewportUnderMouse = GetViewportUnderMouse(mousePos);

			for (int i = 0; i < Viewports.Count; i++)
			{
				if (viewportUnderMouse != i)
					Viewports[i].SetProjection2D(false, false, 0, 1);
			}

			if (viewportUnderMouse != -1)
			{
				if (GetActiveViewportIndex() != viewportUnderMouse)
				{
					changed = true;

					// A change of viewport cancels zoom, pan, rotate, zoom window and magnifier,
					// and redraws the viewport that was active.
					if (currentAction == actionType.Pan || currentAction == actionType.Zoom || currentAction == actionType.ZoomWindow || currentAction == actionType.Rotate || currentAction == actionType.MagnifyingGlass)
						ActionMode = actionType.None;

					RenderViewport(GetActiveViewportIndex());
				}

				SetActiveViewportIndex(viewportUnderMouse);
				GetActiveViewport().SetProjection2D(false, true, 0, 1);

				changed |= Mouse3D.SetCenterToTarget(GetActiveViewport());
			}

			// The scene is redrawn when the active viewport changed or when Mouse3D moved its
			// centre to the new target.
			if (changed)
			{
				PaintBackBuffer();

				DrawScene(GetActiveViewport(), 1, GetLineWeightScale(), RectangleF.Empty, true, true, false);
			}

			return viewportUnderMouse;
		}

		/// <summary>Override if you need to support overlapping viewports.</summary>
		/// <param name="mousePos">Mouse position relative Control surface</param>
		protected internal virtual int GetViewportUnderMouse(Point mousePos)
		{
			// Viewports are tested in list order and the first that contains the point wins; -1
			// means none.
			var viewportUnderMouse = -1;

			for (int i = 0; i < Viewports.Count; i++)
			{
				Point vpRelPos;

				if (Viewports[i].ContainsScreenPoint(mousePos, out vpRelPos))
				{
					viewportUnderMouse = i;
					break;
				}
			}

			return viewportUnderMouse;
		}

		private bool MapMouseToViewport(int index, ref MouseEventArgs e)
		{
			return MapMouseToViewport(Viewports[index], ref e);
		}

		/// <summary>
		/// e is always replaced with viewport-relative coordinates, even when the point is outside
		/// the viewport; the return value says whether it was inside.
		/// </summary>
		internal static bool MapMouseToViewport(Viewport viewport, ref MouseEventArgs e)
		{
			bool inside = viewport.ContainsScreenPoint(e.Location, out Point relPos);
			e = new MouseEventArgs(e.Button, e.Clicks, relPos.X, relPos.Y, e.Delta);
			return inside;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// The cursor is tracked before any early return, so the navigation input stays
			// current.
			InputTracker.UpdateCursor(this, e.Location);

			if (IsSelectionChanged || IsNavigationActive)
			{
				IsSelectionChanged = false;
				return;
			}

			// Moves are dropped while a repaint is pending.
			if (HasPendingRepaint())
				return;

			if (Viewports.Count == 0)
				return;

			Point argsLocation = e.Location;

			MouseEventArgs argsMod = e;
			// The inside/outside result is ignored; argsMod still holds relative coordinates.
			MapMouseToViewport(GetActiveViewport(), ref argsMod);

			Viewport vpUnderMouse = GetActiveViewport();

			bool p = false;
			bool c3 = false;

			// While a rubber band is open, each move repaints so the rectangle follows the cursor.
			// With an offscreen context the repaint is deferred through Invalidate; otherwise it
			// is painted and swapped at once.
			if (isDragging)
			{
				if (!IsDrawing)
					MouseDownPosition = new Point(argsMod.X, argsMod.Y);

				IsDrawing = false;

				if (HasOffscreenContext())
					Invalidate();
				else
					PaintBackBuffer();

				if (!HasOffscreenContext())
					SwapBuffers();
			}
			else
			{
				if (ActionMode == actionType.MagnifyingGlass || ActionMode == actionType.SelectVisibleByPickDynamic)
				{
					// The magnifier and dynamic pick update only while FpsCounter is 0. Over an
					// overlay the magnifier is hidden and the pick reports no change.
					if (FpsCounter == 0)
					{
						var upBox = IsMouseOverOverlay(vpUnderMouse, e);

						if (ActionMode == actionType.MagnifyingGlass)
						{
							if (upBox)
								MagnifyingGlass.SetHidden(true);
							else
							{
								MagnifyingGlass.SetHidden(false);
								p |= MagnifyingGlass.MoveTo(this, e.Location);
							}
						}
						else if (ActionMode == actionType.SelectVisibleByPickDynamic)
						{
							if (!Moving && !refreshPending)
								p |= HandleSelectionClick(e, upBox, vpUnderMouse, ref p);
						}
					}
				}

				foreach (ToolBar tb in vpUnderMouse.ToolBars)
				{
					if (tb.Visible) // making sure toolbar is visible.
						c3 |= tb.OnMouseMove(this, vpUnderMouse, e);
				}

				if (ProgressIndicator.IsShown() || backgroundWorker.IsBusy)
					c3 |= ProgressIndicator.OnMouseMove(this, e);

				UpdateOverlayHover(vpUnderMouse, e.Location);
			}

			bool f = vpUnderMouse.Navigation.IsActivatedBy(InputTracker, KeyTracker);

			if (!Moving & f && !navigationActive)
				BeginNavigation();

			// Camera offsets are last minus current position. Last (100,50) and current (104,47)
			// give fxDiff -4 and fyDiff 3, so rotate turns by (4,-3) and zoom steps by 3. Then
			// LastMousePosition is moved to the current point, so each move applies only its own
			// offset.
			if (Moving | f)
			{
				MouseDownPosition = new Point(argsMod.X, argsMod.Y);
				var fxDiff = LastMousePosition.X - MouseDownPosition.X;
				var fyDiff = LastMousePosition.Y - MouseDownPosition.Y;

				if (fxDiff == 0 && fyDiff == 0)
					return;

				switch (currentAction)
				{
					// With no action mode, the camera moves only when the navigation binding is
					// held, through NavigationKeyDown with factor 1.
					case actionType.None:

						if (!f)
							return;

						vpUnderMouse.NavigationKeyDown(this, KeyTracker, InputTracker, 1d);

						RedrawCurrent();
						return;

					case actionType.Rotate:

						if (vpUnderMouse.Rotate.Enabled)
						{
							// While the view cube is being dragged it rotates the view itself;
							// otherwise the camera turns by the negated offset.
							if (vpUnderMouse.ViewCubeIcon != null && vpUnderMouse.ViewCubeIcon.Visible && vpUnderMouse.ViewCubeIcon.Dragging)
								vpUnderMouse.ViewCubeIcon.DragRotate(e, vpUnderMouse, e.Location, fxDiff, fyDiff);
							else
								vpUnderMouse.RotateCamera(-fxDiff, -fyDiff, false);

							RedrawCurrent();
						}

						LastMousePosition = MouseDownPosition;

						return;

					case actionType.Zoom:

						if (!vpUnderMouse.Zoom.Enabled)
							return;

						ZoomCamera(fyDiff, false);
						
						RedrawCurrent();

						LastMousePosition = MouseDownPosition;

						return;

					case actionType.Pan:

						if (!vpUnderMouse.Pan.Enabled)
							return;

						PanCamera(LastMousePosition, MouseDownPosition, false);

						RedrawCurrent();

						LastMousePosition = MouseDownPosition;

						return;

					default:
						return;
				}
			}

			if (vpUnderMouse.ViewCubeIcon != null)
				p |= vpUnderMouse.ViewCubeIcon.OnMouseMove(e, vpUnderMouse, c3);

			// The manipulator gets hover and drag only outside the magnifier and the navigation
			// and zoom-window modes. A drag updates LastMousePosition by reference.
			if (ActionMode != actionType.MagnifyingGlass && Manipulator.IsEditing() && ActionMode != actionType.Pan && currentAction != actionType.Zoom && currentAction != actionType.Rotate && currentAction != actionType.ZoomWindow)
			{
				if (Manipulator.Dragging)
					p |= Manipulator.OnDrag(ref LastMousePosition, argsMod.Location, vpUnderMouse);
				else
					p |= Manipulator.OnMouseHover(this, vpUnderMouse, argsLocation, c3);
			}

			// Any change repaints. Invalidate defers the repaint when there is an offscreen
			// context, or when the manipulator is dragging without its preview on top.
			if (p)
			{
				if (HasOffscreenContext() || Manipulator != null && !Manipulator.ShowPreviewOnTop && Manipulator.Visible && Manipulator.Dragging)
				{
					Invalidate();
					return;
				}

				PaintBackBuffer();
				SwapBuffers();
			}
		}

		/// <summary>Handles dynamic selection under the pick box at the mouse position.</summary>
		/// <returns>TRUE if selection has changed, FALSE if not.</returns>
		private bool HandleSelectionClick(MouseEventArgs e, bool upBox, Viewport vpUnderMouse, ref bool handled)
		{
			// The pick box is centred on the cursor: PickBoxSize 8 at (100,50) gives the rectangle
			// (96,46,8,8). Over an overlay upBox only sets IsViewportLocked and reports no change.
			bool l = false;

			if (upBox)
			{
				IsViewportLocked = true;
			}
			else
			{
				IsViewportLocked = false;
				handled = true;

				int plsMin = PickBoxSize / 2;
				int plsMax = PickBoxSize / 2;

				Rectangle r = new Rectangle(e.X - plsMin, e.Y - plsMax, PickBoxSize, PickBoxSize);
				CollectDeselectedItems(false, vpUnderMouse, mediator, true);

				ProcessSelectionVisibleOnly(r, true, false, mediator, true, true);

				// A change is reported only without an offscreen context and while cameraMoveStarted is false.
				if (!HasOffscreenContext() && !cameraMoveStarted)
					l = mediator.AddedItems.Count > 0 || mediator.RemovedItems.Count > 0;
			}

			return l;
		}

		/// <summary>
		/// Draws the items the mediator just added. Block references are drawn as they are, and
		/// other items are wrapped in NestedEntity.
		/// </summary>
		private void DrawSelectionOverlay(Viewport viewport, BlockKeyedCollection blocks)
		{
			// Returns without touching projection or state when nothing was added.
			if (mediator.AddedItems.Count == 0)
				return;

			// The overlay is drawn with the depth arguments 0.001 and 1; the last line sets them
			// back to 0 and 0.001.
			viewport.SetProjection2D(true, DrawSceneParams.IsCurrentViewport(this, viewport), 0.001f, 1f);

			renderContext.SetState(depthStencilStateType.Default, false);

			// The depth buffer is cleared unless the viewport uses dynamic selection compositing.
			if (!UsesDynamicSelectionCompositing(viewport))
				renderContext.ClearDepthStencil(true, false, 0);

			var entities = new List<Entity>(mediator.AddedItems.Count);

			for (int j = 0; j < mediator.AddedItems.Count; j++)
			{
				SelectedItem item = mediator.AddedItems[j];

				if (item.Item is BlockReference)
					entities.Add((Entity)item.Item);
				else
					entities.Add(new NestedEntity(item, Layers, Blocks, Materials, true));
			}

			if (entities.Count > 0)
			{
				renderContext.ProcessClippingPlanes(ClippingPlanes, true);

				var drawParams = new DrawSceneParams
				{
					Viewport = viewport,
					DrawScale = 1f,
					LineWeightFactor = GetLineWeightScale(),
					DrawOverlay = false,
					DesignTime = false,
					SwapBuffer = false,
					ZoomRect = RectangleF.Empty,
					CaptureSurface = false,
					ZBufferOnly = true,
					Entities = entities,
					Blocks = blocks,
					RenderContext = renderContext,
					SelectionStatus = selectionStatusType.None,
					SkipSsao = true
				};

				renderContext.UpdateActiveLights(lights);

				// The shader is prepared only when shaders are supported. The environment map is
				// passed only in Rendered mode with environment mapping on.
				if (renderContext.ShadersSupported)
				{
					if (drawParams.ShaderParams == null)
						drawParams.ShaderParams = CreateShaderParameters(drawParams);

					if (viewport.DisplayMode == displayType.Rendered)
						drawParams.ShaderParams.PrepareForRender(drawParams.RenderContext, RenderedDisplaySettings.EnvironmentMapping ? CurrentEnvironment : null);

					shaderType shader = drawParams.RenderContext.GetShaderAndEnable(drawParams.ShaderParams);
					RenderContextBase.UpdateShaders(StandardShaders, drawParams.ShaderParams);
					drawParams.RenderContext.SetShader(shader, drawParams.ShaderParams, true);
				}

				// Each stereo pass runs RenderSelection; clip planes enabled above are disabled
				// afterwards.
				InvokeWithStereoPasses(new DrawCallback(RenderSelection), drawParams);

				renderContext.DisableClipPlanes();
			}

			viewport.SetProjection2D(true, DrawSceneParams.IsCurrentViewport(this, viewport), 0f, 0.001f);
		}

		/// <summary>
		/// Sets up scene lighting, then draws vertices with no selection status.
		/// </summary>
		private void DrawSelectionPass(DrawSceneParams data)
		{
			SetupSceneLighting((Viewport)data.Viewport, false, RectangleF.Empty, CameraEyePosType.Keep, true);
			DrawVerticesWithSelection(data, true, selectionStatusType.None);
		}

		/// <summary>
		/// The base version returns false; derived workspaces can override it to supply face data.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1#")]
		public virtual bool GetTemporarySelectionFaceData(Stack<BlockReference> parents, Entity ent, List<SelectionInfoSubItems> faceSelInfo, selectionStatusType selStatus)
		{
			return false;
		}

		private void SetSelectionColors(Color color, Color colorDynamic)
		{
			this.Selection.Color = color;
			this.Selection.ColorDynamic = colorDynamic;
		}

		/// <summary>
		/// Returns the current colours and replaces both with the colour without halo;
		/// SetSelectionColors puts them back.
		/// </summary>
		private void GetSelectionColors(out Color color, out Color colorDynamic)
		{
			color = this.Selection.Color;
			colorDynamic = this.Selection.ColorDynamic;
			this.Selection.Color = this.Selection.ColorDynamic = RenderContextBase.selectionWithoutHaloColor;
		}

		#endregion

		/// <summary>
		/// A flag that is combined with some other bit gives true: Primary|Secondary passes the
		/// first test. Secondary alone fails the first test because XOR with itself is zero.
		/// </summary>
		private bool HasSelectionFlags(SelectionFlags flags)
		{
			if ((flags ^ SelectionFlags.Secondary) != 0 && (flags & SelectionFlags.Secondary) != 0)
			{
				return true;
			}
			else if ((flags ^ SelectionFlags.Primary) != 0 && (flags & SelectionFlags.Primary) != 0)
			{
				return true;
			}
			return false;
		}
	}
}
