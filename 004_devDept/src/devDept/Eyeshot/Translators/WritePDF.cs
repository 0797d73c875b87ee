using System.IO;
using Teigha.Core;
using Teigha.TD;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Writes a PDF file of the model through the CAD-file database.
	/// </summary>
	public class WritePDF : WriteDatabase
	{
		/// <summary>
		/// How the geometry is drawn in the PDF.
		/// </summary>
		public enum renderMode
		{
			Wireframe,
			HiddenLines,
			Shaded,
			Rendered
		}

		public WritePDF(WritePdfParams writeParams, string fileName) : base(writeParams, fileName)
		{
		}

		public WritePDF(WritePdfParams writeParams, Stream stream) : base(writeParams, stream)
		{
		}

		protected override void WriteFile(OdDbDatabase db)
		{
			OdStreamBuf pdf = PdfExporter.ExportPdfStream(db, errorLog);
			if (pdf == null)
				return;

			using (pdf)
			{
				int length = (int)pdf.length();
				OdUInt8Array bytes = new OdUInt8Array(length);
				pdf.getBytesByNum(bytes, 0, (uint)length);

				if (Stream != null)
				{
					Stream.Write(bytes.ToArray(), 0, length);
				}
				else
				{
					using (FileStream file = File.Create(FileName))
						file.Write(bytes.ToArray(), 0, length);
				}
			}
		}
	}
}
