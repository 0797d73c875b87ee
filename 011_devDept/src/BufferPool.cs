/*
 * Caches chunks of a paged file in a fixed set of slots keyed by a nonzero logical address.
 * Acquire hands out a VertexRef to a slot's bytes and serves hits from memory. On a miss it evicts
 * the least recently used slot and refills it through LoadSlot. UseCounter is a shared clock
 * stamped into LastUse on each hit or load, and OpenCount tracks the single handle that Release
 * gives back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class BufferPool
{
	protected internal sealed class PoolSlot
	{
		public ulong Key;

		public byte[] Data = new byte[Limits.MaxChunkSize];

		public int LastUse;
	}

	protected internal int OpenCount;

	protected internal int UseCounter;

	protected internal PagedFile Source;

	protected internal List<PoolSlot> Slots;

	public BufferPool()
	{
	}

	public BufferPool(PagedFile source, int slotCount)
	{
		Source = source;
		if (slotCount == 0)
		{
			throw new Exception();
		}
		Slots = new PoolSlot[slotCount].ToList();
		for (int i = 0; i < slotCount; i++)
		{
			Slots[i] = new PoolSlot();
		}
	}

	public VertexRef Acquire(ulong key, ref byte[] data)
	{
		// Any handle still open is released first, so a new Acquire implicitly gives up the
		// previous one.
		if (OpenCount != 0)
		{
			Release(0u);
		}
		if (OpenCount > 0)
		{
			throw new Exception();
		}
		if (key == 0UL)
		{
			throw new Exception();
		}
		for (int i = 0; i < Slots.Count; i++)
		{
			PoolSlot slot = Slots[i];
			if (key != slot.Key)
			{
				continue;
			}
			UseCounter++;
			slot.LastUse = UseCounter;
			data = slot.Data;
			VertexRef result = new VertexRef(this, (uint)i);
			OpenCount++;
			return result;
		}
		int oldest = 0;
		int oldestUse = Slots[0].LastUse;
		// Strict < keeps the lowest index on ties; e.g. with fresh slots all at LastUse 0, slot 0
		// is filled first.
		for (int j = 0; j < Slots.Count; j++)
		{
			PoolSlot candidate = Slots[j];
			if (candidate.LastUse < oldestUse)
			{
				oldest = j;
				oldestUse = candidate.LastUse;
			}
		}
		LoadSlot(oldest, key, PagedFile.AddressSpace.Logical);
		data = Slots[oldest].Data;
		VertexRef handle = new VertexRef(this, (uint)oldest);
		OpenCount++;
		// On a miss the count is given back before returning, so OpenCount ends at 0 here, whereas
		// a hit leaves it at 1.
		try
		{
			Release(handle.Id);
		}
		catch (Exception ex)
		{
			throw ex;
		}
		return handle;
	}

	private void LoadSlot(int slotIndex, ulong key, PagedFile.AddressSpace space)
	{
		Checkpoint checkpoint = new Checkpoint();
		if (Source.FileHandle == null || !Source.FileHandle.CanSeek)
		{
			Source.FileHandle = new FileStream(Source.FilePath, FileMode.Open, FileAccess.Read);
		}
		Source.SeekTo(key, PagedFile.AddressSpace.Logical);
		byte[] buffer = new byte[4];
		Source.ReadBytes(ref buffer, 4L, 0L);
		using (MemoryStream memoryStream = new MemoryStream(buffer))
		{
			using (BinaryReader binaryReader = new BinaryReader(memoryStream))
			{
				checkpoint.Format = binaryReader.ReadByte();
				checkpoint.Revision = binaryReader.ReadByte();
				checkpoint.Length = binaryReader.ReadUInt16();
			}
		}
		// BinaryReader reads the length little-endian, and the bytes read, header included, number
		// the length plus one; e.g. a length of 16 reads 17 bytes, which must fit
		// Limits.MaxChunkSize.
		if (checkpoint.Length + 1 > Limits.MaxChunkSize)
		{
			throw new Exception();
		}
		PoolSlot slot = Slots[slotIndex];
		if (Source.FileHandle == null || !Source.FileHandle.CanSeek)
		{
			Source.FileHandle = new FileStream(Source.FilePath, FileMode.Open, FileAccess.Read);
		}
		// Clearing the key first means a read that throws leaves a slot no Acquire can match,
		// since key 0 is rejected there.
		slot.Key = 0UL;
		slot.Data = new byte[checkpoint.Length + 1];
		Source.SeekTo(key, PagedFile.AddressSpace.Logical);
		Source.ReadBytes(ref slot.Data, checkpoint.Length + 1, 0L);
		switch (checkpoint.Format)
		{
		case 1:
			new PayloadReader(slot.Data);
			break;
		case 0:
		case 2:
			break;
		default:
			throw new Exception();
		}
		slot.Key = key;
		UseCounter++;
		slot.LastUse = UseCounter;
	}

	protected internal void Release(uint id)
	{
		if (OpenCount != 1)
		{
			throw new Exception();
		}
		OpenCount--;
	}
}
