/*
 * Holds small mutable and value types used while reading documents. RecordBuilder collects
 * offsets, a result map, a context, an optional limit and a table of object offsets keyed by
 * number and generation, and Build hands all of them to a new ObjectIndex. EntryTable2 adds a
 * fixed entry at (0, 0) before the supplied ones. FallbackPaint keeps render state, depth and a
 * queue of pending maps, and FormField pairs a name with a FileFormat chosen from the name's
 * ending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class RecordBuilder
{
    #region Fields

    private long start;
    private long end;
    private PropertyMap result;
    private ChangeSource context;
    private long? limit;
    private readonly Dictionary<PageKey, long> entries = new Dictionary<PageKey, long>();

    #endregion

    #region Constructor

    public RecordBuilder()
    {
    }

    #endregion

    #region Methods

    public long GetStart()
    {
        return this.start;
    }

    public void SetStart(long value)
    {
        this.start = value;
    }

    public long GetEnd()
    {
        return this.end;
    }

    public void SetEnd(long value)
    {
        this.end = value;
    }

    public PropertyMap GetResult()
    {
        return this.result;
    }

    public void SetResult(PropertyMap value)
    {
        this.result = value;
    }

    public ChangeSource GetContext()
    {
        return this.context;
    }

    public void SetContext(ChangeSource value)
    {
        this.context = value;
    }

    public long? GetLimit()
    {
        return this.limit;
    }

    public void SetLimit(long? value)
    {
        this.limit = value;
    }

    public void AddEntry(long number, int generation, long offset)
    {
        PageKey key = new PageKey(number, generation);
        // The first offset for a key wins and later duplicates are ignored, so (5, 0) at 100 and
        // then at 200 keeps 100.
        if (!this.entries.ContainsKey(key))
        {
            this.entries[key] = offset;
        }
    }

    public ObjectIndex Build()
    {
        // The entries dictionary is passed with the current values of the other fields, so the
        // setters called before Build determine the result.
        return new ObjectIndex(this.entries, this.GetStart(), this.GetEnd(), this.GetResult(), this.GetContext(), this.GetLimit());
    }

    #endregion
}

internal sealed class EntryTable2 : EntryListBase
{
    #region Constructor

    public EntryTable2(int width, IReadOnlyList<(int, int, string)> entries, IReadOnlyList<EntryListBase.EntryItem> items) : base(items)
    {
        this.SetWidth(width);
        // The base takes the items and the width is set first; this fixed (0, 0) entry is then
        // added ahead of every supplied tuple, which follow in list order.
        base.AddEntry(0, 0, StringTable.GetString(873862266));
        foreach ((int, int, string) tuple in entries)
        {
            base.AddEntry(tuple.Item1, tuple.Item2, tuple.Item3);
        }
    }

    #endregion

    #region Methods

    public int GetWidth()
    {
        return this.width;
    }

    public void SetWidth(int value)
    {
        this.width = value;
    }

    #endregion

    #region Fields

    private int width;

    #endregion
}

internal sealed class FallbackPaint
{
    #region Fields

    private MediaBox renderState;
    private int depth;
    private readonly Queue<PropertyMap> pending = new Queue<PropertyMap>();

    #endregion

    #region Constructor

    public FallbackPaint()
    {
    }

    #endregion

    #region Methods

    public Brush2 GetColor()
    {
        // Returns null in every case.
        return null;
    }

    public MediaBox GetRenderState()
    {
        return this.renderState;
    }

    public void SetRenderState(MediaBox value)
    {
        this.renderState = value;
    }

    public int GetDepth()
    {
        return this.depth;
    }

    public void SetDepth(int value)
    {
        this.depth = value;
    }

    public Queue<PropertyMap> GetPending()
    {
        // Returns the queue object itself, so callers that enqueue or dequeue change this
        // instance's pending list.
        return this.pending;
    }

    #endregion
}

internal struct FormField
{
    #region Constructor

    public FormField(string name, FileFormat format)
    {
        // A null name throws ArgumentNullException, though a default FormField still has a null
        // name.
        this.name = name ?? throw new ArgumentNullException(StringTable.GetString(873878380));
        this.format = format;
    }

    #endregion

    #region Methods

    public readonly string GetName()
    {
        return name;
    }

    public readonly FileFormat GetFormat()
    {
        return format;
    }

    public static bool TryParse(string value, out FormField result)
    {
        result = default;
        FileFormat fileFormat;
        // Endings are checked in a fixed order and the first match sets the format;
        // EndsWith(string) compares with the current culture, and a null value throws
        // NullReferenceException.
        if (value.EndsWith(StringTable.GetString(873878363)))
        {
            fileFormat = FileFormat.Dgn;
        }
        else if (value.EndsWith(StringTable.GetString(873878342)))
        {
            fileFormat = FileFormat.Cgm;
        }
        else if (value.EndsWith(StringTable.GetString(873878349)))
        {
            fileFormat = FileFormat.Hpgl;
        }
        else if (value.EndsWith(StringTable.GetString(873878456)))
        {
            fileFormat = FileFormat.Dwfx;
        }
        else
        {
            // With no matching ending, false is returned and result stays at its default.
            if (!value.EndsWith(StringTable.GetString(873878439)))
            {
                return false;
            }

            fileFormat = FileFormat.Dwf;
        }

        result = new FormField(value, fileFormat);
        return true;
    }

    #endregion

    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly FileFormat format;

    #endregion
}
