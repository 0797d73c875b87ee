/*
 * Registers a named handler that takes two codes from the primary buffer and looks up their names
 * in the resource registry. It then replaces the current items with those fetched for the base
 * name.
 */
using System;
using System.Collections.Generic;

internal static class StringTableOperator
{
    public static readonly byte DefaultLevel = 12;

    public static readonly byte? OptionalLevel = 6;

    private static readonly bool primary = true;

    private static readonly bool secondary = true;

    private static readonly NamedHandler definition = new NamedHandler(ResourceStrings.GetString(984707535), new Action<ItemIndex>(ExecuteStringTable));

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

    public static void ExecuteStringTable(ItemIndex index)
    {
        // The top three values are discarded; the fourth is the base code and the fifth the accent
        // code, each truncated to an int.
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        index.GetPrimaryBuffer().Pop();
        int baseCode = (int)index.GetPrimaryBuffer().Pop();
        int accentCode = (int)index.GetPrimaryBuffer().Pop();
        string baseName = ResourceRegistry.GetInstance().GetNames()[baseCode];
        string accentName = ResourceRegistry.GetInstance().GetNames()[accentCode];
        IReadOnlyList<ContentElement> items = index.Fetch(baseName);
        index.Fetch(accentName);
        index.ReplaceItems(items);
        // The buffer is emptied after the replacement, whatever else it still held.
        index.GetPrimaryBuffer().Clear();
    }
}
