/// <summary>
/// Kind of a PDF function; a sampled function (a table of samples with bits per component) is 0.
/// </summary>
internal enum FunctionKind
{
	Sampled = 0,
}
