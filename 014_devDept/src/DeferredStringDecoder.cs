internal sealed class DeferredStringDecoder
{
	public readonly string source;

	public readonly CacheSlot holder;

	public readonly AsyncState entry;

	public DeferredStringDecoder(string unencryptedValue, CacheSlot handle, AsyncState field)
	{
		source = unencryptedValue;
		holder = handle;
		entry = field;
	}

	~DeferredStringDecoder()
	{
		lock (entry.SyncRoot)
		{
			if (!entry.IsClosed)
			{
				// Encrypt before removing the reference to the managed object.
				entry.Data = SecureStrings.ProtectString(source);
				entry.IsClosed = true;

				// Wipe the string too.
				SecureStrings.WipeString(source);
			}
		}
	}
}
