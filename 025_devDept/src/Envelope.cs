/// <summary>
/// Plain carrier of sender, receiver, title, two separator characters and a priority. Its handler
/// also serves as the BindableBase root node.
/// </summary>
internal sealed class Envelope : BindableBase
{
	private OwnerRef handler;

	public uint Priority;

	public Vertex3 Sender;

	public string Title;

	public char Separator;

	public char Delimiter;

	public Vertex3 Receiver;

	public OwnerRef GetHandler()
	{
		return handler;
	}

	public void SetHandler(OwnerRef value)
	{
		handler = value;
	}

	/// <summary>
	/// The root node and the handler are one field, so setting either one changes both.
	/// </summary>
	OwnerRef BindableBase.GetRootNode() { return GetHandler(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetHandler(value); }
}
