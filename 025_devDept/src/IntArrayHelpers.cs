/// <summary>
/// Compares two int arrays element by element, treating the same reference or two nulls as equal.
/// </summary>
internal static class IntArrayHelpers
{
    #region Public Methods and Operators
    public static bool ArrayEquals(int[] a, int[] b)
    {
        if (a == b)
        {
            return true;
        }

        // A single null is unequal. Otherwise lengths must match before any element is checked.
        if (a == null || b == null)
        {
            return false;
        }

        if (a.Length != b.Length)
        {
            return false;
        }

        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }

        return true;
    }
    #endregion
}
