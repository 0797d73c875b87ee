/// <summary>
/// Step outcomes numbered 0 to 6; DontReshowPanel sits on a separate high bit, 0x80000.
/// </summary>
internal enum TaskOutcome
{
    Unknown = 0,
    Success = 1,
    Failure = 2,
    Incomplete = 3,
    NotShown = 4,
    Retry = 5,
    Closed = 6,
    DontReshowPanel = 0x80000,
}
