/// <summary>
/// Holds three optional settings: name, description and priority. Each setter also raises a
/// matching flag, so a caller can tell a value that was never assigned from one set explicitly to
/// null, empty or zero. The flags can only become true; nothing in this class clears them.
/// </summary>
internal sealed class ChangeTrackedSettings
{
	private string name;
	private bool nameSet;
	private string description;
	private bool descriptionSet;
	private int priority;
	private bool prioritySet;

	public ChangeTrackedSettings()
	{
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
		SetIsNameSet(true);
	}

	public bool IsNameSet()
	{
		return nameSet;
	}

	private void SetIsNameSet(bool value)
	{
		nameSet = value;
	}

	public string GetDescription()
	{
		return description;
	}

	public void SetDescription(string value)
	{
		description = value;
		SetIsDescriptionSet(true);
	}

	public bool IsDescriptionSet()
	{
		return descriptionSet;
	}

	private void SetIsDescriptionSet(bool value)
	{
		descriptionSet = value;
	}

	public int GetPriority()
	{
		return priority;
	}

	public void SetPriority(int value)
	{
		priority = value;
		SetIsPrioritySet(true);
	}

	public bool IsPrioritySet()
	{
		return prioritySet;
	}

	private void SetIsPrioritySet(bool value)
	{
		prioritySet = value;
	}
}
