/// <summary>
/// How a licence document and its components are written to XML. Normal writes the plain form,
/// Full also writes the keys, and Signing writes the form the signature is computed over (the
/// writers and checkers name it Signing, Signed, Signature or Licence). None leaves out what only
/// an activated document carries, Preview keeps the modified state, WriteFiles reads attached files
/// again so their current contents are saved, and Indexed makes the components grouped first.
/// </summary>
internal enum SaveOptions
{
	None,
	Normal,
	Full,
	Signing,
	Signed = Signing,
	Signature = Signing,
	Licence = Signing,
	Indexed,
	Preview,
	WriteFiles
}
