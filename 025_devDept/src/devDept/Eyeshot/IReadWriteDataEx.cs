namespace devDept.Eyeshot
{
	/// <summary>
	/// An item of a CAD file that can come from an external reference: the name it had in the
	/// referenced drawing, empty for an item of the drawing itself.
	/// </summary>
	internal interface IReadWriteDataEx
	{
		string XRefName { get; }
	}
}
