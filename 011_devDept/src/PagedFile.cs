/*
 * Reads a file laid out as 1024-byte pages, each holding 1020 data bytes and a 4-byte CRC32C
 * trailer. Callers work in logical offsets that skip the trailers. PhysicalOffset and
 * LogicalOffset convert between the two, and SplitOffset breaks the current position into a page
 * and an offset. ReadBytes copies a logical range page by page, verifies checksums at the rate set
 * by checkPercent, and leaves the file positioned after the range. The SeekBuffer and buffer path
 * is used only when Stage is negative and buffer is set; the read-only constructor sets Stage to
 * 3.
 */
using System;
using System.IO;

internal sealed partial class PagedFile
{
	/// <summary>
	/// Logical offsets count data bytes only; physical offsets count every byte of the file,
	/// including the 4-byte CRC trailer that ends each 1024-byte page.
	/// </summary>
	internal enum AddressSpace
	{
		Logical,
		Physical
	}

	/// <summary>
	/// Only OC_READ_ONLY (0) opens the file.
	/// </summary>
	internal enum OpenMode
	{
		OC_READ_ONLY
	}

	public string FilePath;

	/// <summary>
	/// Percentage of pages whose CRC ReadBytes verifies: 100 checks every page and 0 checks none.
	/// </summary>
	private int checkPercent = 100;

	public int Stage = -1;

	private ulong logicalLength;

	private ulong physicalLength;

	private bool isOpenedForRead;

	private SeekableBuffer buffer;

	public FileStream FileHandle;

	public PagedFile()
	{
	}

	public PagedFile(string fileName, OpenMode readFlag, int check)
	{
		FilePath = fileName.Trim();
		checkPercent = check;
		// For any other mode, the constructor returns with FileHandle null and both lengths still
		// 0.
		if ((int)readFlag != 0)
		{
			return;
		}

		FileHandle = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
		Stage = 3;
		isOpenedForRead = true;
		if (buffer == null && FileHandle != null)
		{
			// Seeking to the end measures the physical length but leaves the position there, so
			// reads seek explicitly. The logical length is derived once and cached.
			physicalLength = (ulong)FileHandle.Seek(0L, SeekOrigin.End);
		}
		else
		{
			physicalLength = SeekBuffer(0L, ReadKind.ModeTwo);
		}

		logicalLength = LogicalOffset(physicalLength);
	}

	private ulong SeekBuffer(long virtualAddress, int bytesToRead)
	{
		if (Stage < 0 && buffer != null)
		{
			ulong num = (ulong)virtualAddress;
			if (buffer.Seek(num, bytesToRead))
			{
				return buffer.GetPosition();
			}
		}

		return 0uL;
	}

	public ulong PhysicalOffset(ulong page)
	{
		// For example, logical 2050 is page 2, offset 10, which is physical 2058.
		ulong pageIndex = page / 1020;
		ulong pageOffset = page - pageIndex * 1020;
		return pageIndex * 1024 + pageOffset;
	}

	public ulong LogicalOffset(ulong block_addr)
	{
		// An offset that falls inside a trailer clamps to the end of the page's data. Physical
		// 2048 gives logical 2040, and physical 1023 gives 1020.
		ulong pageIndex = block_addr >> 10;
		ulong pageOffset = block_addr & 0x3FF;
		return pageIndex * 1020 + Math.Min(pageOffset, 1020uL);
	}

	/// <summary>
	/// Reads the pages covering numOfNodes bytes from the current logical position into a scratch
	/// buffer. The header fields, however, come from a second stream on the same path, read from
	/// byte 0, and afterwards the end position is passed to TouchPage.
	/// </summary>
	public void ReadHeader(ref VolumeHeader rhsTree, int numOfNodes, int anchor)
	{
		ulong endOffset = CurrentOffset(AddressSpace.Logical) + (ulong)numOfNodes;
		GetLength(AddressSpace.Logical);
		ulong page = 0uL;
		long offset = 0L;
		SplitOffset(ref page, ref offset, AddressSpace.Logical);
		long chunkLength = Math.Min(numOfNodes, 1020L - offset);
		byte[] pageBuffer = new byte[1024];
		while (numOfNodes > 0)
		{
			ReadPage(ref pageBuffer, page);
			numOfNodes -= (int)chunkLength;
			offset = 0L;
			page++;
			chunkLength = Math.Min(numOfNodes, 1020);
		}

		ReadHeaderFields(ref rhsTree, FileHandle, anchor);
		TouchPage(endOffset, AddressSpace.Logical, FileHandle);
	}

