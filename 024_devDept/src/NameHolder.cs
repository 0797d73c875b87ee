/// <summary>
/// Holds one name string, assigned by the constructor and read through GetName.
/// </summary>
internal sealed class NameHolder<T0, T1>
{
    private string name;

    public NameHolder(string value)
	{
		SetName(value);
	}

	public string GetName()
	{
		return name;
	}

	private void SetName(string value)
	{
		name = value;
	}
}
