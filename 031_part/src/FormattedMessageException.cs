/// <summary>
/// Exception whose constructors pass a message, with or without an origin, to its base.
/// </summary>
internal sealed class FormattedMessageException : os
{
    /// <summary>
    /// Supplies an empty argument array alongside the message.
    /// </summary>
    public FormattedMessageException(string message) : base(message, new object[0])
    {
    }

    public FormattedMessageException(MessageOrigin origin, string message) : base(origin, message)
    {
    }
}
