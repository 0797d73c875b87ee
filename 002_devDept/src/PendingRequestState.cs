/*
 * Holds mutable state for one pending request: a session, a retry counter and a shared queue of
 * PdfDictionary items, each exposed through plain getters and setters.
 */
using System.Collections.Generic;

internal sealed class PendingRequestState
{
    private PaperSize2 session;

    private int retryCount;

    /// <summary>
    /// The queue is created once, and its getter returns this same instance each time.
    /// </summary>
    private readonly Queue<PdfDictionary> pendingRequests = new Queue<PdfDictionary>();

    public PendingRequestState()
    {
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    public ValueHolder GetDefaultResult()
    {
        return null;
    }

    public PaperSize2 GetSession()
    {
        return session;
    }

    public void SetSession(PaperSize2 value)
    {
        session = value;
    }

    public int GetRetryCount()
    {
        return retryCount;
    }

    public void SetRetryCount(int value)
    {
        retryCount = value;
    }

    public Queue<PdfDictionary> GetPendingRequests()
    {
        return pendingRequests;
    }
}
