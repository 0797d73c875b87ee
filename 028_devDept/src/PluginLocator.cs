/// <summary>
/// Lazily lists entries from three fixed folders and, when an environment variable is set, one more
/// folder built from it. Missing or unreadable folders and a failing variable lookup are skipped
/// silently. Each file for which EntryItem.xun returns true yields its out entry. Because the
/// method uses yield, no folder is touched until the caller enumerates the result.
/// </summary>
internal sealed class PluginLocator : IEntryProvider {
    public PluginLocator() {
    }
    public System.Collections.Generic.IEnumerable<EntryItem> GetEntries() {
        System.Collections.Generic.List<string> folders = new System.Collections.Generic.List<string>();
        folders.Add(StringResolver.GetString(-436571246));
        folders.Add(StringResolver.GetString(-436571256));
        folders.Add(StringResolver.GetString(-436571225));
        try {
            string root = System.Environment.GetEnvironmentVariable(StringResolver.GetString(-436571195));
            if (!string.IsNullOrWhiteSpace(root)) {
                // The resolved suffix is appended directly, with no path separator added.
                folders.Add(string.Concat(root, StringResolver.GetString(-436571323)));
            }
        } catch {
        }
        foreach (string folder in folders) {
            try {
                if (!System.IO.Directory.Exists(folder)) {
                    continue;
                }
            } catch {
                continue;
            }
            string[] files;
            try {
                files = System.IO.Directory.GetFiles(folder);
            } catch {
                continue;
            }
            foreach (string file in files) {
                EntryItem entry;
                if (EntryItem.xun(file, out entry)) {
                    yield return entry;
                }
            }
        }
    }
}
