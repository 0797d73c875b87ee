using System.Collections.Generic;

/// <summary>
/// Hands out names that do not repeat. A prefix is built from a name, and a counter that persists
/// across calls is appended to it.
/// </summary>
internal sealed class UniqueNameGenerator
{
    private string defaultPrefix;
    private int counter;
    private HashSet<string> usedNames = new HashSet<string>();

    public UniqueNameGenerator(string defaultPrefix)
    {
        this.defaultPrefix = defaultPrefix;
    }

    /// <summary>
    /// Takes the leading run of non-digit characters, so "Wire12" gives "Wire". A null name, an
    /// empty name or one that starts with a digit gives the default prefix.
    /// </summary>
    private string GetPrefix(string name)
    {
        if (name == null)
        {
            return defaultPrefix;
        }
        int length = 0;
        while (length < name.Length && (name[length] < '0' || name[length] > '9'))
        {
            length++;
        }
        if (length == 0)
        {
            return defaultPrefix;
        }
        return name.Substring(0, length);
    }

    public string MakeUnique(string name)
    {
        string prefix = GetPrefix(name);
        // The counter advances only on a clash and is never reset, so numbering is shared by all
        // prefixes.
        string candidate = string.Format(ResourceStrings.GetString(984729340), prefix, counter);
        while (usedNames.Contains(candidate))
        {
            counter++;
            candidate = string.Format(ResourceStrings.GetString(984729340), prefix, counter);
        }
        usedNames.Add(candidate);
        return candidate;
    }

    /// <summary>
    /// A name that is still unused is kept as it is; only a duplicate is replaced by a generated
    /// name.
    /// </summary>
    public string Register(string name)
    {
        if (usedNames.Contains(name))
        {
            return MakeUnique(name);
        }
        usedNames.Add(name);
        return name;
    }
}
