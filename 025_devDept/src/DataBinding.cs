/// <summary>
/// Holds an OwnerRef target, reachable both through its own accessors and through BindableBase's
/// root-node methods, plus a public Settings context.
/// </summary>
internal sealed class DataBinding : BindableBase
{
	private OwnerRef target;
	public Settings context;

	public DataBinding()
	{
	}

	public OwnerRef GetTarget()
	{
		return target;
	}

	public void SetTarget(OwnerRef value)
	{
		target = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetTarget(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetTarget(value); }
}
