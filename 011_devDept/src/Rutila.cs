/*
 * Nests a plain mutable record of three public fields in the builder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed partial class ChannelTableBuilder
{
	public sealed class ResultRecord
	{
		public ulong Checksum;

		public long Timestamp;

		public uint Flags;
	}
}



