/*
 * Returns an assembly's manifest resource names. For this class's own assembly, it appends extra
 * names split on '|' from a table string.
 */
using System;
using System.Reflection;

internal static class ResourceNames
{
    static readonly Assembly ownAssembly = typeof(ResourceNames).Assembly;

    private static string[] CollectResourceNames(Assembly assembly)
    {
        string[] result = assembly.GetManifestResourceNames();

        if (!object.ReferenceEquals(assembly, ownAssembly))
        {
            return result;
        }

        string[] words = StringTable.plg(-908640351).Split('|');
        int left = result.Length;
        int right = words.Length;

        // The array grows in place. For example, 3 manifest names and 2 table words give 5
        // entries, with the words at indices 3 and 4.
        Array.Resize<string>(ref result, left + right);

        for (int i = 0; i < right; i++)
        {
            result[left + i] = words[i];
        }

        return result;
    }

    internal static string[] GetResourceNames(Assembly assembly)
    {
        return CollectResourceNames(assembly);
    }
}
