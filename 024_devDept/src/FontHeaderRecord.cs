/*
 * Holds a header record as read-only fields exposed through getters and writes them in big-endian
 * binary form through BinaryHelper. Write emits the fixed-width numbers first, then the variable
 * payload, code list and label, then three trailing 16-bit values. No lengths or counts are
 * written for the variable parts. A reader must therefore already know the payload size, the
 * number of codes and the label length. Neither the channels chunk nor the name goes into the
 * written bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
/// <summary>
/// Immutable record that serializes its fields to a stream in a fixed order; the read order of a
/// consumer must match Write exactly.
/// </summary>
internal class FontHeaderRecord : IDescribable, IStreamWriter
{
	private readonly FourCcChunk channels;
	private readonly ushort version;
	private readonly short revision;
	private readonly ushort reserved;
	private readonly ushort flags;
	private readonly ushort alignment;
	private readonly short ascent;
	private readonly short descent;
	private readonly short leadingGap;
	private readonly short trailingGap;
	private readonly short minOffset;
	private readonly short maxOffset;
	private readonly short shift;
	private readonly short skew;
	private readonly short tilt;
	private readonly short bias;
	private readonly short scale;
	private readonly IReadOnlyList<byte> payload;
	private readonly IReadOnlyList<uint> codes;
	private readonly string label;
	private readonly ushort extra1;
	private readonly ushort extra2;
	private readonly ushort extra3;
	/// <summary>
	/// Stores every argument as given, including the list and string references. Nothing is
	/// validated, so a null payload, codes or label only fails later, in Write.
	/// </summary>
	public FontHeaderRecord(FourCcChunk channels, ushort version, short revision, ushort reserved, ushort flags, ushort alignment, short ascent, short descent, short leadingGap, short trailingGap, short minOffset, short maxOffset, short shift, short skew, short tilt, short bias, short scale, IReadOnlyList<byte> payload, IReadOnlyList<uint> codes, string label, ushort extra1, ushort extra2, ushort extra3)
	{
		this.channels = channels;
		this.version = version;
		this.revision = revision;
		this.reserved = reserved;
		this.flags = flags;
		this.alignment = alignment;
		this.ascent = ascent;
		this.descent = descent;
		this.leadingGap = leadingGap;
		this.trailingGap = trailingGap;
		this.minOffset = minOffset;
		this.maxOffset = maxOffset;
		this.shift = shift;
		this.skew = skew;
		this.tilt = tilt;
		this.bias = bias;
		this.scale = scale;
		this.payload = payload;
		this.codes = codes;
		this.label = label;
		this.extra1 = extra1;
		this.extra2 = extra2;
		this.extra3 = extra3;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public string GetName()
	{
		// Returns a fixed string from StringTable that does not depend on any field value.
		return StringTable.lha(873879217);
	}
	[System.Runtime.CompilerServices.SpecialName]
	public FourCcChunk GetChannels()
	{
		return channels;
	}
	public ushort GetVersion()
	{
		return version;
	}
	public short GetRevision()
	{
		return revision;
	}
	public ushort GetReserved()
	{
		return reserved;
	}
	public ushort GetFlags()
	{
		return flags;
	}
	public ushort GetAlignment()
	{
		return alignment;
	}
	public short GetAscent()
	{
		return ascent;
	}
	public short GetDescent()
	{
		return descent;
	}
	public short GetLeadingGap()
	{
		return leadingGap;
	}
	public short GetTrailingGap()
	{
		return trailingGap;
	}
	public short GetMinOffset()
	{
		return minOffset;
	}
	public short GetMaxOffset()
	{
		return maxOffset;
	}
	public short GetShift()
	{
		return shift;
	}
	public short GetSkew()
	{
		return skew;
	}
	public short GetTilt()
	{
		return tilt;
	}
	public short GetBias()
	{
		return bias;
	}
	public short GetScale()
	{
		return scale;
	}
	public IReadOnlyList<byte> GetPayload()
	{
		return payload;
	}
	public IReadOnlyList<uint> GetCodes()
	{
		return codes;
	}
	public string GetLabel()
	{
		return label;
	}
	public ushort GetExtra1()
	{
		return extra1;
	}
	public ushort GetExtra2()
	{
		return extra2;
	}
	public ushort GetExtra3()
	{
		return extra3;
	}
	public virtual void Write(System.IO.Stream stream)
	{
		BinaryHelper.WriteUInt16BigEndian(stream, GetVersion());
		// Revision, alignment and the signed fields from ascent to scale go through the Int32
		// helper. Version, reserved, flags and the three extras use the UInt16 helper. A reader
		// must match this width choice field by field.
		BinaryHelper.WriteInt32BigEndian(stream, GetRevision());
		BinaryHelper.WriteUInt16BigEndian(stream, GetReserved());
		BinaryHelper.WriteUInt16BigEndian(stream, GetFlags());
		BinaryHelper.WriteInt32BigEndian(stream, GetAlignment());
		BinaryHelper.WriteInt32BigEndian(stream, GetAscent());
		BinaryHelper.WriteInt32BigEndian(stream, GetDescent());
		BinaryHelper.WriteInt32BigEndian(stream, GetLeadingGap());
		BinaryHelper.WriteInt32BigEndian(stream, GetTrailingGap());
		BinaryHelper.WriteInt32BigEndian(stream, GetMinOffset());
		BinaryHelper.WriteInt32BigEndian(stream, GetMaxOffset());
		BinaryHelper.WriteInt32BigEndian(stream, GetShift());
		BinaryHelper.WriteInt32BigEndian(stream, GetSkew());
		BinaryHelper.WriteInt32BigEndian(stream, GetTilt());
		BinaryHelper.WriteInt32BigEndian(stream, GetBias());
		BinaryHelper.WriteInt32BigEndian(stream, GetScale());
		// The payload bytes are written raw with no length prefix; ToArray builds a temporary
		// array just for this write.
		stream.Write(GetPayload().ToArray(), 0, GetPayload().Count);
		for (int i = 0; i < GetCodes().Count; i++)
		{
			// Each code is written as a big-endian 32-bit value, with no count before the list.
			BinaryHelper.WriteUInt32BigEndian(stream, GetCodes()[i]);
		}
		for (int j = 0; j < GetLabel().Length; j++)
		{
			// Each char is cast to byte, which keeps only its low 8 bits. No terminator or length
			// follows, so a 3-char label takes exactly three bytes.
			stream.WriteByte((byte)GetLabel()[j]);
		}
		BinaryHelper.WriteUInt16BigEndian(stream, GetExtra1());
		BinaryHelper.WriteUInt16BigEndian(stream, GetExtra2());
		BinaryHelper.WriteUInt16BigEndian(stream, GetExtra3());
	}
}
