using System;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[Serializable()]
internal sealed class DelimitedStringList : ItemListBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool validatePaths;
    public DelimitedStringList()
    {
        SetValidatePaths(true);
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly String[] DefaultKeys =
    {
    StringResolver.GetString(-436524046), StringResolver.GetString(-436524033)
    };

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly String[] ExtendedKeys =
    {
    StringResolver.GetString(-436524046), StringResolver.GetString(-436491736), StringResolver.GetString(-436485584), StringResolver.GetString(-436524033), StringResolver.GetString(-436519088), StringResolver.GetString(-436524053)
    };

    [IndexerName("StringValue")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string this[int ndx]
    {
        get { return GetList()[ndx] as string; }
        set { GetList()[ndx] = value; }
    }

    public bool GetValidatePaths()
    {
        return validatePaths;
    }

    public void SetValidatePaths(bool validatePaths)
    {
        this.validatePaths = validatePaths;
    }

    /// <summary>
    /// When path validation is on, every value set through the base list is checked before it is
    /// stored. Validation is on from construction onward.
    /// </summary>
    protected override void ApplyEntry(CollectionChangeArgs args)
    {
        string str = args.GetValue() as string;

        if (GetValidatePaths())
            PathValidator.Validate(str, true);

        base.ApplyEntry(args);
    }

    public int AddValue(string value)
    {
        return GetList().Add(value);
    }

    public void AddValues(string[] value)
    {
        if (value == null)
        {
            return;
        }

        foreach (string item in value)
        {
            AddValue(item);
        }
    }

    /// <summary>
    /// Empty or whitespace-only segments are skipped, but the kept segments are not trimmed, so "
    /// a" is stored with its leading space.
    /// </summary>
    public void AddDelimited(string delimitedStr)
    {
        if (delimitedStr == null || delimitedStr.Length == 0)
        {
            return;
        }

        String[] pairs = delimitedStr.Split(new char[] { '|' });
        foreach (string pair in pairs)
        {
            if (pair.Trim().Length == 0)
            {
                continue;
            }

            AddValue(pair);
        }
    }

    public void AddValues(DelimitedStringList value)
    {
        if (value == null)
        {
            return;
        }

        foreach (string item in value)
        {
            AddValue(item);
        }
    }

    public void InsertValue(int index, string value)
    {
        GetList().Insert(index, value);
    }

    public void RemoveValue(string value)
    {
        GetList().Remove(value);
    }

    public void CopyValuesTo(string[] array, int index)
    {
        GetList().CopyTo(array, index);
    }

    public int IndexOfValue(string value)
    {
        return GetList().IndexOf(value);
    }

    public bool ContainsValue(string value)
    {
        return GetList().Contains(value);
    }

    /// <summary>
    /// Returns null rather than "" for an empty list, so it round-trips with Parse, which returns
    /// null for empty input. Values that contain '|' would split into several items on a later
    /// Parse.
    /// </summary>
    public string ToDelimitedString()
    {
        if (Count == 0)
        {
            return null;
        }

        StringBuilder builder = new StringBuilder();
        foreach (string item in this)
        {
            if (builder.Length > 0)
            {
                builder.Append('|');
            }
            builder.Append(item);
        }

        return builder.ToString();
    }

    public static DelimitedStringList Parse(string str)
    {
        if (str == null || str.Length == 0)
        {
            return null;
        }

        // Unlike AddDelimited, this trims each segment. It validates before the empty check, so
        // blank segments are validated too. For example "a| b ||" gives ["a","b"].
        string[] strings = str.Split(new char[] { '|' });
        DelimitedStringList list = new DelimitedStringList();
        foreach (string item in strings)
        {
            string temp = item.Trim();
            PathValidator.Validate(temp, true);
            if (temp.Length == 0)
            {
                continue;
            }
            list.AddValue(temp);
        }
        // A list that would be empty is reported as null, so callers never receive an empty
        // instance from Parse.
        if(list.Count == 0)
        {
            return null;
        }
        return list;
    }
    public override string ToString()
    {
        return ToDelimitedString();
    }
}
