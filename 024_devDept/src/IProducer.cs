/// <summary>
/// Gives out values of T through Current(). Because T is marked out, an IProducer&lt;string&gt; can
/// be used as an IProducer&lt;object&gt;.
/// </summary>
internal interface IProducer<out T>
{
	T Current();
}
