using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

internal struct StatBuffer
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Mode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Uid;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Gid;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long Time;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal byte[] buffer;

	/// <summary>
	/// The four-byte buffer is created on first use and reused afterwards.
	/// </summary>
	public byte[] GetBuffer()
	{
		return buffer ?? (buffer = new byte[4]);
	}

	internal void Clear(ref StatHeader header)
	{
		header.Reset();
	}

	internal struct StatHeader
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Code;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Status;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Length;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public long Offset;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public long Stamp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Tag;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte reserved1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte reserved2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte reserved3;

		internal void Reset()
		{
		}
	}
}
