/// <summary>
/// Codes 0 to 6, plus DontReshowPanel at 524288, which is 2 to the 19th power.
/// </summary>
internal enum ResultCode
{
    Unknown = 0,
    Success = 1,
    Failure = 2,
    Incomplete = 3,
    NotShown = 4,
    Retry = 5,
    Closed = 6,
    DontReshowPanel = 524288,
}
