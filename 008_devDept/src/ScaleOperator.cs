/*
 * Registers a named handler whose action replaces the top two values of the primary buffer with
 * their quotient.
 */
using System;

internal static class ScaleOperator
{
    public static readonly byte DefaultLevel = 12;

    public static readonly byte? OptionalLevel = 12;

    private static readonly bool primary = false;

    private static readonly bool secondary = false;

    private static readonly NamedHandler definition = new NamedHandler(ResourceStrings.GetString(984688439), new Action<ItemIndex>(ExecuteScale));

    public static bool IsPrimary()
    {
        return primary;
    }

    public static bool IsSecondary()
    {
        return secondary;
    }

    public static NamedHandler GetDefinition()
    {
        return definition;
    }

    public static void ExecuteScale(ItemIndex index)
    {
        // The top value is the divisor: with 10 then 4 pushed, 10 / 4 leaves 2.5. A zero divisor
        // yields infinity or NaN, not an exception.
        double divisor = index.GetPrimaryBuffer().Pop();
        double quotient = index.GetPrimaryBuffer().Pop() / divisor;
        index.GetPrimaryBuffer().Push(quotient);
    }
}
