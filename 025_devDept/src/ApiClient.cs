/*
 * Supplies a license guard that reports the server handle and shares one HttpClient across all
 * instances. When disposing, it shows close, support text and details, and hides activate and
 * purchase.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;

internal sealed partial class ApiClient : LicenseGuard
{
	internal Resource Context;

	internal bool IsReady;

	internal DateTime? LastActivity;

	private bool busy;

	private readonly object syncRoot = new object();

	public ApiClient() { }

	internal static readonly IntPtr ProcessHandle = Process.GetCurrentProcess().Handle;

	/// <summary>
	/// One static client is reused by every instance, and each request is bounded by the shared
	/// request timeout.
	/// </summary>
	private static readonly HttpClient Client = new HttpClient { Timeout = Timeouts.Request };

	internal override LicenseHandle CreateHandler()
	{
		return LicenseHandle.Server;
	}

	#region Disposal

	private protected override void OnDisposing()
	{
		this.ShowClose.Set(true);
		// Retry is offered only when the phase is Failed, Connecting or Sending at disposal.
		this.ShowRetry.Set(Phase == ConnectionPhase.Failed || Phase == ConnectionPhase.Connecting || Phase == ConnectionPhase.Sending);
		this.SupportText.Set(true);
		this.ShowDetails.Set(true);
		this.ShowActivate.Set(false);
		this.ShowPurchase.Set(false);
	}

	#endregion Disposal

	private async Task FetchDetachedAsync()
	{
		// ConfigureAwait(false) lets the continuation run on any thread, whereas RunAsync resumes
		// on the captured context.
		await FetchAsync().ConfigureAwait(false);
	}

	internal async Task RunAsync()
	{
		await FetchAsync();
	}
}
