/*
 * Holds six scan settings, each read and written through a Get and Set pair that stores the value
 * as given, with no checks or conversions; a new instance starts with zeros, false and a null
 * filter.
 */
using System;

internal sealed class ScanOptions
{
    private double _relativeDeviation;
    private double _length;
    private double _deviation;
    private Func<IIndexedValues, double, bool> _predicate;
    private bool _relative;
    private int _maxEdges;

    public ScanOptions()
    {
    }

    /// <summary>
    /// Accessor names differ from their fields: Tolerance uses _relativeDeviation, Scale _length,
    /// Offset _deviation, Enabled _relative and Limit _maxEdges.
    /// </summary>
    public double GetTolerance()
    {
        return _relativeDeviation;
    }

    public void SetTolerance(double value)
    {
        _relativeDeviation = value;
    }

    public double GetScale()
    {
        return _length;
    }

    public void SetScale(double value)
    {
        _length = value;
    }

    public double GetOffset()
    {
        return _deviation;
    }

    public void SetOffset(double value)
    {
        _deviation = value;
    }

    /// <summary>
    /// The filter stays null until SetFilter is called, so invoking it unset would throw.
    /// </summary>
    public Func<IIndexedValues, double, bool> GetFilter()
    {
        return _predicate;
    }

    public void SetFilter(Func<IIndexedValues, double, bool> value)
    {
        _predicate = value;
    }

    public bool GetEnabled()
    {
        return _relative;
    }

    public void SetEnabled(bool value)
    {
        _relative = value;
    }

    public int GetLimit()
    {
        return _maxEdges;
    }

    public void SetLimit(int value)
    {
        _maxEdges = value;
    }
}
