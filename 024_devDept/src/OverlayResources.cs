/// <summary>
/// The texts the workspace draws over the scene, read by name from the control's embedded resources (null where
/// they hold no such text).
/// </summary>
internal static class OverlayResources
{
	internal static string NoticeText => devDept.Geometry.Utility.Tr(nameof(NoticeText));
}
