/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 chars, returning 0 for null and the
/// offset basis for an empty string.
/// </summary>
internal sealed class HashUtil {
    internal static uint ComputeHash(string text) {
        uint hash = default;
        if (text != null) {
            hash = 2166136261u;
            for (int i = 0; i < text.Length; i++) {
                hash = (text[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}
