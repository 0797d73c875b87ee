using System;
using System.IO;
using devDept.Geometry;
using Teigha.Core;
using Teigha.TD;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Writes a DWG or DXF file (told by the file extension) through the CAD-file database.
	/// </summary>
	public class WriteAutodesk : WriteDatabase
	{
		/// <summary>
		/// File format release to save.
		/// </summary>
		public enum versionType
		{
			R12,
			R14,
			R2000,
			R2004,
			R2007,
			R2010,
			R2013,
			R2018
		}

		/// <summary>
		/// How a block is written.
		/// </summary>
		public enum blockExportType
		{
			/// <summary>As a block definition inside the file.</summary>
			Internal,
			/// <summary>As a reference to an external file that is kept when it exists.</summary>
			ExternalReference,
			/// <summary>As a reference to an external file that is written again.</summary>
			ExternalReferenceOverwrite,
			/// <summary>Not written; its entities go in place of its references.</summary>
			NoExport,
			/// <summary>As a plain block.</summary>
			Block
		}

		private readonly versionType version;

		private readonly string description;

		public WriteAutodesk(WriteDatabaseParams writeParams, string fileName, versionType version = versionType.R2018) : base(writeParams, fileName)
		{
			this.version = version;
		}

		public WriteAutodesk(WriteDatabaseParams writeParams, Stream stream, versionType version = versionType.R2018) : base(writeParams, stream)
		{
			this.version = version;
		}

		/// <summary>
		/// Writer of one external block file.
		/// </summary>
		internal WriteAutodesk(string fileName, versionType version, string description, double unitsFactor, bool exportHiddenLines, bool selectedOnly, lineWeightUnitsType lineWeightUnits, bool purge)
			: base(new WriteDatabaseParams(selectedOnly: selectedOnly) { LineWeightUnits = lineWeightUnits, Purge = purge }, fileName)
		{
			this.version = version;
			this.description = description;
		}

		public versionType Version
		{
			get { return version; }
		}

		protected override void WriteFile(OdDbDatabase db)
		{
			if (!string.IsNullOrEmpty(description))
				db.setComments(description);

			if (((WriteDatabaseParams)WriteParams).Purge)
				db.purge();

			SaveType saveType = FileName != null && string.Equals(System.IO.Path.GetExtension(FileName), ".dxf", StringComparison.OrdinalIgnoreCase) ? SaveType.kDxf : SaveType.kDwg;

			if (Stream != null)
			{
				using (OdMemoryStream odms = OdMemoryStream.createNew())
				{
					db.writeFile(odms, saveType, ToDwgVersion(version));
					int length = (int)odms.length();
					OdUInt8Array bytes = new OdUInt8Array(length);
					odms.getBytesByNum(bytes, 0, (uint)length);
					Stream.Write(bytes.ToArray(), 0, length);
				}
			}
			else
			{
				using (OdStreamBuf file = Globals.odrxSystemServices().createFile(FileName, FileAccessMode.kFileWrite, FileShareMode.kShareDenyNo, FileCreationDisposition.kCreateAlways))
				{
					db.writeFile(file, saveType, ToDwgVersion(version));
				}
			}
		}

		private static DwgVersion ToDwgVersion(versionType version)
		{
			return (DwgVersion)(int)version;
		}
	}
}
