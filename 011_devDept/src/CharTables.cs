internal sealed partial class CharTables
{
	/// <summary>
	/// Indexed by the integer value of CodePage. Slot 0 of each table holds its entry count, which
	/// LookupTable uses as the bound. Passing a code page whose entry is null makes LookupTable
	/// throw NullReferenceException.
	/// </summary>
	public static ushort[][] CodePageTables = new ushort[][]
	{
		null,
		null,
		null,
		ho.etd,
		byk.zks,
		jc.few,
		aud.rjt,
		bob.wgr,
		apa.ppm,
		jp.fhd,
		re.hrx,
		aem.lkt,
		acs.kvo,
		bzo.zut,
		abo.kis,
		ra.hrp,
		ble.vqp,
		acj.ktp,
		td.igs,
		pb.gzf,
		auc.rjn,
		le.fts,
		CodeLengthTables.CodeTable,
		ahm.mla,
		Api.psl,
		EmptyMarker4.yzc,
		Placeholder4.xrq,
		op.gum,
		anw.phz,
		lo.gdz,
		yw.jrp,
		bod.wgz,
		bwk.yxq,
		anh.pey,
		iv.fdr,
		kp.fov,
		bcu.trb,
		bcy.trz,
		Placeholder2.psf,
		EmptyMarker5.fdl,
		EmptyMarker2.lrs,
		EmptyMarker3.umi,
		Placeholder.kqc,
		null,
		qy.hrf,
		null
	};

	public static bool IsSpecialRange(CharTables.CodePage codePage)
	{
		return (codePage >= CharTables.CodePage.DoubleByteFirst && codePage <= CharTables.CodePage.DoubleByteLast) || (codePage >= CharTables.CodePage.ExtendedFirst && codePage <= CharTables.CodePage.ExtendedLast) || codePage == CharTables.CodePage.DoubleByteExtra;
	}

	public static ushort MapChar(CharTables.CodePage codePage, ushort value)
	{
		// Values below 128 pass through unchanged, as do all values for Unicode and UTF-8. Other
		// values go to the reverse search, which returns 0 when the value is not found.
		if (value < 128 || codePage == CharTables.CodePage.Unicode || codePage == CharTables.CodePage.Utf8)
		{
			return value;
		}
		return CharTables.LookupTable(codePage, value, 1, 1);
	}

	public static ushort LookupTable(CharTables.CodePage codePage, ushort value, int reverse, int flags)
	{
		ushort[] table = CharTables.CodePageTables[(int)codePage];
		ushort count = table[0];
		if (reverse == 0)
		{
			// Forward lookup is bounded by the stored count. For example, with a count of 256,
			// value 200 returns table[200] and value 300 returns 0.
			if (value < count)
			{
				return table[(int)value];
			}
			return 0;
		}
		else
		{
			// The search starts at 128 because lower codes are identity mappings. The first match
			// wins.
			for (int i = 128; i < (int)count; i++)
			{
				if (value == table[i])
				{
					return (ushort)i;
				}
			}
			return 0;
		}
	}

	public static bool IsMapped(CharTables.CodePage codePage, ushort value)
	{
		return false;
	}

	public static byte ToByte(CharTables.CodePage codePage, ushort value)
	{
		// ASCII maps values of 128 and above to 0. Latin-1 and Unicode pass values up to 255
		// through and map 256 and above to 0. Other code pages use the reverse search, truncated
		// to a byte.
		if (value < 128)
		{
			if (codePage == CharTables.CodePage.Ascii || codePage == CharTables.CodePage.Unicode || codePage == CharTables.CodePage.Utf8)
			{
				return (byte)value;
			}
		}
		else if (codePage == CharTables.CodePage.Ascii)
		{
			return 0;
		}
		if (codePage == CharTables.CodePage.Latin1 || codePage == CharTables.CodePage.Unicode)
		{
			byte result;
			if (value >= 256)
			{
				result = 0;
			}
			else
			{
				result = (byte)value;
			}
			return result;
		}
		return (byte)CharTables.LookupTable(codePage, value, 1, 0);
	}
}
