/*
 * Copies a buffer description (name, usage kind, byte size, data pointer) between this managed
 * struct and its native layout NativeBufferDescriptor. WriteNative puts a name pointer from
 * StringMarshaller.StringToHGlobalAnsi into the native struct. ReleaseNative, through FreeNative,
 * releases that pointer with Marshal.FreeHGlobal, so each WriteNative needs one matching release.
 */
using System;
using System.Runtime.InteropServices;

internal struct BufferDescriptor
{
	public string name;
	public BufferUsageKind usage;
	internal int sizeInBytes;
	internal System.IntPtr dataPointer;

	public BufferView ToNativeBuffer()
	{
		return new BufferView(this.dataPointer, (long)this.sizeInBytes, true, true);
	}

	internal void ReleaseNative(ref BufferDescriptor.NativeBufferDescriptor native)
	{
		native.FreeNative();
	}

	internal void ReadNative(ref BufferDescriptor.NativeBufferDescriptor native)
	{
		// A zero name pointer reads back as null, mirroring WriteNative, which writes a null name
		// as zero.
		this.name = native.namePtr == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(native.namePtr);
		this.usage = native.usage;
		this.sizeInBytes = native.sizeInBytes;
		this.dataPointer = native.dataPointer;
	}

	internal void WriteNative(ref BufferDescriptor.NativeBufferDescriptor native)
	{
		native.namePtr = this.name == null ? System.IntPtr.Zero : StringMarshaller.StringToHGlobalAnsi(this.name);
		native.usage = this.usage;
		native.sizeInBytes = this.sizeInBytes;
		native.dataPointer = this.dataPointer;
	}

	internal struct NativeBufferDescriptor
	{
		public System.IntPtr namePtr;
		public BufferUsageKind usage;
		public int sizeInBytes;
		public System.IntPtr dataPointer;
		internal void FreeNative()
		{
			if (this.namePtr != System.IntPtr.Zero) {
				System.Runtime.InteropServices.Marshal.FreeHGlobal(this.namePtr);
			}
		}
	}
}
