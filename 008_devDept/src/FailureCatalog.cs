/// <summary>
/// Holds four shared error descriptors, built when the type is initialized. Each is made from a
/// ResourceOwner code and three resource strings, with null as its last argument.
/// </summary>
internal static class FailureCatalog
{
	/// <summary>
	/// All four descriptors pass the same resource string as their second argument and differ only
	/// in the code and the last two strings.
	/// </summary>
	public static readonly ErrorDescriptor FailureA = new ErrorDescriptor(ResourceOwner.TooManyUniqueViewObjects, ResourceStrings.GetString(984718142), ResourceStrings.GetString(984718113), ResourceStrings.GetString(984718326), null);

	public static readonly ErrorDescriptor FailureB = new ErrorDescriptor(ResourceOwner.DeferredContextMapWithoutInitialDiscard, ResourceStrings.GetString(984718142), ResourceStrings.GetString(984718231), ResourceStrings.GetString(984718420), null);

	public static readonly ErrorDescriptor FailureC = new ErrorDescriptor(ResourceOwner.TooManyUniqueStateObjects, ResourceStrings.GetString(984718142), ResourceStrings.GetString(984718442), ResourceStrings.GetString(984718394), null);

	public static readonly ErrorDescriptor FailureD = new ErrorDescriptor(ResourceOwner.FileNotFound, ResourceStrings.GetString(984718142), ResourceStrings.GetString(984718554), ResourceStrings.GetString(984718581), null);
}
