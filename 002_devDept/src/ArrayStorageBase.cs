/*
 * Stores three arrays for a tree node: children of the derived type T1, items of type T0 that
 * implement IDoubleArraySource, and doubles. Each getter returns the stored reference and each
 * setter replaces it, with no copying and no checks.
 */
using System.Diagnostics;

/// <summary>
/// T1 must be the deriving class itself, so GetChildItems returns arrays of the concrete node type
/// without a cast.
/// </summary>
internal abstract class ArrayStorageBase<T0, T1>
    where T0 : IDoubleArraySource
    where T1 : ArrayStorageBase<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private T1[] childItems;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private T0[] elements;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double[] weights;

    protected ArrayStorageBase()
    {
    }

    public T1[] GetChildItems()
    {
        return this.childItems;
    }

    public void SetChildItems(T1[] value)
    {
        this.childItems = value;
    }

    public T0[] GetElements()
    {
        return this.elements;
    }


    public void SetElements(T0[] value)
    {
        this.elements = value;
    }


    public double[] GetWeights()
    {
        return this.weights;
    }


    public void SetWeights(double[] value)
    {
        this.weights = value;
    }
}
