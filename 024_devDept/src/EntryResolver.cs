/*
 * Finds PrefixCodeDecoder instances by case-insensitive name under one lock, caching what the
 * shared ResourceHost returns, and passes streams straight to that host.
 */
using System;
using System.Collections.Generic;

internal static class EntryResolver
{
	private static readonly Dictionary<string, PrefixCodeDecoder> Decoders = new Dictionary<string, PrefixCodeDecoder>(StringComparer.OrdinalIgnoreCase);
	private static readonly object SyncRoot = new object();
	private static readonly ResourceHost Host = new ResourceHost();

	public static bool TryResolve(string name, out PrefixCodeDecoder decoder)
	{
		decoder = null;

		lock (SyncRoot)
		{
			if (Decoders.TryGetValue(name, out decoder))
				return true;

			// Only successful lookups are cached, so a missing name is asked of the host again on
			// every call.
			if (Host.inv(name, out decoder))
			{
				Decoders[name] = decoder;
				return true;
			}

			return false;
		}
	}

	public static PrefixCodeDecoder Resolve(IByteStream2 stream)
	{
		if (stream == null)
			throw new ArgumentNullException(StringTable.GetString(873956833));

		return Host.inu(stream);
	}
}
