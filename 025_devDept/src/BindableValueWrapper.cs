/// <summary>
/// Holds an EntryRecord target beside a private root OwnerRef that code outside the struct reads
/// and writes only through the getter and setter pair.
/// </summary>
internal struct BindableValueWrapper : global::BindableBase {
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private global::OwnerRef rootNode;
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::EntryRecord Target;
	[global::System.Runtime.CompilerServices.SpecialName]
	public global::OwnerRef GetRootNode() {
		return this.rootNode;
	}
	[global::System.Runtime.CompilerServices.SpecialName]
	public void SetRootNode(global::OwnerRef value) {
		this.rootNode = value;
	}
}
