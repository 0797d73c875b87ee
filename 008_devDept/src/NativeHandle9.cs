[System.Runtime.InteropServices.Guid("91886CAF-1C3D-4d2e-A0AB-3E4C7D8D3303")]
internal sealed partial class NativeHandle9 : NativeDrawHandle {
	public NativeHandle9(System.IntPtr nativePointer) : base(nativePointer) {
	}
	/// <summary>
	/// A zero pointer gives null instead of a wrapper.
	/// </summary>
	public static explicit operator NativeHandle9(System.IntPtr nativePointer) {
		if (!(nativePointer == System.IntPtr.Zero)) {
			return new NativeHandle9(nativePointer);
		}
		return null;
	}
	/// <summary>
	/// Returns only the value that GetCountCore writes to its out parameter.
	/// </summary>
	public int GetCount() {
		int count;
		GetCountCore(out count);
		return count;
	}
	public TimingSample GetObject() {
		TimingSample sample;
		GetObjectCore(out sample);
		return sample;
	}
}
