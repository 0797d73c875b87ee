/// <summary>
/// Reads and writes one fixed-layout DeviceStatus record, field by field in a single shared order.
/// That order is a 12-character label, a signature, settings, offsets and sizes, a trailer, and
/// then a data buffer of CodeTables.RecordSize115 characters. ReadRecord fills the fields of the
/// status passed by reference. Before reading, it first applies SetDefault to nine settings, but
/// only when the format is at least Release2004 and FeatureFlags reports active. Both methods
/// always return 0.
/// </summary>
internal sealed class RecordSerializer3
{
	public static int ReadRecord(WriteContext context, ReadOptions options, ref DeviceStatus status)
	{
		// Both conditions must hold; an older format or an inactive flag skips every SetDefault
		// call, leaving those settings as passed in before they are read.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context) && FeatureFlags.IsActive())
		{
			ServiceResolver.SetDefault(ref status.Setting1, 108U);
			ServiceResolver.SetDefault(ref status.Setting2, 4U);
			ServiceResolver.SetDefault(ref status.Setting7, 32U);
			ServiceResolver.SetDefault(ref status.Setting8, 128U);
			ServiceResolver.SetDefault(ref status.Setting9, 64U);
			ServiceResolver.SetDefault(ref status.Setting4, 19U);
			ServiceResolver.SetDefault(ref status.Setting6, 17U);
			ServiceResolver.SetDefault(ref status.Setting10, 19U);
			ServiceResolver.SetDefault(ref status.Setting11, 19U);
		}
		// The read order matches WriteRecord field for field, so a change to the order in one
		// method must be mirrored in the other.
		ServiceResolver.ReadCharArrayFiltered(context, options, ref status.Label, StringResources.GetString(922944697), 12, 0);
		ServiceResolver.ReadUInt32Direct(context, ref status.Signature, StringResources.GetString(922944628), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting1, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting2, StringResources.GetString(922893828), 0);
		// Offsets are read as signed values, and WriteRecord writes them back through a uint cast
		// that keeps the same 32 bits.
		ServiceResolver.ReadInt32Direct(context, ref status.Offset1, StringResources.GetString(922944579), 0);
		ServiceResolver.ReadInt32Direct(context, ref status.Offset2, StringResources.GetString(922944554), 0);
		ServiceResolver.ReadInt32Direct(context, ref status.Offset3, StringResources.GetString(922944519), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting3, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting4, StringResources.GetString(922893828), 0);
		// Size fields are read as 64-bit values and, unlike the others, take no label argument.
		ServiceResolver.ReadUInt64Checked(context, ref status.Size1, 0);
		ServiceResolver.ReadUInt64Checked(context, ref status.Size2, 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting5, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting6, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting7, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting8, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting9, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting10, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt64Checked(context, ref status.Size3, 0);
		ServiceResolver.ReadInt32Direct(context, ref status.Offset4, StringResources.GetString(922944278), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting11, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref status.Setting12, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Direct(context, ref status.Trailer, StringResources.GetString(922944210), 0);
		// Label uses a fixed count of 12 and Data uses RecordSize115, and both methods must use
		// the same two lengths.
		ServiceResolver.ReadCharBuffer(context, options, ref status.Data, StringResources.GetString(922893657), CodeTables.RecordSize115, 0);
		return 0;
	}

	/// <summary>
	/// Writes the fields in the order ReadRecord reads them, giving each field its own resource
	/// label.
	/// </summary>
	public static int WriteRecord(WriteContext context, DeviceStatus status)
	{
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			FeatureFlags.IsActive();
		}
		Emitter.WriteCharArray(StringResources.GetString(922944697), context, status.Label, 12, 0);
		// Signature and Trailer go through the direct 32-bit writer, mirroring their direct reads,
		// while plain settings go through Emitter.WriteUInt32.
		FeatureFlags.WriteUInt32Direct(StringResources.GetString(922944628), status.Signature, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944607), status.Setting1, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944589), status.Setting2, context, 0);
		// In the default unchecked context the cast reinterprets bits, so an Offset1 of -1 is
		// written as 4294967295.
		FeatureFlags.WriteInt32Bits(StringResources.GetString(922944579), (uint)status.Offset1, context, 0);
		FeatureFlags.WriteInt32Bits(StringResources.GetString(922944554), (uint)status.Offset2, context, 0);
		FeatureFlags.WriteInt32Bits(StringResources.GetString(922944519), (uint)status.Offset3, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944483), status.Setting3, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944464), status.Setting4, context, 0);
		FeatureFlags.WriteUInt64(StringResources.GetString(922944442), status.Size1, context, 0);
		FeatureFlags.WriteUInt64(StringResources.GetString(922958263), status.Size2, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944387), status.Setting5, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944373), status.Setting6, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944355), status.Setting7, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944345), status.Setting8, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944335), status.Setting9, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944325), status.Setting10, context, 0);
		FeatureFlags.WriteUInt64(StringResources.GetString(922944304), status.Size3, context, 0);
		FeatureFlags.WriteInt32Bits(StringResources.GetString(922944278), (uint)status.Offset4, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944256), status.Setting11, context, 0);
		Emitter.WriteUInt32(StringResources.GetString(922944231), status.Setting12, context, 0);
		FeatureFlags.WriteUInt32Direct(StringResources.GetString(922944210), status.Trailer, context, 0);
		Emitter.WriteCharBuffer(StringResources.GetString(922893657), context, status.Data, CodeTables.RecordSize115, 0);
		return 0;
	}
}
