using System.Collections.Generic;
using System.Linq;

internal sealed class DicomTagSet
{
    private readonly Dictionary<string, CacheEntry> dictionary = new Dictionary<string, CacheEntry>();

    public DicomTagSet()
    {
    }

    public void Register(string ownerType, string ownerMember, string diagnosticId)
    {
        // Only entries whose name equals diagnosticId and whose version equals ownerType are kept.
        // A later entry with the same formatted key overwrites an earlier one.
        foreach (AssemblyDescriptor item in EntryRegistry.GetEntries().Where(ad => ad.GetName().Equals(diagnosticId)).Where(ad => ad.GetVersion().Equals(ownerType)))
        {
            string text = string.Format(StringResolver.Lookup(966123240), item.GetVersion(), ownerMember, item.GetCulture());
            dictionary[text] = new CacheEntry(text, item.GetPublicKey(), item.GetHashAlgorithm());
        }
    }

    public void Clear()
    {
        dictionary.Clear();
    }

    public string GetPrimary(string key)
    {
        // A missing key returns a fixed looked-up default instead of throwing.
        if (!dictionary.ContainsKey(key))
        {
            return StringResolver.Lookup(966122813);
        }
        return dictionary[key].GetThird();
    }

    public string GetSecondary(string key)
    {
        if (!dictionary.ContainsKey(key))
        {
            return StringResolver.Lookup(966122806);
        }
        return dictionary[key].GetSecond();
    }
}
