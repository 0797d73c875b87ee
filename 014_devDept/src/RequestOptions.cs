/// <summary>
/// Holds per-request settings, a proxy, headers, a timeout and an endpoint, with headers and a
/// default timeout set on construction.
/// </summary>
internal sealed class RequestOptions {
    public bool Enabled;
    public System.Net.IWebProxy Proxy;
    public System.Collections.Specialized.NameValueCollection Headers;
    public int Timeout;
    public string Endpoint;
    public RequestOptions() {
        // Header names match regardless of case, so "Accept" and "accept" share one entry.
        Headers = new System.Collections.Specialized.NameValueCollection( new System.Collections.CaseInsensitiveHashCodeProvider(), new System.Collections.CaseInsensitiveComparer() );
        Timeout = 120000;
    }
}
