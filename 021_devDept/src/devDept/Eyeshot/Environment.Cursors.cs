/*
 * Picks a cursor kind for the current action and keeps each WPF cursor in step with its Windows
 * Forms copy, which is written through ToFormsCursor only when the native renderer is not in use.
 * SetCursor, SetCursorForType and SetDefaultCursor write the Forms copy first and the WPF one
 * after, and CaptureCursors pairs the two into a CursorContainer. LoadPickCursor draws a square
 * outline into two 32x32 boolean masks. BuildCursorStream then writes them as a one-image CUR file
 * into a MemoryStream rewound to the start. It calls its header, bitmap-info and pixel writers in
 * the order the file layout needs.
 */
using System;
using System.IO;

namespace devDept.Eyeshot
{	
	public abstract partial class Environment : EnvironmentBase
	{
		internal cursorType GetCursorForAction()
		{
			switch (currentAction)
			{
			case actionType.Zoom: return cursorType.Zoom;
			case actionType.Pan: return cursorType.Pan;
			case actionType.Rotate: return cursorType.Rotate;
			case actionType.SelectByPick:
			case actionType.SelectVisibleByPick:
			case actionType.SelectVisibleByPickDynamic:
			case actionType.SelectVisibleByPickLabel:
				// With objectManipulator.sqn() true, every pick and box/polygon selection action
				// falls back to the Default cursor instead of Pick or Cross.
				return objectManipulator.sqn() ? cursorType.Default : cursorType.Pick;
			case actionType.ZoomWindow: return cursorType.ZoomWindow;
			case actionType.SelectByBox:
			case actionType.SelectByPolygon:
			case actionType.SelectVisibleByBox:
			case actionType.SelectVisibleByPolygon:
			case actionType.SelectByBoxEnclosed:
			case actionType.SelectByPolygonEnclosed:
				return objectManipulator.sqn() ? cursorType.Default : cursorType.Cross;
			default: return cursorType.Default;
			}
		}

		internal bool IsSelectionAction(actionType action)
		{
			return IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction();
		}

		internal void RestoreCursors(CursorContainer cc)
		{
			ApplyCursorContainer(cc);
		}

		internal void SetCursorForType(cursorType type, System.Windows.Input.Cursor cursor)
		{
			if (!UsesNativeRenderer())
			{
				cursorType ct;
				// The Forms copy goes into the table from GetCursorTypes().hdd(), while the WPF
				// copy is stored in CursorTypes on every path; the out cursor type is discarded.
				GetCursorTypes().hdd()[type] = ToFormsCursor(cursor, out ct);
			}

			this.CursorTypes[type] = cursor;
		}

		new public void SetCursor(System.Windows.Input.Cursor cursor)
		{
			if (!UsesNativeRenderer() && winFormsControl != null)
			{
				cursorType ct;
				winFormsControl.Cursor = ToFormsCursor(cursor, out ct);
			}

			this.Cursor = cursor;
		}

		internal CursorContainer CaptureCursors()
		{
			// The second slot is null when the native renderer is used or no winFormsControl
			// exists.
			return new CursorContainer(this.Cursor, (!UsesNativeRenderer() && (winFormsControl != null)) ? winFormsControl.Cursor : null);
		}

		public void SetDefaultCursor(System.Windows.Input.Cursor cursor)
		{
			selectionCursor = cursor;

			if (!UsesNativeRenderer())
			{
				cursorType ct;
				GetCursorTypes().hcx = ToFormsCursor(cursor, out ct);

				SwapCursorType(cursorType.Default, selectionCursor);
				GetCursorTypes().hdh(cursorType.Default, GetCursorTypes().hcx);

				// Returns early so the final ActionMode check below only does work on the
				// native-renderer path.
				if (ActionMode == actionType.None)
				{
					this.Cursor = selectionCursor;
					if (winFormsControl != null)
						winFormsControl.Cursor = GetCursorTypes().hcx;
					return;
				}
			}
			else
			{
				SwapCursorType(cursorType.Default, selectionCursor);
			}

			if (ActionMode == actionType.None)
				this.Cursor = selectionCursor;
		}

		public System.Windows.Input.Cursor GetDefaultCursor()
		{
			return selectionCursor;
		}

		internal bool IsFrozen()
		{
			return isSelectionEnabled;
		}

		internal void SetFrozen(bool value)
		{
			isSelectionEnabled = value;
			GetActiveViewport().uwz(isSelectionEnabled);
		}

		public override System.IO.Stream LoadPickCursor()
		{
			//http://en.wikipedia.org/wiki/ICO_%28file_format%29
			//http://en.wikipedia.org/wiki/BMP_file_format
			var xorMask = new bool[32, 32];
			var andMask = new bool[32, 32];

			for (int y = 0; y <= xorMask.GetUpperBound(1); y++)
				for (int x = 0; x <= xorMask.GetUpperBound(0); x++)
				{
					xorMask[x, y] = ((x == 1 && y > 0 && y < PickBoxSize - 1) ||
									 (y == 1 && x > 0 && x < PickBoxSize - 1) ||
									 (x == PickBoxSize - 2 && y > 0 && y < PickBoxSize - 1) ||
									 (y == PickBoxSize - 2 && x > 0 && x < PickBoxSize - 1));

					andMask[x, y] = !((x <= 1 && y < PickBoxSize) ||				//left
									  (y <= 1 && x < PickBoxSize) ||				//bottom
									  (x == PickBoxSize - 2 && y < PickBoxSize) ||	//right
									  (y == PickBoxSize - 2 && x < PickBoxSize) ||	//top
									  (x == PickBoxSize - 1 && y < PickBoxSize) ||	//right
									  (y == PickBoxSize - 1 && x < PickBoxSize));	//top
				}

			return BuildCursorStream(xorMask, andMask);
		}

