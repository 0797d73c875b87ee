/*
 * Single method taking the target Stream to write to.
 */
using System.IO;

internal interface IStreamWriter
{
	void Write(Stream stream);
}