	public static uint ReverseWordBytes(uint value)
	{
		// Reverses the four bytes: 0x11223344 becomes 0x22114433 after the pair swap, then
		// 0x44332211 after the half swap.
		value = ((value << 8) & 0xFF00FF00u) | ((value >> 8) & 0xFF00FFu);
		return (value << 16) | (value >> 16);
	}

	public static void VerifyPage(byte[] data, ulong page)
	{
		// The CRC covers the 1020 data bytes and is byte-reversed before comparison with the
		// trailer, which BitConverter reads in machine byte order.
		uint computedCrc = Crc32C.Compute(0u, data, 0, 1020);
		computedCrc = ReverseWordBytes(computedCrc);
		uint storedCrc = BitConverter.ToUInt32(data, 1020);
		if (computedCrc != storedCrc)
		{
			throw new Exception($"{StringResources.GetString(922957742)}{computedCrc}{StringResources.GetString(922957707)}{storedCrc}{StringResources.GetString(922957691)}{page}");
		}
	}

	public static uint ComputeChecksum(byte[] checksumBytes, int length)
	{
		if (checksumBytes == null || length <= 0 || length > checksumBytes.Length)
		{
			throw new ArgumentException(StringResources.GetString(922957677));
		}

		// After the argument checks, returns the CRC of the first 1020 bytes, byte-reversed as in
		// VerifyPage.
		return ReverseBytes(Crc32C.Compute(0u, checksumBytes, 0, 1020));
	}

	public static uint ReverseBytes(uint value)
	{
		value = ((value << 8) & 0xFF00FF00u) | ((value >> 8) & 0xFF00FFu);
		return (value << 16) | (value >> 16);
	}

	/// <summary>
	/// Reads a fixed layout from the file start, little-endian as BinaryReader reads it: 8 ASCII
	/// identifier bytes, Major and Minor as 32-bit values, then Size, RootAddress, Used and Free as
	/// 64-bit values.
	/// </summary>
	private void ReadHeaderFields(ref VolumeHeader rhsTree, FileStream dbFileSource, int threadId)
	{
		using FileStream input = new FileStream(dbFileSource.Name, FileMode.Open, FileAccess.Read);
		BinaryReader binaryReader = new BinaryReader(input);
		try
		{
			byte[] bytes = binaryReader.ReadBytes(8);
			rhsTree.Ident = System.Text.Encoding.ASCII.GetChars(bytes);
			rhsTree.Major = binaryReader.ReadUInt32();
			rhsTree.Minor = binaryReader.ReadUInt32();
			rhsTree.Size = binaryReader.ReadUInt64();
			rhsTree.RootAddress = binaryReader.ReadUInt64();
			rhsTree.Used = binaryReader.ReadUInt64();
			rhsTree.Free = binaryReader.ReadUInt64();
			input.Close();
		}
		finally
		{
			((IDisposable)binaryReader)?.Dispose();
		}
	}

	public void ReadPage(ref byte[] readBuffer, ulong page)
	{
		// Reads a whole physical page, trailer included, starting at page·1024. Without a handle,
		// the buffer is left as it was.
		if (FileHandle != null)
		{
			SeekTo(page * 1024, AddressSpace.Physical);
		}
		else
		{
			return;
		}

		if (Stage < 0 && buffer != null)
		{
			buffer.Read(readBuffer, 1024uL);
		}
		else
		{
			FileHandle.Read(readBuffer, 0, 1024);
		}
	}

