/*
 * Disposable binary store that adds getting and setting blocks by CompositeKey.
 */
using System;

internal interface IPersistentStore : IBinaryStore, IDescriptorHolder, IDisposable
{
    PdfObject GetBlock(CompositeKey key);
    void SetBlock(CompositeKey key, Expression2 value);
}
