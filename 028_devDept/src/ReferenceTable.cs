/*
 * Holds an object map and a byte buffer set through plain setters. FindKey tries the symbol and
 * then its fallback, and takes a hit only if the stored key is a T.
 */
using System.Collections.Generic;

internal sealed class ReferenceTable
{
    // Fields 
    private IReadOnlyDictionary<Binding, IKey> objectMap;
    private IReadOnlyList<byte> byteBuffer;

    // Constructors 
    public ReferenceTable() { }

    // Methods 
    public IReadOnlyDictionary<Binding, IKey> GetObjectMap() => objectMap;

    public void SetObjectMap(IReadOnlyDictionary<Binding, IKey> value)
    {
        objectMap = value;
    }

    public IReadOnlyList<byte> GetByteBuffer() => byteBuffer;

    public void SetByteBuffer(IReadOnlyList<byte> value)
    {
        byteBuffer = value;
    }

    private T FindKey<T>(Binding symbol, Binding symbolNotSubscripted, bool throwOnNotExisting) where T : IKey
    {
        // The map must be set first. A key under the symbol that is not a T falls through to the
        // fallback.
        if (GetObjectMap().TryGetValue(symbol, out IKey measuringUnit) && measuringUnit is T asCorrectType)
        {
            return asCorrectType;
        }
        else if (symbolNotSubscripted != null && GetObjectMap().TryGetValue(symbolNotSubscripted, out IKey measuringUnitNS) && measuringUnitNS is T asCorrectTypeNS)
        {
            return asCorrectTypeNS;
        }
        else if (throwOnNotExisting)
        {
            // With no match, throwOnNotExisting picks between a qr naming both symbols and
            // default(T).
            throw new qr(string.Format(StringResolver.GetString(-436626834), symbol, symbolNotSubscripted));
        }
        else
        {
            return default(T);
        }
    }
}
