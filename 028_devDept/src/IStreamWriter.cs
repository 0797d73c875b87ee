using System.IO;

internal interface IStreamWriter
{
	void Save(Stream stream);
}
