/*
 * Bundles a node index, a chain result and a persistent store, each of which is required: the
 * constructor throws ArgumentNullException for any null argument.
 */
using System;

internal sealed class ResolverContext
{
  readonly NodeIndex primary;
  readonly ChainResult secondary;
  readonly IPersistentStore store;

  internal ResolverContext(NodeIndex primaryIndex,
     ChainResult secondaryResult,
     IPersistentStore persistentStore)
  {
    primary = primaryIndex ?? throw new ArgumentNullException(StringTable.plg(-909054398));
    secondary = secondaryResult ?? throw new ArgumentNullException(StringTable.plg(-909054283));
    store = persistentStore ?? throw new ArgumentNullException(StringTable.plg(-909054296));
  }

  [NonLocalized]
  public NodeIndex Primary { get { return primary; } }

  [NonLocalized]
  public ChainResult Secondary { get { return secondary; } }

  internal IPersistentStore GetResolver()
  {
    return store;
  }

  public PdfObject Resolve(CompositeKey key)
  {
    // A key that the store has no block for raises an InvalidOperationException whose message
    // includes the key, so this method never returns null.
    return GetResolver().GetBlock(key) ?? throw new InvalidOperationException(string.Format(StringTable.plg(-908864810), key));
  }
}
