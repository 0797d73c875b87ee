/*
 * Serves shader include files to the SharpDX compiler: Open opens the named file read-only with
 * read/write sharing, and Close closes it.
 */
using System;
using System.IO;
using SharpDX;
using SharpDX.D3DCompiler;

internal sealed class ShaderIncludeHandler : Include
{
    private IDisposable disposed_ = null;

    public ShaderIncludeHandler() : base() { }

    public void Dispose()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// fileName is used as given, so a relative name resolves against the process's current
    /// directory; parentStream is ignored.
    /// </summary>
    public Stream Open(IncludeType type, String fileName, Stream parentStream)
    {
        return new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }

    public void Close(Stream stream)
    {
        stream.Close();
    }

    public IDisposable Shadow
    {
        get
        {
            return disposed_;
        }
        set
        {
            disposed_ = value;
        }
    }

}
