/// <summary>
/// Gets or sets the selection filter type, with a method to reset it.
/// </summary>
internal interface ISelectionMode
{
	devDept.Eyeshot.selectionFilterType SelectionMode
	{
		get;
		set;
	}
	void ResetSelectionMode();
}
