/*
 * Creates an IDescribable from a chunk, reader and mode; covariant in T.
 */
using System.Windows.Forms;

internal interface IFactory<out T> where T : IDescribable
{
	T Create(FourCcChunk chunk, ByteReader reader, Mode mode);
}
