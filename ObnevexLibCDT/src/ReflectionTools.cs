/*
 * Builds function-ID lookup tables by reflecting over this assembly: component classes by
 * ComponentAttribute, operation classes by OperationAttribute, and region IDs from FunctionRegions
 * constants. Each call rescans every type.
 */
using Obnevex.LibCDT.Components;
using Obnevex.LibCDT.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obnevex.LibCDT;

internal class ReflectionTools
{
    internal static FunctionIdDictionary GetComponentClasses()
    {
        FunctionIdDictionary dictionary = new FunctionIdDictionary();
        var types = Assembly.GetExecutingAssembly().GetTypes();
        foreach (Type t in types)
        {
            var customAttributes = t.GetCustomAttributes<ComponentAttribute>();
            if (customAttributes is not null)
            {
                foreach (var customAttr in customAttributes)
                {
                    // A class with several attributes, such as BoardLayer, gets one entry per ID.
                    // Two classes claiming the same ID make Add throw ArgumentException.
                    dictionary.Add(customAttr.FunctionID, t);
                }
            }
        }

        return dictionary;
    }
    internal static FunctionIdDictionary GetOperations()
    {
        FunctionIdDictionary dictionary = new FunctionIdDictionary();
        var types = Assembly.GetExecutingAssembly().GetTypes();
        foreach (Type t in types)
        {
            var customAttributes = t.GetCustomAttributes<OperationAttribute>();
            if (customAttributes is not null)
            {
                foreach (var customAttr in customAttributes)
                {
                    dictionary.Add(customAttr.FunctionID, t);
                }
            }
        }

        return dictionary;
    }
    internal static FunctionIdDictionary GetRegions()
    {
        FunctionIdDictionary dictionary = new FunctionIdDictionary();
        // Keeps only const string fields, public or not, so static readonly fields are skipped.
        var regions = typeof(FunctionRegions).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
            .Where(f => f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(string))
            .Select(f => (string?)f.GetRawConstantValue())
            .ToList();
        foreach(var region in regions)
        {
            if(region is not null)
				dictionary.Add(region, null!);
        }

        return dictionary;
    }
}
