// Stand-in for SharpDX.D3DCompiler: the shader bytecode holder and include callback the CAD library uses (precompiled shaders only).
using System;
using System.IO;

namespace SharpDX.D3DCompiler
{
    /// <summary>Compiled shader code, read from a stream and handed to the Direct3D11 shader constructors as bytes.</summary>
    public class ShaderBytecode : IDisposable
    {
        byte[] data;

        public ShaderBytecode(byte[] buffer)
        {
            data = buffer ?? throw new ArgumentNullException(nameof(buffer));
        }

        public byte[] Data => data;

        public bool IsDisposed => data == null;

        public static ShaderBytecode FromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return new ShaderBytecode(copy.ToArray());
            }
        }

        public static implicit operator byte[](ShaderBytecode shaderBytecode)
        {
            return shaderBytecode?.data;
        }

        public void Dispose()
        {
            data = null;
        }
    }

    public enum IncludeType
    {
        Local = 0,
        System = 1
    }

    /// <summary>Callback the shader compiler calls to open and close included files.</summary>
    public interface Include : ICallbackable
    {
        Stream Open(IncludeType type, string fileName, Stream parentStream);

        void Close(Stream stream);
    }
}
