using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

internal struct FixedBuffer
{
	internal byte[] Bytes;

	/// <summary>
	/// Allocated lazily on first access, so a default struct stays empty until it is read. Because
	/// this is a struct, copies made before that first call each allocate their own array.
	/// </summary>
	public byte[] GetBytes() => Bytes ?? (Bytes = new byte[16]);

	void SetBytes(byte[] b) => Bytes = b;

	internal void CopyFrom(ref FixedBufferLayout a)
	{
	}

	/// <summary>Takes the sixteen bytes of the native layout into the buffer.</summary>
	internal unsafe void ReadFrom(ref FixedBufferLayout a)
	{
		byte[] bytes = GetBytes();
		fixed (byte* p = &a.Byte0)
		{
			for (int i = 0; i < 16; i++)
				bytes[i] = p[i];
		}
	}

	/// <summary>Writes the buffer's sixteen bytes into the native layout.</summary>
	internal unsafe void WriteTo(ref FixedBufferLayout a)
	{
		byte[] bytes = GetBytes();
		fixed (byte* p = &a.Byte0)
		{
			for (int i = 0; i < 16; i++)
				p[i] = bytes[i];
		}
	}

	/// <summary>
	/// Sixteen single-byte fields laid out in order, matching the 16-byte size of the buffer above.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct FixedBufferLayout
	{
		public byte Byte0;
		public byte Byte1;
		public byte Byte2;
		public byte Byte3;
		public byte Byte4;
		public byte Byte5;
		public byte Byte6;
		public byte Byte7;
		public byte Byte8;
		public byte Byte9;
		public byte Byte10;
		public byte Byte11;
		public byte Byte12;
		public byte Byte13;
		public byte Byte14;
		public byte Byte15;
	}
}
