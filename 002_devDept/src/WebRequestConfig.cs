/*
 * Holds the settings for a web request: credentials mode, proxy, headers, timeout and user agent.
 */
using System.Collections.Specialized;
using System.Net;
using System.Collections;
using System.Net.Cache;

internal sealed class WebRequestConfig
{
    public bool UseDefaultCredentials;
    public IWebProxy Proxy;
    public NameValueCollection Headers;
    public int TimeoutMs;
    public string UserAgent;

    public WebRequestConfig()
    {
        // Header names are hashed and compared case-insensitively, so "Accept" and "accept" share
        // one entry; the timeout defaults to 5000 ms.
        Headers = new NameValueCollection(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
        TimeoutMs = 5000;
    }
}
