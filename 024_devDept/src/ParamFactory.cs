/*
 * Picks a property map out of another map's entries according to the type of a kind entry.
 * Whenever nothing suitable is found, it returns a new empty map instead of null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

internal static class ParamFactory
{
    public static PropertyMap FindElement(PropertyMap map, int index)
    {
        if (map == null)
        {
            throw new ArgumentNullException(StringTable.GetString(873864763));
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.GetString(873864742), StringTable.GetString(873864749));
        }
        Expression2 kind = ItemLookupExtensions.FindItem(map, InternedString.Key194, InternedString.Key185);
        Expression2 value = ItemLookupExtensions.FindItem(map, InternedString.Key120, InternedString.Key155);
        // When kind is an InternedString, the value is taken as one map and index is ignored. When
        // kind is a command list, index picks an element, so index 3 on a two-element list falls
        // through to the empty map.
        if (kind is InternedString)
        {
            PropertyMap dictionary = value as PropertyMap;
            if (dictionary != null)
            {
                return dictionary;
            }
        }
        else if (kind is ReadOnlyCommandList)
        {
            ReadOnlyCommandList array = value as ReadOnlyCommandList;
            if (array != null && index < array.GetValue().Count)
            {
                PropertyMap element = array.GetValue()[index] as PropertyMap;
                if (element != null)
                {
                    return element;
                }
            }
        }
        return new PropertyMap(new Dictionary<InternedString, Expression2>());
    }
}
