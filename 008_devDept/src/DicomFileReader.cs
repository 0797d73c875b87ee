/*
 * Parses a DICOM file into an XDocument whose root holds one child element, with one nested
 * XElement per data element carrying its tag, name, VR, value count, value text, length and value
 * offset as attributes. ReadDocument opens the file and picks the start position. ReadDataSets
 * loops over elements up to an end offset and recurses into sequences, and ReadElement decodes
 * each element's header and value with the endian helpers below. The reader, the transfer syntax,
 * the meta-header flag and the byte-order flags are shared across these calls and change as
 * elements are read, so elements must be processed in file order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using devDept.Eyeshot.Control.Dicom;

internal sealed class DicomFileReader
{
	private String fileName;
	private BinaryReader reader;
	/// <summary>
	/// Set once the transfer syntax value contains a big-endian marker string. It only takes effect
	/// when ReadElement later peeks a group of 0x0800, which then clears littleEndian.
	/// </summary>
	private Boolean bigEndianSyntax;
	/// <summary>
	/// Set when any ReadDataSets call starts on an odd stream offset and never cleared.
	/// ReadUnlistedElement consults it when a length reads as 13.
	/// </summary>
	private Boolean startsOnOddOffset;
	private Boolean undefinedLength;
	private DicomVersion version;

	/// <summary>
	/// Non-meta elements read before a transfer syntax element are decoded by whichever syntax
	/// branch in ReadElement this initial string matches, falling back to explicit little endian.
	/// </summary>
	private String transferSyntax = ResourceStrings.GetString(984623218);
	/// <summary>
	/// True until ReadElement peeks a group other than 0x0002. After that it stays false, so a
	/// later group 0x0002 element is no longer forced to explicit little endian.
	/// </summary>
	private Boolean readingMetaHeader = true;
	/// <summary>
	/// Byte order used only by ReadUnlistedElement and ReadWord; the typed readers take their order
	/// from an argument instead.
	/// </summary>
	private Boolean littleEndian = true;

	public DicomFileReader(String filename)
	{
		fileName = filename;
		// The version stays NotDicom until ReadDocument runs.
		SetVersion(DicomVersion.NotDicom);
	}

	public DicomVersion Version()
	{
		return version;
	}

	private void SetVersion(DicomVersion vmVersion)
	{
		version = vmVersion;
	}

	/// <summary>
	/// Must be called before Version reports anything other than NotDicom. The reader is kept in a
	/// field because every helper reads through it, and it is closed only after the whole tree is
	/// built.
	/// </summary>
	public XDocument ReadDocument()
	{
		reader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));
		var document = new XDocument(new XDeclaration(ResourceStrings.GetString(984771021), Encoding.Default.EncodingName, ResourceStrings.GetString(984771015)), new XElement(ResourceStrings.GetString(984771065)));
		var element = new XElement(ResourceStrings.GetString(984771049));

		document.Root.Add(element);

		//Controllo versione DICOM
		reader.BaseStream.Position = 128;
		var buffer = new Byte[4];
		reader.Read(buffer, 0, 4);
		// The four bytes after the first 128 are decoded with the default encoding and trimmed
		// before the comparison.
		if (Encoding.Default.GetString(buffer).Trim().Equals(ResourceStrings.GetString(984770975)))
		{
			// 132 is 128 plus the four marker bytes, so parsing starts right after the marker.
			reader.BaseStream.Position = 132;
			SetVersion(DicomVersion.Dicom3);
		}
		else
		{
			//Vecchi DICOM non hanno 128 byte vuoti e DCIM code
			reader.BaseStream.Position = 0;
			SetVersion(DicomVersion.DicomOldType);
		}

		//Leggo common part of meta information
		ReadDataSets(reader.BaseStream.Length, element);

		reader.Close();
		return document;
	}

	/// <summary>
	/// Reads consecutive elements until the stream position reaches vmStream, adding one XElement
	/// per element under vmElementName. Each call gets a fresh private-creator cache, so creators
	/// registered at a parent level do not resolve inside a nested sequence, and creators
	/// registered in the nested sequence do not resolve at the parent level.
	/// </summary>
	private void ReadDataSets(Int64 vmStream, XElement vmElementName)
	{
		// The flag is sticky: once any level starts on an odd offset, it stays set for the rest of
		// the file.
		if ((reader.BaseStream.Position & 1) != 0)
			startsOnOddOffset = true;

		var vmEl = new MemberLookupCache();

		while (reader.BaseStream.Position < vmStream)
		{
			var vmTag = ReadElement(vmEl);
			if (vmTag != null)
			{
				// controllo tipo del trasfer syntax
				if (vmTag.acoc().Equals(DicomDictionary.akjt(0x020010)))
				{
					// This element carries the transfer syntax, and storing it here changes how
					// ReadElement decodes every later non-meta element.
					transferSyntax = vmTag.acom();
					// A syntax containing either of these two strings marks the file as having an
					// unknown transfer syntax, overriding the version ReadDocument set.
					if (transferSyntax.IndexOf(ResourceStrings.GetString(984623204)) > -1 || transferSyntax.IndexOf(ResourceStrings.GetString(984623128)) > -1)
						SetVersion(DicomVersion.DicomUnknownTransferSyntax);

					//controllo byte order
					if (transferSyntax.IndexOf(ResourceStrings.GetString(984770960)) >= 0)
						bigEndianSyntax = true;
				}

				// At this tag the private-creator cache is emptied, so creators registered before
				// it no longer resolve later private elements.
				if (vmTag.acoc().Equals(ResourceStrings.GetString(984771002)))
				{
					vmEl.Clear();
				}

				//Private tag
				if (vmTag.acny() % 2 == 1 && vmTag.acoa() <= 0xFF)
				{
					// For example, group 0x0009 with element 0x0010 is odd and at most 0xFF. Its
					// trimmed value is stored under the formatted group and element in the cache
					// that GetValueRepresentation and GetElementName query for other odd-group
					// elements.
					var vmx11 = vmTag.acny().ToString(ResourceStrings.GetString(984770980));
					var vmx12 = vmTag.acoa().ToString(ResourceStrings.GetString(984771167));
					vmEl.Populate(vmx11, vmx12, vmTag.acom().Trim());
				}

				// Every element read, sequence headers included, becomes a child here before any
				// recursion, so sequence content nests under its sequence's node.
				var vmElDataSet = new XElement(ResourceStrings.GetString(984623238));
				vmElementName.Add(vmElDataSet);
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984623224), vmTag.acoc()));
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984771158), vmTag.acoe()));
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984771140), vmTag.acog()));
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984771199), vmTag.acoi()));
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984771190), vmTag.acom()));
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984653782), vmTag.acok().ToString()));
				vmElDataSet.Add(new XAttribute(ResourceStrings.GetString(984623280), vmTag.acoo().ToString()));

				// For a sequence VR, ReadElement leaves the position at the start of the content,
				// so the nested call parses it. A length of -1 bounds it by end of file; otherwise
				// the bound is position plus length, e.g. position 500 and length 120 stop the
				// nested loop at 620.
				if (vmTag.acog().Equals(ResourceStrings.GetString(984623805)))
				{
					if (vmTag.acok() == -1)
						ReadDataSets(reader.BaseStream.Length, vmElDataSet);
					else
						ReadDataSets((Int64)(reader.BaseStream.Position + vmTag.acok()), vmElDataSet);
				}

				// This tag ends only the current level; a nested call returns to its parent, which
				// keeps reading.
				if (vmTag.acoc().Equals(ResourceStrings.GetString(984771179)))
					break;
			}
		}
	}

	/// <summary>
	/// Decodes one element at the current position and normally leaves the position after its
	/// value. For sequence and special-tag VRs, the value is left for the caller to walk. The group
	/// is peeked first to update the shared flags, then re-read in the byte order chosen for this
	/// element.
	/// </summary>
	private DicomElement ReadElement(MemberLookupCache vmEl)
	{
		var vmTag = new DicomElement();

		var vmGroup = ReadUInt16(Endianness.LittleEndian);

		//Metafile sempre esplicito metto LittleEndian
		if (vmGroup != 0x0002)
			readingMetaHeader = false;

		//Dataset Controllo tipo little/big endian grazie a roba del gruppo vecchio 08
		if (vmGroup == 0x0800 && bigEndianSyntax)
			littleEndian = false;

		// Rewinds over the peeked group so it is read again below with the chosen byte order. A
		// big-endian group 0x0008 stored as bytes 00 08 peeks as 0x0800 in little-endian order,
		// which is why that value is tested above.
		reader.BaseStream.Position -= 2;
		Endianness vmByteOrder;
		var vmVrMethod = default(VrMode);

		//metafile segue sempre explicit little endian
		vmByteOrder = default(Endianness);
		// Meta-header elements always use explicit little endian. Other elements follow the
		// transfer syntax, and any syntax not matched by the three comparisons below also falls
		// back to explicit little endian.
		if (readingMetaHeader)
		{
			vmVrMethod = VrMode.Explicit;
			vmByteOrder = Endianness.LittleEndian;
		}
		else
		{
			var vmSyntax = transferSyntax;
			if (vmSyntax == ResourceStrings.GetString(984771093))
			{
				vmVrMethod = VrMode.Explicit;
				vmByteOrder = Endianness.LittleEndian;
			}
			else if (vmSyntax == ResourceStrings.GetString(984771135))
			{
				vmVrMethod = VrMode.Implicit;
				vmByteOrder = Endianness.LittleEndian;
			}
			else if (vmSyntax == ResourceStrings.GetString(984770960))
			{
				vmVrMethod = VrMode.Explicit;
				vmByteOrder = Endianness.BigEndian;
			}
			else
			{
				vmVrMethod = VrMode.Explicit;
				vmByteOrder = Endianness.LittleEndian;
			}
		}

		// The order matters: group and element come first, then GetValueRepresentation, which
		// consumes the two VR bytes in explicit mode. Only after that do the branches below read
		// the length.
		vmTag.acnz(ReadUInt16(vmByteOrder));
		vmTag.acob(ReadUInt16(vmByteOrder));
		vmTag.acod(String.Format(ResourceStrings.GetString(984737587), vmTag.acny().ToString(ResourceStrings.GetString(984770980)), vmTag.acoa().ToString(ResourceStrings.GetString(984770980))));
		vmTag.acoh(GetValueRepresentation(vmTag.acny(), vmTag.acoa(), vmTag.acoc(), vmEl, vmVrMethod));
		vmTag.acof(GetElementName(vmTag.acny(), vmTag.acoa(), vmTag.acoc(), vmEl));

		var vmVr = vmTag.acog();

		// For these four VRs, explicit mode has two bytes after the VR that are skipped before a
		// four-byte length, and the value count is always 1.
		if (vmVr == ResourceStrings.GetString(984624571)
			|| vmVr == ResourceStrings.GetString(984841462)
			|| vmVr == ResourceStrings.GetString(984629719)
			|| vmVr == ResourceStrings.GetString(984770869))
		{
			if (vmVrMethod == VrMode.Explicit)
			{
				// Esplicito a 32 bit
				reader.ReadByte();
				reader.ReadByte();
			}

			vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));
			vmTag.acop(reader.BaseStream.Position);
			// Only the first ten bytes are rendered as hex and longer values get a suffix, with
			// the rest skipped; e.g. length 300 reads 10 bytes and advances by 290.
			if (vmTag.acok() > 10)
			{
				for (var i = 0; i <= 9; i++)
				{
					var vmValue = reader.ReadByte();
					vmTag.acon(vmTag.acom() + string.Format(ResourceStrings.GetString(984699255), vmValue.ToString(ResourceStrings.GetString(984771167))));
				}

				vmTag.acon(vmTag.acom() + ResourceStrings.GetString(984771111));
				reader.BaseStream.Position += vmTag.acok() - 10;
			}
			else
			{
				for (var j = 0; j <= vmTag.acok() - 1; j++)
				{
					var vmB = reader.ReadByte();
					vmTag.acon(vmTag.acom() + string.Format(ResourceStrings.GetString(984699255), vmB.ToString(ResourceStrings.GetString(984771167))));
				}
			}

			vmTag.acon(vmTag.acom().Trim());
			vmTag.acoj(1L);
		}
		else if (vmVr == ResourceStrings.GetString(984635519))
		{
			// Same 32-bit length layout as above, but the value is decoded as text with the
			// default encoding. ReadAvailableBytes caps the read at the bytes left in the file.
			if (vmVrMethod == VrMode.Explicit)
			{
				// Esplicito a 32 bit
				reader.ReadByte();
				reader.ReadByte();
			}

			vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));
			vmTag.acop(reader.BaseStream.Position);

			var vmbuffer = ReadAvailableBytes(vmTag.acok());
			vmTag.acon(Encoding.Default.GetString(vmbuffer).Trim());

			//Tolgo eventuali interruzioni riga
			vmTag.acon(vmTag.acom().Replace(Environment.NewLine, ResourceStrings.GetString(984740881)));
			//tolgo char(0)
			vmTag.acon(vmTag.acom().Replace(Convert.ToChar(0).ToString(), string.Empty));
			vmTag.acoj(1L);
		}
		else if (vmVr == ResourceStrings.GetString(984623805))
		{
			// Only the header is consumed for a sequence; the position stays at the start of its
			// content so ReadDataSets can recurse into it.
			if (vmVrMethod == VrMode.Explicit)
			{
				// Esplicito a 32 bit
				reader.ReadByte();
				reader.ReadByte();
			}

			vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));
			vmTag.acop(reader.BaseStream.Position);
			vmTag.acoj(1L);
		}
		else if (vmVr == ResourceStrings.GetString(984681066)
			|| vmVr == ResourceStrings.GetString(984650511)
			|| vmVr == ResourceStrings.GetString(984699612)
			|| vmVr == ResourceStrings.GetString(984651755)
			|| vmVr == ResourceStrings.GetString(984627991)
			|| vmVr == ResourceStrings.GetString(984616043)
			|| vmVr == ResourceStrings.GetString(984627600)
			|| vmVr == ResourceStrings.GetString(984624822)
			|| vmVr == ResourceStrings.GetString(984627458)
			|| vmVr == ResourceStrings.GetString(984676694))
		{
			// These VRs use a two-byte length in explicit mode and a four-byte length in implicit
			// mode, and are then decoded as a single text value.
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);

			var vmbuffer2 = ReadAvailableBytes(vmTag.acok());
			vmTag.acon(Encoding.Default.GetString(vmbuffer2).Trim());

			//Tolgo eventuali interruzioni riga
			vmTag.acon(vmTag.acom().Replace(Environment.NewLine, ResourceStrings.GetString(984740881)));
			//tolgo char(0)
			vmTag.acon(vmTag.acom().Replace(Convert.ToChar(0).ToString(), string.Empty));
			vmTag.acoj(1L);
		}
		else if (vmVr == ResourceStrings.GetString(984672841)
			|| vmVr == ResourceStrings.GetString(984625873)
			|| vmVr == ResourceStrings.GetString(984621358))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);

			var vmbuffer3 = ReadAvailableBytes(vmTag.acok());
			vmTag.acon(Encoding.Default.GetString(vmbuffer3).Trim());

			//Tolgo eventuali interruzioni riga
			vmTag.acon(vmTag.acom().Replace(Environment.NewLine, ResourceStrings.GetString(984740881)));
			//tolgo char(0)
			vmTag.acon(vmTag.acom().Replace(Convert.ToChar(0).ToString(), string.Empty));

			// The count is the number of backslash-separated parts, e.g. 1.0\2.0\3.0 gives 3, and
			// an empty value still counts as 1.
			var vmDsplits = vmTag.acom().Split('\\');
			vmTag.acoj(vmDsplits.Count());
		}
		else if (vmVr == ResourceStrings.GetString(984624046))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);

			var vmbuffer4 = ReadAvailableBytes(vmTag.acok());
			vmTag.acon(Encoding.Default.GetString(vmbuffer4).Trim());

			//Tolgo eventuali interruzioni riga
			vmTag.acon(vmTag.acom().Replace(Environment.NewLine, ResourceStrings.GetString(984740881)));
			//tolgo char(0)
			vmTag.acon(vmTag.acom().Replace(Convert.ToChar(0).ToString(), string.Empty));

			vmTag.acoj(1L);
		}
		else if (vmVr == ResourceStrings.GetString(984621337))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			// Reads two 16-bit words and formats them as hex into one value, consuming four bytes.
			var vm16 = ReadUInt16(vmByteOrder);
			var vm16_2 = ReadUInt16(vmByteOrder);
			vmTag.acon(String.Format(ResourceStrings.GetString(984771288), vm16.ToString(ResourceStrings.GetString(984770980)), vm16_2.ToString(ResourceStrings.GetString(984770980))));
			vmTag.acoj(1L);
		}
		else if (vmVr == ResourceStrings.GetString(984623692))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			// The loop steps by the item size, appending each value with a separator and raising
			// the count, and it stops early at end of file. For example, length 12 with four-byte
			// items reads three values, at i = 0, 4 and 8.
			for (var i = 0; i <= vmTag.acok() - 1 && reader.BaseStream.Position < reader.BaseStream.Length; i += 4)
			{
				var vQ1 = ReadUInt32(vmByteOrder);
				vmTag.acon(vmTag.acom() + vQ1 + ResourceStrings.GetString(984740881));
				vmTag.acoj((Int64)(vmTag.acoi() + 1L));
			}
		}
		else if (vmVr == ResourceStrings.GetString(984623864))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			// Two-byte items, so length 6 yields three values.
			for (var i = 0; i <= vmTag.acok() - 1 && reader.BaseStream.Position < reader.BaseStream.Length; i += 2)
			{
				var vyy = ReadUInt16(vmByteOrder);
				vmTag.acon(vmTag.acom() + vyy + ResourceStrings.GetString(984740881));
				vmTag.acoj((Int64)(vmTag.acoi() + 1L));
			}
		}
		else if (vmVr == ResourceStrings.GetString(984639053))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			for (var i = 0; i <= vmTag.acok() - 1 && reader.BaseStream.Position < reader.BaseStream.Length; i += 4)
			{
				var vR22 = ReadInt32(vmByteOrder);
				vmTag.acon(vmTag.acom() + vR22 + ResourceStrings.GetString(984740881));
				vmTag.acoj((Int64)(vmTag.acoi() + 1L));
			}
		}
		else if (vmVr == ResourceStrings.GetString(984672059))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			for (var i = 0; i <= vmTag.acok() - 1 && reader.BaseStream.Position < reader.BaseStream.Length; i += 2)
			{
				var vV11 = ReadInt16(vmByteOrder);
				vmTag.acon(vmTag.acom() + vV11 + ResourceStrings.GetString(984740881));
				vmTag.acoj((Int64)(vmTag.acoi() + 1L));
			}
		}
		else if (vmVr == ResourceStrings.GetString(984673491))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			for (var i = 0; i <= vmTag.acok() - 1 && reader.BaseStream.Position < reader.BaseStream.Length; i += 4)
			{
				var vS11 = ReadSingle(vmByteOrder);
				vmTag.acon(vmTag.acom() + vS11 + ResourceStrings.GetString(984740881));
				vmTag.acoj((Int64)(vmTag.acoi() + 1L));
			}
		}
		else if (vmVr == ResourceStrings.GetString(984639166))
		{
			if (vmVrMethod == VrMode.Explicit)
				vmTag.acol(ReadShortLength(vmByteOrder));
			else
				vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));

			vmTag.acop(reader.BaseStream.Position);
			// Eight-byte items, so length 16 yields two values.
			for (var i = 0; i <= vmTag.acok() - 1 && reader.BaseStream.Position < reader.BaseStream.Length; i += 8)
			{
				var vD11 = ReadDouble(vmByteOrder);
				vmTag.acon(vmTag.acom() + vD11 + ResourceStrings.GetString(984740881));
				vmTag.acoj((Int64)(vmTag.acoi() + 1L));
			}
		}
		else if (vmVr == ResourceStrings.GetString(984672709))
		{
			// GetValueRepresentation returns this VR for its three special tags without reading VR
			// bytes. A four-byte length therefore follows directly, and no value is consumed.
			vmTag.acol(ReadLongLength(vmByteOrder, String.Empty));
			vmTag.acop(reader.BaseStream.Position);
			vmTag.acoj(1L);
		}
		else
		{
			// Any other VR string, including one read from bytes that form no listed VR, is
			// handled here.
			ReadUnlistedElement(vmVrMethod, vmTag);
			vmTag.acoj(1L);
		}

		return vmTag;
	}

	/// <summary>
	/// In explicit mode it steps back over the two VR bytes so that they and the next two form a
	/// four-byte length. That length uses the littleEndian field, not the element's byte order, and
	/// the value is then read according to the numeric tag id.
	/// </summary>
	private void ReadUnlistedElement(VrMode vmVrMethod, DicomElement vmTagElement)
	{
		vmTagElement.acoh(ResourceStrings.GetString(984770869));

		if (vmVrMethod == VrMode.Explicit)
			reader.BaseStream.Position -= 2;

		int vmLength;

		// Length - 4 byte original 2 byte if UN VR
		var vmByte = ReadNextByte();
		var vmByte1 = ReadNextByte();
		var vmByte2 = ReadNextByte();
		var vmByte3 = ReadNextByte();

		// Example: bytes 0A 00 00 00 give 10 in little-endian order and 0x0A000000 otherwise.
		if (littleEndian)
			vmLength = (vmByte3 << 24) + (vmByte2 << 16) + (vmByte1 << 8) + vmByte;
		else
			vmLength = (vmByte << 24) + (vmByte1 << 16) + (vmByte2 << 8) + vmByte3;

		// A length of 13 becomes 10 unless some data set began on an odd offset.
		if (vmLength == 13 && !startsOnOddOffset)
			vmLength = 10;

		// Determinata lunghezza campo
		if (vmLength == -1)
		{
			// Four 0xFF bytes sum to -1 in Int32, so such a length is stored as 0 and flagged.
			vmLength = 0;
			undefinedLength = true;
		}

		vmTagElement.acol(vmLength);
		vmTagElement.acop(reader.BaseStream.Position);

		// DicomDictionary.akjs turns the tag string into the numeric id that the cases below
		// compare against.
		var vmTagId = DicomDictionary.akjs(vmTagElement.acoc());

		switch (vmTagId)
		{
			case 0x20010:
			case 0x80060:
			case 0x180050:
			case 0x180088:
			case 0x280004:
			case 0x280008:
			case 0x280030:
				// These ids are read as ASCII text of the full length.
				vmTagElement.acon(ReadAscii(vmLength));
				break;

			case 0x280002:
			case 0x280006:
			case 0x280010:
			case 0x280011:
			case 0x280100:
			case 0x280103:
				// These ids take a two-byte word in littleEndian order, read regardless of the
				// stored length.
				vmTagElement.acon(ReadWord().ToString());
				break;

			case 0x281050:
			case 0x281051:
				var vmEncode = ReadAscii(vmLength);
				// Only the part after the first backslash is kept, e.g. 40\400 becomes 400; a
				// value without a backslash is kept whole.
				var vmSlash = vmEncode.IndexOf('\\');
				if (vmSlash != -1)
					vmEncode = vmEncode.Substring(vmSlash + 1);

				vmTagElement.acon(vmEncode);
				break;

			case 0x281052:
				var vmTS = ReadAscii(vmLength);
				vmTagElement.acon(vmTS);
				break;

			case 0x281053:
				var val = ReadAscii(vmLength);
				vmTagElement.acon(val);
				break;

			case 0x281201:
			case 0x281202:
			case 0x281203:
				// The value is half the length, e.g. 512 gives 256; the bytes themselves are not
				// read here.
				vmTagElement.acon((vmLength / 2).ToString());
				break;

			case 0x7FE00010:
				// Nothing is read or stored for this id, and the position stays at the value's
				// start.
				break;

			default:
				try
				{
					// On a read failure a fallback string is stored and the position is moved past
					// the value.
					vmTagElement.acon(ReadAscii(vmLength));
				}
				catch
				{
					vmTagElement.acon(ResourceStrings.GetString(984623218));
					reader.BaseStream.Position += vmLength;
				}

				break;
		}
	}

	private String ReadAscii(Int32 vm_2)
	{
		var vm_10 = ReadAvailableBytes(vm_2);
		return Encoding.ASCII.GetString(vm_10);
	}

	/// <summary>
	/// Clamps the count between 0 and the smaller of the bytes left and Int32.MaxValue. Asking for
	/// 100 bytes with 40 left returns a 40-byte array, and a negative length returns an empty one.
	/// </summary>
	private Byte[] ReadAvailableBytes(Int64 length)
	{
		var remaining = reader.BaseStream.Length - reader.BaseStream.Position;
		var count = (Int32)Math.Max(0L, Math.Min(Math.Min(length, remaining), Int32.MaxValue));
		var buffer = new Byte[count];
		reader.Read(buffer, 0, count);
		return buffer;
	}

	private Byte ReadNextByte()
	{
		return reader.ReadByte();
	}

	/// <summary>
	/// Combines two bytes using the littleEndian field: bytes 34 12 give 0x1234 when it is true and
	/// 0x3412 when it is false.
	/// </summary>
	private UInt16 ReadWord()
	{
		var vm_1 = ReadNextByte();
		var vm_2 = ReadNextByte();
		UInt16 vm_16;

		if (littleEndian)
			vm_16 = Convert.ToUInt16((vm_2 << 8) + vm_1);
		else
			vm_16 = Convert.ToUInt16((vm_1 << 8) + vm_2);

		return vm_16;
	}

	/// <summary>
	/// Three special tags get a fixed VR without reading bytes, and in explicit mode the VR is the
	/// next two bytes taken as characters. In implicit mode the VR is inferred: a private creator
	/// (odd group, element at most 0xFF) gets a fixed VR, even groups use the dictionary, and other
	/// odd groups ask the private-creator cache.
	/// </summary>
	private String GetValueRepresentation(UInt16 vmGroup, UInt16 vmEler, String vmTag, MemberLookupCache vmEl, VrMode vmVrMethod)
	{
		if (vmTag.Equals(ResourceStrings.GetString(984771002)))
			return ResourceStrings.GetString(984672709);

		if (vmTag.Equals(ResourceStrings.GetString(984771326)))
			return ResourceStrings.GetString(984672709);

		if (vmTag.Equals(ResourceStrings.GetString(984771179)))
			return ResourceStrings.GetString(984672709);

		if (vmVrMethod == VrMode.Explicit)
		{
			//Leggo vr esplicito
			var b1 = (Byte)reader.ReadByte();
			var b2 = (Byte)reader.ReadByte();

			return string.Format(ResourceStrings.GetString(984729340), (Char)b1, (Char)b2);
		}

		if (vmGroup % 2 == 1 && vmEler <= 0xFF)
		{
			//Private Creator
			return ResourceStrings.GetString(984621358);
		}

		if (vmGroup % 2 == 0)
		{
			return DicomDictionary.GetVR(vmTag);
		}

		if (vmGroup % 2 == 1)
		{
			return vmEl.ResolvePrimary(vmTag);
		}

		return ResourceStrings.GetString(984770869);
	}

	/// <summary>
	/// Mirrors the special-tag tests of GetValueRepresentation but reads no bytes. The even-group
	/// dictionary check comes first, so only odd groups reach the private-creator test.
	/// </summary>
	private String GetElementName(UInt16 vmGroup, UInt16 vmEler, String vmTag, MemberLookupCache vmEl)
	{
		if (vmTag.Equals(ResourceStrings.GetString(984771002)))
			return ResourceStrings.GetString(984771304);

		if (vmTag.Equals(ResourceStrings.GetString(984771326)))
			return ResourceStrings.GetString(984771229);

		if (vmTag.Equals(ResourceStrings.GetString(984771179)))
			return ResourceStrings.GetString(984771200);

		if (vmGroup % 2 == 0)
		{
			return DicomDictionary.GetTagName(vmTag);
		}

		if (vmGroup % 2 == 1 && vmEler <= 0xFF)
		{
			//Private Creator
			return ResourceStrings.GetString(984771235);
		}

		if (vmGroup % 2 == 1)
		{
			return vmEl.ResolveSecondary(vmTag);
		}

		return ResourceStrings.GetString(984623218);
	}

	/// <summary>
	/// Reads two bytes and reverses them for big endian before BitConverter decodes them. On a
	/// little-endian host, bytes 01 02 give 0x0201, or 0x0102 when reversed.
	/// </summary>
	private UInt16 ReadShortLength(Endianness vmEndianType)
	{
		var bytes = new Byte[2];
		reader.Read(bytes, 0, 2);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return BitConverter.ToUInt16(bytes, 0);
	}

	/// <summary>
	/// Four-byte variant of ReadShortLength; the sequence branch of ReadDataSets compares the
	/// stored length with -1.
	/// </summary>
	private UInt32 ReadLongLength(Endianness vmEndianType, String vmContext)
	{
		var bytes = new Byte[4];
		reader.Read(bytes, 0, 4);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return BitConverter.ToUInt32(bytes, 0);
	}

	/// <summary>
	/// These typed readers share one pattern: read the item size, reverse for big endian, then
	/// decode with BitConverter. The byte order comes from the argument, not from the littleEndian
	/// field.
	/// </summary>
	private UInt16 ReadUInt16(Endianness vmEndianType)
	{
		var bytes = new Byte[2];
		reader.Read(bytes, 0, 2);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return BitConverter.ToUInt16(bytes, 0);
	}

	private Int16 ReadInt16(Endianness vmEndianType)
	{
		var bytes = new Byte[2];
		reader.Read(bytes, 0, 2);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return BitConverter.ToInt16(bytes, 0);
	}

	private UInt32 ReadUInt32(Endianness vmEndianType)
	{
		var bytes = new Byte[4];
		reader.Read(bytes, 0, 4);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return BitConverter.ToUInt32(bytes, 0);
	}

	private Int32 ReadInt32(Endianness vmEndianType)
	{
		var bytes = new Byte[4];
		reader.Read(bytes, 0, 4);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return BitConverter.ToInt32(bytes, 0);
	}

	private Single ReadSingle(Endianness vmEndianType)
	{
		var bytes = new Byte[4];
		reader.Read(bytes, 0, 4);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return (Single)BitConverter.ToSingle(bytes, 0);
	}

	private Double ReadDouble(Endianness vmEndianType)
	{
		var bytes = new Byte[8];
		reader.Read(bytes, 0, 8);

		if (vmEndianType == Endianness.BigEndian)
		{
			bytes = bytes.Reverse().ToArray();
		}

		return (Double)BitConverter.ToDouble(bytes, 0);
	}
}
