internal static class TypeCastResolver {
    /// <summary>
    /// Casts directly when possible. Otherwise it resolves a FontCollection's value through kind,
    /// casting the result or recursing into a nested collection. Anything else, or any exception
    /// during resolution, gives false with result left at default.
    /// </summary>
    public static bool TryCast<T>(Expression2 expression, ComponentKind kind, out T result) where T : Expression2 {
        result = default(T);
        if (expression is T) {
            result = (T)expression;
            return true;
        }
        FontCollection collection = expression as FontCollection;
        if (collection == null) {
            return false;
        }
        try {
            Resolution resolution = kind.Resolve(collection.GetValue());
            Expression2 resolved = resolution.GetValue();
            if (resolved is T) {
                result = (T)resolved;
                return true;
            }
            FontCollection nested = resolution.GetValue() as FontCollection;
            if (nested != null) {
                return TryCast<T>(nested, kind, out result);
            }
        } catch {
            return false;
        }
        return false;
    }
}
