using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Abstract class representing a workspace control in WPF.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, devDept.Eyeshot.IWorkspace, devDept.Eyeshot.IWorkspaceInternal, devDept.ISupportWorkManager
	{
		#region GetVisibleEntitiesFromBackBuffer

		/// <summary>
		/// Gets a set of visible entity indices in the selectionBox area. This should be used for selections larger than PickBoxSize.
		/// </summary>
		/// <param name="firstOnly">First only.</param>
		/// <returns>An array of unique ephemeral color indices.</returns>
		protected internal virtual int[] GetVisibleEntitiesFromBackBuffer(Viewport viewport, byte[] rgbValues, int stride, int bpp, Rectangle selectionBox, bool firstOnly)
		{
			// The box is clamped to the viewport before it is moved into viewport coordinates. A
			// box that ends up with no area, or with a negative origin, returns an empty array.
			ClampSelectionBox(viewport, ref selectionBox);
			selectionBox.Location = viewport.ScreenToViewport(selectionBox.Location);

			if (selectionBox.X >= 0 && selectionBox.Y >= 0 && selectionBox.Width > 0 && selectionBox.Height > 0)
			{
				return thumbnailSource.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
			}
			else
			{
				return new int[0];
			}
		}
		#endregion //GetVisibleEntitiesFromBackBuffer

		#region ClampSelectionBox
		/// <summary>
		/// Reduces the selection box using the viewport X, Y, Width, Height.
		/// </summary>
		private void ClampSelectionBox(Viewport viewport, ref Rectangle selectionBox)
		{
			// A box that starts left of or above zero is shortened by the part that falls outside,
			// and its origin is moved to zero. A box that runs past the right or bottom edge is
			// cut so that it ends at the edge.
			if (selectionBox.X < 0)
			{
				selectionBox.Width = selectionBox.Width + selectionBox.X;
				selectionBox.X = 0;
			}
			else if (selectionBox.Right > viewport.Location.X + viewport.Size.Width - 1)
			{
				selectionBox.Width = viewport.Location.X + viewport.Size.Width - selectionBox.X;
			}

			if (selectionBox.Y < 0)
			{
				selectionBox.Height = selectionBox.Height + selectionBox.Y;
				selectionBox.Y = 0;
			}
			else if (selectionBox.Bottom > viewport.Location.Y + viewport.Size.Height - 1)
			{
				selectionBox.Height = viewport.Location.Y + viewport.Size.Height - selectionBox.Y;
			}
		}
		#endregion // ClampSelectionBox

		#region GetPixel

		/// <summary>
		/// Gets the color of pixel at x,y position.
		/// </summary>
		/// <param name="x">The X.</param>
		/// <param name="y">The Y.</param>
		/// <returns>A Color structure.</returns>
		public Color GetPixel(int x, int y)
		{
			return thumbnailSource.GetPixel(x, y);
		}
		#endregion //GetPixel

		#region CopyTo
		/// <summary />
		public void CopyTo(Workspace destination, bool replaceRootBlock = true, bool keepTessellation = false)
		{
			// Labels are copied first because CopyLabelsTo adds a viewport to the destination when
			// it has none, which the labels need.
			CopyLabelsTo(destination);
			this.Document.CopyTo(destination.Document, replaceRootBlock, keepTessellation);
		}

		/// <summary>
		/// Copies the labels of the active viewport to another workspace, adding a viewport there if it has none.
		/// </summary>
		private protected void CopyLabelsTo(Workspace destination)
		{
			// The destination needs at least one viewport before ActiveViewport() can receive the
			// cloned labels.
			if (destination.Viewports.Count == 0)
				destination.Viewports.Add(new Viewport());

			// Copy Labels
			foreach (Labels.Label label in this.ActiveViewport().Labels)
				destination.ActiveViewport().Labels.Add((Labels.Label)label.Clone());
		}
		#endregion // CopyTo

		#region Purge
		/// <summary>
		/// Purge all unused blocks and layers. 
		/// It also sets Document.TotalEntities and Document.BlockReferenceCounters. 
		/// </summary>
		public void Purge()
		{
			// The open blocks are reset before purging, so the purge runs on the whole document.
			ResetOpenBlocks(true);
			sceneDocument.Purge();
		}
		#endregion

		#region Printing
		/// <summary>
		/// Print document name. It also appears during print preview preparation.
		/// </summary>
		[Category("Workspace - Printing"), Description("Print document name. It also appears during print preview preparation.")]
		public string PrintDocumentName { get => PrintSource.DocumentName; set => PrintSource.DocumentName = value; }

		private bool IsPrintDocumentNameDefault()
		{
			return PrintSource.DocumentName != ResourceStrings.GetString(-580652);
		}

		private void ResetPrintDocumentName()
		{
			PrintSource.DocumentName = ResourceStrings.GetString(-580652);
		}

		/// <summary>
		/// Defines if it allows margins or not.
		/// </summary>
		/// <param name="allowMargins">Boolean that defines to whether the dialog should allow you to set margins.</param>
		/// <param name="showDialog">Defines if the dialog window should be shown or not, and sets the setting directly.</param>
		/// <param name="defaultMargins">Sets all margins (Top, Left, Right, and Bottom) to the specified value. See Remarks section for more details.</param>
		/// <param name="paperSize">Sets the size of the paper to print on. If null or not set, it uses the printer's default paper size.</param>
		/// <param name="landscape">Sets the printer orientation. If null or not set, it uses the printer's default orientation.</param>
		/// <returns>
		/// <see langword="true" /> if open button was pressed or <c>showDialog</c> is false; otherwise, <see langword="false" />
		/// </returns>
		public bool PageSetup(bool allowMargins = false, bool showDialog = true, int? defaultMargins = null, System.Drawing.Printing.PaperSize paperSize = null, bool? landscape = null)
		{
			// assign in advance if there is any custom value
			if (paperSize != null)
				PrintSource.DefaultPageSettings.PaperSize = paperSize;

			// if we are showing the dialog and the default PaperSize is a custom one,
			// use the first paper size defined by the printer instead
			if (showDialog && PrintSource.DefaultPageSettings.PaperSize.Kind == PaperKind.Custom)
			{
				var customPaperSize = PrintSource.PrinterSettings.PaperSizes.Cast<PaperSize>().FirstOrDefault();
				if (customPaperSize != null)
					PrintSource.DefaultPageSettings.PaperSize = customPaperSize;
			}

			// assign in advance if there is any custom value
			if (landscape != null)
				PrintSource.DefaultPageSettings.Landscape = landscape.Value;

			System.Windows.Forms.PageSetupDialog psd = new System.Windows.Forms.PageSetupDialog();
			psd.Document = PrintSource;
			psd.AllowMargins = allowMargins;
			// Custom margins, which use the printable area, are turned on exactly when the dialog
			// does not let the user edit the margins.
			PrintSource.UseCustomMargins = !allowMargins;

			// preserves current physical margins, defaultMargins are in Eyeshot units
			System.Drawing.Printing.Margins physicalMargins = psd.Document.DefaultPageSettings.Margins;
			if (defaultMargins != null)// If Margins Are Not Passed, The Widget Has To Have The Correct Ones Already Set By Programmer
				psd.Document.DefaultPageSettings.Margins.Left = psd.Document.DefaultPageSettings.Margins.Right = psd.Document.DefaultPageSettings.Margins.Top = psd.Document.DefaultPageSettings.Margins.Bottom = defaultMargins.Value;

			// temporarily sets the new eyeshot margins
			System.Windows.Forms.DialogResult psdResult;
			if (showDialog)
				psdResult = psd.ShowDialog();
			else
			{
				psd.Document.DefaultPageSettings.Margins = psd.Document.DefaultPageSettings.Margins;
				psdResult = System.Windows.Forms.DialogResult.OK;
			}

			// if cancel restores the physical margins
			if (psdResult != System.Windows.Forms.DialogResult.OK)
			{
				psd.Document.DefaultPageSettings.Margins = physicalMargins;
			}
			else // if open copies the page settings and printer settings to Widget.PrintDocument
			{
				// In a metric region the margins are converted from display units to tenths of a
				// millimeter before the document is stored.
				if (RegionInfo.CurrentRegion.IsMetric)
					psd.Document.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(psd.Document.DefaultPageSettings.Margins, PrinterUnit.Display, PrinterUnit.TenthsOfAMillimeter);
				PrintSource = (WorkspacePrintDocument)psd.Document;
			}

			return psdResult == System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// Allows a widget to store a PrinterSettings objects no matter where it comes from.
		/// </summary>
		/// <param name="printerSettings">PrintSettings object that defines the collated copies, compression, orientation, and printer resolution for the page of a document.</param>
		/// <param name="showDialog">Defines if the print dialog window should be shown or not.</param>
		public void SetPrinterSettings(System.Drawing.Printing.PrinterSettings printerSettings, bool showDialog = true)
		{
			PrintSource.PrinterSettings = printerSettings;
			PrintSource.ShowPrintDialog = showDialog;
		}

		/// <summary>
		/// Allows a widget to store a PrintController no matter where it comes from.
		/// </summary>
		/// <param name="printController">A PrintController object.</param>
		public void SetPrintController(PrintController printController)
		{
			if (printController != null)
				PrintSource.PrintController = printController;
		}


		// Create a printout for a particular document
		internal virtual void StartHiddenLinesPrint(System.Drawing.Size printSize, bool preview, bool renderColor)
		{
			EnsureViewportsExist();

			// Render color selects pen colors, otherwise black and white.
			HiddenLinesViewSettingsEx settings = new HiddenLinesViewSettingsEx(ActiveViewport(), this, renderColor ? hiddenLinesViewType.RenderWithPenColor : hiddenLinesViewType.RenderWithBlackAndWhite, null);

			HiddenLinesView hdlView;

			// A preview renders at the given print size, while real printing takes its size from
			// the page when each page is printed.
			if (preview)
				hdlView = new HiddenLinesViewOnPaperPreview(settings, printSize);
			else
				hdlView = new HiddenLinesViewOnPaper(settings);

			StartWork(hdlView);
		}

		internal static void AdjustPrintRectangle(PrintPageEventArgs args, ref RectangleF rect)
		{
		}

		/// <summary>
		/// Retreives the margin bounds of the page.
		/// </summary>
		/// <param name="args">PrintPageEventArgs object with graphics used for printing.</param>
		/// <param name="isPreview">True when printing in preview.</param>
		/// <param name="offsetX">The physical horizontal offset of the printer.</param>
		/// <param name="offsetY">The physical vertical offset of the printer.</param>
		/// <returns>The margin bounds, moved by the physical offsets of the printer when not in preview.</returns>
		internal static Rectangle GetPrintBounds(PrintPageEventArgs args, bool isPreview, out int offsetX, out int offsetY)
		{
			// A preview has no physical printer, so no offset applies and the margin bounds are
			// returned as they are.
			if (isPreview)
			{
				offsetX = 0;
				offsetY = 0;
				return args.MarginBounds;
			}

			PrintOffsets offsets = new PrintOffsets(args);
			offsetX = offsets.OffsetX;
			offsetY = offsets.OffsetY;
			return offsets.MarginRect;
		}

		/// <summary>
		/// Class used to calculate the physical offsets of the printer.
		/// </summary>
		private sealed class PrintOffsets
		{
			/// <summary>
			/// The margin bounds moved by the physical offsets.
			/// </summary>
			public readonly Rectangle MarginRect;

			/// <summary>
			/// Gets the physical horizontal offset.
			/// </summary>
			public readonly int OffsetX;

			/// <summary>
			/// Gets the physical vertical offset.
			/// </summary>
			public readonly int OffsetY;

			/// <summary>
			/// Initializes a new instance of the <see cref="PrintOffsets"/> class.
			/// </summary>
			/// <param name="args">PrintPageEventArgs object that is used to retreive information about the printer.</param>
			public PrintOffsets(PrintPageEventArgs args)
			{
				// The device context has to be taken from the Graphics and given back before the
				// Graphics is used again, so both device queries are made between GetHdc and
				// ReleaseHdc.
				IntPtr hdc = args.Graphics.GetHdc();

				OffsetX = GetDeviceCaps(hdc, 112);
				OffsetY = GetDeviceCaps(hdc, 113);

				args.Graphics.ReleaseHdc(hdc);

				// GetDeviceCaps reports the offsets in device pixels, while MarginBounds uses
				// hundredths of an inch, so each offset is scaled by 100 / DPI. For example, 60
				// pixels at 600 DPI gives 10.
				OffsetX = (int)(OffsetX * 100d / args.Graphics.DpiX);
				OffsetY = (int)(OffsetY * 100d / args.Graphics.DpiY);

				MarginRect = args.MarginBounds;
				// The margin rectangle is moved back by the printer offsets because a real printer
				// draws from the corner of its printable area, not from the corner of the paper.
				MarginRect.Offset(-OffsetX, -OffsetY);
			}

			[DllImport("gdi32.dll")]
			private static extern int GetDeviceCaps(
			IntPtr hdc, int nIndex);
		}

		/// <summary>
		/// Paper and view data of a print page.
		/// </summary>
		internal sealed class PrintPaperInfo
		{
			/// <summary>
			/// The hidden lines view to print.
			/// </summary>
			public HiddenLinesViewOnPaper PrintView;

			/// <summary>
			/// The paper size to print on.
			/// </summary>
			public System.Drawing.Printing.PaperSize SelectedPaperSize;

			/// <summary>
			/// Whether the page is printed in landscape.
			/// </summary>
			public bool UseLandscape;

			/// <summary>
			/// The area to print.
			/// </summary>
			public RectangleF PrintArea;

			public PrintPaperInfo(HiddenLinesViewOnPaper printView, Workspace workspace)
			{
				PrintView = printView;
				Drawing drawing = workspace as Drawing;
				// The sheet paper size is used only for a Drawing with UseSheetPaper set. In every
				// other case the page settings of the print document are copied.
				if (drawing != null && workspace.PrintSource.UseSheetPaper)
				{
					FindClosestPaperSize(drawing.ActiveSheet);
					return;
				}

				SelectedPaperSize = workspace.PrintSource.DefaultPageSettings.PaperSize;
				UseLandscape = workspace.PrintSource.DefaultPageSettings.Landscape;
			}

			/// <summary>
			/// Picks the printer paper size matching the sheet, or the one with the closest area.
			/// </summary>
			private void FindClosestPaperSize(Sheet sheet)
			{
				// A new PrinterSettings reads the sizes of the default printer, not of the printer
				// set on PrintSource.
				System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
				double sheetWidth = sheet.Width * devDept.Geometry.Utility.GetLinearUnitsConversionFactor(sheet.Units, devDept.Geometry.linearUnitsType.Inches);
				double sheetHeight = sheet.Height * devDept.Geometry.Utility.GetLinearUnitsConversionFactor(sheet.Units, devDept.Geometry.linearUnitsType.Inches);
				double sheetArea = sheetWidth * sheetHeight;
				double bestDifference = double.MaxValue;

				foreach (System.Drawing.Printing.PaperSize paperSize in printerSettings.PaperSizes)
				{
					double paperWidth = paperSize.Width / 100d;
					double paperHeight = paperSize.Height / 100d;

					// Paper sizes are in hundredths of an inch and the sheet is in inches, so both
					// sides are compared with a tolerance of 0.01 inch. A paper size that matches
					// the sheet exactly wins at once in portrait.
					if (Math.Abs(paperWidth - sheetWidth) < 0.01 && Math.Abs(paperHeight - sheetHeight) < 0.01)
					{
						UseLandscape = false;
						SelectedPaperSize = paperSize;
						return;
					}

					// A paper size whose sides match the sheet swapped also wins at once, but in
					// landscape.
					if (Math.Abs(paperWidth - sheetHeight) < 0.01 && Math.Abs(paperHeight - sheetWidth) < 0.01)
					{
						UseLandscape = true;
						SelectedPaperSize = paperSize;
						return;
					}

					// Without an exact match, the paper whose area is closest to the sheet area is
					// kept. Landscape is chosen when the paper and the sheet have opposite
					// orientations. If the printer lists no sizes, SelectedPaperSize stays null.
					double difference = Math.Abs(paperWidth * paperHeight - sheetArea);
					if (difference < bestDifference)
					{
						bestDifference = difference;
						SelectedPaperSize = paperSize;
						UseLandscape = paperWidth < paperHeight ? sheetWidth > sheetHeight : sheetWidth < sheetHeight;
					}
				}
			}
		}

		/// <summary>
		/// IPrintDocument used in Eyeshot.
		/// </summary>
		internal sealed class WorkspacePrintDocument : PrintDocument
		{
			/// <summary>
			/// When true, the printable area of the page is used instead of the margin bounds.
			/// </summary>
			public bool UseCustomMargins;

			/// <summary>
			/// When true, the pages are kept when the print values are reset.
			/// </summary>
			public bool KeepPagesOnReset;

			/// <summary>
			/// Index of the current print page.
			/// </summary>
			public int CurrentPageIndex;

			/// <summary>
			/// When true, the paper size is taken from the active sheet.
			/// </summary>
			public bool UseSheetPaper;

			/// <summary>
			/// Defines if a PrintDialog should be shown.
			/// </summary>
			public bool ShowPrintDialog = true;

			/// <summary>
			/// The list of print pages.
			/// </summary>
			public List<PrintPaperInfo> PageDataList = new List<PrintPaperInfo>();

			/// <summary>
			/// Set back to true when the print values are reset.
			/// </summary>
			public bool IsReady = true;

			/// <summary>
			/// Gets the current the current print page used for rendering.
			/// </summary>
			public PrintPaperInfo GetCurrentPageData()
			{
				return PageDataList[CurrentPageIndex];
			}

			/// <summary>
			/// Happens before generating preview or printing.
			/// </summary>
			protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
			{
				base.OnQueryPageSettings(e);
				PrintPaperInfo page = GetCurrentPageData();
				// Each page can have its own paper and orientation, so they are written both to
				// the event settings and to the defaults. The defaults are read later by
				// OnPrintPage. CurrentPageIndex must be valid here, or the list indexer throws.
				e.PageSettings.PaperSize = DefaultPageSettings.PaperSize = page.SelectedPaperSize;
				e.PageSettings.Landscape = DefaultPageSettings.Landscape = page.UseLandscape;
			}

			/// <summary>
			/// handle printing. It passes the bitmap to print page by page.
			/// </summary>
			/// <param name="e">The <see cref="System.Drawing.Printing.PrintPageEventArgs" /> instance containing the event data.</param>
			protected override void OnPrintPage(PrintPageEventArgs e)
			{
				base.OnPrintPage(e);

				if (CurrentPageIndex < PageDataList.Count)
				{
					PrintPaperInfo currentPage = GetCurrentPageData();
					Rectangle printBounds = GetPrintBounds(e, PrintController.IsPreview, out int offsetX, out int offsetY);

					// the rectangle to draw the print page in
					RectangleF printRect;
					// With custom margins and a known printable area, the whole printable area is
					// used. In landscape its width and height are swapped.
					bool hasPrintableArea = DefaultPageSettings.PrintableArea.Width > 0 && DefaultPageSettings.PrintableArea.Height > 0;
					if (hasPrintableArea && UseCustomMargins)
					{
						RectangleF printableArea = DefaultPageSettings.PrintableArea;
						printableArea.Offset(-offsetX, -offsetY);

						if (DefaultPageSettings.Landscape)
							printRect = new RectangleF(printableArea.X,
								printableArea.Y,
								printableArea.Height,
								printableArea.Width);
						else
							printRect = printableArea;

					}
					else if (hasPrintableArea || (e.MarginBounds.Width > 0 && e.MarginBounds.Height > 0)) // Microsoft.Print To File sometimes gives a 0,y or x,0 size sheet
					{
						printRect = printBounds;

						if (RegionInfo.CurrentRegion.IsMetric)
							AdjustPrintRectangle(e, ref printRect);
					}
					else
					{
						throw new EyeshotException(ResourceStrings.GetString(-583904));
					}

					// A new RectangleF is built so the print view gets its own copy of the
					// rectangle.
					currentPage.PrintView.PrintRect = new RectangleF(printRect.Left, printRect.Top, printRect.Width, printRect.Height);

					// Uses round caps for the printed lines
					HiddenLinesViewSettingsEx hiddenLinesViewSettings = (HiddenLinesViewSettingsEx)currentPage.PrintView.HdlViewSettings;
					hiddenLinesViewSettings.PenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
					hiddenLinesViewSettings.PenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
					hiddenLinesViewSettings.PenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);

					hiddenLinesViewSettings.PenHiddenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
					hiddenLinesViewSettings.PenHiddenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
					hiddenLinesViewSettings.PenHiddenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);


					currentPage.PrintView.Print(e);

					// The index is moved forward only after the page is printed, so HasMorePages
					// is true until the last page in the list has been printed.
					CurrentPageIndex++;
					e.HasMorePages = CurrentPageIndex < PageDataList.Count;
				}
				else
				{
					e.HasMorePages = false;
				}

				// After the last page the state is reset, so the next print job starts at page
				// zero.
				if (!e.HasMorePages)
					ResetPrintState();
			}

			/// <summary>
			/// Resets the print values.
			/// </summary>
			public void ResetPrintState()
			{
				// The page list survives a reset only when KeepPagesOnReset is set. Dispose clears
				// that flag first, so disposing always empties the list.
				if (!KeepPagesOnReset)
					PageDataList.Clear();
				UseSheetPaper = false;
				CurrentPageIndex = 0;
				IsReady = true;
			}

			/// <summary>
			/// Handles the object dispose.
			/// </summary>
			/// <param name="disposing">Is disposing ?</param>
			protected override void Dispose(bool disposing)
			{
				KeepPagesOnReset = false;
				ResetPrintState();
				base.Dispose(disposing);
			}
		}
		#endregion

		private void ApplyCurrentCursor()
		{
			RaiseCameraChanged(ActiveViewportIndex);
		}

		#region Mouse3D

		/// <summary>
		/// Enables or disables the Mouse3D for this control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnMouse3DToggled(object sender, RoutedEventArgs e)
		{
			Mouse3D.Enabled = mouse3DMenuItem.IsChecked = !mouse3DMenuItem.IsChecked;
		}

		/// <summary>
		/// Enables or disables the rotate around mouse pointer
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnAutoCenterToggled(object sender, RoutedEventArgs e)
		{
			Mouse3D.AutoCenterOfRotation = !autoCenterMenuItem.IsChecked;
		}

		/// <summary>
		/// Updates the center of rotation menu items from the 3D mouse settings.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void UpdateCenterVisibilityMenu(object sender, RoutedEventArgs e)
		{
			autoCenterMenuItem.IsChecked = Mouse3D.AutoCenterOfRotation;
			centerOfRotationVisibilityType dvt = Mouse3D.CenterOfRotationVisibilityMode;
			centerVisibilityFirstMenuItem.IsChecked = (dvt == centerOfRotationVisibilityType.Default);
			centerVisibilitySecondMenuItem.IsChecked = (dvt == centerOfRotationVisibilityType.AlwaysVisible);
			centerVisibilityThirdMenuItem.IsChecked = (dvt == centerOfRotationVisibilityType.NeverVisible);
		}

		private void OnCenterVisibilityFirstClicked(object sender, RoutedEventArgs e)
		{
			Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.AlwaysVisible;
			Invalidate();
		}

		private void OnCenterVisibilitySecondClicked(object sender, RoutedEventArgs e)
		{
			Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.NeverVisible;
			Invalidate();
		}

		/// <summary>
		/// Happens when the context menu is opened.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ContextMenuEventArgs"/> instance containing the event data.</param>
		private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			rotateMenuItem.IsChecked = ActiveViewport().Rotate.Enabled;
			mouse3DMenuItem.IsChecked = Mouse3D.Enabled;
			lockHorizonMenuItem.IsChecked = Mouse3D.LockHorizon;
		}
		#endregion // Mouse3D

		#region Miscellaneous

		/// <summary>
		/// Holds the rotation mode, rotation center and action mode of the active viewport so that
		/// they can be restored later.
		/// </summary>
		private struct NavigationState
		{
			readonly public rotationType rotationMode;
			readonly public actionType actionMode;
			readonly public rotationCenterType rotationCenter;

			public NavigationState(Workspace workspace)
			{
				rotationMode = workspace.ActiveViewport().Rotate.RotationMode;
				actionMode = workspace.ActionMode;
				rotationCenter = workspace.ActiveViewport().Rotate.RotationCenter;
			}

			internal void RestoreState(Workspace workspace)
			{
				// Restore assigns the values to the active viewport at the time of the call, which
				// may differ from the viewport they were read from.
				workspace.ActiveViewport().Rotate.RotationMode = rotationMode;
				workspace.ActiveViewport().Rotate.RotationCenter = rotationCenter;
				workspace.ActionMode = actionMode;
			}
		}

		/// <summary>
		/// Switches the cursor while the workspace is moving.
		/// </summary>
		internal sealed class MovingCursorTracker
		{
			internal bool LastValue;
			internal bool IsMoving;

			internal void UpdateMovingCursor(Workspace workspace, bool moving)
			{
				// The default cursor is set once, when movement starts. The action cursor is set
				// back once, when movement stops and an action is active.
				if (!workspace.Moving && moving && !IsMoving)
					workspace.SetCursor(cursorType.Default);
				else if (!moving && workspace.ActionMode != actionType.None && IsMoving)
					workspace.SetCursor(workspace.GetActionCursorType());

				IsMoving = moving;
			}

			internal void DetectStateChange(Workspace workspace, bool value, out bool changed)
			{
				// The XOR is true only when the value differs from the one seen on the previous
				// call. The new value is then stored for the next comparison.
				changed = value ^ LastValue;
				LastValue = value;
			}
		}

		internal delegate void DrawPassCallback(DrawSceneParams data);

		private delegate void EntityActionHandler(Entity entity);

		internal delegate void DrawSceneCallback(DrawSceneParams data);

		internal delegate void DeferredAction();
		#endregion // Miscellaneous

		#region Nested types

		[Serializable]
		internal sealed class CurrentBlockRefData : IDisposable
		{
			public int EntityIndex;
			public ParentBlockReference ParentSceneBlockReference;
			public BlockReference BlockReference;

			public CurrentBlockRefData(int entityIndex, BlockReference blockReference, ParentBlockReference parentSceneBlockReference)
			{
				EntityIndex = entityIndex;
				ParentSceneBlockReference = parentSceneBlockReference;
				BlockReference = blockReference;
			}

			/// <summary>
			/// Disposing disposes the parent block reference, so the instance owns it. The
			/// BlockReference field is not disposed.
			/// </summary>
			public void Dispose()
			{
				((Entity)ParentSceneBlockReference).Dispose();
			}
		}

		/// <summary>
		/// Holds a WPF cursor and its Windows Forms counterpart.
		/// </summary>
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

		/// <summary>
		/// Event raised when errors happen
		/// </summary>
		public class ErrorOccurredEventArgs : EventArgs
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string errorMessage;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string errorStackTrace;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private object graphicsParent;

			/// <summary>
			/// Initializes a new instance of the <see cref="ErrorOccurredEventArgs"/> class.
			/// </summary>
			/// <param name="message">The message.</param>
			/// <param name="stackTrace">The stack trace.</param>
			/// <param name="graphicsDataWithError">The graphics data that caused the error.</param>
			public ErrorOccurredEventArgs(string message, string stackTrace, devDept.Graphics.EntityGraphicsData graphicsDataWithError)
			{
				errorMessage = message;
				errorStackTrace = stackTrace;
				// The parent is stored only when graphics data is given, otherwise
				// ObjectNotCompiled is null.
				if (graphicsDataWithError != null)
					graphicsParent = graphicsDataWithError.Parent;
			}

			/// <summary>
			/// Gets the message.
			/// </summary>
			public string Message => errorMessage;

			/// <summary>
			/// Gets the stack trace.
			/// </summary>
			public string StackTrace => errorStackTrace;

			/// <summary>
			/// Entity which caused the error. It can be a Block, a Layer or an Entity.
			/// </summary>
			public object ObjectNotCompiled => graphicsParent;
		}

		[Serializable]
		internal sealed class OpenBlockData : IDisposable
		{
			public Block Block;
			public Stack<CurrentBlockRefData> CurrentBlockReferencesData;
			public Camera Camera;

			public OpenBlockData(Block block)
			{
				this.Block = block;
				CurrentBlockReferencesData = new Stack<CurrentBlockRefData>();
			}

			public void Dispose()
			{
				// The camera may never have been set, so it is disposed only when present.
				this.Camera?.Dispose();
			}
		}

		/// <summary>
		/// Event data for a change of the view type.
		/// </summary>
		public class ViewChangedEventArgs : HandledEventArgs
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private viewType currentViewType;

			public ViewChangedEventArgs(viewType viewType)
			{
				currentViewType = viewType;
			}

			public viewType ViewType => currentViewType;
		}

		public delegate void BoundingBoxChangedHandler(object sender);

		public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

		/// <summary>
		/// Delegate used in "design time" mode to draw a workspace (usually a programmed workspace).
		/// </summary>
		public delegate void DesignTimeFuncHandler();

		public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

		public delegate void NavigationTimerHandler(object sender, EventArgs e);

		public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

		public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

		public enum assemblySelectionType
		{
			Branch = 0,
			Leaf = 1,
		}
		#endregion // Nested types
	}
}
