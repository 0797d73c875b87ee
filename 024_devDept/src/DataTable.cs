/*
 * Wraps a DataSource and its entry dictionary and answers per-row queries for bounds, vector parts
 * and numeric values. The constructor picks three fields out of the source's field map. Every row
 * query first turns a row number into an index through TryResolveIndex, then reads the source's
 * geometry or value column at that index. A missing field map, geometry or value column makes the
 * matching Try method return false with a default output.
 */
using System;
using System.Collections.Generic;

internal sealed class DataTable
{
    private readonly float scale;

    private readonly IReadOnlyDictionary<string, FourCcChunk> entries;

    private readonly DataSource source;

    /// <summary>
    /// Set by the constructor to the first Position field of version 1; it stays null when the
    /// source has no field map or no such field, and so do the other two field slots.
    /// </summary>
    private readonly IVersionedSource secondaryField;

    private readonly IVersionedSource valueField;

    private readonly IVersionedSource firstField;

    /// <summary>
    /// Snapshot of the entry count taken at construction, unlike GetRowCount, which asks the
    /// source's rows on every call.
    /// </summary>
    private readonly int entryCount;

    internal DataTable(float scale, IReadOnlyDictionary<string, FourCcChunk> entries, DataSource source)
    {
        this.scale = scale;
        this.entries = entries ?? throw new ArgumentNullException(StringTable.GetString(873877217));
        this.source = source ?? throw new ArgumentNullException(StringTable.GetString(873877228));
        entryCount = entries.Count;
        // The field map is scanned once here, and the three slots can only be filled at this
        // point.
        if (GetSource().GetFieldMap() != null)
        {
            var enumerator = GetSource().GetFieldMap().GetFields().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    // Each slot keeps only the first matching field, because the null check keeps
                    // later fields with the same kind and version from replacing it.
                    if (GetFirstField() == null && current.GetKind() == EncodingKind.Position && current.GetVersion() == 0)
                    {
                        firstField = current;
                    }
                    else if (GetSecondaryField() == null && current.GetKind() == EncodingKind.Position && current.GetVersion() == 1)
                    {
                        secondaryField = current;
                    }
                    else if (GetValueField() == null && current.GetKind() == EncodingKind.Scalar && current.GetVersion() == 0)
                    {
                        valueField = current;
                    }
                }
            }
            finally
            {
                enumerator?.Dispose();
            }
        }
    }

    public float GetScale()
    {
        return scale;
    }

    public IReadOnlyDictionary<string, FourCcChunk> GetEntries()
    {
        return entries;
    }

    public DataSource GetSource()
    {
        return source;
    }

    public string GetSourceName()
    {
        return GetSource().GetHeader()?.GetName();
    }

    public IVersionedSource GetSecondaryField()
    {
        return secondaryField;
    }

    public IVersionedSource GetValueField()
    {
        return valueField;
    }

    public IVersionedSource GetFirstField()
    {
        return firstField;
    }

    public int GetEntryCount()
    {
        return entryCount;
    }

    public bool TryGetBounds(int row, out RotatedRectangle bounds)
    {
        return TryGetBounds(row, null, out bounds);
    }

    public bool TryGetBounds(int row, Func<int, int?> indexMap, out RotatedRectangle bounds)
    {
        bounds = default(RotatedRectangle);
        // The row must resolve to an index and geometry must exist; otherwise the default
        // rectangle is returned with false.
        if (!TryResolveIndex(row, indexMap, out var index) || GetSource().GetGeometry() == null)
        {
            return false;
        }
        if (!GetSource().GetGeometry().TryGetBounds(index, out bounds))
        {
            return false;
        }
        var num = bounds.Width();
        // A zero-width shape whose source has a value column is replaced by a rectangle built from
        // the raw value. For example, width 0 and value 3.5 give new RotatedRectangle(0, 0, 3.5,
        // 0).
        if (num.Equals(0.0) && TryGetRawValue(index, out var value))
        {
            bounds = new RotatedRectangle(0.0, 0.0, value, 0.0);
        }
        // True is returned even when the zero-width shape is kept because there is no value
        // column.
        return true;
    }

    public bool TryGetParts(int row, out IReadOnlyList<VectorPath> parts)
    {
        return TryGetParts(row, null, out parts);
    }

    public bool TryGetParts(int row, Func<int, int?> indexMap, out IReadOnlyList<VectorPath> parts)
    {
        // Callers get an empty list rather than null when the row cannot be resolved.
        parts = EmptyArray<VectorPath>.Get();
        if (!TryResolveIndex(row, indexMap, out var index) || GetSource().GetGeometry() == null)
        {
            return false;
        }
        return GetSource().GetGeometry().GetShapes()[index].TryGetPaths(out parts);
    }

    public bool TryGetValue(int row, out double value)
    {
        return TryGetValue(row, null, out value);
    }

    public bool TryGetValue(int row, Func<int, int?> indexMap, out double value)
    {
        value = 0.0;
        if (!TryResolveIndex(row, indexMap, out var index))
        {
            return false;
        }
        return TryGetRawValue(index, out value);
    }

    /// <summary>
    /// Counts the source's rows, which can differ from the entry dictionary count kept in
    /// entryCount.
    /// </summary>
    public int GetRowCount()
    {
        return GetSource().GetRows().GetCount();
    }

    private bool TryGetRawValue(int index, out double value)
    {
        value = 0.0;
        // Without a value column the value stays 0.0 and false is returned, which TryGetBounds
        // uses to skip the zero-width substitution.
        if (GetSource().GetValueColumn() == null)
        {
            return false;
        }
        value = GetSource().GetValueColumn().GetValue(index);
        return true;
    }

    private bool TryResolveIndex(int row, Func<int, int?> indexMap, out int index)
    {
        index = 0;
        // A non-null result from the caller's map wins outright. For example, indexMap(5)
        // returning 12 yields index 12 without consulting the field map. A null map or a null
        // result falls through to the field map.
        if (((indexMap != null) ? indexMap(row) : null) is int num)
        {
            index = num;
            return true;
        }
        if (GetSource().GetFieldMap() == null)
        {
            return false;
        }
        return GetSource().GetFieldMap().TryMapIndex(row, out index);
    }
}
