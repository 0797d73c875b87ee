/// <summary>
/// Compares two reflection types structurally: by-ref, pointer and array wrappers must agree and
/// are peeled without adding to the score, generic types must share a definition, and each matching
/// generic argument adds its own score on top of 1 for the outer type.
/// </summary>
internal static class TypeMatcher {
    /// <summary>
    /// Determines whether two types match and scores how closely their generic arguments agree.
    /// </summary>
    public static bool MatchTypes(System.Type first, System.Type second, out int score) {
        score = 0;
        // Equal types, and also two nulls, match at once with score 1.
        if (first == second) {
            score = 1;
            return true;
        }
        if (first == null || second == null) {
            return false;
        }

        if (first.IsByRef) {
            if (!second.IsByRef)
                return false;

            return MatchTypes(first.GetElementType(), second.GetElementType(), out score);
        }
        if (second.IsByRef)
            return false;

        if (first.IsPointer) {
            if (!second.IsPointer)
                return false;

            return MatchTypes(first.GetElementType(), second.GetElementType(), out score);
        }
        if (second.IsPointer)
            return false;

        if (first.IsArray) {
            if (!second.IsArray)
                return false;

            // Ranks must agree, so int[] and int[,] do not match.
            if (first.GetArrayRank() != second.GetArrayRank())
                return false;

            return MatchTypes(first.GetElementType(), second.GetElementType(), out score);
        }
        if (second.IsArray) {
            return false;
        }
        if (first.IsGenericType != second.IsGenericType) {
            return false;
        }
        if (first.IsGenericType) {
            // An open definition such as List<> matches its constructed forms; against List<int>
            // the argument T and int differ, so the result is true with score 1.
            System.Type firstDefinition = first.IsGenericTypeDefinition ? first : first.GetGenericTypeDefinition();
            System.Type secondDefinition = second.IsGenericTypeDefinition ? second : second.GetGenericTypeDefinition();
            if (secondDefinition != firstDefinition)
                return false;

            System.Type[] firstArguments = first.GetGenericArguments();
            System.Type[] secondArguments = second.GetGenericArguments();
            if (firstArguments.Length != secondArguments.Length)
                return false;

            // A mismatching argument adds nothing rather than failing, e.g. Dictionary<string,int>
            // against Dictionary<string,long> returns true with score 2: 1 for string plus 1 for
            // the outer type.
            for (int index = 0; index < firstArguments.Length; index++) {
                int argumentScore;
                if (MatchTypes(firstArguments[index], secondArguments[index], out argumentScore)) {
                    score += argumentScore;
                }
            }
        } else if (first != second) {
            return false;
        }
        score += 1;
        return true;
    }
}
