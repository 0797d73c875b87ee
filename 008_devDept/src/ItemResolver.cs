/// <summary>
/// Picks one ValueDictionary out of a component's items entry, choosing how to read it from the
/// kind entry stored alongside it.
/// </summary>
internal static class ItemResolver
{
    public static ValueDictionary ResolveItem(ValueDictionary values, int index)
    {
        if (values == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984690246));
        }

        if (index < 0)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.GetString(984690299), ResourceStrings.GetString(984690284));
        }

        Expression2 kind = ComponentRegistry.Lookup(values, ComponentTypes.KindKey, ComponentTypes.KindKeyShort);

        Expression2 items = ComponentRegistry.Lookup(values, ComponentTypes.ItemsKey, ComponentTypes.ItemsKeyShort);

        // A ComponentTypes kind means a single item, which is returned whatever the index; a
        // ReadOnlyCommandList kind means a list indexed by position.
        if ((object)kind is ComponentTypes)
        {
            ValueDictionary single = (object)items as ValueDictionary;
            if (single != null)
            {
                return single;
            }
        }
        else if ((object)kind is ReadOnlyCommandList)
        {
            ReadOnlyCommandList list = (object)items as ReadOnlyCommandList;
            // An index past the end falls through to the empty result rather than throwing.
            if (list != null && index < list.GetValue().Count)
            {
                ValueDictionary item = (object)list.GetValue()[index] as ValueDictionary;
                if (item != null)
                {
                    return item;
                }
            }
        }

        // Any mismatch (another kind, a wrong items type, an index out of range or a
        // non-dictionary element) yields a new empty dictionary, never null.
        return new ValueDictionary((System.Collections.Generic.IReadOnlyDictionary<ComponentTypes, Expression2>)new System.Collections.Generic.Dictionary<ComponentTypes, Expression2>());
    }
}
