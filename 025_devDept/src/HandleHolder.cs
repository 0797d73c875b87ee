/*
 * Wraps a mutable handle string and converts itself into an OdDbHandleSurrogate for the ODA
 * serialization layer.
 */
using devDept.Serialization.ODA;

internal sealed class HandleHolder
{
	private string handle;

	public HandleHolder(string handle)
	{
		SetHandle(handle);
	}

	public string GetHandle()
	{
		return handle;
	}

	public void SetHandle(string handle)
	{
		this.handle = handle;
	}

	public OdDbHandleSurrogate ToSurrogate()
	{
		return new OdDbHandleSurrogate(this);
	}
}
