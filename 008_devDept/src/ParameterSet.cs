using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal sealed class ParameterSet
{
    private readonly ValueDictionary dictionary;

    private readonly StyleSpec startStyle;

    private readonly StyleSpec endStyle;

    /// <summary>
    /// Both styles are read eagerly, so a malformed entry fails construction rather than first use.
    /// </summary>
    public ParameterSet(ValueDictionary dictionary, ComponentTypes collectionKeyName, ComponentTypes colorSpaceKeyName)
    {
        if (collectionKeyName == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984733510));
        }

        if (colorSpaceKeyName == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984733563));
        }

        this.dictionary = dictionary ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984733548));
        startStyle = ReadStyle(dictionary, collectionKeyName);
        endStyle = ReadStyle(dictionary, colorSpaceKeyName);
    }

    public StyleSpec GetStartStyle()
    {
        return startStyle;
    }

    public StyleSpec GetEndStyle()
    {
        return endStyle;
    }

    /// <summary>
    /// Re-read from the dictionary on every call; nothing is cached.
    /// </summary>
    public StyleSpec ResolveStyle(ComponentTypes summaryKeyName)
    {
        if (summaryKeyName == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984733537));
        }

        return ReadStyle(dictionary, summaryKeyName);
    }

    private static StyleSpec ReadStyle(ValueDictionary parentDictionary, ComponentTypes dictionaryKeyName)
    {
        // NoneName gives the default style without touching the dictionary, so no entry is
        // required.
        if (dictionaryKeyName == ComponentTypes.NoneName)
        {
            return StyleSpec.CreateDefault();
        }

        ValueDictionary dictionary;
        if (!parentDictionary.TryGetEntryAs<ValueDictionary>(dictionaryKeyName, out dictionary))
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984733466), dictionaryKeyName, parentDictionary));
        }

        ComponentTypes typeValue;
        // The type entry is optional, but if present it must be one of the two style types.
        if (dictionary.TryGetEntryAs<ComponentTypes>(ComponentTypes.TypeKey, out typeValue) && typeValue != ComponentTypes.StyleType && typeValue != ComponentTypes.AlternateStyleType)
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984733633), typeValue, dictionaryKeyName, dictionary));
        }

        ComponentTypes directionValue;
        // A missing direction means DirectionDefault and a missing order means OrderNormal. Any
        // other value throws InvalidParameterException.
        var directionType = dictionary.TryGetEntryAs<ComponentTypes>(ComponentTypes.DirectionKey, out directionValue) ? directionValue : ComponentTypes.DirectionDefault;
        StyleSpec.DirectionMode direction;
        if (directionType == ComponentTypes.DirectionDefault)
        {
            direction = StyleSpec.DirectionMode.Default;
        }
        else if (directionType == ComponentTypes.DirectionForward)
        {
            direction = StyleSpec.DirectionMode.Forward;
        }
        else if (directionType == ComponentTypes.DirectionBackward)
        {
            direction = StyleSpec.DirectionMode.Backward;
        }
        else if (directionType == ComponentTypes.DirectionBoth)
        {
            direction = StyleSpec.DirectionMode.Both;
        }
        else
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984733570), directionValue, dictionary));
        }

        ComponentTypes orderValue;
        var orderType = dictionary.TryGetEntryAs<ComponentTypes>(ComponentTypes.OrderKey, out orderValue) ? orderValue : ComponentTypes.OrderNormal;
        StyleSpec.OrderMode order;
        if (orderType == ComponentTypes.OrderNormal)
        {
            order = StyleSpec.OrderMode.Normal;
        }
        else if (orderType == ComponentTypes.OrderReversed)
        {
            order = StyleSpec.OrderMode.Reversed;
        }
        else
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984688709), orderType, dictionary));
        }

        NumericObject value;
        // A missing count reads as 0.
        var cpts = dictionary.TryGetEntryAs<NumericObject>(ComponentTypes.CountKey, out value) ? value.ToInt() : 0;
        return new StyleSpec(direction, order, cpts);
    }
}
