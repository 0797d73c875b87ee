/*
 * Wraps a stream in KeyedStream and then ProtectedStream, both driven by a KeyProvider over an
 * RsaEngine. The modulus is the caller's buffer followed by the Base64-decoded key, used with
 * exponent 65537. The provider's value configures a new CacheSettings, and all streams created
 * here share one static ContextState.
 */
using System.Numerics;
using System.IO;

internal static class StreamFactory
{
    private static readonly BigInteger Exponent = BigInteger.eik(65537uL);

    private static readonly ContextState State = new ContextState();

    public static Stream CreateDecryptingStream(Stream stream, byte[] buffer, string key)
    {
        // Convert.FromBase64String throws FormatException if key is not valid Base64.
        byte[] keyBytes = System.Convert.FromBase64String(key);
        // Example: a 128-byte buffer and a key that decodes to 128 bytes give a 256-byte modulus,
        // with the buffer bytes first.
        byte[] modulusBytes = new byte[buffer.Length + keyBytes.Length];
        System.Buffer.BlockCopy(buffer, 0, modulusBytes, 0, buffer.Length);
        System.Buffer.BlockCopy(keyBytes, 0, modulusBytes, buffer.Length, keyBytes.Length);
        BigInteger modulus = new BigInteger(1, modulusBytes);
        RsaEngine engine = new RsaEngine(forEncryption: false, modulus, Exponent);
        KeyProvider provider = new KeyProvider(new HashCipher(forEncryption: false, engine, forAuth: false));
        CacheSettings settings = new CacheSettings();
        settings.dzx(provider.__n2de232c421210e304510b15d());
        return new ProtectedStream(new KeyedStream(stream, provider), settings, State, leaveOpen: false);
    }
}
