using System.IO;

namespace devDept.Eyeshot.Translators
{
	// The constructors of WriteFileAsync that write the content of an Environment.
	public abstract partial class WriteFileAsync
	{
		protected WriteFileAsync(Environment environment, string filePath, bool selectedOnly)
			: this(new WriteParams(environment, selectedOnly), filePath)
		{
		}

		protected WriteFileAsync(Environment environment, Stream stream, bool selectedOnly)
			: this(new WriteParams(environment, selectedOnly), stream)
		{
		}
	}
}
