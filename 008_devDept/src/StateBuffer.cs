/*
 * Value type holding a lazily created 16-byte array, with a nested block of sixteen single-byte
 * fields that Process passes to the block's Finish.
 */
using System.Diagnostics;

internal struct StateBuffer
{
	/// <summary>
	/// The array is allocated on the first call and stored in Bytes; because StateBuffer is a
	/// struct, calling this on a copy stores the array only in that copy, so the original allocates
	/// again on its next call.
	/// </summary>
	public byte[] GetBytes()
	{
		return this.Bytes ?? (this.Bytes = new byte[16]);
	}

	/// <summary>
	/// Taking the block by ref lets Finish act on the caller's block rather than on a copy.
	/// </summary>
	internal void Process(ref StateBuffer.StateBlock block)
	{
		block.Finish();
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal byte[] Bytes;

	internal struct StateBlock
	{
		internal void Finish()
		{
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Byte00;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte01;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte02;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte03;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte04;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte05;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte06;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte07;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte08;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte09;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte10;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte11;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte12;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte13;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte14;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte byte15;
	}
}
