/*
 * Holds three static routines that walk the same header sequence of a ParsedRecord2. Serialize
 * fills the header fields from Signer calls on the cursor. WriteHandles and WriteSections pass the
 * same fields to FieldWriter and to ControlObjectWriter. Each routine handles hzj first and runs
 * the size check right after it. It then handles hzm only for R_2004 and hzn only for R_2013. Last
 * come the R_13 entries for 3 and 4, whose order depends on EnableCore. Each returns 64 when the
 * size check fails and 0 otherwise, including the early exit.
 */
using System;

namespace devDept.Eyeshot
{
	internal sealed class EntityWriter
	{
		public EntityWriter()
		{
		}

		/// <summary>
		/// Always false unless EnableRendering is set. Otherwise hzj is multiplied by a table entry
		/// and compared with the size BinaryWriter.tzy reports for the data cursor.
		/// </summary>
		private static bool ExceedsSizeLimit(StreamCursor dataCursor, ParsedRecord2 record)
		{
			if (!ModuleFeatureFlags.EnableRendering)
			{
				return false;
			}
			long requiredSize = record.Header.wfj.hzj * Convert.ToInt32(VersionCheck.tjc[23]);
			return requiredSize > BinaryWriter.tzy(dataCursor, record);
		}

		public static int Serialize(StreamCursor cursor, StreamCursor dataCursor, ParsedRecord2 record, DecodeState state)
		{
			record.Header.wfj.hzj = Signer.ziv(cursor);
			if (ExceedsSizeLimit(dataCursor, record))
			{
				// hzj is zeroed before returning 64, so the record does not keep the value that
				// failed the check.
				record.Header.wfj.hzj = 0;
				return 64;
			}
			if (BinaryWriter.tyx(DwgVersion.R_2004, cursor))
			{
				record.Header.wfj.hzm = Signer.ziw(cursor);
			}
			if (BinaryWriter.tyx(DwgVersion.R_2013, cursor))
			{
				record.Header.wfj.hzn = Signer.ziw(cursor);
			}
			// With EnableCore set, entry 3 is handled before 4 here. Without it, the later block
			// handles 4 before 3 on the data cursor.
			if (ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				BinaryWriter.uab(cursor, 3, state, record, ref record.Header.wfj.hzi);
				BinaryWriter.tzw(4, record, cursor, state);
			}
			// This exit is taken only when neither the diagnostics nor the geometry flag is set
			// and nhn accepts the record. Any later R_13 steps are then skipped.
			if (!ModuleFeatureFlags.EnableDiagnostics && !ModuleFeatureFlags.EnableGeometry && Converter2.nhn(record))
			{
				return 0;
			}
			if (BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				BinaryWriter.tzv(dataCursor, 4, state, record, ref record.Header.wfj.hzi, 0);
			}
			if (!ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				BinaryWriter.tzw(4, record, dataCursor, state);
				BinaryWriter.uab(dataCursor, 3, state, record, ref record.Header.wfj.hzi);
			}
			return 0;
		}

		public static int WriteHandles(StreamCursor cursor, StreamCursor dataCursor, ParsedRecord2 record)
		{
			FieldWriter.qkb(StringLookup.GetString(1159859058), record.Header.wfj.hzj, cursor, 0);
			if (ExceedsSizeLimit(dataCursor, record))
			{
				record.Header.wfj.hzj = 0;
				return 64;
			}
			if (BinaryWriter.tyx(DwgVersion.R_2004, cursor))
			{
				FieldWriter.qkd(StringLookup.GetString(1159859119), record.Header.wfj.hzm, cursor, 0);
			}
			if (BinaryWriter.tyx(DwgVersion.R_2013, cursor))
			{
				FieldWriter.qkd(StringLookup.GetString(1159859147), record.Header.wfj.hzn, cursor, 0);
			}
			if (ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				FieldWriter.qjj(cursor, record, 3);
				FieldWriter.qji(cursor, record, 4);
			}
			if (!ModuleFeatureFlags.EnableDiagnostics && !ModuleFeatureFlags.EnableGeometry && Converter2.nhn(record))
			{
				return 0;
			}
			if (BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				// 330 is passed as the code for this entry, as in WriteSections.
				FieldWriter.qiu(cursor, record.Header.wfj.hzi, StringLookup.GetString(1159858500), 4, 330);
			}
			if (!ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				FieldWriter.qji(cursor, record, 4);
				FieldWriter.qjj(cursor, record, 3);
			}
			return 0;
		}

		public static int WriteSections(StreamCursor cursor, StreamCursor dataCursor, ParsedRecord2 record)
		{
			ControlObjectWriter.okc(cursor, record.Header.wfj.hzj, StringLookup.GetString(1159869755), 0);
			if (ExceedsSizeLimit(dataCursor, record))
			{
				record.Header.wfj.hzj = 0;
				return 64;
			}
			if (BinaryWriter.tyx(DwgVersion.R_2004, cursor))
			{
				ControlObjectWriter.oke(cursor, record.Header.wfj.hzm, StringLookup.GetString(1159766071), 0);
			}
			if (BinaryWriter.tyx(DwgVersion.R_2013, cursor))
			{
				ControlObjectWriter.oke(cursor, record.Header.wfj.hzn, StringLookup.GetString(1159766071), 0);
			}
			if (ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				ControlObjectWriter.olu(record, cursor, 3);
				ControlObjectWriter.ols(record, cursor, 4);
			}
			if (!ModuleFeatureFlags.EnableDiagnostics && !ModuleFeatureFlags.EnableGeometry && Converter2.nhn(record))
			{
				return 0;
			}
			if (BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				ControlObjectWriter.okk(cursor, record.Header.wfj.hzi, StringLookup.GetString(1159858500), 4, 330);
			}
			if (!ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_13, cursor))
			{
				ControlObjectWriter.ols(record, cursor, 4);
				ControlObjectWriter.olu(record, cursor, 3);
			}
			return 0;
		}
	}
}
