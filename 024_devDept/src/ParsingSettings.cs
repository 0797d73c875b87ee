/*
 * Holds mutable parsing options: dirty and changed flags, an enabled switch, a log writer, a path
 * and a list of entries. The shared instance built by the static constructor starts disabled,
 * while instances made with new start enabled.
 */
using System.Collections.Generic;
using System.Resources;

internal sealed class ParsingSettings
{
    static readonly ParsingSettings instance;

    bool dirty;
    bool enabled = true;

    bool changed;

    ILogWriter provider = new NullLogger();

    string path = string.Empty;

    List<string> entries = new List<string>();

    public ParsingSettings()
    {
    }

    static ParsingSettings()
    {
        ParsingSettings tileCacheOptions = new ParsingSettings();
        tileCacheOptions.SetEnabled(false);
        instance = tileCacheOptions;
    }

    public static ParsingSettings GetInstance()
    {
        return ParsingSettings.instance;
    }

    public bool GetDirty()
    {
        return dirty;
    }

    public void SetDirty(bool m)
    {
        this.dirty = m;
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public ILogWriter GetProvider()
    {
        // A null provider is replaced on each read by a fresh NullLogger, so callers never receive
        // null.
        return provider ?? new NullLogger();
    }

    public void SetProvider(ILogWriter value)
    {
        provider = value;
    }

    public string GetPath()
    {
        return path;
    }

    public void SetPath(string value)
    {
        path = value;
    }

    /// <summary>
    /// Returns the stored list itself, so the caller's changes alter these settings. SetEntries
    /// likewise keeps the given list rather than a copy.
    /// </summary>
    public List<string> GetEntries()
    {
        return entries;
    }

    public void SetEntries(List<string> value)
    {
        entries = value;
    }

    public bool GetChanged()
    {
        return changed;
    }

    public void SetChanged(bool value)
    {
        changed = value;
    }
}
