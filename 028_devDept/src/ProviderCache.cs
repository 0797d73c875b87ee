/*
 * Caches Codec instances by case-insensitive name, loading missing ones once through a shared
 * CodecLoader.
 */
using System;
using System.Collections.Generic;

internal static class ProviderCache
{
    private static readonly Dictionary<string, Codec> providers = new Dictionary<string, Codec>(StringComparer.OrdinalIgnoreCase);

    private static readonly object syncRoot = new object();

    private static readonly CodecLoader loader = new CodecLoader();

    public static bool TryGetProvider(string name, out Codec codec)
    {
        codec = null;
        // The lock spans lookup and load, so concurrent requests for one name load it once.
        lock (syncRoot)
        {
            if (providers.TryGetValue(name, out codec))
            {
                return true;
            }
            if (loader.zam(name, out codec))
            {
                providers[name] = codec;
                return true;
            }
            // Failed loads are not cached, so later calls retry the loader.
            return false;
        }
    }

    public static Codec GetProvider(IByteStreamReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(StringResolver.GetString(-436623401));
        }
        // Reader-based lookups bypass the cache and the lock.
        return loader.zal(reader);
    }
}
