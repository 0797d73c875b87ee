/*
 * Keeps two separate caches, each behind its own lock. The first is a fixed pool of CacheEntry
 * slots sized by settings.eaa() and keyed by each entry's eoo; Store fills it, replacing the slot
 * with the oldest eoq timestamp, and TryLoad reads from it. The second maps integer keys to byte
 * segments held through weak references; Cache fills it and TryCopy reads from it, while Remember
 * keeps recently used segments in a small ring so they stay reachable. All state is created lazily
 * on the first write, and reads made before that report a miss.
 */
using System;
using System.Collections.Generic;

internal sealed class BlockCache
{
    private CacheEntry[] entries;

    private readonly object entryLock = new object();

    private Dictionary<int, CacheEntry> entryIndex;

    /// <summary>
    /// Volatile, so the unlocked checks in EnsureInitialized, TryLoad and TryCopy see the flag only
    /// after the fields assigned before it under the lock.
    /// </summary>
    private volatile bool initialized;

    private CacheSettings settings;

    /// <summary>
    /// Values are weak references, so a segment can be collected once nothing else, such as the
    /// recent ring, holds it; dead entries stay in the map until PruneSegments runs.
    /// </summary>
    private Dictionary<int, WeakReference> segments;

    private object segmentLock;

    /// <summary>
    /// Segment count at which adding a new segment first triggers a prune; it is recomputed after
    /// every prune.
    /// </summary>
    private int pruneThreshold;

    /// <summary>
    /// Ring of recently used segments, and the only strong reference this class holds to them.
    /// </summary>
    private object[] recent;

    private int recentIndex;

    public BlockCache(CacheSettings defaults)
    {
        settings = defaults;
    }

