namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Message texts of the control, looked up by name in its embedded resources (null where they
	/// hold none).
	/// </summary>
	internal static class Messages
	{
		/// <summary>Text of the message box the share button shows.</summary>
		internal static string ShareToolBarButton10 => Localization.GetString(nameof(ShareToolBarButton10), Localization.UsedCulture);

		/// <summary>Caption of the message box the share button shows.</summary>
		internal static string ShareToolBarButton11 => Localization.GetString(nameof(ShareToolBarButton11), Localization.UsedCulture);
	}
}
