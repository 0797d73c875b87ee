internal sealed class PayloadEventArgs : System.EventArgs {
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private LicenseSession payload;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private LicenseComponent2 result;
public LicenseSession GetPayload() {
	return payload;
}
public void SetPayload(LicenseSession value) {
	payload = value;
}
public LicenseComponent2 GetResult() {
	return result;
}
public void SetResult(LicenseComponent2 value) {
	result = value;
}
}
