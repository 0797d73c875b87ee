using System;

internal sealed partial class BlockEncoder
{
	/// <summary>
	/// Acts only when the char map's type value lies in 21 to 24: it writes the lookup block
	/// between two key-byte markers, fills it from the char map, then stores its size.
	/// </summary>
	public static int EncodeBlock(FontFile fontFile, WriteContext context)
	{
		int status = 0;
		char[] buffer = null;
		// Entry 3 is touched only when the entry count exceeds 3, so index 3 exists.
		if ((int)fontFile.CharMap.dje_zSSJR9MXT_ejd >= 21 && (int)fontFile.CharMap.dje_zSSJR9MXT_ejd < 25 && fontFile.CharMap.dje_zWLRBMA6XE3PMFGA_ejd > 3u)
		{
			fontFile.CharMap.dje_zYF7NGZR6_ejd[3].Code = 3;
			if (fontFile.dje_z2QBA7GWC5WV5KEKZSV2S4ERECYMA_ejd.dje_zQBFBLSKL43JBU9Q_ejd != 0)
			{
				fontFile.CharMap.dje_zYF7NGZR6_ejd[3].Handle = (ulong)context.vwg;
				fontFile.CharMap.dje_zYF7NGZR6_ejd[3].Flags = 53u;
				status |= BlockFlags.iuk(context, fontFile);
			}
		}
		if ((int)fontFile.CharMap.dje_zSSJR9MXT_ejd >= 21 && (int)fontFile.CharMap.dje_zSSJR9MXT_ejd < 25 && fontFile.LookupData.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd != 0)
		{
			FontFile.dje_z6WXAVA26AQSH7NPAVXZNR_ejd lookup = fontFile.LookupData;
			long start = 0L;
			buffer = Array.ConvertAll(CodeTables.GetKeyBytes(CodeTables.KeyIndex.R_7), (byte value) => (char)value);
			PrimitiveReader.rnl(context, buffer);
			start = context.vwg;
			// The stored offset sits 16 before the position after the opening marker; for start
			// 1000 it is 984, and the mask keeps the low 32 bits.
			fontFile.LookupData.dje_z9HQT2FD8_ejd = (uint)(start - 16 & 0xFFFFFFFFu);
			fontFile.dje_z7PFLP49NAUY65WWGYB9HC_ejd.dje_zXFEE6YK794J5RV6RH4NLX_ejd = (ulong)(start - 16);
			if (lookup.dje_zT8BTBXDA_ejd[4].LowValue == 0 && gag(ItemPool, (ushort)fontFile.CharMap.dje_zWLRBMA6XE3PMFGA_ejd, CacheSlot.lep) != 0)
			{
				fontFile.CharMap.dje_zYF7NGZR6_ejd[4].Code = (char)(lookup.dje_zT8BTBXDA_ejd[4].Key = '\u0004');
				fontFile.CharMap.dje_zYF7NGZR6_ejd[4].Handle = lookup.dje_zT8BTBXDA_ejd[4].LowValue = 0u;
				fontFile.CharMap.dje_zYF7NGZR6_ejd[4].Flags = lookup.dje_zT8BTBXDA_ejd[4].anwy = (ulong)0L;
			}
			// A default name is built only when both fields are zero. Up to six characters come
			// from the name table at the type value, trailing nulls are trimmed, and the result is
			// padded with nulls to 11 characters.
			if (lookup.dje_zSCLB59M9_ejd == 0 && lookup.dje_zWLRBMA6XE3PMFGA_ejd == 0)
			{
				buffer = new char[7];
				TextUtilities.CopyChars(CodeTables.NameTable[(int)fontFile.CharMap.dje_zSSJR9MXT_ejd].ToCharArray(), buffer, 6);
				string name = new string(buffer).Trim('\0');
				lookup.dje_zSSJR9MXT_ejd = new char[11];
				Array.Copy(name.ToCharArray(), 0, lookup.dje_zSSJR9MXT_ejd, 0, Math.Min(name.Length, 7));
				for (uint index = 7u; index < 11u; index++)
				{
					lookup.dje_zSSJR9MXT_ejd[index] = '\0';
				}
				lookup.dje_z4HYM7PAQ5QWZ966BPAFZ3_ejd = 10994768627884785697ul;
			}
			lookup.dje_zYZ9WN8WDFZHWX32_ejd = fontFile.CharMap.dje_zYZ9WN8WDFZHWX32_ejd;
			lookup.dje_z6LDZEP36WLU4BLRZR4NFFB3ZETAQ_ejd = fontFile.CharMap.dje_z6LDZEP36WLU4BLRZR4NFFB3ZETAQ_ejd;
			// Packs two byte-sized fields into one ushort: high 0x02 and low 0x05 give 0x0205.
			lookup.dje_zH6CXBR87J6ZKBPA_ejd = (ushort)(fontFile.CharMap.dje_z2SZTFZMDFQQ7XVQYG7D4E_ejd << 8 | fontFile.CharMap.dje_zH6CXBR87J6ZKBPA_ejd);
			lookup.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd = fontFile.CharMap.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd;
			// Clamping to 6 bounds the copy loop below, so its Math.Min with 7 never takes effect.
			if (fontFile.CharMap.dje_zT8BTBXDA_ejd > 6)
			{
				fontFile.CharMap.dje_zT8BTBXDA_ejd = 6u;
			}
			lookup.dje_zWLRBMA6XE3PMFGA_ejd = (ushort)fontFile.CharMap.dje_zT8BTBXDA_ejd;
			for (uint index = 0u; index < Math.Min(fontFile.CharMap.dje_zT8BTBXDA_ejd, 7u); index++)
			{
				lookup.dje_zT8BTBXDA_ejd[index].Key = (char)fontFile.CharMap.dje_zYF7NGZR6_ejd[index].Code;
				lookup.dje_zT8BTBXDA_ejd[index].LowValue = (uint)fontFile.CharMap.dje_zYF7NGZR6_ejd[index].Handle;
				lookup.dje_zT8BTBXDA_ejd[index].anwy = fontFile.CharMap.dje_zYF7NGZR6_ejd[index].Flags;
			}
			// A zero value falls back to 14.
			if (lookup.dje_z66BC7RDJVE7ERKQ_ejd == 0)
			{
				lookup.dje_z66BC7RDJVE7ERKQ_ejd = 14;
			}
			WriteBlocks(fontFile, lookup);
			ProcessState(context, fontFile);
			// The size adds back the 16 subtracted earlier. For start 1000 and position 1200 it is
			// 216.
			fontFile.LookupData.dje_zSCLB59M9_ejd = (uint)(context.vwg - start + 16L & 0xFFFFFFFFu);
			// The size is computed before these calls that take start.
			gam(context, start);
			PrimitiveReader.rnj(context, 0u, start, 49345);
			// The 32-bit value, the low half of the ulong, is written only when the format version
			// falls in the Release14 to Release2000 range.
			if (CodeTables.IsWithinRange(FormatVersion.Release14, FormatVersion.Release2000, context))
			{
				WriteFixedUInt32(context, (uint)lookup.dje_z4HYM7PAQ5QWZ966BPAFZ3_ejd, StringResources.GetString(922893643), 0);
			}
			// The closing marker uses the R_8 key bytes, pairing with R_7 above.
			buffer = Array.ConvertAll(CodeTables.GetKeyBytes(CodeTables.KeyIndex.R_8), (byte value) => (char)value);
			PrimitiveReader.rnl(context, buffer);
		}
		return 0;
	}

	/// <summary>
	/// Returns 1 without serializing when context.vwe is null or context.vwf is zero. Otherwise it
	/// hands a copy of the context, the lookup data and a titled header to ValidateMessage and
	/// returns 0.
	/// </summary>
	private static int ProcessState(WriteContext context, FontFile fontFile)
	{
		WriteContext copy = new WriteContext(context);
		FontFile.dje_z6WXAVA26AQSH7NPAVXZNR_ejd lookup = fontFile.LookupData;
		ObjectRecord header = new ObjectRecord();
		header.Title = StringResources.GetString(922942274);
		int result = 0;
		if (context.vwe == null || context.vwf == 0)
		{
			return 1;
		}
		RecordSerializer2.ValidateMessage(context, copy, fontFile, lookup, header);
		return result;
	}
}
