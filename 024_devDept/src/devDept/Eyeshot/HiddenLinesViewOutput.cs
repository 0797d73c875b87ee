using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A hidden-lines view that, once computed, is put on the clipboard as an enhanced metafile.
	/// </summary>
	public class HiddenLinesViewOnClipboard : HiddenLinesView
	{
		/// <summary>
		/// Initializes a new instance of HiddenLinesViewOnClipboard.
		/// </summary>
		public HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings) : this(viewSettings, 1.0)
		{
		}

		/// <summary>
		/// Initializes a new instance of HiddenLinesViewOnClipboard.
		/// </summary>
		/// <param name="viewSettings">HiddenLinesViewSettings object</param>
		/// <param name="scale">A value that multiplies the size of the viewport</param>
		public HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings, double scale) : this(viewSettings, null, scale)
		{
		}

		/// <summary>
		/// Initializes a new instance that writes to <paramref name="filename"/>, or to the clipboard when it is null.
		/// </summary>
		protected HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings, string filename, double scale) : base(viewSettings)
		{
			Scale = (float)scale;
			FileName = filename;
		}

		/// <summary>
		/// The .emf file written; null for the clipboard.
		/// </summary>
		public string FileName;

		/// <summary>
		/// A value that multiplies the size of the viewport.
		/// </summary>
		public float Scale;

		/// <summary>
		/// Writes the drawing to the file, or puts it on the clipboard.
		/// </summary>
		public override void WorkCompleted(object sender)
		{
			SaveFile(FileName);
		}

		/// <summary>
		/// Draws the computed lines on a metafile of the viewport size times <see cref="Scale"/>.
		/// With <see cref="hiddenLinesViewType.Shading"/> the lines are fitted to it, otherwise they
		/// keep the size the viewport shows them at. The metafile is written to
		/// <paramref name="filename"/> (".emf" is added unless the name ends with it) or, when that
		/// is null, put on the clipboard.
		/// </summary>
		protected internal void SaveFile(string filename)
		{
			HiddenLinesViewSettings settings = HdlViewSettings;
			HiddenLinesViewSettingsEx settingsEx = settings as HiddenLinesViewSettingsEx;
			Size viewportSize = settingsEx != null ? settingsEx.ViewportSize : settings.Viewport.Size;
			float width = Math.Max(1, viewportSize.Width * Scale);
			float height = Math.Max(1, viewportSize.Height * Scale);

			// Settings made without a view mode (the Environment's) fit the lines like the shaded mode.
			float scale = 0;
			if (settingsEx != null && settingsEx.hdlViewMode != hiddenLinesViewType.Shading)
			{
				double pixel = settings.Viewport.GetWorldSizeOfPixel();
				if (pixel > 0)
					scale = (float)(Scale / pixel);
			}

			if (scale == 0 && GetLinesBounds(out double minX, out double minY, out double maxX, out double maxY))
				scale = (float)Math.Min(width / Math.Max(maxX - minX, 1e-12), height / Math.Max(maxY - minY, 1e-12));

			string path = null;
			if (!string.IsNullOrEmpty(filename))
				path = string.Equals(Path.GetExtension(filename), ".emf", StringComparison.OrdinalIgnoreCase) ? filename : filename + ".emf";

			Metafile metafile;
			using (System.Drawing.Graphics reference = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr hdc = reference.GetHdc();
				try
				{
					RectangleF frame = new RectangleF(0, 0, width, height);
					metafile = path != null
						? new Metafile(path, hdc, frame, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual)
						: new Metafile(hdc, frame, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
				}
				finally
				{
					reference.ReleaseHdc(hdc);
				}
			}

			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(metafile))
			{
				graphics.SmoothingMode = SmoothingMode.HighQuality;
				DrawLines(graphics, settings, new RectangleF(0, 0, width, height), scale);
			}

			if (path != null)
				metafile.Dispose();
			else
				Clipboard.SetData(DataFormats.EnhancedMetafile, metafile);
		}
	}

	/// <summary>
	/// A hidden-lines view that, once computed, is printed: it is queued as a page of the
	/// workspace's print document, which is then printed.
	/// </summary>
	public class HiddenLinesViewOnPaper : HiddenLinesView
	{
		/// <summary>
		/// Initializes a new instance of HiddenLinesViewOnPaper.
		/// </summary>
		public HiddenLinesViewOnPaper(HiddenLinesViewSettingsEx viewSettings) : base(viewSettings)
		{
		}

		/// <summary>
		/// The area of the page the view is fitted in, in page units; set before each <see cref="Print"/>.
		/// </summary>
		public RectangleF PrintRect;

		/// <summary>
		/// Draws the computed lines fitted in <see cref="PrintRect"/> on the page.
		/// </summary>
		public void Print(PrintPageEventArgs e)
		{
			if (!GetLinesBounds(out double minX, out double minY, out double maxX, out double maxY))
				return;

			float scale = (float)Math.Min(PrintRect.Width / Math.Max(maxX - minX, 1e-12), PrintRect.Height / Math.Max(maxY - minY, 1e-12));

			SmoothingMode smoothing = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			DrawLines(e.Graphics, HdlViewSettings, PrintRect, scale);
			e.Graphics.SmoothingMode = smoothing;
		}

		/// <summary>
		/// Queues the view as a page of the workspace's print document and prints it, after the
		/// printer dialog when the workspace asks for it.
		/// </summary>
		public override void WorkCompleted(object sender)
		{
			Workspace workspace = HdlViewSettings.Workspace;
			QueuePage(workspace);

			if (workspace.CpcState.ShowPrinterDialog)
			{
				using (PrintDialog dialog = new PrintDialog { Document = workspace.CpcState, UseEXDialog = true })
				{
					if (dialog.ShowDialog() != DialogResult.OK)
					{
						workspace.CpcState.ResetPrintState();
						return;
					}
				}
			}

			workspace.CpcState.Print();
		}

		/// <summary>
		/// Adds the view as a page of the workspace's print document; a page without a paper of its
		/// own (any workspace but a drawing) takes the document's.
		/// </summary>
		internal void QueuePage(Workspace workspace)
		{
			Workspace.PrintPageInfo page = new Workspace.PrintPageInfo(this, workspace);
			if (page.Paper == null)
			{
				page.Paper = workspace.CpcState.DefaultPageSettings.PaperSize;
				page.Landscape = workspace.CpcState.DefaultPageSettings.Landscape;
			}

			workspace.CpcState.Pages.Add(page);
		}
	}

	/// <summary>
	/// A hidden-lines view that, once computed, is shown in a print preview dialog.
	/// </summary>
	public class HiddenLinesViewOnPaperPreview : HiddenLinesViewOnPaper
	{
		/// <summary>
		/// The client size of the preview dialog.
		/// </summary>
		public Size PrintPreviewDlgClientSize;

		/// <summary>
		/// Initializes a new instance whose preview dialog has the client size <paramref name="printPreviewDlgClientSize"/>.
		/// </summary>
		public HiddenLinesViewOnPaperPreview(HiddenLinesViewSettingsEx viewSettings, Size printPreviewDlgClientSize) : base(viewSettings)
		{
			PrintPreviewDlgClientSize = printPreviewDlgClientSize;
		}

		/// <summary>
		/// Queues the view as a page of the workspace's print document and shows the document in a
		/// print preview dialog.
		/// </summary>
		public override void WorkCompleted(object sender)
		{
			Workspace workspace = HdlViewSettings.Workspace;
			QueuePage(workspace);

			using (PrintPreviewDialog dialog = new PrintPreviewDialog { ClientSize = PrintPreviewDlgClientSize, Document = workspace.CpcState })
			{
				try
				{
					dialog.ShowDialog();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}
	}
}
