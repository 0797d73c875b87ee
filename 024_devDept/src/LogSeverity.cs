/// <summary>
/// Log levels, numbered from 0 for corruption up to 4 for plain messages.
/// </summary>
internal enum LogSeverity
{
    Corruption = 0,
    Error = 1,
    Warning = 2,
    Information = 3,
    Message = 4
}
