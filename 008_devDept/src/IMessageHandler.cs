/// <summary>
/// Handles a TMessage with a result source and builder; TMessage is contravariant.
/// </summary>
internal interface IMessageHandler<in TMessage>
{
	void Handle(TMessage message, IResultSource source, ResultBuilder builder);
}
