/// <summary>
/// Turns a ValueDictionary into an IReader through its one Convert method.
/// </summary>
internal interface IConverter
{
	IReader Convert(ValueDictionary values);
}
