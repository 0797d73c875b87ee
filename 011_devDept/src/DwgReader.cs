/*
 * Parses a drawing file held in a WriteContext buffer into a FontFile. ReadHeader resets the
 * file's fields and matches the six-character signature at the start of the buffer against
 * CodeTables.NameTable. It then sends the file to either the locator-table reader
 * (ReadSectionTable) or the compressed-section reader (ReadCompressedSections), depending on the
 * version. All readers share the buffer (vwe), its usable length (vwf), the byte cursor (vwg) and
 * the bit offset (vwi), so each step repositions vwg before it reads. Failures are combined with
 * bitwise OR into one code, so the caller sees every problem rather than only the first.
 */
using System;

internal sealed partial class DwgReader
{
	/// <summary>
	/// Set only when file.Height equals 1, so the stored value is then 1 &amp; 0xF = 1.
	/// </summary>
	public static int LastMinorCode = 0;

	public static int DefaultBufferSize = 16384;

	private static uint RunningCrcLow = 0u;

	private static uint RunningCrcHigh = 0u;

	private static bool HasPendingBlock = false;

	/// <summary>
	/// First value handed to xw.jgx for file.Header; ReadHeader retries with 1024 only if Header is
	/// still null afterwards.
	/// </summary>
	private static uint InitialCrcSeed = 1663131u;

	public static int ReadHeader(WriteContext context, FontFile file)
	{
		char[] versionChars = new char[6];
		// Stays 2048 when no version branch below applies, so an unhandled version returns the
		// same code as a bad signature.
		int result = 2048;
		file.Reserved = 0u;
		file.Flags = 0u;
		file.Checksum = 0u;
		file.Version = 0;
		file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zSCLB59M9_ejd = 0L;
		file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zQG9WSMTT_ejd = null;
		file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd = 0u;
		file.CharMap.dje_zVTU8WFGTYYDTSMXXTBX6C_ejd.dje_z3EAX9L9PCVUPY32_ejd = 0u;
		file.TableHeaders = null;
		file.Subtables = null;
		file.Records = null;
		// If both attempts leave Header null, the method prints a message and returns 8192 before
		// touching the buffer.
		xw.jgx(ref file.Header, InitialCrcSeed);
		if (file.Header == null)
		{
			xw.jgx(ref file.Header, 1024u);
			if (file.Header == null)
			{
				Console.WriteLine(StringResources.GetString(922942494));
				return 8192;
			}
		}
		file.Width = 1;
		if (file.Height == 1)
		{
			LastMinorCode = file.Height & 0xF;
			context.vwj = (char)file.Height;
		}
		context.vwg = 0L;
		context.vwi = '\0';
		// A buffer shorter than 58 bytes, by vwf, is rejected before any signature byte is read.
		if (context.vwe == null || context.vwf < 58)
		{
			return 2048;
		}
		// Each of the first six bytes is widened one-to-one into a char, so the signature compare
		// is byte-exact with no text decoding.
		CopyToChars(context.vwe, versionChars, 6);
		file.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd = FormatVersion.R_INVALID;
		// The index of the matching NameTable entry becomes the FormatVersion, so the table order
		// must follow the enum values; only the first 30 entries are searched.
		for (int i = 0; i < 30; i++)
		{
			if (new string(versionChars) == CodeTables.NameTable[i])
			{
				file.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd = (FormatVersion)i;
				break;
			}
		}
		// With no match the field stays R_INVALID, which this test treats as negative. The two
		// messages are chosen by comparing two characters from index 2 with a resource string, and
		// both paths return 2048.
		if ((int)file.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd < 0)
		{
			if (string.Compare(new string(versionChars), 2, StringResources.GetString(922942474), 2, 2) == 0)
			{
				Console.WriteLine(StringResources.GetString(922942465), new string(versionChars));
			}
			else
			{
				Console.WriteLine(StringResources.GetString(922942436), new string(versionChars));
			}
			return 2048;
		}
		context.vwm = file.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd;
		// The secondary version field is filled only while it still holds its default, so a value
		// set earlier is kept; context.vwl receives the same value.
		if (file.CharMap.dje_zSSJR9MXT_ejd == default(FormatVersion))
		{
			context.vwl = (file.CharMap.dje_zSSJR9MXT_ejd = context.vwm);
		}
		// Both readers shown below reset vwg to 6 themselves, so this position matters only to
		// code that runs before them.
		context.vwg = 11L;
		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
		{
			Console.WriteLine(StringResources.GetString(922942385));
		}
		// These global switches stay on only while the version-specific reader runs; the matching
		// reset follows the dispatch.
		FeatureFlags.ufx = true;
		FlagSwitches.EnableSecondFlags = true;
		FlagSwitches.ApplyFlags();
		// Tests run in order, so a version satisfying an earlier test never reaches a later
		// branch.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
		{
			result = ReadSectionTable(ref context, file);
		}
		else if (ServiceResolver.IsAbove(FormatVersion.Release2004, context))
		{
			result = ReadCompressedSections(ref context, file);
		}
		else if (ServiceResolver.IsAbove(FormatVersion.Release2007, context))
		{
			result = olz(ref context, file);
		}
		else if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
		{
			Dispatcher3.yer(file);
			result = ReadCompressedSections(ref context, file);
		}
		FeatureFlags.ufx = false;
		FlagSwitches.EnableSecondFlags = false;
		FlagSwitches.ClearFlags();
		return result;
	}

