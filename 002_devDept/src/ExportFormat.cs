/// <summary>
/// Three export targets: an image, a form, or PostScript output.
/// </summary>
internal enum ExportFormat
{
	Image,
	Form,
	PostScript
}