		private System.IO.MemoryStream BuildCursorStream(bool[,] xorMask, bool[,] andMask)
		{
			var width = xorMask.GetUpperBound(0) + 1;
			var height = xorMask.GetUpperBound(1) + 1;

			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			var binWriter = new System.IO.BinaryWriter(ms);

			#region Header
			binWriter.Write((ushort)0);		//Reserved
			binWriter.Write((ushort)2);		//Image type (2 = CUR)
			binWriter.Write((ushort)1);		//Number of images

			WriteCursorHeader(binWriter, width, height);
			// The DIB height is doubled because the XOR mask and the AND mask are stored one after
			// the other in the same bitmap.
			WriteBitmapInfoHeader(binWriter, width, height * 2);
			#endregion

			#region Image data
			// XOR rows must come before AND rows, matching the doubled height declared above.
			WriteBitmapPixels(binWriter, xorMask);
			WriteBitmapPixels(binWriter, andMask);
			#endregion

			binWriter.Flush();
			// Rewound so the caller reads the file from its first byte.
			ms.Position = 0;

			return ms;
		}

		private void WriteCursorHeader(System.IO.BinaryWriter binWriter, int width, int height)
		{
			// The directory entry stores size in a byte, so 256 would wrap to 0; for 32 it is 32.
			binWriter.Write((Byte)(width % 256));				//Icon width
			binWriter.Write((Byte)(height % 256));				//Icon height
			binWriter.Write((Byte)2);							//Red/Green/Blue colours count ()
			binWriter.Write((Byte)0);                           //Reserved
			// The hotspot is at the centre of the pick box, not of the 32x32 image.
			binWriter.Write((UInt16)(PickBoxSize / 2));		    //Hotspot X
			binWriter.Write((UInt16)(PickBoxSize / 2));		    //Hotspot Y
			// 48 is the 40-byte info header plus two 4-byte palette entries; for 32x32 each mask
			// takes 1*4*32 = 128 bytes, so the total is 48 + 256 = 304.
			binWriter.Write((UInt32)(48 + (DivideRoundUp(width, 32) * 4 * height) * 2));		//Bytes in resource
			binWriter.Flush();
			// After the 6-byte file header and 12 bytes of this entry, Position is 18, so the
			// offset is 22, the first byte after this 4-byte field, where the info header begins.
			binWriter.Write((UInt32)binWriter.BaseStream.Position + 4);	//Byte offset
		}

		private void WriteBitmapInfoHeader(System.IO.BinaryWriter binWriter, int width, int height)
		{
			binWriter.Write(40);								//Header size
			binWriter.Write((int)width);						//Width
			binWriter.Write(height);							//Height
			binWriter.Write((Int16)1);							//Number of colour planes
			binWriter.Write((Int16)1);							//Bits per pixel
			binWriter.Write(0);                                 //Compression
			// Uses the doubled height the caller passes, so for 32x32 this is 4*64 = 256 bytes.
			binWriter.Write((uint)(DivideRoundUp(width, 32) * 4 * height));    //Image size
			binWriter.Write(0);                                 //Horizontal resolution
			binWriter.Write(0);									//Vertical resolution
			binWriter.Write(2);                                 //Colours used
			binWriter.Write(0u);                                 //Important colours
			binWriter.Write(0);                                 //Red/Green/Blue colour index 1
			binWriter.Write(0x00ffffff);                        //Red/Green/Blue colour index 2
		}

		private void WriteBitmapPixels(System.IO.BinaryWriter binWriter, bool[,] mask)
		{
			uint buffer;
			int index, i, j;
			int width = mask.GetUpperBound(0) + 1;
			int height = mask.GetUpperBound(1) + 1;

			//bmp gets filled from the left to right and from the bottom to top
			buffer = 0;
			index = 31;
			// Rows go bottom to top; each pixel is packed into the buffer from bit 31 downward.
			for (j = height - 1; j >= 0; --j)
			{
				for (i = 0; i < width; ++i)
				{
					buffer |= (uint)(mask[i, j] ? 1 : 0) << index--;
					if (index < 0)
					{
						// SwapBytes reverses the little-endian write, so the first pixel of a run
						// lands in the top bit of the first byte written.
						binWriter.Write(SwapBytes(buffer));
						buffer = 0;
						index = 31;
					}
				}
				// Flushes a partial word so that every row ends on a 4-byte boundary; with width
				// 32 a full word is already written and this does not run.
				if (index != 31)
				{
					binWriter.Write(SwapBytes(buffer));
					buffer = 0;
					index = 31;
				}
			}
		}

		/// <summary>
		/// Integer ceiling for non-negative values: 40/32 gives 2, 32/32 gives 1, 0/32 gives 0.
		/// </summary>
		private int DivideRoundUp(int value, int divisor)
		{
			int ret = value / divisor;
			if (value % divisor != 0)
				ret++;

			return ret;
		}

		private UInt32 SwapBytes(UInt32 value)
		{
			// Reverses byte order, e.g. 0x11223344 becomes 0x44332211.
			return ((value >> 24) | ((value << 8) & 0x00ff0000) | ((value >> 8) & 0x0000ff00) | (value << 24));
		}
	}
}
