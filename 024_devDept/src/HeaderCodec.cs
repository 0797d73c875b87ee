using System.Runtime.InteropServices;
internal struct HeaderCodec {
	public FixedBuffer Header;
	public global::System.Guid Identifier;
	public nint Pointer;
	public int Length;
	/// <summary>
	/// Copies only the header, leaving Identifier, Pointer and Length unchanged.
	/// </summary>
	internal void LoadHandle(ref HeaderCodec.HeaderData data) {
		Header.CopyFrom(ref data.Header);
	}
	internal void ReadFrom(ref HeaderCodec.HeaderData data) {
		Header.ReadFrom(ref data.Header);
		Identifier = data.Identifier;
		Pointer = data.Pointer;
		Length = data.Length;
	}
	internal void WriteTo(ref HeaderCodec.HeaderData data) {
		Header.WriteTo(ref data.Header);
		data.Identifier = Identifier;
		data.Pointer = Pointer;
		data.Length = Length;
	}
	/// <summary>
	/// Sequential Unicode layout, so field order here fixes the marshaled form; reordering changes
	/// what native code sees.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	internal struct HeaderData {
		public FixedBuffer.FixedBufferLayout Header;
		public global::System.Guid Identifier;
		public nint Pointer;
		public int Length;
	}
}
