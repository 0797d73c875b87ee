/*
 * Consumes a caller-supplied Stream through a single Load call.
 */
using System.IO;

internal interface IStreamLoader
{
	void Load(Stream stream);
}
