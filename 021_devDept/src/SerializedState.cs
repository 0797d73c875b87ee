/*
 * Holds a record count, a byte payload, a timestamp and a version for a SerialNode, each with a
 * getter and a setter and no checks. SetPayload keeps the caller's array reference, so later
 * changes to that array show through GetPayload.
 */
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Windows;

internal sealed class SerializedState : SerialNode
{
	public SerializedState()
	{
	}

	[SpecialName]
	public int GetRecordCount()
	{
		return this.recordCount;
	}

	public void SetRecordCount(int count)
	{
		this.recordCount = count;
	}

	[SpecialName]
	public byte[] GetPayload()
	{
		return this.payload;
	}

	public void SetPayload(byte[] data)
	{
		this.payload = data;
	}

	[SpecialName]
	public long GetTimestamp()
	{
		return this.timestamp;
	}

	public void SetTimestamp(long value)
	{
		this.timestamp = value;
	}

	public int GetVersion()
	{
		return this.version;
	}

	public void SetVersion(int value)
	{
		this.version = value;
	}

	private int recordCount;

	private byte[] payload;

	private long timestamp;

	private int version;
}
