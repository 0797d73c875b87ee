// Stand-in for the licence server (see stubs/README.md): no server is reached, every request is refused.
using System;
using System.Net;
using System.Threading.Tasks;

/// <summary>
/// Stand-in for the client of the licence server: it keeps the address, proxy, redirect and
/// timeout it is given and refuses every request, answering with no reply, as no licence server
/// is reached from this library. The session then counts the request as failed.
/// </summary>
internal sealed class LicenseServerProxy
{
    public string Url { get; set; }

    public IWebProxy Proxy { get; set; }

    public bool AllowAutoRedirect { get; set; }

    /// <summary>
    /// Milliseconds a request may take.
    /// </summary>
    public int Timeout { get; set; } = 100000;

    public byte[] Dispatch(string method, byte[] payload, string instanceId, string componentId, string licenseKey, string culture, string metadata, string nonce)
    {
        return null;
    }

    /// <summary>
    /// The refusal is known at once, so the request it starts has already completed.
    /// </summary>
    public IAsyncResult BeginDispatch(string method, byte[] payload, string instanceId, string componentId, string licenseKey, string culture, string metadata, string nonce, AsyncCallback callback, object state)
    {
        Task<byte[]> done = Task.FromResult(Dispatch(method, payload, instanceId, componentId, licenseKey, culture, metadata, nonce));
        if (callback != null)
            callback(done);
        return done;
    }

    public byte[] EndDispatch(IAsyncResult pending)
    {
        return ((Task<byte[]>)pending).Result;
    }
}
