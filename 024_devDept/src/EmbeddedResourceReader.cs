using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class EmbeddedResourceReader
{
	public static byte[] ReadEmbeddedResource()
	{
		// The resource is found by a case-insensitive suffix match on its name, and the first
		// match wins. If no name matches, an InvalidOperationException is thrown before any stream
		// is opened.
		string resourceName = ResourceNameProvider.jwe(typeof(EmbeddedResourceReader).Assembly)
		.FirstOrDefault(name => name.EndsWith(StringTable.lha(873972455), StringComparison.InvariantCultureIgnoreCase));

		if (resourceName == null)
		{
			throw new InvalidOperationException(StringTable.lha(873972442));
		}

		using (Stream manifestResourceStream = typeof(ResourceHost).Assembly.GetManifestResourceStream(resourceName))
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// When no stream is returned, nothing is copied and an empty array is returned
				// instead of an exception.
				manifestResourceStream?.CopyTo(memoryStream);
				return memoryStream.ToArray();
			}
		}
	}
}
