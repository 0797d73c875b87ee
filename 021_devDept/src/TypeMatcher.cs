/*
 * Tests whether two types match structurally and scores the match. Identical types score 1.
 * By-ref, pointer and array types match only when both sides are the same kind (arrays also need
 * the same rank), and they take their element types' result unchanged. Generic types match when
 * their definitions agree: the scores of the matching arguments are summed, and 1 is added.
 */
using System;

internal static class TypeMatcher
{
	public static bool MatchTypes(Type first, Type second, out int score)
	{
		score = 0;
		// This also covers two nulls, which count as identical.
		if (first == second)
		{
			score = 1;
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		if (first.IsByRef)
		{
			if (!second.IsByRef)
			{
				return false;
			}
			return MatchTypes(first.GetElementType(), second.GetElementType(), out score);
		}
		if (second.IsByRef)
		{
			return false;
		}
		if (first.IsPointer)
		{
			if (!second.IsPointer)
			{
				return false;
			}
			return MatchTypes(first.GetElementType(), second.GetElementType(), out score);
		}
		if (second.IsPointer)
		{
			return false;
		}
		if (first.IsArray)
		{
			if (!second.IsArray)
			{
				return false;
			}
			if (first.GetArrayRank() != second.GetArrayRank())
			{
				return false;
			}
			return MatchTypes(first.GetElementType(), second.GetElementType(), out score);
		}
		if (second.IsArray)
		{
			return false;
		}
		if (first.IsGenericType != second.IsGenericType)
		{
			return false;
		}
		if (first.IsGenericType)
		{
			// An open definition is compared as it is, and a constructed type through its
			// definition, so List<T> and List<int> share a definition.
			System.Type firstDefinition = first.IsGenericTypeDefinition ? first : first.GetGenericTypeDefinition();
			System.Type secondDefinition = second.IsGenericTypeDefinition ? second : second.GetGenericTypeDefinition();
			if (firstDefinition != secondDefinition)
			{
				return false;
			}
			Type[] firstArguments = first.GetGenericArguments();
			Type[] secondArguments = second.GetGenericArguments();
			if (firstArguments.Length != secondArguments.Length)
			{
				return false;
			}
			for (int i = 0; i < firstArguments.Length; i++)
			{
				int argumentScore;
				// An argument that does not match adds nothing but does not fail the match.
				// Dictionary<string, List<T>> against Dictionary<string, List<int>> scores 1 for
				// string, plus 1 for the List<T> pair (T against int adds nothing), plus 1 at the
				// end, for a total of 3.
				if (MatchTypes(firstArguments[i], secondArguments[i], out argumentScore))
				{
					score = score + argumentScore;
				}
			}
		}
		else if (first != second)
		{
			return false;
		}
		score = score + 1;
		return true;
	}
}
