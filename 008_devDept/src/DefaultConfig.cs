/*
 * Static defaults with both flags true. It also holds a named handler that takes six values off
 * the primary buffer of an ItemIndex and leaves one empty entry in their place.
 */
using System;

internal sealed class DefaultConfig
{
    public DefaultConfig()
    {
    }
    public static readonly byte DefaultByte = 12;
    public static readonly byte? OptionalByte = 1;
    private static readonly bool flagA = true;
    private static readonly bool flagB = true;
    private static readonly NamedHandler stepDescriptor = new NamedHandler(ResourceStrings.GetString(984707336), new Action<ItemIndex>(ApplyDefaultSteps));
    public static bool GetFlagA()
    {
        return flagA;
    }
    public static bool GetFlagB()
    {
        return flagB;
    }
    public static NamedHandler GetStepDescriptor()
    {
        return stepDescriptor;
    }
    /// <summary>
    /// Six pops, then one PushEmpty: the primary buffer needs at least six values, and its depth
    /// drops by five, for example from 8 to 3.
    /// </summary>
    public static void ApplyDefaultSteps(ItemIndex index)
    {
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().PushEmpty();
    }
}
