/// <summary>
/// Table-driven CRC-32C (Castagnoli, reflected polynomial 0x82F63B78), the checksum that ends each
/// page of a paged archive.
/// </summary>
internal static class Crc32C
{
	private static readonly uint[] Table = BuildTable();

	private static uint[] BuildTable()
	{
		uint[] table = new uint[256];
		for (uint i = 0u; i < 256u; i++)
		{
			uint num = i;
			for (int j = 0; j < 8; j++)
			{
				num = (num & 1u) != 0 ? (num >> 1) ^ 0x82F63B78u : num >> 1;
			}
			table[i] = num;
		}
		return table;
	}

	/// <summary>
	/// Continues crc (0 to start) over count bytes of data from offset.
	/// </summary>
	public static uint Compute(uint crc, byte[] data, int offset, int count)
	{
		uint num = crc ^ 0xFFFFFFFFu;
		for (int i = offset; i < offset + count; i++)
		{
			num = (num >> 8) ^ Table[(num ^ data[i]) & 0xFFu];
		}
		return num ^ 0xFFFFFFFFu;
	}
}