	public void TouchPage(ulong pageOrBlock_Addr, AddressSpace pibFlag, FileStream binary_writer)
	{
		// Converts a logical address to physical unless it is marked physical; the call only has
		// an effect through SeekBuffer's buffer path.
		long virtualAddress = ((pibFlag != AddressSpace.Physical) ? ((long)PhysicalOffset(pageOrBlock_Addr)) : ((long)pageOrBlock_Addr));
		SeekBuffer(virtualAddress, ReadKind.ModeNone);
	}

	public void SplitOffset(ref ulong page, ref long offset, AddressSpace flag)
	{
		ulong position = CurrentOffset(flag);
		// Physical pages are 1024 bytes, so a shift and a mask split the position; logical pages
		// hold 1020 bytes, so logical 2050 splits into page 2, offset 10.
		if (flag == AddressSpace.Physical)
		{
			page = position >> 10;
			offset = (long)position & 0x3FFL;
		}
		else
		{
			page = position / 1020;
			offset = (long)position - (long)page * 1020L;
		}
	}

	public ulong GetLength(AddressSpace flag)
	{
		if (flag == AddressSpace.Physical)
		{
			// A read-only opening cached the length. Otherwise the length is measured, which
			// leaves the position at the start of the file.
			if (isOpenedForRead)
			{
				return physicalLength;
			}

			FileHandle.Seek(0L, SeekOrigin.Current);
			long fileLength = FileHandle.Seek(0L, SeekOrigin.End);
			FileHandle.Seek(0L, SeekOrigin.Begin);
			return (ulong)fileLength;
		}

		return logicalLength;
	}

	private ulong CurrentOffset(AddressSpace no)
	{
		ulong physicalPosition = (ulong)FileHandle.Seek(0L, SeekOrigin.Current);
		if (no == AddressSpace.Physical)
		{
			return physicalPosition;
		}

		return LogicalOffset(physicalPosition);
	}

	public void SeekTo(ulong pageOrBlock_Addr, AddressSpace pibFlag)
	{
		long offset = ((pibFlag != AddressSpace.Physical) ? ((long)PhysicalOffset(pageOrBlock_Addr)) : ((long)pageOrBlock_Addr));
		FileHandle.Seek(offset, SeekOrigin.Begin);
	}

	public void ReadBytes(ref byte[] readBuffer, long tailKeySize, long numOfNodes)
	{
		long endOffset = (long)(CurrentOffset(AddressSpace.Logical) + (ulong)tailKeySize);
		ulong totalLength = GetLength(AddressSpace.Logical);
		// Reading past the logical length throws before any page is read.
		if (endOffset > (long)totalLength)
		{
			throw new Exception();
		}

		ulong page = 0uL;
		long offset = 0L;
		SplitOffset(ref page, ref offset, AddressSpace.Logical);
		// The first chunk runs from the offset to the end of the page's data. Later chunks are
		// whole 1020-byte pages or the remainder.
		long chunkLength = Math.Min(tailKeySize, 1020L - offset);
		byte[] pageBuffer = new byte[1024];
		int copiedCount = 0;
		while (tailKeySize > 0)
		{
			ReadPage(ref pageBuffer, page);
			switch (checkPercent)
			{
			case 100:
				VerifyPage(pageBuffer, page);
				break;
			default:
			{
				// Other rates check every checkInterval-th page by index, plus any page read while
				// fewer than 1024 bytes remain. A rate of 25 gives interval 4, so pages 0, 4, 8
				// and so on are checked.
				uint checkInterval = (uint)Math.Round(100.0 / (double)checkPercent);
				if (page % checkInterval == 0L || tailKeySize < 1024)
				{
					VerifyPage(pageBuffer, page);
				}

				break;
			}
			case 0:
				break;
			}

			Array.Copy(pageBuffer, (int)offset, readBuffer, copiedCount, (int)chunkLength);
			copiedCount += (int)chunkLength;
			tailKeySize -= chunkLength;
			offset = 0L;
			page++;
			chunkLength = Math.Min(tailKeySize, 1020L);
		}

		// The page reads left the position at a page boundary; this moves it to just after the
		// range.
		SeekTo((ulong)endOffset, AddressSpace.Logical);
	}
}
