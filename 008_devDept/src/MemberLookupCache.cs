/// <summary>
/// Caches pairs of values from the default exported-member list under composite string keys and
/// answers lookups from them. Populate keeps only members matching both an owner and a type name,
/// and builds each key from the member's type name, the caller's qualifier and the member name.
/// Entries build up over Populate calls until Clear empties them. Lookups of a missing key return a
/// fixed looked-up string instead of throwing.
/// </summary>
internal sealed class MemberLookupCache {
    private readonly System.Collections.Generic.Dictionary<string, CacheEntry> entries = new System.Collections.Generic.Dictionary<string, CacheEntry>();
    public MemberLookupCache() {
    }
    public void Populate(string typeName, string qualifier, string ownerName) {
        MemberLookupCache.MemberFilter filter = new MemberLookupCache.MemberFilter();
        filter.ownerName = ownerName;
        filter.typeName = typeName;
        foreach (ExportedMember member in System.Linq.Enumerable.Where<ExportedMember>(System.Linq.Enumerable.Where<ExportedMember>((System.Collections.Generic.IEnumerable<ExportedMember>)DefaultEntries.GetEntries(), new System.Func<ExportedMember, bool>(filter.MatchesOwner)), new System.Func<ExportedMember, bool>(filter.MatchesName))) {
            string key = string.Format(ResourceStrings.GetString(984771573), (object)member.GetTypeName(), (object)qualifier, (object)member.GetMemberName());
            // A repeated key overwrites the earlier entry, so the last matching member wins.
            entries[key] = new CacheEntry(key, member.GetFirstValue(), member.GetSecondValue());
        }
    }
    public void Clear() {
        entries.Clear();
    }
    /// <summary>
    /// Returns the entry's second value; ResolveSecondary below returns the first.
    /// </summary>
    public string ResolvePrimary(string key) {
        if (!entries.ContainsKey(key)) {
            return ResourceStrings.GetString(984770869);
        }
        return entries[key].GetSecondValue();
    }
    public string ResolveSecondary(string key) {
        if (!entries.ContainsKey(key)) {
            return ResourceStrings.GetString(984770860);
        }
        return entries[key].GetFirstValue();
    }
    /// <summary>
    /// Holds the owner and type name for the two Where filters, and a member passes only if both
    /// match. string.Equals(string) compares ordinally and is case-sensitive.
    /// </summary>
    private sealed class MemberFilter {
        public string ownerName;
        public string typeName;
        public MemberFilter() {
        }
        internal bool MatchesOwner(ExportedMember member) {
            return member.GetOwnerName().Equals(ownerName);
        }
        internal bool MatchesName(ExportedMember member) {
            return member.GetTypeName().Equals(typeName);
        }
    }
}
