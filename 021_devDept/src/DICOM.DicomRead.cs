/*
 * Reads a DICOM file into an XDocument that holds one tagElement node per data element, with name,
 * description, VR, value, length and value position as attributes. ReadToXml opens the file,
 * checks for the preamble marker, and hands the stream to tags. tags loops over getNextTag and
 * recurses into container elements. getNextTag reads the group and element numbers, the VR and the
 * length, then turns the value into text. TransferSyntax, isIMPLICIT, isLITTLEENDIAN and
 * tryToRead0000 are set by earlier elements and steer later reads, so elements must be read
 * strictly in file order.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using devDept.Eyeshot.Dicom;

internal sealed class DicomReader
{
	string filePath;

	BinaryReader reader;
	/// <summary>
	/// Stays true only while every element starts with group word 2, and while true elements are
	/// read as explicit VR little endian; once cleared it never turns back on.
	/// </summary>
	bool tryToRead0000 = true;
	/// <summary>
	/// Set when tags starts at an odd stream position; readDefaultElement then keeps a length of 13
	/// instead of turning it into 10.
	/// </summary>
	bool is4twoBytes;
	DicomVersion fileVersion;

	/// <summary>
	/// Replaced by the value of element 0002,0010 when tags reads it; getNextTag compares it to
	/// choose the VR kind and byte order.
	/// </summary>
	string TransferSyntax = StringResolver.Lookup(966230613);
	bool isIMPLICIT;
	/// <summary>
	/// Read only by readDefaultElement and readHexShort.
	/// </summary>
	bool isLITTLEENDIAN = true;
	bool tagToStop;

	public DicomReader(string path)
	{
		filePath = path;

		setAsDICOM(DicomVersion.NotDicom);
	}

	/// <summary>
	/// Returns NotDicom until ReadToXml has run.
	/// </summary>
	public DicomVersion GetVersion()
	{
		return fileVersion;
	}
	void setAsDICOM(DicomVersion versione)
	{
		fileVersion = versione;
	}

	/// <summary>
	/// Opening method.
	/// </summary>
	public XDocument ReadToXml()
	{
		// The reader exists only during this call and is closed before returning.
		reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));


		XDocument xDoc = new XDocument(
			new XDeclaration("1.0", Encoding.Default.EncodingName, "yes"),
			new XElement("DICOM")
		);

		XElement fileMetaInformation = new XElement("FILEMATAINFORMATION");
		xDoc.Root.Add(fileMetaInformation);

		// Part 10 files begin with a 128-byte preamble and the four bytes DICM, so elements start
		// at 132; without the marker, reading starts at offset 0 as the older format.
		reader.BaseStream.Position = 128;
		byte[] stream = new byte[4];
		reader.Read(stream, 0, 4);
		if (Encoding.Default.GetString(stream).Trim().Equals("DICM"))
		{
			reader.BaseStream.Position = 132;
			setAsDICOM(DicomVersion.Dicom3);
		}
		else
		{
			reader.BaseStream.Position = 0;
			setAsDICOM(DicomVersion.DicomOldType);
		}

		tags(reader.BaseStream.Length, fileMetaInformation);

		reader.Close();
		return xDoc;
	}

	/// <summary>
	/// Reads the tags up to the given position and adds them to the parent node.
	/// </summary>
	private void tags(long lenght, XElement parent)
	{
		DicomTagSet simboloRead = new DicomTagSet();

		if ((reader.BaseStream.Position & 1) != 0)
		{
			is4twoBytes = true;
		}

		while (reader.BaseStream.Position < lenght)
		{
			ResourceHeader item = getNextTag(simboloRead);
			if (item == null)
				continue;

			// This is the transfer syntax element: its value is kept for getNextTag, and some
			// syntaxes mark the version unknown or set isIMPLICIT.
			if (item.GetName().Equals(DicomDictionary.FormatTag(0x00020010)))
			{
				TransferSyntax = item.GetTag();

				if (TransferSyntax.IndexOf(StringResolver.Lookup(966230575)) > -1 ||
					TransferSyntax.IndexOf(StringResolver.Lookup(966230587)) > -1)
					setAsDICOM(DicomVersion.DicomUnknownTransferSyntax);

				if (TransferSyntax.IndexOf(StringResolver.Lookup(966122718)) >= 0)
					isIMPLICIT = true;
			}

			// An item tag starts a new item, so private symbols recorded for the previous item are
			// dropped.
			if (item.GetName().Equals("FFFE,E000"))
			{
				simboloRead.ResetRightDataSymbols();
			}
			// An odd group with an element number up to 0xFF is a private creator; its value is
			// stored by group and element, so later private elements of that group take their VR
			// and description from the set.
			if (item.GetFormatMajor() % 2 == 1 && item.GetFormatMinor() <= 255)
			{
				string group = item.GetFormatMajor().ToString("X4");
				string data = item.GetFormatMinor().ToString(StringResolver.Lookup(966122627));
				simboloRead.AddRightDataSymbol(group, data, item.GetTag().Trim());
			}

			XElement node = new XElement("tagElement");
			parent.Add(node);

			node.Add(new XAttribute("valueOf", item.GetName()));
			node.Add(new XAttribute(StringResolver.Lookup(966122652), item.GetType()));
			node.Add(new XAttribute("vr", item.GetPath()));
			node.Add(new XAttribute(StringResolver.Lookup(966122595), item.GetOffset()));
			node.Add(new XAttribute("value", item.GetTag()));
			node.Add(new XAttribute(StringResolver.Lookup(966202415), item.GetLength().ToString()));
			node.Add(new XAttribute(StringResolver.Lookup(966237587), item.GetSize().ToString()));

			// This VR's value is never consumed by getNextTag, so its children are read here. An
			// undefined length (all ones) reads to the stream end and relies on the item
			// delimitation break; otherwise reading stops at the value end, so position 500 with
			// length 100 stops at 600.
			if (item.GetPath().Equals(StringResolver.Lookup(966238086)))
			{
				if (item.GetLength() == -1 || item.GetLength() == uint.MaxValue)
					tags(reader.BaseStream.Length, node);
				else
					tags(reader.BaseStream.Position + item.GetLength(), node);
			}

			// Item delimitation ends this nested level and returns to the caller's loop.
			if (item.GetName().Equals("FFFE,E00D"))
				break;
		}
	}

	private ResourceHeader getNextTag(DicomTagSet symbol)
	{
		ResourceHeader result = new ResourceHeader();

		// Peeks at the group as little endian; any group other than 2 ends the meta header phase
		// for good.
		ushort test = readUInt16(DicomByteOrder.LittleEndian);
		if (test != 2)
			tryToRead0000 = false;

		// Bytes 00 08 read as little endian give 0x0800, which is group 0008 stored big endian.
		if (test == 0x0800 && isIMPLICIT)
			isLITTLEENDIAN = false;

		// Rewinds so the group is read again in the byte order chosen below.
		reader.BaseStream.Position -= 2;

		DicomValueKind extry;
		DicomByteOrder extryForSize;
		if (tryToRead0000)
		{
			extry = DicomValueKind.ExplicitVR;
			extryForSize = DicomByteOrder.LittleEndian;
		}
		else if (TransferSyntax == StringResolver.Lookup(966122536))
		{
			extry = DicomValueKind.ImplicitVR;
			extryForSize = DicomByteOrder.LittleEndian;
		}
		else if (TransferSyntax == StringResolver.Lookup(966122718))
		{
			extry = DicomValueKind.ExplicitVR;
			extryForSize = DicomByteOrder.BigEndian;
		}
		else
		{
			extry = DicomValueKind.ExplicitVR;
			extryForSize = DicomByteOrder.LittleEndian;
		}

		result.SetFormatMajor(readUInt16(extryForSize));
		result.SetFormatMinor(readUInt16(extryForSize));

		result.SetName(string.Format(StringResolver.Lookup(966122773), result.GetFormatMajor().ToString("X4"), result.GetFormatMinor().ToString("X4")));

		// getVr may consume the two VR bytes, so it must run after the group and element are read
		// and before the length.
		result.SetPath(getVr(result.GetFormatMajor(), result.GetFormatMinor(), result.GetName(), symbol, extry));
		result.SetType(getDescription(result.GetFormatMajor(), result.GetFormatMinor(), result.GetName(), symbol));

		string vr = result.GetPath();

		if (isAnyOf(vr, 966236316, 966060480, 966259915, 966122813))
		{
			readReservedLength(extry, extryForSize, result);

			// Only the first 10 value bytes are shown, followed by " ///", and the rest is
			// skipped; for length 300, 10 bytes are read and the position then moves 290 further.
			if (result.GetLength() > 0x0a) //10
			{
				for (int i = 0; i < 10; i++)
				{
					byte hh = reader.ReadByte();
					result.SetTag(result.GetTag() + string.Format(StringResolver.Lookup(966122505), hh.ToString(StringResolver.Lookup(966122627))));
				}
				result.SetTag(result.GetTag() + " ///");
				reader.BaseStream.Position += result.GetLength() - 0x0a; //10
			}
			else
			{
				for (int i = 0; i < result.GetLength(); i++)
				{
					byte cg = reader.ReadByte();
					result.SetTag(result.GetTag() + string.Format(StringResolver.Lookup(966122505), cg.ToString(StringResolver.Lookup(966122627))));
				}
			}
			result.SetTag(result.GetTag().Trim());

			result.SetOffset(1);
		}
		else if (isAnyOf(vr, 966259283))
		{
			readReservedLength(extry, extryForSize, result);
			readTextValue(result);

			result.SetOffset(1);
		}
		else if (isAnyOf(vr, 966238086))
		{
			readReservedLength(extry, extryForSize, result);

			result.SetOffset(1);
		}
		else if (isAnyOf(vr, 966237010, 966245630, 966161842, 966235657, 966180934, 966245934, 966241468, 966237073, 966241550, 966234609, 966237801))
		{
			readLength(extry, extryForSize, result);
			readTextValue(result);

			result.SetOffset(1);
		}
		else if (isAnyOf(vr, 966238584, 966240226, 966235411))
		{
			readLength(extry, extryForSize, result);
			readTextValue(result);

			// Offset holds the number of backslash-separated values; for example, 1\2\3 gives 3.
			string[] arParametri = result.GetTag().Split(new char[] { '\\' });
			result.SetOffset(arParametri.Count());
		}
		else if (isAnyOf(vr, 966235428))
		{
			readLength(extry, extryForSize, result);

			// The value is a tag reference and replaces this element's name, so tags checks the
			// referenced tag instead.
			ushort group = readUInt16(extryForSize);
			ushort field = readUInt16(extryForSize);
			result.SetName(string.Format(StringResolver.Lookup(966122527), group.ToString("X4"), field.ToString("X4")));

			result.SetOffset(1);
		}
		else if (isAnyOf(vr, 966237303))
		{
			readLength(extry, extryForSize, result);

			// Each 4-byte step adds one number to the space-separated text and one to the offset;
			// length 8 gives two values.
			for (int i = 0; i < result.GetLength(); i = i + 4)
			{
				ulong test8 = readUInt32(extryForSize);
				result.SetTag(result.GetTag() + test8.ToString() + " ");
				result.SetOffset(result.GetOffset() + 1);
			}
		}
		else if (isAnyOf(vr, 966238171))
		{
			readLength(extry, extryForSize, result);

			for (int i = 0; i < result.GetLength(); i = i + 2)
			{
				ushort test8 = readUInt16(extryForSize);
				result.SetTag(result.GetTag() + test8.ToString() + " ");
				result.SetOffset(result.GetOffset() + 1);
			}
		}
		else if (isAnyOf(vr, 966219966))
		{
			readLength(extry, extryForSize, result);

			for (int i = 0; i < result.GetLength(); i = i + 4)
			{
				long test8 = readInt32(extryForSize);
				result.SetTag(result.GetTag() + test8.ToString() + " ");
				result.SetOffset(result.GetOffset() + 1);
			}
		}
		else if (isAnyOf(vr, 966261600))
		{
			readLength(extry, extryForSize, result);

			for (int i = 0; i < result.GetLength(); i = i + 2)
			{
				short test8 = readInt16(extryForSize);
				result.SetTag(result.GetTag() + test8.ToString() + " ");
				result.SetOffset(result.GetOffset() + 1);
			}
		}
		else if (isAnyOf(vr, 966258367))
		{
			readLength(extry, extryForSize, result);

			for (int i = 0; i < result.GetLength(); i = i + 4)
			{
				float test8 = readSingle(extryForSize);
				result.SetTag(result.GetTag() + test8.ToString() + " ");
				result.SetOffset(result.GetOffset() + 1);
			}
		}
		else if (isAnyOf(vr, 966251394))
		{
			readLength(extry, extryForSize, result);

			for (int i = 0; i < result.GetLength(); i = i + 8)
			{
				double test8 = readDouble(extryForSize);
				result.SetTag(result.GetTag() + test8.ToString() + " ");
				result.SetOffset(result.GetOffset() + 1);
			}
		}
		else if (isAnyOf(vr, 966122544))
		{
			// Item and delimitation tags carry only a 4-byte length; no value is read, so an
			// item's content follows as later elements.
			result.SetLength(readVL(extryForSize, string.Empty));
			result.SetSize(reader.BaseStream.Position);

			result.SetOffset(1);
		}
		else
		{
			readDefaultElement(extry, result);
			result.SetOffset(1);
		}

		return result;
	}

	private static bool isAnyOf(string vr, params int[] keys)
	{
		// A null VR matches nothing.
		if (vr == null)
			return false;

		foreach (int key in keys)
		{
			if (vr == StringResolver.Lookup(key))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Skips the two reserved bytes of an explicit VR and reads a 4-byte value length.
	/// </summary>
	private void readReservedLength(DicomValueKind extry, DicomByteOrder extryForSize, ResourceHeader element)
	{
		if (extry == DicomValueKind.ExplicitVR)
		{
			reader.ReadByte();
			reader.ReadByte();
		}
		element.SetLength(readVL(extryForSize, string.Empty));
		// Size records where the value starts, just after the length.
		element.SetSize(reader.BaseStream.Position);
	}

	/// <summary>
	/// Reads a 2-byte value length for an explicit VR, a 4-byte one otherwise.
	/// </summary>
	private void readLength(DicomValueKind extry, DicomByteOrder extryForSize, ResourceHeader element)
	{
		if (extry == DicomValueKind.ExplicitVR)
			element.SetLength(readShortVL(extryForSize));
		else
			element.SetLength(readVL(extryForSize, string.Empty));

		element.SetSize(reader.BaseStream.Position);
	}

	private void readTextValue(ResourceHeader element)
	{
		// Keeps a truncated file from making the read run past the stream end.
		int count = boundedCount(element.GetLength());
		byte[] stream2 = new byte[count];
		reader.Read(stream2, 0, count);
		Encoding iso = Encoding.Default;
		// Decodes with the system default encoding; newlines then become spaces and NUL characters
		// are removed.
		element.SetTag(iso.GetString(stream2).Trim());

		element.SetTag(element.GetTag().Replace(Environment.NewLine, " "));
		element.SetTag(element.GetTag().Replace(Convert.ToChar(0).ToString(), string.Empty));
	}

	/// <summary>
	/// Reads an element whose VR is not known.
	/// </summary>
	private void readDefaultElement(DicomValueKind extry, ResourceHeader element)
	{
		element.SetPath(StringResolver.Lookup(966122813));
		if (extry == DicomValueKind.ExplicitVR)
			reader.BaseStream.Position -= 2;

		byte valOne = readByte();
		byte valTwo = readByte();
		byte valThree = readByte();
		byte valFour = readByte();
		int lenght;

		// For example, bytes 0A 00 00 00 give 10 in little endian and 167772160 in big endian.
		if (isLITTLEENDIAN)
			lenght = (valFour << 24) + (valThree << 16) + (valTwo << 8) + valOne;
		else
			lenght = (valOne << 24) + (valTwo << 16) + (valThree << 8) + valFour;

		if (lenght == 13 && !is4twoBytes)
			lenght = 10;

		// Four 0xFF bytes give -1 here; the length then becomes 0, so no value bytes are read.
		if (lenght == -1)
		{
			lenght = 0;
			tagToStop = true;
		}

		element.SetLength(lenght);
		element.SetSize(reader.BaseStream.Position);

		// Chooses how to read the value by tag number; tags not listed are read as ASCII text.
		switch (DicomDictionary.ParseTag(element.GetName()))
		{
			case 0x00020010:
			case 0x00080060:
			case 0x00180050:
			case 0x00180088:
			case 0x00280004:
			case 0x00280008:
			case 0x00280030:
				element.SetTag(readHexString(lenght));
				return;
			case 0x00280002:
			case 0x00280006:
			case 0x00280010:
			case 0x00280011:
			case 0x00280100:
			case 0x00280103:
				// Always reads two bytes whatever lenght says, in the order set by isLITTLEENDIAN.
				element.SetTag(readHexShort().ToString());
				return;
			case 0x00281050:
			case 0x00281051:
				{
					// Keeps only the part after the first backslash; for example, 40\60 becomes
					// 60.
					string value = readHexString(lenght);
					int index = value.IndexOf('\\');
					if (index != -1)
						value = value.Substring(index + 1);
					element.SetTag(value);
					return;
				}
			case 0x00281052:
				element.SetTag(readHexString(lenght));
				return;
			case 0x00281053:
				element.SetTag(readHexString(lenght));
				return;
			case 0x00281201:
			case 0x00281202:
			case 0x00281203:
				// Records the number of 16-bit entries (512 for length 1024) and skips the bytes.
				element.SetTag((lenght / 2).ToString());
				reader.BaseStream.Position += lenght;
				return;
			case 0x7FE00010:
				return;
			default:
				try
				{
					element.SetTag(readHexString(lenght));
				}
				catch
				{
					element.SetTag(StringResolver.Lookup(966230613));
					reader.BaseStream.Position += lenght;
				}
				return;
		}
	}

	/// <summary>
	/// Limits a value length read from the file to the bytes left in the stream.
	/// </summary>
	private int boundedCount(long count)
	{
		// With 50 bytes left, a count of 200 gives 50; a position past the end gives 0.
		long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
		return (int)Math.Min(count, Math.Max(remaining, 0));
	}

	private string readHexString(int count)
	{
		count = boundedCount(count);
		byte[] arRest = new byte[count];
		reader.Read(arRest, 0, count);
		return Encoding.ASCII.GetString(arRest);
	}

	private byte readByte()
	{
		return reader.ReadByte();
	}

	private ushort readHexShort()
	{
		// For example, bytes 00 02 give 512 in little endian and 2 in big endian.
		byte valOne = readByte();
		byte valTwo = readByte();

		ushort result;

		if (isLITTLEENDIAN)
			result = Convert.ToUInt16((valTwo << 8) + valOne);
		else
			result = Convert.ToUInt16((valOne << 8) + valTwo);

		return result;
	}

	/// <summary>
	/// Gets the vr type of an element.
	/// </summary>
	private string getVr(ushort tagNumber, ushort tagField, string tag, DicomTagSet symbol, DicomValueKind extry)
	{
		// Item and delimitation tags have no VR bytes, so nothing is read for them in either mode.
		if (tag.Equals("FFFE,E000"))
		{
			return StringResolver.Lookup(966122544);
		}

		if (tag.Equals("FFFE,E0DD"))
		{
			return StringResolver.Lookup(966122544);
		}

		if (tag.Equals("FFFE,E00D"))
		{
			return StringResolver.Lookup(966122544);
		}

		if (extry == DicomValueKind.ExplicitVR)
		{
			//the VR is encoded with 2 characters, like "AE", "CS", "DA", "DT" etc.
			byte valOne = reader.ReadByte();
			byte valTwo = reader.ReadByte();

			return string.Format(StringResolver.Lookup(966123507), (char)valOne, (char)valTwo);
		}

		// Implicit mode takes the VR from the private creator rule, from the dictionary for even
		// groups, or from the private symbols that tags recorded for odd groups.
		if (tagNumber % 2 == 1 && tagField <= 0xff)
		{
			return StringResolver.Lookup(966235411);
		}

		if (tagNumber % 2 == 0)
		{
			return DicomDictionary.GetVR(tag);
		}

		if (tagNumber % 2 == 1)
		{
			return symbol.GetRightDataVr(tag);
		}
		return StringResolver.Lookup(966122813);
	}

	/// <summary>
	/// Method to get a tag description.
	/// </summary>
	/// <returns>Tag description.</returns>
	private string getDescription(ushort tagNumber, ushort tagField, string tag, DicomTagSet symbol)
	{
		if (tag.Equals("FFFE,E000"))
		{
			return "item";
		}

		if (tag.Equals("FFFE,E0DD"))
		{
			return "seqeunce delimitation";
		}

		if (tag.Equals("FFFE,E00D"))
		{
			return "item delimitation";
		}

		// Unlike getVr, this checks the dictionary before the private creator rule, so that rule
		// is reached only by odd groups.
		if (tagNumber % 2 == 0)
		{
			return DicomDictionary.GetTagName(tag);
		}

		if (tagNumber % 2 == 1 && tagField <= 0xff)
		{
			return "private creator data element";
		}

		if (tagNumber % 2 == 1)
		{
			return symbol.GetRightDataDescription(tag);
		}

		return StringResolver.Lookup(966230613);
	}

	private byte[] readOrdered(int count, DicomByteOrder order)
	{
		byte[] buffer = new byte[count];
		reader.Read(buffer, 0, count);
		// BitConverter uses the host byte order, so reversing lets big-endian values decode
		// correctly on a little-endian host.
		if (order == DicomByteOrder.BigEndian)
			buffer = buffer.Reverse().ToArray();
		return buffer;
	}

	private ushort readShortVL(DicomByteOrder order)
	{
		return BitConverter.ToUInt16(readOrdered(2, order), 0);
	}

	/// <summary>
	/// Reads VL value
	/// </summary>
	private uint readVL(DicomByteOrder order, string tag)
	{
		return BitConverter.ToUInt32(readOrdered(4, order), 0);
	}

	private ushort readUInt16(DicomByteOrder order)
	{
		return BitConverter.ToUInt16(readOrdered(2, order), 0);
	}

	private short readInt16(DicomByteOrder order)
	{
		return BitConverter.ToInt16(readOrdered(2, order), 0);
	}

	private uint readUInt32(DicomByteOrder order)
	{
		return BitConverter.ToUInt32(readOrdered(4, order), 0);
	}

	private int readInt32(DicomByteOrder order)
	{
		return BitConverter.ToInt32(readOrdered(4, order), 0);
	}

	private float readSingle(DicomByteOrder order)
	{
		return BitConverter.ToSingle(readOrdered(4, order), 0);
	}

	private double readDouble(DicomByteOrder order)
	{
		return BitConverter.ToDouble(readOrdered(8, order), 0);
	}
}
