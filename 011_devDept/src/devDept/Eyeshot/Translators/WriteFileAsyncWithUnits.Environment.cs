using System.IO;

namespace devDept.Eyeshot.Translators
{
	// The constructors of WriteFileAsyncWithUnits that write the content of an Environment.
	public abstract partial class WriteFileAsyncWithUnits
	{
		protected WriteFileAsyncWithUnits(Environment environment, string filePath, bool selectedOnly)
			: base(environment, filePath, selectedOnly)
		{
		}

		protected WriteFileAsyncWithUnits(Environment environment, Stream stream, bool selectedOnly)
			: base(environment, stream, selectedOnly)
		{
		}
	}
}
