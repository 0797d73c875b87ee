/*
 * Decoder whose Decode throws NotSupportedException on every call, whatever its inputs. IsEnabled
 * returns the field's default of false, because nothing here assigns it.
 */
using System;
using System.Collections.Generic;

internal sealed class UnsupportedDecoder : IDecoder
{
    private readonly bool isEnabled;

    public UnsupportedDecoder()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public System.Boolean IsEnabled()
    {
        return isEnabled;
    }

    public byte[] Decode(System.Collections.Generic.IReadOnlyList<byte> a, ValueDictionary b, System.Int32 c)
    {
        throw new System.NotSupportedException("Cannot encode serial Fourier transform structure. Format is write-only.");
    }
}
