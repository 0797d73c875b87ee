/*
 * Checks serialized values against expected bytes and builds authentication codes over serialized
 * literals. Verify first handles inputs that contain null according to onNull. It then lazily
 * builds a HashCipher over an RsaEngine using exponent 65537 and a modulus taken from KeyBytes,
 * and compares the Serializer.ebc output byte by byte. ComputeMac joins the Serializer.ebf output
 * of each literal and passes the result to MessageAuthenticator. ContainsNull searches nested
 * enumerables recursively.
 */
using System.Numerics;
using System;
using System.Collections;
using System.IO;

internal static class HashVerifier
{
    private static readonly BigInteger Exponent = BigInteger.eik(65537uL);

    private static readonly byte[] KeyBytes = LoadKey();

    private static HashCipher cipher;

    private static readonly object initLock = new object();

    private static bool initialized;

    /// <summary>
    /// Double-checked: cipher is built at most once under initLock and is reused by every later
    /// Verify call.
    /// </summary>
    private static void EnsureInitialized()
    {
        if (initialized)
        {
            return;
        }
        object obj = initLock;
        System.Threading.Monitor.Enter(obj);
        try
        {
            if (!initialized)
            {
                BigInteger modulus = new BigInteger(1, KeyBytes);
                RsaEngine engine = new RsaEngine(forEncryption: false, modulus, Exponent);
                cipher = new HashCipher(forEncryption: true, engine, forAuth: false);
                initialized = true;
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    private static byte[] LoadKey()
    {
        return null;
    }

    /// <summary>
    /// onNull chooses the reaction to null content: 0 returns false, 1 throws
    /// ArgumentNullException, 2 throws NullReferenceException, and any other value throws
    /// ArgumentOutOfRangeException. A null expected array returns false before any of these checks.
    /// </summary>
    public static bool Verify(object value, byte[] expected, ulong syncPos, int onNull)
    {
        if (expected == null)
        {
            return false;
        }
        if (ContainsNull(value))
        {
            return onNull switch
            {
                1 => throw new ArgumentNullException(StringLookup.GetString(1159767779)),
                2 => throw new NullReferenceException(StringLookup.GetString(1159767779)),
                0 => false,
                _ => throw new ArgumentOutOfRangeException(StringLookup.GetString(1159767799)),
            };
        }
        EnsureInitialized();
        return BytesEqual(expected, Serializer.ebc(value, syncPos, cipher, null));
    }

    /// <summary>
    /// A length mismatch fails at once; otherwise every byte must match.
    /// </summary>
    private static bool BytesEqual(byte[] literal, byte[] serialized)
    {
        if (literal.Length != serialized.Length)
        {
            return false;
        }
        for (int i = 0; i < literal.Length; i++)
        {
            if (literal[i] != serialized[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each literal is serialized and written into one stream in array order, so reordering the
    /// literals changes the authenticator's input. rnd is passed on as a signed long.
    /// </summary>
    public static byte[] ComputeMac(object[] literals, byte[] key, ulong rnd)
    {
        if (literals == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1159767326));
        }
        if (key == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1159767313));
        }
        byte[] outBytes;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            foreach (object obj in literals)
            {
                byte[] serialized = Serializer.ebf(obj);
                memoryStream.Write(serialized, 0, serialized.Length);
            }
            outBytes = memoryStream.ToArray();
        }
        MessageAuthenticator authenticator = new MessageAuthenticator(outBytes, (long)rnd);
        return authenticator.eoa(key);
    }

    /// <summary>
    /// Strings are enumerable as characters, so they are excluded and count as one non-null value.
    /// Any other IEnumerable is searched recursively; for example, a list that holds an array with
    /// a null element returns true.
    /// </summary>
    internal static bool ContainsNull(object value)
    {
        if (value == null)
        {
            return true;
        }
        if (!(value is string))
        {
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                foreach (object item in enumerable)
                {
                    if (ContainsNull(item))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
