using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class VersionedRecordHeader : RecordBase
{
	private VersionedHeader header;

	public VersionedRecordHeader(VersionedHeader a, short b, short c, short d, short e, short f, short g)
	{
		header = a;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Key()
	{
		return header.GetVersion();
	}

	public static VersionedRecordHeader Read(EntitySnapshot a)
	{
		ByteBuffer buffer = a.GetSource();
		// Six 16-bit counts follow the header and are each cast to short. Values above 32767
		// become negative.
		return new VersionedRecordHeader(VersionedHeader.ReadHeader(a), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount());
	}
}
