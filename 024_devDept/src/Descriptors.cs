using System.Runtime.InteropServices;
internal static class Descriptors {
	/// <summary>
	/// The four descriptors use consecutive codes, one apart, and share the same first string.
	/// </summary>
	public static readonly ErrorInfo FirstDescriptor = new ErrorInfo((ComInterface2)(-2005139455), StringTable.GetString(873901253), StringTable.GetString(873901346), StringTable.GetString(873901426), null);
	public static readonly ErrorInfo SecondDescriptor = new ErrorInfo((ComInterface2)(-2005139454), StringTable.GetString(873901253), StringTable.GetString(873901394), StringTable.GetString(873901491), null);
	public static readonly ErrorInfo ThirdDescriptor = new ErrorInfo((ComInterface2)(-2005139453), StringTable.GetString(873901253), StringTable.GetString(873901478), StringTable.GetString(873901553), null);
	public static readonly ErrorInfo FourthDescriptor = new ErrorInfo((ComInterface2)(-2005139452), StringTable.GetString(873901253), StringTable.GetString(873901520), StringTable.GetString(873898515), null);
}
