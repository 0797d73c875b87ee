/*
 * Holds per-request HTTP settings: proxy choice, headers, endpoint and a timeout in milliseconds.
 */
using System.Net;
using System.Resources;
using System.Collections;
using System.Collections.Specialized;

internal sealed class HttpRequestOptions
{
	#region Fields

	public bool UseProxy;
	public System.Net.IWebProxy Proxy;
	public System.Collections.Specialized.NameValueCollection Headers;
	public int TimeoutMs;
	public string Endpoint;
	#endregion
	#region Constructor
	public HttpRequestOptions()
	{
		// Header names match without regard to case; TimeoutMs starts at 5000, while UseProxy
		// starts false.
		Headers = new NameValueCollection(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		TimeoutMs = 5000;
	}
	#endregion
}
