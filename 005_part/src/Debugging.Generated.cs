/// <summary>
/// Builds four shared read-only error descriptors once, when the class is first used. Each one
/// pairs a different ComResult code with three strings looked up from Resources and passes null as
/// its last argument. All four use the same resource key for their first string.
/// </summary>
static class ErrorDescriptors {
	public static readonly ErrorDescriptor FailureDescriptorA = new ErrorDescriptor(ComResult.MoreData, Resources.GetString(1490712140), Resources.GetString(1490712179), Resources.GetString(1490712452), null);
	public static readonly ErrorDescriptor FailureDescriptorB = new ErrorDescriptor(ComResult.Unsupported, Resources.GetString(1490712140), Resources.GetString(1490712485), Resources.GetString(1490712550), null);
	public static readonly ErrorDescriptor FailureDescriptorC = new ErrorDescriptor(ComResult.InvalidCall, Resources.GetString(1490712140), Resources.GetString(1490712376), Resources.GetString(1490712392), null);
	public static readonly ErrorDescriptor FailureDescriptorD = new ErrorDescriptor(ComResult.NotFound, Resources.GetString(1490712140), Resources.GetString(1490712424), Resources.GetString(1490711687), null);
}
