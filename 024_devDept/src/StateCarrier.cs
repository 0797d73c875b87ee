/*
 * Holds a native state plus three pointer-sized values and copies them to and from StateRecord,
 * which mirrors the same fields in the same order. Load fills this carrier from a record, Save
 * writes it back, and Acquire passes only the state part.
 */
using System.Runtime.InteropServices;

internal struct StateCarrier
{
	public NativeState State;
	public nint Mark;
	public nint Position;
	public nint Limit;

	internal void Acquire(ref StateRecord record)
	{
		State.ywu(ref record.State);
	}

	internal void Load(ref StateRecord record)
	{
		State.ywv(ref record.State);
		Mark = record.Mark;
		Position = record.Position;
		Limit = record.Limit;
	}

	internal void Save(ref StateRecord record)
	{
		State.yww(ref record.State);
		record.Mark = Mark;
		record.Position = Position;
		record.Limit = Limit;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct StateRecord
	{
		public NativeState.Node State;
		public nint Mark;
		public nint Position;
		public nint Limit;
	}
}
