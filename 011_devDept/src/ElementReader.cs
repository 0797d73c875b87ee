/*
 * Reads one element record from a ParameterBlock in one of two layouts chosen by the block's
 * scale. A scale of 9.0 or more reads an extended header, mesh buffers and a count; a lower scale
 * reads a packet, a count and a matrix block. Only the buffers or the matrix block is kept, so the
 * other getter returns null.
 */
using System;

internal sealed class ElementReader
{
	private MatrixBlock tail;
	private MeshBuffersV2 header;

	public ElementReader(Packet packet, int count, MatrixBlock block)
	{
		tail = block;
	}

	public ElementReader(ExtendedHeader extendedHeader, MeshBuffersV2 buffers, int count)
	{
		header = buffers;
	}

	public MatrixBlock GetTail()
	{
		return tail;
	}

	public MeshBuffersV2 GetHeader()
	{
		return header;
	}

	public static ElementReader Read(ParameterBlock block)
	{
		if (block.GetScale() >= 9.0)
		{
			ExtendedHeader extendedHeader = ExtendedHeader.Read(block);
			MeshBuffersV2 buffers = MeshBuffersV2.Create(block, true, false, false);
			int count = block.GetSource().ReadAlignedInt();
			return new ElementReader(extendedHeader, buffers, count);
		}
		Packet packet = Packet.ReadPacket(block, true, false, false);
		int num = block.GetSource().ReadAlignedInt();
		// The older layout allows a count of exactly 1; any other value throws with the count
		// appended to the message.
		if (num != 1)
		{
			throw new ArgumentException(StringResources.GetString(923153188) + num.ToString());
		}
		MatrixBlock matrixBlock = MatrixBlock.Read(block);
		return new ElementReader(packet, num, matrixBlock);
	}
}
