/*
 * Supplies a lazily opened, per-thread stream built from an embedded resource, and hands out
 * CacheSlots objects that all share one token table.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class ResourceHelper
{
	private static TokenTable tokenTable;

	[ThreadStatic]
	private static Stream resourceStream;

	public static string GetResourceKey()
	{
		return StringResources.Resolve(923162605);
	}

	public static Stream GetResourceStream()
	{
		if (resourceStream == null)
		{
			resourceStream = cz.dld(typeof(ResourceHelper).Assembly.GetManifestResourceStream("096a9d7ef61c47bc8effcb77bef36744"), new byte[128], GetResourceKey());
		}
		return resourceStream;
	}

	internal static void NotifyHost(CacheSlots slots)
	{
		CreateCacheSlots().anec(GetResourceStream(), "J&9%;a2Z*;", new object[1] { slots });
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public static CacheSlots CreateCacheSlots()
	{
		// The table is assigned before NotifyHost runs because NotifyHost re-enters this method.
		// The nested call sees the table already set and does not notify again, and the
		// synchronized lock is re-entrant on the same thread.
		bool created = false;
		if (tokenTable == null)
		{
			tokenTable = new TokenTable();
			created = true;
		}
		CacheSlots slots = new CacheSlots(tokenTable);
		if (created)
		{
			NotifyHost(slots);
		}
		return slots;
	}
}
