/// <summary>
/// Marks a member as one of the values a token or operation shows about itself.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = false, Inherited = false)]
internal sealed class DisplayAttribute : System.Attribute
{
}
