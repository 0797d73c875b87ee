/*
 * Plain tree node: parent link, NativeHeader payload, Start and End values, label.
 */
#nullable enable
internal sealed class Node2 {
	public Node2 Parent;
	public NativeHeader Data;
	public uint Start;
	public uint End;
	public string Label;
}
