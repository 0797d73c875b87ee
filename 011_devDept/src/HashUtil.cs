/// <summary>
/// Computes an FNV-1a style 32-bit hash, mixing in one UTF-16 char per step; a null string hashes
/// to 0.
/// </summary>
internal sealed class HashUtil
{
    internal static uint ComputeFnv1aHash(string value)
    {
        uint result = default;
        if (value != null)
        {
            result = 2166136261u;
            for (int i = 0; i < value.Length; i++)
            {
                result = ((uint)value[i] ^ result) * 16777619u;
            }
        }
        return result;
    }
}
