/*
 * Inspects and rebuilds reflection Types. GetTypeModifiers and ParseTypeModifiers turn the array,
 * by-ref and pointer layers of a Type or a type-name string into a stack. Both push the outermost
 * layer first, so the innermost layer is on top. ApplyTypeModifiers pops that stack onto a base
 * type to rebuild the full type from the inside out. GetTypeCode maps a Type to an integer code.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;

internal static class TypeHelpers
{
	/// <summary>
	/// Only a closed Nullable&lt;T&gt; such as int? passes; the open Nullable&lt;&gt; definition
	/// does not.
	/// </summary>
	public static bool IsNullableType(Type type)
	{
		return type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == TypeHelpers.NullableDefinition;
	}

	/// <summary>
	/// Strips every array, pointer and by-ref layer. For example, int[][]&amp; gives int.
	/// </summary>
	public static Type GetInnermostElementType(Type type)
	{
		while (type.HasElementType)
		{
			type = type.GetElementType();
		}
		return type;
	}

	/// <summary>
	/// Removes one by-ref or pointer layer but leaves arrays alone. For example, int*&amp; gives
	/// int*, and int[] stays int[].
	/// </summary>
	public static Type UnwrapElementType(Type type)
	{
		if (type.HasElementType && !type.IsArray)
		{
			type = type.GetElementType();
		}
		return type;
	}

	public static Stack<GenericArgumentScope> GetTypeModifiers(Type type)
	{
		Stack<GenericArgumentScope> stack = new Stack<GenericArgumentScope>();
		// For example, int[]& pushes ByRef and then Array with rank 1. Array ends up on top, so
		// ApplyTypeModifiers builds int[] before int[]&.
		for (Type current = type; current.HasElementType; current = current.GetElementType())
		{
			if (current.IsArray)
			{
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.Array,
					bsi = current.GetArrayRank()
				});
			}
			else if (current.IsByRef)
			{
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.ByRef
				});
			}
			else
			{
				// The walk stops at any element type that is not an array, by-ref or pointer.
				if (!current.IsPointer)
				{
					break;
				}
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.Pointer
				});
			}
		}
		return stack;
	}

	public static Stack<GenericArgumentScope> ParseTypeModifiers(string typeName)
	{
		string text = typeName;
		Stack<GenericArgumentScope> stack = new Stack<GenericArgumentScope>();
		// Suffixes are matched against strings from StringResolver and peeled from the end, one
		// per pass. The loop ends when none of them matches. Only the stack is returned; the
		// stripped name is dropped.
		while (true)
		{
			if (text.EndsWith(StringResolver.Lookup(966133738), StringComparison.Ordinal))
			{
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.ByRef
				});
				text = text.Substring(0, text.Length - 1);
			}
			else if (text.EndsWith(StringResolver.Lookup(966133730), StringComparison.Ordinal))
			{
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.Pointer
				});
				text = text.Substring(0, text.Length - 1);
			}
			else if (text.EndsWith(StringResolver.Lookup(966133754), StringComparison.Ordinal))
			{
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.Array,
					bsi = 1
				});
				text = text.Substring(0, text.Length - 2);
			}
			else
			{
				if (!text.EndsWith(StringResolver.Lookup(966133747), StringComparison.Ordinal))
				{
					break;
				}
				int rank = 1;
				int bracketIndex = -1;
				// The scan starts left of the last character and moves left. Each ',' adds one to
				// the rank, a '[' ends the scan, and any other character throws. For example, '['
				// followed by two commas gives rank 3.
				for (int i = text.Length - 2; i >= 0; i--)
				{
					if (text[i] != ',')
					{
						if (text[i] != '[')
						{
							throw new InvalidOperationException(StringResolver.Lookup(966133708));
						}
						bracketIndex = i;
						// Setting i to −1 ends the loop once the '[' is found.
						i = -1;
					}
					else
					{
						rank++;
					}
				}
				if (bracketIndex < 0)
				{
					throw new InvalidOperationException(StringResolver.Lookup(966133722));
				}
				text = text.Substring(0, bracketIndex);
				stack.Push(new GenericArgumentScope
				{
					bsh = GenericArgumentScope.ModifierKind.Array,
					bsi = rank
				});
			}
		}
		return stack;
	}

	public static Type ApplyTypeModifiers(Type type, Stack<GenericArgumentScope> modifiers)
	{
		Type result = type;
		while (modifiers.Count > 0)
		{
			GenericArgumentScope modifier = modifiers.Pop();
			if (modifier.bsh == GenericArgumentScope.ModifierKind.Array)
			{
				// Rank 1 uses the parameterless MakeArrayType, which gives a single-dimensional
				// vector type. MakeArrayType(1) would give a multidimensional type of rank 1
				// instead.
				if (modifier.bsi == 1)
				{
					result = result.MakeArrayType();
				}
				else
				{
					result = result.MakeArrayType(modifier.bsi);
				}
			}
			else if (modifier.bsh == GenericArgumentScope.ModifierKind.ByRef)
			{
				result = result.MakeByRefType();
			}
			else if (modifier.bsh == GenericArgumentScope.ModifierKind.Pointer)
			{
				result = result.MakePointerType();
			}
		}
		return result;
	}

	/// <summary>
	/// The table lookup must come before the value-type check, because the primitives in the table
	/// are value types too. After that come arrays (9), enums (19), closed nullables (14), other
	/// structs (5) and all other reference types (6). For example, int? is missing from the table
	/// and returns 14, and decimal returns 5.
	/// </summary>
	public static int GetTypeCode(Type type)
	{
		int result;
		if (TypeHelpers.KnownTypeCodes.CodeByType.TryGetValue(type, out result))
		{
			return result;
		}
		if (type.IsArray)
		{
			return 9;
		}
		if (type.IsValueType)
		{
			if (type.IsSubclassOf(TypeHelpers.EnumType))
			{
				return 19;
			}
			if (TypeHelpers.IsNullableType(type))
			{
				return 14;
			}
			return 5;
		}
		return 6;
	}

	public static readonly Type ObjectType = typeof(object);

	public static readonly Type ValueTypeType = typeof(ValueType);

	public static readonly Type EnumType = typeof(Enum);

	public static readonly Type NullableDefinition = typeof(Nullable<>);

	public static readonly Type VoidType = typeof(void);

	public static readonly Assembly LibraryAssembly = typeof(TypeHelpers).Assembly;

	/// <summary>
	/// The codes include 23 for ulong, the same number UInt64Value passes to its base constructor.
	/// </summary>
	private static class KnownTypeCodes
	{
		public static readonly Dictionary<Type, int> CodeByType = new Dictionary<Type, int>
		{
			{
				typeof(object),
				16
			},
			{
				typeof(byte),
				18
			},
			{
				typeof(sbyte),
				1
			},
			{
				typeof(short),
				17
			},
			{
				typeof(int),
				21
			},
			{
				typeof(long),
				10
			},
			{
				typeof(ushort),
				3
			},
			{
				typeof(uint),
				8
			},
			{
				typeof(ulong),
				23
			},
			{
				typeof(IntPtr),
				12
			},
			{
				typeof(UIntPtr),
				25
			},
			{
				typeof(float),
				13
			},
			{
				typeof(double),
				22
			},
			{
				typeof(bool),
				0
			},
			{
				typeof(char),
				4
			},
			{
				typeof(string),
				7
			}
		};
	}
}
