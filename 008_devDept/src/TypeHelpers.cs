/*
 * Reflection helpers that take apart and rebuild array, by-ref and pointer wrappers around a type,
 * and map types to the integer codes VariantValue subclasses such as Int16Value use.
 * GetTypeModifiers (from a Type) and ParseTypeModifiers (from a name) both build a stack with the
 * innermost modifier on top, which ApplyTypeModifiers pops to rewrap a base type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeHelpers {
    public static readonly Type ObjectType = typeof(object);

    public static readonly Type ValueTypeType = typeof(ValueType);

    public static readonly Type EnumType = typeof(Enum);

    public static readonly Type NullableType = typeof(Nullable<>);

    public static readonly Type VoidType = typeof(void);

    public static readonly Assembly HelperAssembly = typeof(TypeHelpers).Assembly;

    public static bool IsNullableType(Type type) {
        // The IsGenericTypeDefinition test makes the open Nullable<> itself return false while
        // int? returns true.
        return type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == NullableType;
    }

    public static Type GetInnermostElementType(Type type) {
        // Strips every element layer, e.g. int[][] becomes int[] and then int, and a by-ref int*
        // becomes int.
        while (type.HasElementType)
            type = type.GetElementType();
        return type;
    }

    public static Type GetElementTypeNonArray(Type type) {
        // Removes at most one by-ref or pointer layer and leaves arrays alone, e.g. int[]& becomes
        // int[] but int[] stays int[].
        if (type.HasElementType && !type.IsArray)
            type = type.GetElementType();
        return type;
    }

    public static Stack<GenericArgumentScope> GetTypeModifiers(Type type) {
        Stack<GenericArgumentScope> modifiers = new Stack<GenericArgumentScope>();
        Type current = type;
        while (true) {
            // Walks from the outermost modifier inward, so for int[]& the by-ref entry is pushed
            // first and the array entry ends on top.
            if (current.IsArray) {
                // Value1 1 marks an array and Value2 carries its rank, for example 2 for int[,].
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 1,
                    Value2 = current.GetArrayRank()
                });
            } else if (current.IsByRef) {
                // Value1 0 marks a by-ref modifier.
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 0
                });
            } else if (current.IsPointer) {
                // Value1 2 marks a pointer modifier.
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 2
                });
            } else {
                break;
            }
            current = current.GetElementType();
        }
        return modifiers;
    }

    public static Stack<GenericArgumentScope> ParseTypeModifiers(string typeName) {
        string remaining = typeName;
        int index;
        Stack<GenericArgumentScope> modifiers = new Stack<GenericArgumentScope>();
        while (true) {
            // Each branch strips a recognised suffix from the end of the name and loops, peeling
            // modifiers outermost first so the stack has the same order GetTypeModifiers builds.
            if (remaining.EndsWith(ResourceStrings.GetString(984719871), StringComparison.Ordinal)) {
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 0
                });
                remaining = remaining.Substring(0, remaining.Length - 1);
            } else if (remaining.EndsWith(ResourceStrings.GetString(984719863), StringComparison.Ordinal)) {
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 2
                });
                remaining = remaining.Substring(0, remaining.Length - 1);
            } else if (remaining.EndsWith(ResourceStrings.GetString(984719855), StringComparison.Ordinal)) {
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 1, Value2 = 1
                });
                remaining = remaining.Substring(0, remaining.Length - 2);
            } else if (remaining.EndsWith(ResourceStrings.GetString(984719846), StringComparison.Ordinal)) {
                int rank = 1;
                int openIndex = -1;
                // Starts one character before the end and counts commas until the opening '[',
                // e.g. two commas give rank 3; any other character throws.
                for (index = remaining.Length - 2; index >= 0; index--) {
                    switch (remaining[index]) {
                    case ',':
                        rank++;
                        break;
                    case '[':
                        openIndex = index;
                        index = -1;
                        break;
                    default:
                        throw new InvalidOperationException(ResourceStrings.GetString(984719769));
                    }
                }
                // Reaching the start of the name without a '[' leaves openIndex at -1 and throws.
                if (openIndex < 0) {
                    throw new InvalidOperationException(ResourceStrings.GetString(984719759));
                }
                remaining = remaining.Substring(0, openIndex);
                modifiers.Push(new GenericArgumentScope() {
                    Value1 = 1, Value2 = rank
                });
            } else {
                break;
            }
        }
        return modifiers;
    }

    public static Type ApplyTypeModifiers(Type type, Stack<GenericArgumentScope> modifiers) {
        Type result = type;

        // Popping empties the stack passed in, so it cannot be applied twice; with the int[]&
        // stack from GetTypeModifiers, the array entry gives int[] first, then the by-ref entry
        // gives int[]&.
        while (modifiers.Count > 0) {
            GenericArgumentScope modifier = modifiers.Pop();

            switch (modifier.Value1) {
            case 1:
                // Rank 1 uses MakeArrayType() to get the ordinary zero-based vector int[];
                // MakeArrayType(1) would instead give the multi-dimensional rank-1 type shown as
                // int[*].
                if (modifier.Value2 == 1) {
                    result = result.MakeArrayType();
                } else {
                    result = result.MakeArrayType(modifier.Value2);
                }

                break;
            case 0:
                result = result.MakeByRefType();
                break;
            case 2:
                result = result.MakePointerType();
                break;
            }
        }
        return result;
    }

    public static int GetTypeCode(Type type) {
        int code;
        // The table is checked first, so object gets 4 and string 24 instead of the fallback 13.
        if (TypeCodeTable.CodesByType.TryGetValue(type, out code)) {
            return code;
        }
        // Fallbacks: any array gives 10, an enum 2, a closed Nullable<T> 1, any other struct such
        // as DateTime 20, and every remaining type 13.
        if (type.IsArray) {
            return 10;
        }
        if (type.IsValueType) {
            if (type.IsSubclassOf(EnumType)) {
                return 2;
            }
            if (IsNullableType(type)) {
                return 1;
            }
            return 20;
        }
        return 13;
    }

    private static class TypeCodeTable {
        public static readonly Dictionary<Type, int> CodesByType = new Dictionary<Type, int>() {
            { typeof(object), 4 },
            { typeof(byte), 23 },
            { typeof(sbyte), 19 },
            { typeof(short), 18 },
            { typeof(int), 12 },
            { typeof(long), 6 },
            { typeof(ushort), 25 },
            { typeof(uint), 9 },
            { typeof(ulong), 8 },
            { typeof(IntPtr), 11 },
            { typeof(UIntPtr), 17 },
            { typeof(float), 3 },
            { typeof(double), 14 },
            { typeof(bool), 5 },
            { typeof(char), 15 },
            { typeof(string), 24 }
        };
    }
}
