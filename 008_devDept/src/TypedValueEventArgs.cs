using System;
using System.Diagnostics;

/// <summary>
/// Encapsulates the arguments of an event.
/// </summary>
internal sealed class TypedValueEventArgs : EventArgs
{
    #region Private data members
    /// <summary>
    /// Both fields are set only by the constructor. Nothing checks that the value matches the
    /// recorded type, and a null value still carries a type.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type valueType ;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object value ;
    #endregion

    /// <summary>
    /// Overloaded constructor
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    public TypedValueEventArgs(Type type, object value)
    {
        SetValueType(type);
        SetValue(value);
    }

    /// <summary>
    /// Gets the value type
    /// </summary>
    /// <returns></returns>
    public Type GetValueType()
    {
        return valueType;
    }

    /// <summary>
    /// Sets the value type
    /// </summary>
    private void SetValueType(Type type)
    {
        valueType = type;
    }

    /// <summary>
    /// Gets the value
    /// </summary>
    /// <returns></returns>
    public object GetValue()
    {
        return value;
    }

    /// <summary>
    /// Sets the value
    /// </summary>
    private void SetValue(object newValue)
    {
        value = newValue;
    }
}
