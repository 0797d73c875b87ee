/*
 * Wraps one element of an array as a reference value: it keeps the array together with an index
 * vector, and reads or writes the element through Array.GetValue and Array.SetValue with those
 * indices. Clone and AssignFrom copy the array reference and the same index array instance, not
 * the elements. Two references are equal when they point at the same array object and hold equal
 * indices.
 */
using System;

internal sealed class ArrayElementReference : ReferenceValue
{
    private Array array;

    private int[] indices;

    public ArrayElementReference()
        : base(11)
    {
    }

    public Array GetArray()
    {
        return array;
    }

    public void SetArray(Array value)
    {
        array = value;
    }

    public int[] GetIndices()
    {
        return indices;
    }

    public void SetIndices(int[] value)
    {
        indices = value;
    }

    public override object GetValue2()
    {
        return GetArray().GetValue(GetIndices());
    }

    public override void __nfab084ee6442110a6b236830(object value)
    {
        GetArray().SetValue(value, GetIndices());
    }

    /// <summary>
    /// Only references are copied, so the clone and this object share one indices array; changing
    /// that array affects both.
    /// </summary>
    public override ValueBase Clone()
    {
        ArrayElementReference obj = new ArrayElementReference();
        obj.SetArray(GetArray());
        obj.SetIndices(GetIndices());
        obj.fbs(fbr());
        obj.SetValueType(GetValueType());
        return obj;
    }

    public override ValueBase AssignFrom(ValueBase value)
    {
        SetValueType(value.GetValueType());
        // A source of any other kind throws, and the value type set above has already been taken
        // from it by then.
        if (value.GetKind() == GetKind())
        {
            ArrayElementReference other = (ArrayElementReference)value;
            SetArray(other.GetArray());
            SetIndices(other.GetIndices());
            fbs(other.fbr());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override bool IsEqualTo(ReferenceValue other)
    {
        ArrayElementReference otherArray = (ArrayElementReference)other;
        // The array is compared by object identity, not contents, so equal copies of an array
        // never match.
        return (object)GetArray() == (object)otherArray.GetArray() && IntArrayHelpers.ArrayEquals(GetIndices(), otherArray.GetIndices());
    }
}
