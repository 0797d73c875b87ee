/*
 * Reads length-prefixed frames from a stream, or from a byte array, and returns their payloads.
 * ReadPacket reads a 4-byte header, sizes the frame with ieg, reads the rest, and runs iel over
 * the whole frame. DecodePacket does only that final step, and FillBuffer reads until the
 * requested count arrives.
 */
using System;
using System.IO;

internal sealed class PacketFrameReader : PacketTransformBase
{
	public PacketFrameReader(byte[] data, long length) : base(data, length)
	{
	}

	public byte[] ReadPacket(IByteStream stream, ReadOptions options)
	{
		int count = 4;
		byte[] array = new byte[count];
		FillBuffer(stream, array, 0, new int?(array.Length));
		// iel runs on the header alone so the payload length is known before the frame size.
		int num = PacketTransformBase.iej(iel(array, false), 0);
		if (num < 0)
		{
			throw new InvalidDataException("Invalid packet length.");
		}
		int count2 = PacketTransformBase.ieg(num);
		// The frame must hold the 4-byte header plus the payload; for example, a length of 10
		// needs count2 of at least 14.
		if (count2 < 4 || num > count2 - 4)
		{
			throw new InvalidDataException("Invalid packet length.");
		}
		count = count2 - 4;
		byte[] array2 = new byte[count2];
		FillBuffer(stream, array2, 4, new int?(count));
		// The header bytes from the stream go back at the front, so iel sees the frame as it was
		// read.
		Buffer.BlockCopy(array, 0, array2, 0, 4);
		byte[] array3 = iel(array2, false);
		if (array3 == null || array3.Length < 4 || num > array3.Length - 4)
		{
			throw new InvalidDataException("Invalid packet length.");
		}
		byte[] array4 = new byte[num];
		Buffer.BlockCopy(array3, 4, array4, 0, num);
		return array4;
	}

	public byte[] DecodePacket(byte[] packet)
	{
		byte[] array = iel(packet, false);
		int num = PacketTransformBase.iej(array, 0);
		if (num < 0 || array.Length < 4 || num > array.Length - 4)
		{
			throw new InvalidDataException("Invalid packet length.");
		}
		byte[] array2 = new byte[num];
		Buffer.BlockCopy(array, 4, array2, 0, num);
		return array2;
	}

	private static void FillBuffer(IByteStream stream, byte[] buffer, int offset, int? count)
	{
		// A null count fills the buffer from offset to its end.
		int num = count ?? (buffer.Length - offset);
		while (num > 0)
		{
			int num2 = stream.__nda8d8107a8d4d5a1df63d578(buffer, offset, num);
			// A read of zero or fewer bytes means the stream ended before count was met.
			if (num2 <= 0)
			{
				throw new EndOfStreamException();
			}
			offset += num2;
			num -= num2;
		}
	}
}
