using System;
using System.Security.Cryptography;
using System.Reflection;

/// <summary>
/// Rijndael (symmetric key encryption) implementation that fills in random keys and IVs when none are given.
/// </summary>
internal sealed class RandomKeyRijndael : Rijndael
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RandomKeyRijndael"/> class.
    /// </summary>
    public RandomKeyRijndael()
        : base()
    {
    }

    /// <summary>
    /// One shared generator serves every instance and every key or IV request.
    /// </summary>
    private static readonly RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

    /// <summary>
    /// Overridden. Creates an Encryptor transformation using the specified key and IV.
    /// </summary>
    /// <param name="key">A byte array containing the symmetric key to be used for the transformation.</param>
    /// <param name="iv">A byte array containing the IV to be used for the transformation.</param>
    /// <returns>An <see cref="ICryptoTransform"/> interface object that can be used to perform the corresponding symmetric encryption or decryption.</returns>
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        // The last argument selects the direction of the transform: 0 for encryption, 1 for
        // decryption.
        return CreateTransform(key, ModeValue, iv, FeedbackSizeValue, 0);
    }

    /// <summary>
    /// Overridden. Creates a Decryptor transformation using the specified key and IV.
    /// </summary>
    /// <param name="key">A byte array containing the symmetric key to be used for the transformation.</param>
    /// <param name="iv">A byte array containing the IV to be used for the transformation.</param>
    /// <returns>An <see cref="ICryptoTransform"/> interface object that can be used to perform the corresponding symmetric encryption or decryption.</returns>
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        return CreateTransform(key, ModeValue, iv, FeedbackSizeValue, 1);
    }

    /// <summary>
    /// Overridden. Generates a random Key value with the current Rijndael object.
    /// </summary>
    public override void GenerateKey()
    {
        // KeySizeValue is in bits; 256 bits gives a 32-byte key.
        KeyValue = new byte[KeySizeValue / 8];
        _rng.GetBytes(KeyValue);
    }

    /// <summary>
    /// Overridden. Generates a random IV value with the current Rijndael object.
    /// </summary>
    public override void GenerateIV()
    {
        IVValue = new byte[BlockSizeValue / 8];
        _rng.GetBytes(IVValue);
    }

    /// <summary>
    /// A null key or IV is replaced with random bytes that the caller never sees, so data encrypted
    /// that way cannot be decrypted with a later call.
    /// </summary>
    private ICryptoTransform CreateTransform(byte[] key, CipherMode mode, byte[] iv, int feedbackSize, int transformMode)
    {
        if (key == null)
        {
            key = new byte[KeySizeValue / 8];
            _rng.GetBytes(key);
        }

        // ECB uses no IV, so no IV is generated for it.
        if (mode != CipherMode.ECB && iv == null)
        {
            iv = new byte[BlockSizeValue / 8];
            _rng.GetBytes(iv);
        }

        // Find the internal constructor of the RijndaelManagedTransform.
        foreach (ConstructorInfo candidate in typeof(RijndaelManagedTransform).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            ParameterInfo[] parameters = candidate.GetParameters();
            // The matching constructor is found by shape: seven parameters with fixed types, and
            // the last matched by type name. If none matches, NotSupportedException is thrown.
            if ((parameters == null) || (parameters.Length != 7))
                continue;
            if (parameters[0].ParameterType != typeof(byte[]))
                continue;
            if (parameters[1].ParameterType != typeof(CipherMode))
                continue;
            if (parameters[2].ParameterType != typeof(byte[]))
                continue;
            if (parameters[3].ParameterType != typeof(int))
                continue;
            if (parameters[4].ParameterType != typeof(int))
                continue;
            if (parameters[5].ParameterType != typeof(PaddingMode))
                continue;
            if (parameters[6].ParameterType.Name != StringResolver.Lookup(966148730))
                continue;

            // Invoke the RijndaelManagedTransform internal constructor. 
            return candidate.Invoke(new Object[] {
                key, mode,
                iv, BlockSizeValue,
                feedbackSize, PaddingValue, transformMode }) as ICryptoTransform;
        }

        throw new NotSupportedException();
    }

}
