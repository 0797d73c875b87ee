/// <summary>
/// Two stages, checking a permission and then committing it, numbered 0 and 1.
/// </summary>
internal enum PermissionStage
{
  CheckPermission = 0,
  Commit = 1,
}
