/*
 * Lazily yields license file names found under four fixed directories and one directory taken from
 * an environment variable. Each directory is searched recursively with a fixed pattern. Only paths
 * that SuffixedName.TryParse accepts are returned. A directory that is missing or cannot be listed
 * is skipped without any error reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

sealed class LicenseFileLocator : IArkSource
{
    public LicenseFileLocator()
    {
    }

    public IEnumerable<SuffixedName> GetItems()
    {
        var a = new List<string>();

        a.Add(StringTable.plg(-908888938));
        a.Add(StringTable.plg(-908888835));
        a.Add(StringTable.plg(-908888862));
        a.Add(StringTable.plg(-908888887));

        // If reading the environment variables throws, the catch drops that candidate, and only
        // the four fixed directories are searched.
        try
        {
            var b = Environment.GetEnvironmentVariable(StringTable.plg(-908899544));

            // A null, empty or whitespace first variable falls back to the second, and a non-blank
            // result gets a fixed suffix appended before it joins the list.
            if (string.IsNullOrWhiteSpace(b))
                b = Environment.GetEnvironmentVariable(StringTable.plg(-908899556));
            if (!string.IsNullOrWhiteSpace(b))
                a.Add(string.Concat(b, StringTable.plg(-908899561)));
        }
        catch
        {
        }

        foreach (var c in a)
        {
            try
            {
                if (!Directory.Exists(c))
                    continue;
            }
            catch
            {
                continue;
            }

            string[] d;

            try
            {
                // With AllDirectories, one unreadable subfolder makes GetFiles throw for the whole
                // root, so that root yields nothing at all.
                d = Directory.GetFiles(c, StringTable.plg(-908899579), SearchOption.AllDirectories);
            }
            catch
            {
                continue;
            }

            foreach (var e in d)
            {
                if (SuffixedName.TryParse(e, out var f))
                {
                    // Because this is an iterator, the directories are probed only as the caller
                    // enumerates, and again on every new enumeration.
                    yield return f;
                }
            }
        }
    }
}
