/*
 * Holds fixed default values and two flags that are always false. It also holds a named handler
 * whose action moves one double from the secondary buffer of an ItemIndex onto its primary buffer.
 */
using System;

internal static class ConstantDefaults
{
    public static readonly byte DefaultByte = 12;
    public static readonly byte? OptionalByte = 17;
    private static readonly bool flagA = false;
    private static readonly bool flagB = false;
    private static readonly NamedHandler valueDescriptor = new NamedHandler(ResourceStrings.GetString(984707402), new Action<ItemIndex>(ApplyDoubleValue));
    public static bool GetFlagA()
    {
        return flagA;
    }
    public static bool GetFlagB()
    {
        return flagB;
    }
    public static NamedHandler GetValueDescriptor()
    {
        return valueDescriptor;
    }
    /// <summary>
    /// Pops from the secondary buffer first, so that buffer needs at least one value; the popped
    /// value is then pushed onto the primary buffer.
    /// </summary>
    public static void ApplyDoubleValue(ItemIndex index)
    {
        double value = index.GetSecondaryBuffer().Pop();
        index.GetPrimaryBuffer().Push(value);
    }
}
