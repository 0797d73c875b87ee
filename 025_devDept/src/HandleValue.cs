/// <summary>
/// Wraps a single long handle behind getter and setter methods and can turn itself into a
/// serialization surrogate.
/// </summary>
internal sealed class HandleValue
{
	/// <summary>Handle.</summary>
	private long handle;

	public HandleValue(long a) => SetHandle(a);

	public long GetHandle() => handle;

	public void SetHandle(long a) => handle = a;

	public devDept.Serialization.ODA.HandleSurrogate ToSurrogate() => new devDept.Serialization.ODA.HandleSurrogate(this);
}
