/*
 * Settings for a web request: an enabled flag, an optional proxy, headers, a timeout starting at
 * 5000 and a user agent string.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Net;

internal sealed class RequestOptions
{
	public RequestOptions()
	{
		// Header names are matched without regard to case, so "Accept" and "accept" address the
		// same entry.
		this.Headers = new NameValueCollection(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		this.Timeout = 5000;
	}

	public bool Enabled;

	public IWebProxy Proxy;

	public NameValueCollection Headers;

	public int Timeout;

	public string UserAgent;
}
