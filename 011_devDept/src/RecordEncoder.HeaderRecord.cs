internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Reads header fields from a into f, using the just-read Size to choose which payload field
	/// follows; returns 8 when Size matched no case, otherwise 0.
	/// </summary>
	public static int ApplyFlags(WriteContext a, WriteContext b, WriteContext c, EncodingContext d, FontFile e, DataHeader f)
	{
		int num = 0;
		if (!CodeTables.IsBelowLimit(FormatVersion.Release2007, a))
		{
			ServiceResolver.ReadUIntValue(a, ref f.Magic, 93);
		}
		ServiceResolver.ReadUIntValue(a, ref f.Size, 90);
		if (a.MaintenanceRelease < 26 || (f.Magic & 1) == 0)
		{
			switch (f.Size)
			{
			default:
				ServiceResolver.Reset();
				// Bit 8 reports an unrecognised Size, so a Size of 3 returns 8.
				num |= 8;
				break;
			case 128u:
			case 256u:
				break;
			case 0u:
				ServiceResolver.ReadUIntValue(a, ref f.Reserved, 93);
				break;
			case 1u:
				ServiceResolver.ReadUIntValue(a, ref f.Reserved, 93);
				break;
			case 2u:
				ServiceResolver.ReadRangedDouble(ref f.Timestamp, 140, a);
				break;
			case 4u:
				ServiceResolver.ReadTextValue(a, ref f.Title, d, c, 1);
				break;
			case 8u:
				// Checksum is read first because its value is passed into the Author read.
				ServiceResolver.ReadUIntValue(a, ref f.Checksum, 92);
				ServiceResolver.ReadStringWithContext(a, d, ref f.Author, f.Checksum, 310);
				break;
			case 16u:
				ServiceResolver.ReadVectorValue(ref f.Orientation, a, 11);
				break;
			case 32u:
				ServiceResolver.ReadPointValue(ref f.Extent, a, 11);
				break;
			case 64u:
				ServiceResolver.ReadReference(b, -1, e, d, ref f.Stamp, 330);
				break;
			case 512u:
				if (!CodeTables.IsAtOrAbove(FormatVersion.Release2007, a))
				{
					break;
				}
				ServiceResolver.ReadUIntValue(a, ref f.Checksum, 0);
				break;
			}
		}
		// These trailing fields are read whichever switch case ran, or if the switch was skipped.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, a))
		{
			ServiceResolver.ReadUIntValue(a, ref f.Revision, 94);
			ServiceResolver.ReadTextValue(a, ref f.Comment, d, c, 300);
			ServiceResolver.ReadTextValue(a, ref f.Label, d, c, 302);
		}
		return num;
	}
}
