/*
 * Holds one parameter's settings: a name, required and hidden flags, an array of choices, and a
 * minimum and maximum. Each setting is read and written through its own get and set pair, and none
 * of them is checked.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Runtime.CompilerServices;
using System.Security;

internal sealed class ParameterDescriptor : DescriptorBase
{
    private string name;
    private bool isRequired;
    private bool isHidden;
    private ChoiceItem[] choices;
    /// <summary>
    /// Both limits are -1 until set, and nothing keeps the minimum below the maximum.
    /// </summary>
    private int minValue = -1;
    private int maxValue = -1;

    public ParameterDescriptor()
    {
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public bool GetIsRequired()
    {
        return isRequired;
    }

    public void SetIsRequired(bool value)
    {
        isRequired = value;
    }

    public bool GetIsHidden()
    {
        return isHidden;
    }

    public void SetIsHidden(bool value)
    {
        isHidden = value;
    }

    public ChoiceItem[] GetChoices()
    {
        return choices;
    }

    public void SetChoices(ChoiceItem[] value)
    {
        choices = value;
    }

    public int GetMinValue()
    {
        return minValue;
    }

    public void SetMinValue(int value)
    {
        minValue = value;
    }

    public int GetMaxValue()
    {
        return maxValue;
    }

    public void SetMaxValue(int value)
    {
        maxValue = value;
    }

    /// <summary>
    /// Kind tag 0 for this descriptor type.
    /// </summary>
    [SpecialName]
    public override byte GetKind()
    {
        return 0x0;
    }
}
