/// <summary>
/// Maps one oe value to another of the same type, so calls can be chained.
/// </summary>
internal interface ITransformer
{
	oe Transform(oe input);
}
