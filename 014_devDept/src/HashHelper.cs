/// <summary>
/// Computes 32-bit FNV-1a over a string's UTF-16 chars, with multiplication wrapping modulo 2^32.
/// Null gives 0, and an empty string gives the offset basis 2166136261.
/// </summary>
internal sealed class HashHelper
{
    /// <summary>
    /// From http://en.wikipedia.org/wiki/Fowler-Noll-Vo_hash_function
    /// </summary>
    internal static uint Fnv1aHash(string value)
    {
        uint hash = 0;
        if (value != null)
        {
            hash = 2166136261; // FNV_offset_basis
            for (int i = 0; i < value.Length; i++)
            {
                hash = (value[i] ^ hash) * 16777619; // FNV_prime 
            }
        }
        return hash;
    }
}
