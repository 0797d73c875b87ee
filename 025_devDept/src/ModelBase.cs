/// <summary>
/// Abstract base whose public registry is created per instance and returned as BindableBase.
/// </summary>
internal abstract class ModelBase : uc
{
	public BindableBase GetRegistry()
	{
		return this.Registry;
	}

	public cei Registry = new cei();
}
