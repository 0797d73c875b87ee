/*
 * Managed copy of a device description held in the nested DeviceInfoNative struct. LoadFromNative
 * copies the nine scalar fields one by one and builds Label from the native struct's inline block
 * of 32 chars, which starts at LabelStart and runs through label1 to label31. ReleaseNativeState
 * hands the native struct to its Reset method. Every field in both structs is marked never
 * browsable, so debugger windows do not list them.
 */
using SharpDX.Mathematics.Interop;
using System;

struct SceneSettings
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public int Version;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public int Flags;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public NativeWindowType Kind;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public int Count;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public RawBool Mode;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public NativeByteFlagA Format;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public NativeByteFlagB Option;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public NativeByteFlagC Extent;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public NativeByteFlagD Limit;
	/// <summary>
	/// Filled by LoadFromNative from the native 32-char block. The other fields map one to one onto
	/// DeviceInfoNative fields of the same name.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]

	public string Label;

	/// <summary>
	/// Takes the native struct by reference so Reset acts on the caller's instance, not a copy.
	/// </summary>
	internal void ReleaseNativeState(ref DeviceInfoNative native)
	{
		native.Reset();
	}

	/// <summary>
	/// Takes the native struct by reference so the label is read in place. The scalar fields are
	/// copied by name, so only the label depends on memory layout.
	/// </summary>
	internal unsafe void LoadFromNative(ref DeviceInfoNative native)
	{
		Version = native.Version;
		Flags = native.Flags;
		Kind = native.Kind;
		Count = native.Count;
		Mode = native.Mode;
		Format = native.Format;
		Option = native.Option;
		Extent = native.Extent;
		Limit = native.Limit;

		// Pinning is needed because a struct reached by reference may live on the managed heap,
		// where the collector could move it while the raw pointer is in use.
		fixed (char* label = &native.LabelStart)
		{
			// The pointer to the first char and the count 32 together cover LabelStart plus the 31
			// char fields that follow it.
			Label = StringMarshaller.abta((IntPtr)label, 32);
		}
	}

	/// <summary>
	/// Fields sit in declaration order, which is the default sequential layout for a C# struct. The
	/// label region relies on that to form one contiguous run of 32 chars.
	/// </summary>
	internal struct DeviceInfoNative
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Version;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Flags;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public NativeWindowType Kind;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Count;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public RawBool Mode;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public NativeByteFlagA Format;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public NativeByteFlagB Option;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public NativeByteFlagC Extent;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public NativeByteFlagD Limit;
		/// <summary>
		/// First of 32 consecutive chars; the other 31 are private and reached only through a
		/// pointer to this one.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public char LabelStart;
		/// <summary>
		/// label1 to label31 only reserve space. Adding, removing or reordering them changes the
		/// length that LoadFromNative's fixed count of 32 assumes.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label1;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label2;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label3;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label4;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label5;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label6;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label7;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label8;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label9;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label10;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label11;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label12;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label13;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label14;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label15;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label16;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label17;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label18;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label19;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label20;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label21;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label22;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label23;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label24;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label25;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label26;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label27;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label28;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label29;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label30;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		char label31;

		internal void Reset()
		{
		}
	}
}
