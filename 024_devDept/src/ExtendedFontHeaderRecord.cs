/*
 * Extends BinaryRecord with two trailing 16-bit values and forwards every other constructor
 * argument unchanged to the base class. Write emits the base record first and then the trailers in
 * A, B order, so in the stream they always come after all the base fields.
 */
using System.Collections.Generic;
using System.IO;
internal sealed class ExtendedFontHeaderRecord : BinaryRecord
{
	private readonly ushort trailerA;
	private readonly ushort trailerB;
	public ExtendedFontHeaderRecord(FourCcChunk channels, ushort version, short revision, ushort reserved, ushort flags, ushort alignment, short ascent, short descent, short leadingGap, short trailingGap, short minOffset, short maxOffset, short shift, short skew, short tilt, short bias, short scale, IReadOnlyList<byte> payload, IReadOnlyList<uint> codes, string label, ushort extra1, ushort extra2, ushort extra3, short extension1, short extension2, short extension3, ushort extension4, ushort extension5, uint extension6, uint extension7, short extension8, short extension9, ushort extension10, ushort extension11, ushort extension12, ushort trailerA, ushort trailerB)
		: base(channels, version, revision, reserved, flags, alignment, ascent, descent, leadingGap, trailingGap, minOffset, maxOffset, shift, skew, tilt, bias, scale, payload, codes, label, extra1, extra2, extra3, extension1, extension2, extension3, extension4, extension5, extension6, extension7, extension8, extension9, extension10, extension11, extension12)
	{
		this.trailerA = trailerA;
		this.trailerB = trailerB;
	}
	public ushort GetTrailerA()
	{
		return trailerA;
	}
	public ushort GetTrailerB()
	{
		return trailerB;
	}
	public override void Write(System.IO.Stream stream)
	{
		// base.Write must run first, because a reader expects the trailer pair only after the
		// whole base layout.
		base.Write(stream);
		BinaryHelper.WriteUInt16BigEndianSigned(stream, GetTrailerA());
		BinaryHelper.WriteUInt16BigEndianSigned(stream, GetTrailerB());
	}
}
