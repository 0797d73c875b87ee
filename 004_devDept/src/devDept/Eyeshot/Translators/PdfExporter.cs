using System.Text;
using Teigha.Core;
using Teigha.TD;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Turns a CAD-file database into PDF through the toolkit's PDF export module.
	/// </summary>
	internal static class PdfExporter
	{
		/// <summary>
		/// The PDF in a memory stream rewound to its start, or null (with the reason in errorLog) when
		/// the export fails.
		/// </summary>
		internal static OdStreamBuf ExportPdfStream(OdDbDatabase db, StringBuilder errorLog)
		{
			OdRxModule module = Globals.odrxDynamicLinker().loadApp("TD_PdfExport");
			OdPdfExport exporter = new PdfExportModule(OdRxModule.getCPtr(module).Handle, false).create();

			OdMemoryStream output = OdMemoryStream.createNew();
			PDFExportParams exportParams = new PDFExportParams();
			exportParams.setDatabase(db);
			exportParams.setOutput(output);

			uint error = exporter.exportPdf(exportParams);
			if (error != 0)
			{
				errorLog.AppendLine(exporter.exportPdfErrorCode(error));
				output.Dispose();
				return null;
			}

			output.rewind();
			return output;
		}
	}
}