    /// <summary>
    /// Double-checked initialization: the flag is tested once without the lock as a fast path, then
    /// again under entryLock so only one thread allocates the state.
    /// </summary>
    private void EnsureInitialized()
    {
        if (initialized)
        {
            return;
        }
        object obj = entryLock;
        System.Threading.Monitor.Enter(obj);
        try
        {
            if (!initialized)
            {
                // Slots are created up front, but each slot's eon buffer is allocated only when
                // Store first uses that slot.
                entries = new CacheEntry[settings.eaa()];
                for (int i = 0; i < settings.eaa(); i++)
                {
                    entries[i] = new CacheEntry();
                }
                entryIndex = new Dictionary<int, CacheEntry>();
                segments = new Dictionary<int, WeakReference>();
                segmentLock = new object();
                pruneThreshold = settings.eac();
                recent = new object[settings.eae()];
                initialized = true;
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    public void Store(CacheEntry entry)
    {
        EnsureInitialized();
        object obj = entryLock;
        System.Threading.Monitor.Enter(obj);
        try
        {
            // A key that is already cached only gets its timestamp refreshed; the incoming bytes
            // are not copied over the existing ones.
            if (entryIndex.TryGetValue(entry.eoo, out var value) && value != null)
            {
                value.eoq = entry.eoq;
                return;
            }
            // Linear scan for the least recently used slot. Example: with slots stamped 10:00,
            // 09:00 and 11:00, slot 1 is chosen.
            int slot = 0;
            DateTime oldest = entries[0].eoq;
            for (int i = 1; i < settings.eaa(); i++)
            {
                if (entries[i].eoq < oldest)
                {
                    slot = i;
                    oldest = entries[i].eoq;
                }
            }
            value = entries[slot];
            // A null buffer marks a slot that has never been used. Otherwise the evicted key's
            // index entry is set to null instead of being removed, which is why the index can grow
            // larger than the slot count.
            if (value.eon == null)
            {
                value.eon = new byte[settings.dzw()];
            }
            else
            {
                entryIndex[value.eoo] = null;
            }
            CopyEntry(entry, value);
            entryIndex[value.eoo] = value;
            // Null markers build up with each eviction and are swept in one pass once the index
            // holds more than twice the slot count. Example: with 8 slots, the sweep runs when the
            // 17th key is present.
            if (entryIndex.Count > settings.eaa() * 2)
            {
                RemoveEmptyEntries();
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    private void RemoveEmptyEntries()
    {
        // Keys are collected first and removed afterwards, because a Dictionary cannot be changed
        // while it is being enumerated.
        Dictionary<int, CacheEntry> dictionary = entryIndex;
        List<int> list = new List<int>();
        foreach (KeyValuePair<int, CacheEntry> item in dictionary)
        {
            if (item.Value == null)
            {
                list.Add(item.Key);
            }
        }
        foreach (int item2 in list)
        {
            dictionary.Remove(item2);
        }
    }

    /// <summary>
    /// The caller's entry must already have an eon buffer of at least settings.dzw() bytes, since
    /// the cached bytes are copied into it.
    /// </summary>
    public bool TryLoad(int index, ref CacheEntry entry)
    {
        if (!initialized)
        {
            return false;
        }
        object obj = entryLock;
        System.Threading.Monitor.Enter(obj);
        try
        {
            if (entryIndex.TryGetValue(index, out var value) && value != null)
            {
                CopyEntry(value, entry);
                return true;
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
        return false;
    }

    private void CopyEntry(CacheEntry src, CacheEntry dst)
    {
        // The source is stamped with the current time before copying, so a TryLoad hit also
        // refreshes the cached slot's age for the oldest-slot choice in Store.
        src.eoq = DateTime.UtcNow;
        dst.eoo = src.eoo;
        dst.eop = src.eop;
        dst.eoq = src.eoq;
        Buffer.BlockCopy(src.eon, 0, dst.eon, 0, settings.dzw());
    }

    /// <summary>
    /// Compares by reference so a segment is not stored twice; a new segment overwrites the next
    /// position, which wraps to 0 at the end of the ring.
    /// </summary>
    private void Remember(object newKey)
    {
        for (int i = 0; i < recent.Length; i++)
        {
            if (recent[i] == newKey)
            {
                return;
            }
        }
        recent[recentIndex] = newKey;
        recentIndex++;
        if (recentIndex == recent.Length)
        {
            recentIndex = 0;
        }
    }

    /// <summary>
    /// Rebuilds the map with only live entries and sets the next threshold to twice the survivor
    /// count, but never below 10. Example: 7 survivors give 14, and 3 survivors give 10.
    /// </summary>
    private void PruneSegments()
    {
        if (segments.Count >= pruneThreshold)
        {
            Dictionary<int, WeakReference> dictionary = new Dictionary<int, WeakReference>();
            foreach (KeyValuePair<int, WeakReference> item in segments)
            {
                if (item.Value.IsAlive)
                {
                    dictionary.Add(item.Key, item.Value);
                }
            }
            segments = dictionary;
            pruneThreshold = Math.Max(dictionary.Count * 2, 10);
        }
    }

    public void Cache(int key, byte[] buffer, int offset, int length, bool complete)
    {
        EnsureInitialized();
        object obj = segmentLock;
        System.Threading.Monitor.Enter(obj);
        try
        {
            CacheSegment segment = null;
            if (segments.TryGetValue(key, out var reference))
            {
                segment = reference.Target as CacheSegment;
            }
            if (segment != null)
            {
                // An existing segment is refilled only by a longer write; a shorter or equal write
                // leaves the cached bytes and completeness flag unchanged.
                if (segment.Bytes.Length < length)
                {
                    segment.Fill(buffer, offset, length, complete);
                }
            }
            else
            {
                PruneSegments();
                segment = new CacheSegment(buffer, offset, length, complete);
                segments[key] = new WeakReference(segment);
            }
            Remember(segment);
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    /// <summary>
    /// Succeeds with copied equal to length when enough bytes are cached. A shorter segment
    /// succeeds only if it is marked complete, and then copies only what it has. Example: asking
    /// for 64 bytes copies 64 from a 100-byte segment and 50 from a complete 50-byte segment, but
    /// fails on an incomplete 50-byte segment.
    /// </summary>
    public bool TryCopy(int key, byte[] buffer, int offset, int length, out int copied)
    {
        copied = 0;
        if (!initialized)
        {
            return false;
        }
        object obj = segmentLock;
        System.Threading.Monitor.Enter(obj);
        try
        {
            if (!segments.TryGetValue(key, out var reference))
            {
                return false;
            }
            if (!(reference.Target is CacheSegment segment))
            {
                return false;
            }
            byte[] bytes = segment.Bytes;
            int available = bytes.Length;
            copied = length;
            if (available < length)
            {
                if (!segment.IsComplete)
                {
                    return false;
                }
                copied = available;
            }
            Buffer.BlockCopy(bytes, 0, buffer, offset, copied);
            Remember(segment);
            return true;
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    private sealed class CacheSegment
    {
        public byte[] Bytes;

        public bool IsComplete;

        public CacheSegment()
        {
        }

        public CacheSegment(byte[] buffer, int offset, int length, bool complete)
        {
            Fill(buffer, offset, length, complete);
        }

        public void Fill(byte[] buffer, int offset, int length, bool complete)
        {
            // A new array of exactly length bytes is allocated each time, so Bytes.Length is the
            // cached size that Cache and TryCopy compare against.
            Bytes = new byte[length];
            Buffer.BlockCopy(buffer, offset, Bytes, 0, length);
            IsComplete = complete;
        }
    }
}
