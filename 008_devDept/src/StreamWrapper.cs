/*
 * Stream that forwards each overridden member to an inner stream, which subclasses reach through
 * the protected field; disposing the wrapper also disposes the inner stream.
 */
using System.Diagnostics;
using System.IO;

internal class StreamWrapper : Stream
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected readonly Stream inner;

	/// <summary>
	/// The stream is not checked for null; the forwarding members dereference it directly, while
	/// Dispose tolerates null through the ?. operator.
	/// </summary>
	public StreamWrapper(Stream stream)
	{
		this.inner = stream;
	}

	public override void Flush()
	{
		this.inner.Flush();
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		return this.inner.Seek(offset, origin);
	}

	public override void SetLength(long value)
	{
		this.inner.SetLength(value);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		return this.inner.Read(buffer, offset, count);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		this.inner.Write(buffer, offset, count);
	}

	public override bool CanRead
	{
		get
		{
			return this.inner.CanRead;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return this.inner.CanSeek;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return this.inner.CanWrite;
		}
	}

	public override long Length
	{
		get
		{
			return this.inner.Length;
		}
	}

	public override long Position
	{
		get
		{
			return this.inner.Position;
		}
		set
		{
			this.inner.Position = value;
		}
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// Runs after the base cleanup and whatever the disposing flag is, so the wrapper owns the
		// inner stream and closes it along with itself.
		this.inner?.Dispose();
	}
}
