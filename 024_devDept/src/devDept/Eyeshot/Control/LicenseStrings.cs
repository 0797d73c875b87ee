namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// The licence texts the control shows, looked up by name in the embedded resources (null
	/// where they are not embedded).
	/// </summary>
	internal static class LicenseStrings
	{
		internal static string EvaluationMessage => Localization.GetString(nameof(EvaluationMessage), Localization.UsedCulture);
	}
}
