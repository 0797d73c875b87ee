/// <summary>
/// Carries a single ValidationContext reference.
/// </summary>
internal sealed class ValidationContextHolder
{
	public ValidationContext Context;
}
