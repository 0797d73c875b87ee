internal sealed class Identifiers {
	public Identifiers() {
	}
	/// <summary>
	/// Parsed during type initialization, so a malformed string makes the first use of the type
	/// throw TypeInitializationException.
	/// </summary>
	public static readonly System.Guid ClassId = new System.Guid(ResourceStrings.GetString(984717539));
}
