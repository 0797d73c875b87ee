/*
 * Compares two types structurally and returns whether they match, with a score that counts matched
 * levels. By-ref, pointer and array types match only a type of the same shape, and arrays also
 * need equal rank; their score is the element types' score. Generic types must share a definition,
 * and they earn one point plus the scores of the arguments that match.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

internal static class TypeMatcher
{
    public static bool MatchScore(Type left, Type right, out int score)
    {
        score = 0;
        // Identical types score 1 at once, including two nulls.
        if (left == right)
        {
            score = 1;
            return true;
        }

        if (left == null || right == null)
        {
            return false;
        }

        if (left.IsByRef)
        {
            if (!right.IsByRef)
            {
                return false;
            }

            return MatchScore(left.GetElementType(), right.GetElementType(), out score);
        }

        if (right.IsByRef)
        {
            return false;
        }

        if (left.IsPointer)
        {
            if (!right.IsPointer)
            {
                return false;
            }

            return MatchScore(left.GetElementType(), right.GetElementType(), out score);
        }

        if (right.IsPointer)
        {
            return false;
        }

        if (left.IsArray)
        {
            if (!right.IsArray)
            {
                return false;
            }

            if (left.GetArrayRank() != right.GetArrayRank())
            {
                return false;
            }

            return MatchScore(left.GetElementType(), right.GetElementType(), out score);
        }

        if (right.IsArray)
        {
            return false;
        }

        if (left.IsGenericType != right.IsGenericType)
        {
            return false;
        }

        if (left.IsGenericType)
        {
            Type leftDefinition = left.IsGenericTypeDefinition ? left : left.GetGenericTypeDefinition();
            Type rightDefinition = right.IsGenericTypeDefinition ? right : right.GetGenericTypeDefinition();
            if (leftDefinition != rightDefinition)
            {
                return false;
            }

            Type[] leftArguments = left.GetGenericArguments();
            Type[] rightArguments = right.GetGenericArguments();
            if (leftArguments.Length != rightArguments.Length)
            {
                return false;
            }

            // An argument that fails adds nothing but does not fail the match:
            // Dictionary<string,int> against Dictionary<string,long> scores 1 + 1 = 2.
            for (int i = 0; i < leftArguments.Length; i++)
            {
                bool matched = MatchScore(leftArguments[i], rightArguments[i], out int argumentScore);
                if (matched)
                {
                    score += argumentScore;
                }
            }
        }
        else
        {
            // Distinct non-generic types never match.
            if (left != right)
            {
                return false;
            }
        }

        score += 1;
        return true;
    }
}
