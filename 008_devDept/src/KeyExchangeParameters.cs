/*
 * Immutable bundle of cryptographic settings set at construction and returned unchanged by its
 * accessors. The byte-array accessors hand back the same arrays that were passed in.
 * TryGetParameters holds the only logic: for key-agreement and key-derivation kinds, it pulls a
 * nested parameter dictionary out of the attributes and checks that the optional primary and
 * secondary key names it references are present.
 */
using System;

internal sealed class KeyExchangeParameters
{
    #region Fields

    private readonly string _algorithmName;

    private readonly AlgorithmKind _keyType;

    private readonly int? _outputLength;

    private readonly int _blockSize;

    private readonly byte[] _iv;

    private readonly byte[] _salt;

    private readonly byte[] _tag;

    private readonly byte[] _nonce;

    private readonly HashKind _hashKind;

    private readonly bool _isEncrypting;

    private readonly ValueDictionary _attributes;

    #endregion

    #region Construction

    public KeyExchangeParameters(string algorithmName, AlgorithmKind keyType, int? outputLength, int blockSize, byte[] iv, byte[] salt, byte[] tag, byte[] nonce, HashKind hashKind, ValueDictionary attributes, bool isEncrypting)
    {
        _algorithmName = algorithmName;
        _keyType = keyType;
        _outputLength = outputLength;
        _blockSize = blockSize;
        _iv = iv;
        _salt = salt;
        _tag = tag;
        _nonce = nonce;
        _hashKind = hashKind;
        _attributes = attributes;
        _isEncrypting = isEncrypting;
    }

    #endregion

    #region Properties

    public string GetAlgorithmName()
    {
        return _algorithmName;
    }

    public AlgorithmKind GetKeyType()
    {
        return _keyType;
    }

    public int? GetOutputLength()
    {
        return _outputLength;
    }

    public int GetBlockSize()
    {
        return _blockSize;
    }

    public byte[] GetIv()
    {
        return _iv;
    }

    public byte[] GetSalt()
    {
        return _salt;
    }

    [Display]
    public byte[] Tag
    {
        get
        {
            return _tag;
        }
    }

    [Display]
    public byte[] Nonce
    {
        get
        {
            return _nonce;
        }
    }

    public HashKind GetHashKind()
    {
        return _hashKind;
    }

    public bool HasAlgorithmName()
    {
        // True when the algorithm name equals a fixed resource string, compared without regard to
        // case.
        return string.Equals(GetAlgorithmName(), ResourceStrings.GetString(984688650), StringComparison.OrdinalIgnoreCase);
    }

    public bool IsEncrypting()
    {
        return _isEncrypting;
    }

    public ValueDictionary GetAttributes()
    {
        return _attributes;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns false with null parameters for other kinds, or when the attributes lack a Parameters
    /// dictionary. Missing key names just default to None.
    /// </summary>
    public bool TryGetParameters(out ParameterSet parameters)
    {
        parameters = null;
        if (GetKeyType() != AlgorithmKind.KeyAgreement && GetKeyType() != AlgorithmKind.KeyDerivation)
            return false;

        ValueDictionary entries;
        if (!GetAttributes().TryGetEntryAs<ValueDictionary>(ComponentTypes.Parameters, out entries))
            return false;

        ComponentTypes primary;
        // A key name that is absent, or not a ComponentTypes value, is treated as None and skips
        // its presence check below.
        ComponentTypes primaryKey = GetAttributes().TryGetEntryAs<ComponentTypes>(ComponentTypes.PrimaryKey, out primary) ? primary : ComponentTypes.None;
        ComponentTypes secondary;
        ComponentTypes secondaryKey = GetAttributes().TryGetEntryAs<ComponentTypes>(ComponentTypes.SecondaryKey, out secondary) ? secondary : ComponentTypes.None;

        Expression2 entry;
        // A key name that is given but missing from the parameter dictionary is an error rather
        // than a false result, and the message includes the dictionary.
        if (primaryKey != ComponentTypes.None && !entries.TryGetEntry(primaryKey, out entry))
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984688699), primaryKey, entries));
        if (secondaryKey != ComponentTypes.None && !entries.TryGetEntry(secondaryKey, out entry))
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984688895), secondaryKey, entries));

        // The set keeps the dictionary together with both key names, either of which may be None.
        parameters = new ParameterSet(entries, primaryKey, secondaryKey);
        return true;
    }

    #endregion
}
