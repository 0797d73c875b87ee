/*
 * Start copies an awaiter's data into a freshly reset Proxy and takes over its state number;
 * MoveNext only has the awaiter release its data, leaving Proxy and State untouched.
 */
using System.Diagnostics;

internal struct AsyncStateMachine {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ProxyWrapper Proxy;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int State;

	internal void MoveNext(ref AwaiterState awaiter) {
		awaiter.GetResult();
	}

	internal void Start(ref AsyncStateMachine.AwaiterState awaiter) {
		Proxy = default(ProxyWrapper);
		Proxy.Load(ref awaiter.Data);
		State = awaiter.State;
	}

	internal struct AwaiterState {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProxyWrapper.ProxyWrapperData Data;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int State;

		internal void GetResult() {
			Data.Release();
		}
	}
}
