/*
 * Round-trips a Sketch through a length-prefixed memory stream under field number 1, using a model
 * configured once in the constructor. Both directions reset the serializer cache in a finally
 * block, so the cache is cleared even when serialization throws.
 */
using System.IO;
using devDept.Geometry.ConstraintSolver;
using devDept.Serialization;

internal sealed class SketchSerializer : FileSerializer
{
	public SketchSerializer()
	{
        this.HeaderVersion = Serializer.LastVersion;
        InitializeModel(false);
		CompileModel();
	}

	public Stream SerializeSketch(Sketch sketch)
	{
		Stream stream = new MemoryStream();
		try
		{
			this.SerializeWithLengthPrefix(stream, sketch, 1);
		}
		finally
		{
			Serializer.ResetCache();			
		}

		// The returned stream is left positioned at its end and is not disposed; DeserializeSketch
		// rewinds it itself.
		return stream;
	}

	public Sketch DeserializeSketch(Stream stream)
	{
		// The stream must be seekable, because reading always restarts at position 0.
		stream.Seek(0, System.IO.SeekOrigin.Begin);

		Sketch sketch = null;
		try
		{
			long bytesRead;
			bool haveObject;
			sketch = this.DeserializeWithLengthPrefix<Sketch>(stream, out bytesRead, out haveObject, 1);
		}
		finally
		{
			Serializer.ResetCache();			
		}
		return sketch;
	}
}
