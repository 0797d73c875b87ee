internal sealed partial class ChannelTableBuilder
{
	/// <summary>
	/// Maps a name to one field of dwg.Entries.Value.Table or dwg.Entries.Key.Slots and returns it
	/// as object. The name's length picks a case, and within that case it is compared in order
	/// against resource strings. A null name, or one that matches nothing, throws
	/// ArgumentException.
	/// </summary>
	public static object LookupByName(string instance_name, ObjectRecord dwg)
	{
		if (instance_name != null)
		{
			// Any length without a case skips every comparison and goes straight to the exception.
			switch (instance_name.Length)
			{
				case 13:
					if (instance_name == StringResources.GetString(922890933)) return dwg.Entries.Value.Table.dje_z2UG5ZFAJCPBSKN2_ejd;
					if (instance_name == StringResources.GetString(922890894)) return dwg.Entries.Value.Table.dje_zNE5PNMAQJWRPW6YH4H9WQ_ejd;
					if (instance_name == StringResources.GetString(922890720)) return dwg.Entries.Value.Table.Section17;
					if (instance_name == StringResources.GetString(922890874)) return dwg.Entries.Value.Table.dje_zZ7CBVYK2ABH4RFQ_ejd;
					if (instance_name == StringResources.GetString(922890842)) return dwg.Entries.Value.Table.dje_z8B7BWZNQ7RSZED2SZPPLF_ejd;
					if (instance_name == StringResources.GetString(922890752)) return dwg.Entries.Value.Table.dje_zHVUKNUAF62T4U8METDGFC_ejd;
					if (instance_name == StringResources.GetString(922887079)) return dwg.Entries.Value.Table.dje_z4ZFYN39MEQH2DNPS5WJ47B8ZF4TQ_ejd;
					break;
				case 12:
					if (instance_name == StringResources.GetString(922890913)) return dwg.Entries.Value.Table.dje_zDGGJFS4JK9USSH2_ejd;
					if (instance_name == StringResources.GetString(922887252)) return dwg.Entries.Value.Table.dje_zWJM8PZUT33H6X8HJM7MB62HLGLDQ_ejd;
					if (instance_name == StringResources.GetString(922886256)) return dwg.Entries.Value.Table.dje_z3RXZLWCLKN5UH5TQZJE4VAB9A82A_ejd;
					if (instance_name == StringResources.GetString(922890810)) return dwg.Entries.Value.Table.dje_z8ENUUXDUU3G5MQZ_ejd;
					break;
				case 11:
					if (instance_name == StringResources.GetString(922890533)) return dwg.Entries.Value.Table.dje_zP2TW3NFMM3M8HKTX7X6FD_ejd;
					if (instance_name == StringResources.GetString(922890780)) return dwg.Entries.Value.Table.dje_zQEZ4UNZZU8QY9VZ_ejd;
					if (instance_name == StringResources.GetString(922934100)) return dwg.Entries.Value.Table.Section79;
					break;
				case 8:
					if (instance_name == StringResources.GetString(922890665)) return dwg.Entries.Value.Table.dje_zY5DBC7WULBGDSJ7F5S2VV_ejd;
					if (instance_name == StringResources.GetString(923260624)) return dwg.Entries.Value.Table.dje_zRV2RXBQP_ejd;
					break;
				case 10:
					if (instance_name == StringResources.GetString(922890993)) return dwg.Entries.Value.Table.Section54;
					if (instance_name == StringResources.GetString(922890599)) return dwg.Entries.Value.Table.dje_zGNJ4RH3HB4VZTYSLNJ6C4_ejd;
					if (instance_name == StringResources.GetString(922934229)) return dwg.Entries.Value.Table.dje_zJAG7PYV9VNNENWBXPVS2E_ejd;
					break;
				case 5:
					if (instance_name == StringResources.GetString(922890700)) return dwg.Entries.Value.Table.Section18;
					if (instance_name == StringResources.GetString(922891187)) return dwg.Entries.Key.Slots.Epsilon;
					if (instance_name == StringResources.GetString(922890822)) return dwg.Entries.Value.Table.Section08;
					if (instance_name == StringResources.GetString(922893891)) return dwg.Entries.Value.Table.Section04;
					if (instance_name == StringResources.GetString(923140784)) return dwg.Entries.Key.Slots.Gains;
					if (instance_name == StringResources.GetString(922890854)) return dwg.Entries.Value.Table.Section06;
					if (instance_name == StringResources.GetString(922934534)) return dwg.Entries.Value.Table.dje_zD65YP88XYTF7R2Q_ejd;
					if (instance_name == StringResources.GetString(922890732)) return dwg.Entries.Value.Table.dje_z4VLC29YMW4CT5H2_ejd;
					if (instance_name == StringResources.GetString(922891005)) return dwg.Entries.Key.Slots.dje_zRUL26G38L3SYYRZ_ejd;
					break;
				case 6:
					if (instance_name == StringResources.GetString(922891200)) return dwg.Entries.Key.Slots.Delta;
					if (instance_name == StringResources.GetString(923171479)) return dwg.Entries.Key.Slots.Tau;
					if (instance_name == StringResources.GetString(922891175)) return dwg.Entries.Key.Slots.Zeta;
					if (instance_name == StringResources.GetString(922890497)) return dwg.Entries.Value.Table.dje_zS64NGBEM_ejd;
					break;
				case 20:
					if (instance_name == StringResources.GetString(922931197)) return dwg.Entries.Value.Table.dje_zUCEGMES7TFWWWTCUWS9RD46VRXFNRGB7Q3_ejd;
					if (instance_name == StringResources.GetString(922927135)) return dwg.Entries.Value.Table.dje_zFZXH6TM36H8CZJY8B763J9BBRLYA_ejd;
					break;
				case 7:
					if (instance_name == StringResources.GetString(923171466)) return dwg.Entries.Key.Slots.Holds;
					if (instance_name == StringResources.GetString(922890547)) return dwg.Entries.Value.Table.dje_zPLM966C3W5NSMMZ_ejd;
					break;
				case 4:
					if (instance_name == StringResources.GetString(923171562)) return dwg.Entries.Key.Slots.Upsilon;
					if (instance_name == StringResources.GetString(922892495)) return dwg.Entries.Key.Slots.Beta;
					break;
				case 3:
					if (instance_name == StringResources.GetString(922892484)) return dwg.Entries.Key.Slots.Rho;
					if (instance_name == StringResources.GetString(922893932)) return dwg.Entries.Key.Slots.Marks;
					break;
				case 16:
					if (instance_name == StringResources.GetString(922890688)) return dwg.Entries.Value.Table.Section19;
					break;
				case 15:
					if (instance_name == StringResources.GetString(922887059)) return dwg.Entries.Value.Table.Section56;
					break;
				case 19:
					if (instance_name == StringResources.GetString(922932094)) return dwg.Entries.Value.Table.Section53;
					break;
			}
		}
		// Reached for a null name and for any unmatched name. Both the message and the parameter
		// name come from StringResources.
		throw new System.ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922949210));
	}

	/// <summary>
	/// Sets up a write. It logs the source file name, calls rnm on hdl_dwg with 128, then runs klr.
	/// A nonzero code from klr is returned at once and Initialize is skipped. A zero code falls
	/// through to Initialize, whose result (always 0) is returned.
	/// </summary>
	public static int Prepare(WriteContext fh, WriteContext hdl_dwg, WriteContext dat, ObjectRecord dwg, string source_file)
	{
		Log2.LogWriter2.Write(StringResources.GetString(922968560) + source_file + StringResources.GetString(923156690));
		PrimitiveReader.rnm(hdl_dwg, 128);
		int result = klr(dwg, fh, hdl_dwg, dat);
		if (result != 0)
		{
			// hdl_dwg may be the same object as fh. The reference check keeps the shared stream
			// from being released through rod while fh still needs it.
			if (!object.ReferenceEquals(hdl_dwg, fh))
			{
				PrimitiveReader.rod(hdl_dwg);
			}
			return result;
		}
		return Initialize(fh, hdl_dwg, dat, dwg, source_file);
	}

	/// <summary>
	/// Replaces Entries.Key with a new ChannelData, so the Slots values that LookupByName reads
	/// start fresh. It then lets ServiceResolver fill Entries.Value from source_file. No failure is
	/// reported, because the method always returns 0.
	/// </summary>
	public static int Initialize(WriteContext fh, WriteContext hdl_dwg, WriteContext dat, ObjectRecord dwg, string source_file)
	{
		// LookupByName resolves several names against Entries.Key.Slots, so those names see this
		// new object from now on.
		dwg.Entries.Key = new ChannelData();
		ServiceResolver.Resolve(source_file, dwg.Entries.Value);
		return 0;
	}

	/// <summary>
	/// Closes a write. If EndTicks is still 0, it runs EmitAlternate, which goes through
	/// WriteStateLog and records EndTicks. It then carries the source position forward, releases
	/// fh_src unless it aliases fh_dest, and returns ret unchanged.
	/// </summary>
	public static int Finish(WriteContext fh_dest, WriteContext fh_src, WriteContext hdl_dwg, ObjectRecord dwg, FontFile obj, int ret)
	{
		if (dwg.EndTicks == 0)
		{
			EmitAlternate(fh_dest, hdl_dwg, fh_src, dwg, obj);
		}
		// Only a strictly larger vwg is copied, and vwi goes with it so the pair stays matched.
		// For example, src.vwg=40 and dest.vwg=32 gives dest 40 plus src's vwi. With equal values
		// nothing changes.
		if (fh_src.vwg > fh_dest.vwg)
		{
			fh_dest.vwg = fh_src.vwg;
			fh_dest.vwi = fh_src.vwi;
		}
		if (!object.ReferenceEquals(fh_src, fh_dest))
		{
			PrimitiveReader.rod(fh_src);
		}
		return ret;
	}

	/// <summary>
	/// Emit and EmitAlternate both do exactly the same thing, which is a call to WriteStateLog.
	/// </summary>
	public static void Emit(WriteContext fh_dest, WriteContext hdl_dwg, WriteContext src, ObjectRecord dwg, FontFile obj)
	{
		WriteStateLog(fh_dest, hdl_dwg, src, dwg, obj);
	}

	public static void EmitAlternate(WriteContext fh_dest, WriteContext hdl_dwg, WriteContext src, ObjectRecord dwg, FontFile obj)
	{
		WriteStateLog(fh_dest, hdl_dwg, src, dwg, obj);
	}

	/// <summary>
	/// Logs the destination position relative to Timestamp. It then fixes Revision and EndTicks and
	/// writes the table entry, either through a separate handle buffer or straight into fh_dest. It
	/// ends with StoreLimit on fh_dest.
	/// </summary>
	public static void WriteStateLog(WriteContext fh_dest, WriteContext hdl_dwg, WriteContext src, ObjectRecord dwg, FontFile obj)
	{
		Log2.LogWriter5.Write(StringResources.GetString(922968539), fh_dest.vwg - dwg.Timestamp, (int)fh_dest.vwi);
		Log2.LogWriter3.Write(StringResources.GetString(922968509), fh_dest.vwg - dwg.Timestamp, fh_dest.vwi.ToString(), dwg.Timestamp);
		// Positions from rlj are measured against Timestamp*8, the same base TraceCopy uses. For
		// example, rlj=1000 and Timestamp=100 gives Revision 200. Convert.ToUInt32 throws
		// OverflowException if the difference is negative.
		dwg.Revision = System.Convert.ToUInt32(PrimitiveReader.rlj(fh_dest) - dwg.Timestamp * 8) & uint.MaxValue;
		dwg.Separator = System.Convert.ToChar(1);
		// EndTicks is set only on the first call. If that first position was itself 0, a later
		// Finish will run EmitAlternate again.
		if (dwg.EndTicks == 0)
		{
			dwg.EndTicks = PrimitiveReader.rlj(fh_dest);
		}
		// When hdl_dwg holds data, a copy of it is kept. A fresh buffer is filled from fh_dest by
		// rpm and becomes the handle stream for ApplyTableEntry. Reassigning the parameter affects
		// only this method, so the caller's hdl_dwg is not released here.
		if (PrimitiveReader.rlj(hdl_dwg) > 0L)
		{
			WriteContext copy = new WriteContext(hdl_dwg);
			WriteContext buffer = new WriteContext();
			PrimitiveReader.rpm(buffer, 12, fh_dest);
			hdl_dwg = buffer;
			ApplyTableEntry(dwg, fh_dest, hdl_dwg);
			TraceCopy(dwg, fh_dest, hdl_dwg);
			// The buffer is appended to fh_dest before the copied original handles, so that order
			// is fixed in the output. Both temporary streams are released afterwards.
			TraceCopy(dwg, fh_dest, copy);
			PrimitiveReader.rod(copy);
			PrimitiveReader.rod(buffer);
		}
		else
		{
			// An empty handle stream is released unless it is fh_dest itself. fh_dest then takes
			// its place, so ApplyTableEntry writes straight into the main stream.
			if (!object.ReferenceEquals(hdl_dwg, fh_dest))
			{
				PrimitiveReader.rod(hdl_dwg);
			}
			hdl_dwg = fh_dest;
			ApplyTableEntry(dwg, fh_dest, hdl_dwg);
		}
		TextUtilities.StoreLimit(fh_dest);
	}

	/// <summary>
	/// Logs where src starts and the destination offset split as (pos - Timestamp*8)/8 and its
	/// remainder. For example, datPosition=845 and Timestamp=100 gives 45, logged as 5 and 5. It
	/// then appends src to dat through rpl.
	/// </summary>
	public static void TraceCopy(ObjectRecord dwg, WriteContext dat, WriteContext src)
	{
		long datPosition = PrimitiveReader.rlj(dat);
		long srcPosition = PrimitiveReader.rlj(src);
		long bitBase = dwg.Timestamp * 8;
		Log2.LogWriter3.Write(StringResources.GetString(922968454), srcPosition, (datPosition - bitBase) / 8, (datPosition - bitBase) % 8);
		PrimitiveReader.rpl(dat, src);
	}

	/// <summary>
	/// Acts only when that enum field has this one member and dat.vwl, cast to int, is at least 21.
	/// All three writes that follow go to fh, so dat only serves as the gate.
	/// </summary>
	public static void TryApplyMarker(ObjectRecord dwg, WriteContext dat, WriteContext fh)
	{
		if (dwg.dje_zC66NCAB398UJQYUW2DPAD_ejd == dje_zXTYDKS96ZH4RE9ANY96XQMTLDEAK29R64S6M7F7T_ejd.dje_zIJT4PFMGE9HH8LME8XEA3_ejd && (int)dat.vwl >= 21)
		{
			WriteRecord(fh, dwg.Entries.Value.Primary, StringResources.GetString(922928119), 4, 330);
			CheckEntries(dwg, fh, 4);
			EmitFinal(dwg, fh, 3);
		}
	}

	/// <summary>
	/// Writes each Alternates entry with code 330 for Release13 and later. The count comes from the
	/// uint field, not from the array length. A null Alternates writes nothing, and the method
	/// always returns 0.
	/// </summary>
	public static int CheckEntries(ObjectRecord dwg, WriteContext dat, int obj_idx)
	{
		if (dwg.Entries.Value.Alternates != null)
		{
			CheckLimit(StringResources.GetString(922928568), dwg.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd);
			if (CodeTables.IsAtOrAbove(FormatVersion.Release13, dat))
			{
				for (int i = 0; i < (long)dwg.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd; i++)
				{
					WriteRecord(dat, dwg.Entries.Value.Alternates[i], StringResources.GetString(922972132), obj_idx, 330);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns 64 when field_length is above 65280 and 0 otherwise. For example, 65280 gives 0 and
	/// 65281 gives 64.
	/// </summary>
	public static int CheckLimit(string @string, uint field_length)
	{
		if ((ulong)field_length > 65280uL)
		{
			return 64;
		}
		return 0;
	}

	/// <summary>
	/// Brackets the record with StoreLimit calls. Release2004 and later write the code-360 record
	/// only when that field is 0. Release13 up to 2004 always writes it. Older versions write
	/// nothing between the two StoreLimit calls.
	/// </summary>
	public static void EmitFinal(ObjectRecord dwg, WriteContext dat, int obj_idx)
	{
		TextUtilities.StoreLimit(dat);
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, dat))
		{
			if (dwg.Entries.Value.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd == 0)
			{
				WriteRecord(dat, dwg.Entries.Value.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd, StringResources.GetString(922972097), obj_idx, 360);
			}
		}
		else if (CodeTables.IsAtOrAbove(FormatVersion.Release13, dat))
		{
			WriteRecord(dat, dwg.Entries.Value.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd, StringResources.GetString(922972097), obj_idx, 360);
		}
		TextUtilities.StoreLimit(dat);
	}

	/// <summary>
	/// Writes nothing for len of 0 or less. An empty array yields len '\0' characters instead of
	/// reading from str. Otherwise rno receives len as a uint.
	/// </summary>
	public static void WriteChars(WriteContext dat, char[] str, int len, int base_1)
	{
		Log2.LogWriter3.Write(StringResources.GetString(922968403), len, base_1);
		if (len > 0)
		{
			if (str.Length == 0)
			{
				for (int i = 0; i < len; i++)
				{
					PrimitiveReader.rmv(dat, '\0');
				}
			}
			else
			{
				PrimitiveReader.rno(dat, str, (uint)len);
			}
		}
	}

	/// <summary>
	/// Only X and Y are written, in that order, and the log follows the writes.
	/// </summary>
	public static void WriteRange(WriteContext dat, Vector33 rcvr, int base_0)
	{
		PrimitiveReader.rog(dat, rcvr.X);
		PrimitiveReader.rog(dat, rcvr.Y);
		Log2.LogWriter3.Write(StringResources.GetString(922968628), rcvr.X, rcvr.Y, base_0);
	}

	public static void WriteRangeForward(WriteContext dat, Vector33 rcvr, int base_0)
	{
		WriteTripleUnsigned(dat, rcvr, base_0);
	}

	/// <summary>
	/// Writes field_length characters of value 1, then a '\0' terminator, for field_length+1
	/// characters in all. For example, 3 gives 1,1,1,0, and 0 gives just the terminator.
	/// </summary>
	public static void WritePadding(WriteContext dat, uint field_length, string @string, int base_1)
	{
		for (int i = 0; i < (long)(ulong)field_length; i++)
		{
			PrimitiveReader.rmv(dat, System.Convert.ToChar(1));
		}
		PrimitiveReader.rmv(dat, '\0');
		Log2.LogWriter3.Write(StringResources.GetString(922968378), field_length);
	}

	/// <summary>
	/// Runs WriteStateLog on fh only for Release13 and later, then StoreLimit in every case.
	/// WriteStateLog already ends with StoreLimit, so on newer versions it runs twice. ret is
	/// returned unchanged.
	/// </summary>
	public static int ProcessEntry(WriteContext fh, WriteContext hdl_dwg, WriteContext dat, ObjectRecord dwg, FontFile obj, int ret)
	{
		if (CodeTables.IsAtOrAbove(FormatVersion.Release13, fh))
		{
			WriteStateLog(fh, hdl_dwg, dat, dwg, obj);
		}
		TextUtilities.StoreLimit(fh);
		return ret;
	}
}
