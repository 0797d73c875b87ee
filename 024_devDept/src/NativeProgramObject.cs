/*
 * Wraps a native program object whose handle starts at zero and is passed to the session's
 * CreateProgram call, optionally with binding entries. Each call to GetDescriptor reads the
 * current state again.
 */
using System;
using System.Runtime.InteropServices;

[Guid("6f15aaf2-d208-4e89-9ab4-489535d34f9c")]
internal partial class NativeProgramObject : NativeHandleBase3
{
	public NativeProgramObject(NativeSession session, ProgramStateDescriptor state)
		: base(IntPtr.Zero)
	{
		session.CreateProgram(ref state, null, this);
	}

	public NativeProgramObject(NativeSession session, ProgramStateDescriptor state, params Location[] locations)
		: base(IntPtr.Zero)
	{
		BindingEntry[] array = null;
		// A null or empty locations array leaves array null, so CreateProgram receives null
		// bindings, as with the first constructor.
		if (locations != null && locations.Length != 0)
		{
			array = new BindingEntry[locations.Length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i].Name = locations[i].Name;
				array[i].Index = locations[i].Index;
			}
		}
		session.CreateProgram(ref state, array, this);
	}

	public NativeProgramObject(NativeSession session, ProgramStateDescriptor state, BindingEntry[] bindings)
		: base(IntPtr.Zero)
	{
		session.CreateProgram(ref state, bindings, this);
	}

	public NativeProgramObject(IntPtr handle)
		: base(handle)
	{
	}

	/// <summary>
	/// Reads a fresh descriptor, then derives fontSize from scale and the descriptor's Y, and the
	/// result from scale, height and its Width.
	/// </summary>
	public override int QueryInfo(int scale, int height, out int fontSize)
	{
		ProgramStateDescriptor state = GetDescriptor();
		fontSize = NativeHandleBase3.ShiftClamp(scale, state.Y);
		return NativeHandleBase3.MultiplyAdd(scale, height, state.Width);
	}

	/// <summary>
	/// Returns null for a zero handle rather than a wrapper.
	/// </summary>
	public static explicit operator NativeProgramObject(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new NativeProgramObject(handle);
		}
		return null;
	}

	public ProgramStateDescriptor GetDescriptor()
	{
		ProgramStateDescriptor p;
		ReadDescriptor(out p);
		return p;
	}
}
