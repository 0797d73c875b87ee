using System;
using System.Runtime.InteropServices;

/// <summary>
/// Same explicit cast rule as the other wrappers: build a wrapper only for a non-zero native
/// pointer.
/// </summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed class SymbolSet : HandleBase<ISymbolSet>
{
    #region Constructors

    /// <summary>
    /// Instantiates a new <see cref="SymbolSet"/> class.
    /// </summary>
    /// <param name="nativePointer">The pointer to the corresponding native element.</param>
    public SymbolSet(IntPtr nativePointer) : base(nativePointer) { }

    #endregion

    #region Casting operators

    public static explicit operator SymbolSet(IntPtr ptr)
    {
        // Casting IntPtr.Zero gives null, so callers must check the result before use.
        return ptr == IntPtr.Zero ? null : new SymbolSet(ptr);
    }

    #endregion
}
