/// <summary>
/// Any object read from a PDF file: a number, name, string, array, dictionary, stream or
/// reference. Values expose their content through IValueProvider.
/// </summary>
internal interface Expression2
{
}
