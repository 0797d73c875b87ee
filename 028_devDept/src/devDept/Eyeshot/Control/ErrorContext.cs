namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// What a DetailedException is about; None when no context was given.
	/// </summary>
	internal enum ErrorContext
	{
		None = 0
	}
}
