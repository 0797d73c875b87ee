/*
 * Abstract base whose subclasses create a distribution model, report a scale and sample vectors;
 * Dispose does nothing by default.
 */
using System;

internal abstract class ValueSource : IDisposable
{
    public abstract DistributionKind CreateModel();

    public abstract double GetScale();

    public abstract Vector32 Sample(double value);

    protected ValueSource()
    {
    }

    public virtual void Dispose()
    {
    }
}
