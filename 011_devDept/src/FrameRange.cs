/// <summary>
/// Record pairing two Frame2 references; both are null until assigned.
/// </summary>
internal sealed class FrameRange : RecordBase
{
	public Frame2 From;

	public Frame2 To;
}
