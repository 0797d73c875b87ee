/// <summary>
/// Callback invoked with a single ResultCode value.
/// </summary>
internal delegate void ResultCallback(ResultCode e);
