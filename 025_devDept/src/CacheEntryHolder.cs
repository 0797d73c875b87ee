/*
 * Carries an AsyncState payload with two weak references; CreateRequest fills only the payload.
 */
using System;

internal sealed class CacheEntryHolder
{
    #region Fields
    public WeakReference WeakOwner;

    public WeakReference WeakTarget;

    public AsyncState Payload;
    #endregion

    #region Constructors and Destructors

    public CacheEntryHolder()
    {
    }
    #endregion
}
