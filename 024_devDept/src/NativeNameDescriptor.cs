/*
 * Carries a named record between managed and native code. The managed struct holds the name as a
 * string. The nested layout struct holds it as a pointer to an ANSI string in unmanaged memory and
 * copies the other fields one for one. WriteNative allocates that string, ReadNative copies it
 * back and FreeNative releases it, so each WriteNative needs a matching FreeNative.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativeNameDescriptor
{
	#region Classes
	/// <summary>
	/// Sequential layout keeps the fields in declaration order for native code to read.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NativeDescriptorLayout
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr NamePointer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Size;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Flags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public NativeStyle Attributes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Handle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Weight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Style;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Stretch;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Spacing;
	}
	#endregion Classes

	#region Fields
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Name;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Size;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Flags;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeStyle Attributes;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Handle;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Weight;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Style;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Stretch;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Spacing;
	#endregion Fields

	#region Methods
	/// <summary>
	/// Frees only the name buffer that WriteNative allocated. Call it once per written layout,
	/// after native code no longer uses it.
	/// </summary>
	internal void FreeNative(ref NativeDescriptorLayout to)
	{
		Marshal.FreeHGlobal(to.NamePointer);
	}

	internal void ReadNative(ref NativeDescriptorLayout from)
	{
		// Copies the text into a new managed string, so the native buffer may be freed afterward;
		// a zero pointer gives a null Name.
		this.Name = Marshal.PtrToStringAnsi(from.NamePointer);
		this.Size = from.Size;
		this.Flags = from.Flags;
		this.Attributes = from.Attributes;
		this.Handle = from.Handle;
		this.Weight = from.Weight;
		this.Style = from.Style;
		this.Stretch = from.Stretch;
		this.Spacing = from.Spacing;
	}

	internal void WriteNative(ref NativeDescriptorLayout to)
	{
		to.NamePointer = Marshal.StringToHGlobalAnsi(this.Name);
		to.Size = this.Size;
		to.Flags = this.Flags;
		to.Attributes = this.Attributes;
		to.Handle = this.Handle;
		to.Weight = this.Weight;
		to.Style = this.Style;
		to.Stretch = this.Stretch;
		to.Spacing = this.Spacing;
	}
	#endregion Methods
}
