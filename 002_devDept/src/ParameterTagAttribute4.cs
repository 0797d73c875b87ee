/*
 * Attribute that puts an optional label on a parameter. The parameterless constructor chains with
 * a null label, and the label cannot change afterwards.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
sealed class ParameterTagAttribute4 : Attribute
{
    #region Label

    string label;

    [DebugHidden]
    public string Label
    {
        get
        {
            return this.label;
        }

        private set
        {
            this.label = value;
        }
    }

    #endregion

    public ParameterTagAttribute4()
        : this(null)
    {
    }

    public ParameterTagAttribute4([NonLocalized] String label)
    {
        this.label = label;
    }
}
