/*
 * Processes a stream given a PngHeader, options and two byte buffers.
 */
using System.IO;

internal interface IStreamProcessor
{
	void ProcessStream(Stream stream, PngHeader header, aby options, byte[] first, byte[] second);
}
