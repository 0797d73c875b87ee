/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 code units. Null gives 0, and an empty
/// string gives 2166136261.
/// </summary>
internal sealed class FnvHash
{
    internal static uint ComputeFnvHash(string value)
    {
        var num = 0U;
        if (value != null)
        {
            num = 2166136261u;
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                num = (c ^ num) * 16777619u;
            }
        }

        return num;
    }
}
