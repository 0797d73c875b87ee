using System;

// Stand-in: the key-code scheme (key encoding and decoding, key checksums and hashes, the key
// scrambling and transform, the RSA key provider) is not in the code base; this refuses every
// key/caller/trial. Every member throws NotSupportedException, so no key decodes, no checksum or
// hash matches and no key is made.
internal static partial class ArgumentGuard
{
    public static string Encode(string Value) => throw Refuse();

    public static string Encode(byte[] Data, string Alphabet) => throw Refuse();

    public static string Encode(byte[] Data, string Alphabet, int GroupSize, int Offset, int Count, bool Pad) => throw Refuse();

    public static byte[] Decode(string Text, string Alphabet) => throw Refuse();

    public static byte[] Decode(string Text, string Alphabet, int GroupSize) => throw Refuse();

    public static int Checksum(byte[] Data) => throw Refuse();

    public static int Checksum(byte[] Data, int Offset, int Count) => throw Refuse();

    public static void Scramble(byte[] Data) => throw Refuse();

    public static byte[] Transform(byte[] Data) => throw Refuse();

    public static int ShortHash(string Value) => throw Refuse();

    public static int StableHash(string Value) => throw Refuse();

    public static int GetStableHash(string Value) => throw Refuse();

    public static object CreateKeyProvider(byte[] KeyBlob, object Session) => throw Refuse();

    private static NotSupportedException Refuse()
    {
        return new NotSupportedException();
    }
}
