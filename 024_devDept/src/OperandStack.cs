using System;
using System.Collections.Generic;

/// <summary>
/// The operand stack of a charstring interpreter. Type 1 operators read their operands from the
/// bottom (in the order they were pushed); callsubr, callothersubr and pop take from the top.
/// </summary>
internal sealed class OperandStack
{
    private readonly List<double> values = new List<double>();

    public int Count => values.Count;

    public void Push(double value)
    {
        values.Add(value);
    }

    public double PopTop()
    {
        if (values.Count == 0)
        {
            throw new InvalidOperationException("Cannot pop from an empty operand stack.");
        }
        double value = values[values.Count - 1];
        values.RemoveAt(values.Count - 1);
        return value;
    }

    public double PopBottom()
    {
        if (values.Count == 0)
        {
            throw new InvalidOperationException("Cannot pop from an empty operand stack.");
        }
        double value = values[0];
        values.RemoveAt(0);
        return value;
    }

    public void Clear()
    {
        values.Clear();
    }

    public override string ToString()
    {
        return string.Join(" ", values);
    }
}
