/*
 * Writes an Eyeshot drawing database as PRC data. It first exports the database through
 * PdfExporter to an intermediate stream, then loads that stream into an OdPrcFile and writes it
 * out. WriteFile sends the output to the base Stream if one is set, otherwise to the base file
 * name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Teigha.TD;
using Teigha.Core;
using Teigha.PRC;


namespace devDept.Eyeshot.Translators
{
	public class WritePRC : WriteDatabase
	{
		public WritePRC(WritePrcParams writeParams, string fileName)
			: base(writeParams, fileName)
		{
			Init(writeParams);
		}

		public WritePRC(WritePrcParams writeParams, Stream stream)
			: base(writeParams, stream)
		{
			Init(writeParams);
		}

		void Init(WritePrcParams writeParams)
		{
			// Geometry saving follows the caller's parameters, while ACI color mode is always off
			// for PRC output.
			this.saveGeometry = writeParams.SaveGeometry;
			this.aciColors = false;
		}

		protected override void WriteFile(OdDbDatabase pDb)
		{
			//Create a transaction
			MemoryTransaction mtr = MemoryManager.GetMemoryManager().StartTransaction();
			OdStreamBuf pHostStream = PdfExporter.ExportPdfStream(pDb, errorLog);

			try
			{
				// A null export result is logged to errorLog and nothing is written.
				if (pHostStream == null)
				{
					errorLog.AppendLine(StringResolver.GetString(-328810690));
					return;
				}

				if (Stream != null)
				{
					using (OdMemoryStream odms = OdMemoryStream.createNew())
					{
						//Writes a PRC file using a database
						WriteAPrcDocument(pHostStream, odms);

						// The PRC bytes are buffered in memory, then copied to the caller's stream
						// in one write.
						int length = (int)odms.length();
						OdUInt8Array odua = new OdUInt8Array(length);
						odms.getBytesByNum(odua, 0, (uint)length);
						base.Stream.Write(odua.ToArray(), 0, length);
					}
				}
				else
				{
					// A file name is accepted only if its extension matches the resolved string,
					// ignoring case; any other extension throws EyeshotException before a file is
					// created.
					if (!string.Equals(System.IO.Path.GetExtension(base.FileName), StringResolver.GetString(-328810975), StringComparison.InvariantCultureIgnoreCase))
						throw new EyeshotException(StringResolver.GetString(-328813514));

					using (OdStreamBuf odStreamBuf = Globals.odrxSystemServices().createFile(base.FileName, FileAccessMode.kFileWrite, FileShareMode.kShareDenyNo, FileCreationDisposition.kCreateAlways))
					{
						//Writes a PRC file using a database
						WriteAPrcDocument(pHostStream, odStreamBuf);
					}
				}
			}
			finally
			{
				// The intermediate stream is disposed whether the write succeeds or throws.
				if (pHostStream != null)
					pHostStream.Dispose();
				pHostStream = null;
			}

			MemoryManager.GetMemoryManager().StopTransaction(mtr);
		}

		private void WriteAPrcDocument(OdStreamBuf hostStream, OdStreamBuf stream)
		{
			OdPrcFile preco = OdPrcFile.createObject();

			/****************************************************/
			/* Read file */
			/****************************************************/
			preco.readFile(hostStream);

			/****************************************************/
			/* Write file */
			/****************************************************/
			preco.writeFile(stream);
		}
	}
}
