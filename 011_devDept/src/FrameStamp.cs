/// <summary>
/// The object a frame's handle has been resolved to; unset (null) until the handle is looked up.
/// The readers only store and clear it.
/// </summary>
internal sealed class FrameStamp
{
}
