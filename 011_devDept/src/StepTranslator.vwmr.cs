using System;

/// <summary>
/// Keeps one static list of path checkers, starting with a bco instance and growing through
/// RegisterProvider. Every lookup scans the list in order and uses the first entry whose IsValid
/// accepts the path, so earlier registrations win. The open and save methods cast each entry to the
/// store interface they need. They throw when no entry accepts the path.
/// </summary>
internal static class ProviderRegistry
{
    private static System.Collections.Generic.List<IPathChecker> providers;
    static ProviderRegistry()
    {
        providers = new System.Collections.Generic.List<IPathChecker>();
        providers.Add(new bco());
    }

    /// <summary>
    /// Appends without checking for duplicates or null; a null entry makes HasProvider throw when
    /// it is reached.
    /// </summary>
    public static void RegisterProvider(IPathChecker provider)
    {
        providers.Add(provider);
    }

    /// <summary>
    /// Unlike the methods below, this scan does not skip null entries.
    /// </summary>
    public static bool HasProvider(string path)
    {
        foreach (IPathChecker item in providers)
        {
            if (item.IsValid(path))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// foreach casts every entry to IModelDocumentStore, so an earlier entry lacking that interface
    /// throws an InvalidCastException. Null entries are skipped, and a path that no entry accepts
    /// throws.
    /// </summary>
    public static IDocumentModel ResolveProvider(string path)
    {
        foreach (IModelDocumentStore item in providers)
        {
            if (item != null && item.IsValid(path))
            {
                return item.OpenDocument(path);
            }
        }
        throw new Exception(StringResources.GetString(923151481));
    }

    /// <summary>
    /// Saves through the first accepting entry and returns. Entries before it must implement
    /// IModelDocumentStore, or the cast throws.
    /// </summary>
    public static void Assign(IDocumentModel document, string path)
    {
        foreach (IModelDocumentStore item in providers)
        {
            if (item != null && item.IsValid(path))
            {
                item.Save(document, path);
                return;
            }
        }
        throw new Exception(StringResources.GetString(923151481));
    }

    /// <summary>
    /// The foreach casts each entry to IBlobStore, so an entry lacking that interface throws
    /// InvalidCastException before a later match is reached.
    /// </summary>
    public static IBodyModel ResolveBinding(string path)
    {
        foreach (IBlobStore item in providers)
        {
            if (item != null && item.IsValid(path))
            {
                return item.LoadModel(path);
            }
        }
        throw new Exception(StringResources.GetString(923151481));
    }

    /// <summary>
    /// Saves through the first accepting IBlobStore and stops; no other entry receives the model.
    /// </summary>
    public static void Assign(IBodyModel model, string path)
    {
        foreach (IBlobStore item in providers)
        {
            if (item != null && item.IsValid(path))
            {
                item.Save(model, path);
                return;
            }
        }
        throw new Exception(StringResources.GetString(923151481));
    }
    }
