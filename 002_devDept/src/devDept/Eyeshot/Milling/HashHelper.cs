/*
 * Computes a 32-bit FNV-1a hash over a string's UTF-16 chars.
 */
namespace devDept.Eyeshot.Milling {
    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal sealed class HashHelper
    {
        internal static uint ComputeFnv1aHash(string text)
        {
            // Null text returns zero. Otherwise each char is XORed in and then multiplied, and the
            // uint product wraps modulo 2^32 in the default unchecked context.
            uint hash = default(uint);
            if (text != null)
            {
                hash = 2166136261u;
                for (int i = 0; i < text.Length; i++)
                {
                    hash = (text[i] ^ hash) * 16777619u;
                }
            }

            return hash;
        }
    }
}