	/// <summary>
	/// Returns a bit mask: 1 for a CRC mismatch, 256 for a section out of range, 64 for an
	/// oversized map block, 2048 for a bad locator table and 8192 for an allocation failure, plus
	/// any bits returned by the sub-readers.
	/// </summary>
	public static int ReadSectionTable(ref WriteContext context, FontFile file)
	{
		uint current = 0u;
		int errors = 0;
		string[] sectionNames = new string[6] { StringResources.GetString(922942330), StringResources.GetString(922942312), StringResources.GetString(922942293), StringResources.GetString(922942274), StringResources.GetString(922942258), StringResources.GetString(922942238) };
		context.vwg = 6L;
		SaveFileWriter.ReadModelRecord(context, file);
		file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd = PrimitiveReader.rlo(context);
		// A count of zero is taken as six; counts below 3 or above 10 abort with 2048.
		if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd == 0)
		{
			file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd = 6u;
		}
		if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd < 3)
		{
			Console.WriteLine(StringResources.GetString(922942217), file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd);
			return 2048;
		}
		if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd > 10)
		{
			Console.WriteLine(StringResources.GetString(922942186), file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd);
			return 2048;
		}
		file.CharMap.dje_zYF7NGZR6_ejd = new TextBlockData[file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd];
		for (current = 0; current < file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd; current++)
		{
			file.CharMap.dje_zYF7NGZR6_ejd[current].Code = PrimitiveReader.rll(context);
			file.CharMap.dje_zYF7NGZR6_ejd[current].Handle = PrimitiveReader.rlo(context);
			file.CharMap.dje_zYF7NGZR6_ejd[current].Flags = PrimitiveReader.rlo(context);
			if (current < 6)
			{
				file.CharMap.dje_zYF7NGZR6_ejd[current].Text = sectionNames[current].ToCharArray();
			}
			// Handle is used as a start position and Handle plus Flags as the end. For example,
			// Handle 1000 with Flags 500 needs vwf of at least 1500, or the read stops with 2048.
			if (file.CharMap.dje_zYF7NGZR6_ejd[current].Handle + file.CharMap.dje_zYF7NGZR6_ejd[current].Flags > (ulong)context.vwf)
			{
				return 2048;
			}
		}
		// CRC seeded with 49345 over the bytes from the start of the buffer up to the cursor. A
		// mismatch with the stored value only sets bit 1, and reading continues.
		uint headerCrc = PrimitiveReader.rlu(49345u, 0u, context.vwe, context.vwg);
		if (PrimitiveReader.rlr(context) != headerCrc)
		{
			errors |= 1;
		}
		PrimitiveReader.rmk(context, CodeTables.GetKeyBytes(CodeTables.KeyIndex.HeaderEnd));
		// Entry 5 is read only with exactly six locators and Release2000 or later. vwf is narrowed
		// to the entry's end so ReadStateByRef cannot read past it, then restored.
		if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd == 6 && file.CharMap.dje_zSSJR9MXT_ejd >= FormatVersion.Release2000)
		{
			file.dje_zZUTEP8YK9D2BHCBTTFKCZ_ejd = new FontFile.MetricsHeader();
			long metricsEnd = (long)file.CharMap.dje_zYF7NGZR6_ejd[5].Handle + (long)file.CharMap.dje_zYF7NGZR6_ejd[5].Flags;
			context.vwg = (int)file.CharMap.dje_zYF7NGZR6_ejd[5].Handle;
			if (context.vwf < metricsEnd)
			{
				errors |= 256;
			}
			else
			{
				long savedLength = context.vwf;
				context.vwf = metricsEnd;
				RecordSerializer.ReadStateByRef(context, file);
				context.vwf = savedLength;
			}
		}
		// The preview length is the cursor after PreviewEnd, less 16, less the cursor after
		// PreviewBegin. For example, cursors 200 and 1216 copy 1000 bytes, and vwg then moves past
		// them.
		if (PrimitiveReader.rmk(context, CodeTables.GetKeyBytes(CodeTables.KeyIndex.PreviewBegin)) != 0)
		{
			context.vwi = '\0';
			long previewStart = context.vwg;
			file.CharMap.dje_zKP4WZT5TR7VHBP47Q6DDJ6EUE6BQ_ejd = (uint)context.vwg - 16u;
			if (PrimitiveReader.rmk(context, CodeTables.GetKeyBytes(CodeTables.KeyIndex.PreviewEnd)) != 0)
			{
				uint previewResult = 0u;
				file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zSCLB59M9_ejd = context.vwg - 16 - previewStart;
				file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zQG9WSMTT_ejd = new byte[file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zSCLB59M9_ejd];
				file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_z9CRTC5NF_ejd = 0L;
				if (file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zQG9WSMTT_ejd == null)
				{
					Console.WriteLine(StringResources.GetString(922942494));
					return 8192;
				}
				Array.Copy(context.vwe, previewStart, file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zQG9WSMTT_ejd, 0L, file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zSCLB59M9_ejd);
				context.vwg += (int)file.dje_zDRFJULRM22CUZANCQ46MZ_ejd.dje_zSCLB59M9_ejd;
				ObjectFactory.naj(file, ref previewResult);
			}
		}
		// Entry 0 must start at or after byte 58 and end within vwf, or the range error bit 256 is
		// set and this block is skipped.
		if ((ulong)file.CharMap.dje_zYF7NGZR6_ejd[0].Handle < 58uL || (ulong)file.CharMap.dje_zYF7NGZR6_ejd[0].Handle + file.CharMap.dje_zYF7NGZR6_ejd[0].Flags > (ulong)context.vwf)
		{
			Console.WriteLine(StringResources.GetString(922942157));
			errors |= 256;
		}
		else
		{
			WriteContext target = context;
			// Data begins 16 bytes past the entry's Handle, and the first value there is the data
			// size kept in VerticalData.UInt01.
			ulong dataStart = file.CharMap.dje_zYF7NGZR6_ejd[0].Handle + 16;
			long dataOffset = (target.vwg = (long)dataStart);
			long crcStart = dataOffset;
			file.VerticalData = new RecordSet2();
			file.VerticalData.UInt01 = PrimitiveReader.rlo(context);
			context.vwi = '\0';
			errors |= oma(context, context, context, file);
			// rmi takes a bit position, hence the multiply by 8. The position is 4 bytes past the
			// end of UInt01 data bytes, where the stored CRC is read.
			PrimitiveReader.rmi(context, (dataOffset + file.VerticalData.UInt01 + 4) * 8);
			ushort storedCrc = PrimitiveReader.rlr(context);
			current = 0u;
			// The CRC is recomputed only for an entry length strictly between 34 and 4095 that
			// fits the buffer; otherwise current stays 0, so any nonzero stored CRC sets bit 1. It
			// covers Flags minus 34 bytes, so Flags 100 checks 66 bytes.
			if (file.CharMap.dje_zYF7NGZR6_ejd[0].Flags > 34u && file.CharMap.dje_zYF7NGZR6_ejd[0].Flags < 4095u && crcStart < context.vwg && crcStart + file.CharMap.dje_zYF7NGZR6_ejd[0].Flags < context.vwf)
			{
				uint crcLength = file.CharMap.dje_zYF7NGZR6_ejd[0].Flags - 34u;
				current = PrimitiveReader.rlu(49345u, (uint)crcStart, context.vwe, crcLength);
			}
			if (storedCrc != current)
			{
				errors |= 1;
			}
		}
		context.vwg = (int)file.CharMap.dje_zYF7NGZR6_ejd[1].Handle + 16;
		context.vwi = '\0';
		long tableSize = PrimitiveReader.rlo(context);
		long tableEnd = (long)context.vwg + tableSize;
		file.Ascent = 0;
		file.Version = 0;
		// file.Version doubles as the header counter here. The array grows by one per entry, and
		// the loop stops after 501 headers.
		while (context.vwg < tableEnd - 1)
		{
			TableHeader2 tableHeader;
			int headerIndex = file.Version;
			if (headerIndex == 0)
			{
				file.TableHeaders = new TableHeader2[file.Version + 1];
				file.TableHeaders[headerIndex] = new TableHeader2();
			}
			else
			{
				Array.Resize(ref file.TableHeaders, file.TableHeaders.Length + 1);
				file.TableHeaders[headerIndex] = new TableHeader2();
			}
			if (file.TableHeaders == null)
			{
				Console.WriteLine(StringResources.GetString(922942494));
				return 8192;
			}
			tableHeader = file.TableHeaders[headerIndex];
			tableHeader.Tag = PrimitiveReader.rma(context);
			tableHeader.dje_zP2XCELF4TLPBENCT8VGG2_ejd = PrimitiveReader.rma(context);
			tableHeader.Title = PrimitiveReader.rlz(context);
			tableHeader.Vendor = PrimitiveReader.rlz(context);
			tableHeader.Author = PrimitiveReader.rlz(context);
			tableHeader.Marker = PrimitiveReader.rmc(context);
			tableHeader.Format = PrimitiveReader.rma(context);
			// Ascent takes the Tag of a header whose Author matches the resource string; if
			// several match, the last one wins.
			if (tableHeader.Author != string.Empty && string.Equals(tableHeader.Author, StringResources.GetString(922890497)))
			{
				file.Ascent = tableHeader.Tag;
			}
			file.Version++;
			if (file.Version > 500)
			{
				Console.WriteLine(StringResources.GetString(922942119));
				break;
			}
		}
		// Entry 1 is CRC-checked with the cursor 18 bytes before the entry's end and the start 16
		// bytes past its Handle; rmj returning 0 counts as a mismatch.
		context.vwg = (long)file.CharMap.dje_zYF7NGZR6_ejd[1].Handle + (long)file.CharMap.dje_zYF7NGZR6_ejd[1].Flags - 18;
		context.vwi = '\0';
		long position = (long)file.CharMap.dje_zYF7NGZR6_ejd[1].Handle + 16;
		if (PrimitiveReader.rmj(context, position, 49345) == 0)
		{
			errors |= 1;
		}
		context.vwg += 16;
		position = PrimitiveReader.rlo(context);
		context.vwg = (long)file.CharMap.dje_zYF7NGZR6_ejd[2].Handle;
		context.vwi = '\0';
		long mapEnd = context.vwg + file.CharMap.dje_zYF7NGZR6_ejd[2].Flags;
		file.Checksum = 0u;
		long maxOffset = 0L;
		// Each map block starts with a 16-bit size, and a size above 2040 aborts the whole read
		// with 64. Inside a block, the second value of each pair is a delta added to offset:
		// deltas 100, 50 and -20 give offsets 100, 150 and 130, passed as absolute values to omf.
		do
		{
			long offset = 0L;
			ulong entryStart = 0uL;
			long blockStart = context.vwg;
			current = PrimitiveReader.rmn(context);
			if (current > 2040)
			{
				return 64;
			}
			while (context.vwg - blockStart < current)
			{
				entryStart = (ulong)context.vwg;
				PrimitiveReader.rmo(context);
				long delta = PrimitiveReader.rmp(context);
				offset += delta;
				// A pair that consumes no bytes would loop forever, so the inner loop breaks here
				// and the outer loop breaks below.
				if (context.vwg == (long)entryStart)
				{
					break;
				}
				if (maxOffset < offset)
				{
					maxOffset = offset;
				}
				int recordResult = omf(file, ref context, ref context, Math.Abs(offset));
				if (recordResult > 0)
				{
					errors |= recordResult;
				}
			}
			if (context.vwg == (long)entryStart)
			{
				break;
			}
			// A nonzero bit offset means the cursor is mid-byte, so it moves to the next whole
			// byte before the block CRC is read.
			if (context.vwi > '\0')
			{
				context.vwg++;
				context.vwi = '\0';
			}
			// position keeps the cursor after the last block CRC; the summary check below compares
			// entry 3 against it.
			ushort blockCrc = PrimitiveReader.rmn(context);
			position = context.vwg;
			WriteContext blockContext = new WriteContext(context);
			uint expectedCrc = 0u;
			bool blockInRange = blockStart >= 0 && blockStart + current <= context.vwf;
			if (blockInRange)
			{
				expectedCrc = PrimitiveReader.rlu(49345u, (uint)blockStart, blockContext.vwe, current);
			}
			// Release14 files never set the CRC bit for map blocks, even when a block is out of
			// range.
			if ((!blockInRange || blockCrc != expectedCrc) && context.vwm != FormatVersion.Release14)
			{
				errors |= 1;
			}
		}
		while (context.vwg < mapEnd && current > 2);
		// The cursor moves to the largest offset seen in any block, not the last one, before rmq
		// reads there.
		context.vwg = maxOffset;
		PrimitiveReader.rmq(context);
		if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd > 3 && (long)file.CharMap.dje_zYF7NGZR6_ejd[3].Handle == position)
		{
			context.vwg = (long)file.CharMap.dje_zYF7NGZR6_ejd[3].Handle;
			errors |= ReadSummary(context, file);
		}
		// Finding this key guarantees at least four locator entries, growing the array when fewer
		// were read.
		if (PrimitiveReader.rmk(context, CodeTables.GetKeyBytes(CodeTables.KeyIndex.SecondHeaderBegin)) != 0)
		{
			if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd <= 3)
			{
				file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd = 4u;
				Array.Resize(ref file.CharMap.dje_zYF7NGZR6_ejd, (int)file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd);
			}
			if (ServiceResolver.IsAtMost(FormatVersion.Release2000, context))
			{
				PrimitiveReader.rmm(context);
				ServiceResolver.IsAbove(FormatVersion.Release14, context);
			}
			PrimitiveReader.rmk(context, CodeTables.GetKeyBytes(CodeTables.KeyIndex.SecondHeaderEnd));
		}
		// Entry 4 exists only with five or more locators; onn reads from its Handle with the bit
		// offset cleared.
		if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd > 4)
		{
			context.vwg = (long)file.CharMap.dje_zYF7NGZR6_ejd[4].Handle;
			context.vwi = '\0';
			errors |= onn(context, file);
		}
		errors |= ome(context, file);
		if (PrimitiveReader.rmk(context, CodeTables.GetKeyBytes(CodeTables.KeyIndex.SecondHeaderBegin)) != 0)
		{
			errors |= ReadPreview(context, file);
		}
		return errors;
	}

	/// <summary>
	/// Returns 1 for an empty buffer and otherwise 0, whatever ReadMessage does. The title is the
	/// same resource string as the fourth name in ReadSectionTable's list.
	/// </summary>
	private static int ReadPreview(WriteContext context, FontFile file)
	{
		int result = 0;
		FontFile.dje_z6WXAVA26AQSH7NPAVXZNR_ejd lookup = file.LookupData;
		ObjectRecord message = new ObjectRecord();
		message.Title = StringResources.GetString(922942274);
		if (context.vwe == null || context.vwf == 0)
		{
			return 1;
		}
		RecordSerializer2.ReadMessage(context, message, file, lookup);
		return result;
	}

	/// <summary>
	/// An empty buffer returns 0 here, unlike ReadPreview's 1; otherwise the result of
	/// BlockFlags.iui is passed through.
	/// </summary>
	public static int ReadSummary(WriteContext context, FontFile file)
	{
		FontFile.ExtendedMetrics metrics = file.dje_z2QBA7GWC5WV5KEKZSV2S4ERECYMA_ejd;
		if (context.vwe == null || context.vwf == 0)
		{
			return 0;
		}
		return BlockFlags.iui(context, file, metrics);
	}

	/// <summary>
	/// Each byte is widened to a char with no encoding. target must hold at least count elements,
	/// and the whole target array, not only count chars, becomes the returned string.
	/// </summary>
	public static string CopyToChars(byte[] source, char[] target, int count)
	{
		for (int i = 0; i < count; i++)
		{
			target[i] = (char)source[i];
		}
		return new string(target);
	}

	public static string CopyToChars(char[] source, char[] target, int count)
	{
		for (int i = 0; i < count; i++)
		{
			target[i] = source[i];
		}
		return new string(target);
	}

	/// <summary>
	/// Returns early when ReadFileHeader's code exceeds the classes-not-found threshold. After olg
	/// it also requires a locator array, adding the internal-error code if it is missing.
	/// </summary>
	public static int ReadCompressedSections(ref WriteContext context, FontFile file)
	{
		int errors = 0;
		context.vwg = 6L;
		SaveFileWriter.ReadModelRecord(context, file);
		errors |= ReadFileHeader(context, file, null);
		if (errors > TextUtilities.GetClassesNotFoundCode())
		{
			return errors;
		}
		errors |= olg(context, file);
		if (file.CharMap.dje_zYF7NGZR6_ejd == null || errors >= TextUtilities.GetClassesNotFoundCode())
		{
			return errors | Convert.ToInt32(DwgErrorCode.DWG_ERR_INTERNALERROR);
		}
		TextBlockData section = onf(file, Convert.ToUInt32(file.dje_z7PFLP49NAUY65WWGYB9HC_ejd.dje_zJ7GRX62XQ62EUEYZAS4HW_ejd));
		// A default TextBlockData from onf means the section was not found. Otherwise the marker
		// at its Handle must equal 1097007163, and Spacing and Indent read after it are passed to
		// oli.
		if (!section.Equals(default(TextBlockData)))
		{
			TextBlockData sectionCopy = section;
			context.vwg = (long)section.Handle;
			ServiceResolver.ReadUInt32Direct(context, ref sectionCopy.LineCount, StringResources.GetString(922941717), 0);
			if (sectionCopy.LineCount != 1097007163)
			{
				return Convert.ToInt32(DwgErrorCode.DWG_ERR_SECTIONNOTFOUND);
			}
			ServiceResolver.ReadUInt32Checked(context, ref sectionCopy.Indent, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Checked(context, ref sectionCopy.Spacing, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Checked(context, ref sectionCopy.Offset, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Direct(context, ref sectionCopy.Padding, StringResources.GetString(922941698), 0);
			errors |= oli(context, file, sectionCopy.Spacing, sectionCopy.Indent);
		}
		else
		{
			errors |= Convert.ToInt32(DwgErrorCode.DWG_ERR_SECTIONNOTFOUND);
		}
		errors |= olj(context, file);
		// The conditional readers here and below run only when their CharMap fields are nonzero;
		// every other reader always runs, in this order.
		if (file.CharMap.dje_zZ8LZQQN6EXJ3KFJARY3GDPRJVZYA_ejd != 0)
		{
			errors |= oll(context, file);
		}
		errors |= olm(context, file);
		errors |= oln(context, file);
		errors |= olo(context, file);
		if (file.CharMap.dje_zKP4WZT5TR7VHBP47Q6DDJ6EUE6BQ_ejd != 0)
		{
			errors |= olp(context, file);
		}
		errors |= olq(context, file);
		errors |= olr(context, file);
		errors |= ols(context, file);
		errors |= olt(context, file);
		errors |= olu(context, file);
		errors |= olv(context, file);
		errors |= olw(context, file);
		if (file.CharMap.dje_zYYPKV7GSBBHUWHSL9QRGS_ejd != 0)
		{
			errors |= olx(context, file);
		}
		errors |= oly(context, file);
		errors |= ome(context, file);
		return errors;
	}

	/// <summary>
	/// The buffer must hold 128 plus RecordSize114 bytes. That many bytes from offset 128 are
	/// passed through DecryptBlock into a private buffer, read by a separate context whose vwf is
	/// that size.
	/// </summary>
	public static int ReadFileHeader(WriteContext context, FontFile file, ObjectRecord message)
	{
		DeviceStatus status = file.dje_z7PFLP49NAUY65WWGYB9HC_ejd;
		int size = CodeTables.RecordSize114;
		if (context.vwe == null || context.vwf < 128L + size || context.vwe.Length < 128L + size)
		{
			return Convert.ToInt32(DwgErrorCode.DWG_ERR_INVALIDDWG);
		}
		byte[] buffer = new byte[size];
		WriteContext headerContext = new WriteContext(context)
		{
			vwf = size,
			vwe = buffer,
			vwg = 0L,
			vwi = '\0'
		};
		DecryptBlock(ref buffer, context.vwe, 128, size);
		headerContext.vwi = '\0';
		headerContext.vwg = 0L;
		int result = RecordSerializer3.ReadRecord(headerContext, message, ref status);
		file.dje_z7PFLP49NAUY65WWGYB9HC_ejd = status;
		// The first 8 characters of the decoded field must match a resource string, or INVALIDDWG
		// is added to the record result.
		if (TextUtilities.PrefixDiffers(new string(status.dje_zX38V2MBZMJWWV8Z_ejd), StringResources.GetString(922941683), 8))
		{
			return result | Convert.ToInt32(DwgErrorCode.DWG_ERR_INVALIDDWG);
		}
		// Bytes 104 to 107 are zeroed before a CRC over the first 108 bytes. The stored field is
		// cleared for the computation and then put back.
		uint savedCrc = status.dje_zW22YBY6RTYETMG2_ejd;
		status.dje_zW22YBY6RTYETMG2_ejd = 0u;
		buffer[107] = 0;
		buffer[106] = 0;
		buffer[105] = 0;
		buffer[104] = 0;
		uint computedCrc = PrimitiveReader.rov(0u, 0u, buffer, 108);
		status.dje_zW22YBY6RTYETMG2_ejd = savedCrc;
		WriteContext reader = context;
		// The next block lies 256 bytes past the offset read from the decrypted header, and its
		// first value must equal 1097010747.
		reader.vwg = (long)file.dje_z7PFLP49NAUY65WWGYB9HC_ejd.dje_z65XS6V9MN9TUQGMG6KUGC_ejd + 256L;
		uint headerOffset = Convert.ToUInt32(file.dje_z7PFLP49NAUY65WWGYB9HC_ejd.dje_z65XS6V9MN9TUQGMG6KUGC_ejd);
		ServiceResolver.ReadUInt32Direct(reader, ref status.dje_z4ESF85VGWK2LLR2_ejd, StringResources.GetString(922941717), 0);
		if (status.dje_z4ESF85VGWK2LLR2_ejd != 1097010747)
		{
			reader.vwg = headerOffset + 256 + 16;
			return Convert.ToInt32(DwgErrorCode.DWG_ERR_SECTIONNOTFOUND);
		}
		status.dje_zAS5X77GE7V5QXYHHAEMWBQVYPUZQ_ejd = PrimitiveReader.rlo(reader);
		status.dje_zDGBB6MCALH6CRFCMDJDT4_ejd = PrimitiveReader.rlo(reader);
		status.dje_z67W3H68TU4C75EA_ejd = PrimitiveReader.rlo(reader);
		file.dje_z7PFLP49NAUY65WWGYB9HC_ejd = status;
		ServiceResolver.ReadUInt32Direct(reader, ref status.dje_zH8C844CP_ejd, StringResources.GetString(922941698), 0);
		reader.vwg = headerOffset + 256;
		// The checksum, seeded with 175444084, covers 16 bytes from the block start. A mismatch
		// adds WRONGCRC, but the cursor is still left 20 bytes past the start.
		uint checksum = ComputeAdler32(175444084u, reader, 16);
		reader.vwg = headerOffset + 276;
		if (checksum != status.dje_zH8C844CP_ejd)
		{
			result |= Convert.ToInt32(DwgErrorCode.DWG_ERR_WRONGCRC);
		}
		return result;
	}
}
