namespace OpenGL {
    public struct CharSize { public long cx; public long cy; }
    /// <summary>
    /// Field order mirrors the native glyph-metrics record, because the struct is filled by native
    /// code in declaration order.
    /// </summary>
    [System.Serializable]
    public struct GlyphMetricsFloat { public float gmfBlackBoxX; public float gmfBlackBoxY; public POINTFLOAT gmfptGlyphOrigin; public float gmfCellIncX; public float gmfCellIncY; }
    [System.Serializable]
    public struct POINTFLOAT { public float x; public float y; }
    /// <summary>
    /// Values match the Win32 pixel-format constants for RGBA and colour-index modes, so they can
    /// be passed straight through.
    /// </summary>
    public enum pixelTypes { TYPE_RGBA = 0, TYPE_COLORINDEX = 1 }
}

namespace OpenGL.Delegates {
    /// <summary>
    /// Each delegate describes a native entry point resolved at run time. Parameter sizes must
    /// match the native types exactly, or arguments land in the wrong slots on the stack and in
    /// registers.
    /// </summary>
    public delegate void glActiveTexture(int texid);
    /// <summary>
    /// Marked non-CLS-compliant because uint appears in a public signature. It is used for GL
    /// object names, which are unsigned natively.
    /// </summary>
    [System.CLSCompliant(false)]
    public delegate void glAttachObjectARB(uint programObj, int shaderObj);
    [System.CLSCompliant(false)]
    public delegate void glAttachShader(uint program, uint shader);
    public delegate void glBeginQueryARB(int target, int id);
    [System.CLSCompliant(false)]
    public delegate void glBindAttribLocationARB(uint programObj, int index, string name);
    public delegate void glBindBufferARB(int target, int buffer);
    [System.CLSCompliant(false)]
    public delegate void glBindFramebufferEXT(int target, uint framebuffer);
    public delegate void glBindProgramARB(int target, int program);
    [System.CLSCompliant(false)]
    public delegate void glBindRenderbufferEXT(int target, uint renderbuffer);
    public delegate void glBlendColor(float red, float green, float blue, float alhpa);
    public delegate void glBlendEquation(int mode);
    public delegate void glBlendFuncSeparate(int srcRGB, int dstRGB, int srcAlpha, int dstAlpha);
    /// <summary>
    /// data is a raw pointer. The memory behind it must stay valid and pinned until the call
    /// returns, and size counts bytes, not elements.
    /// </summary>
    public delegate void glBufferData(int target, int size, nint data, int usage);
    public delegate void glBufferSubData(int target, int offset, int size, nint data);
    public delegate int glCheckFramebufferStatusEXT(int target);
    public delegate void glClientActiveTexture(int texid);
    [System.CLSCompliant(false)]
    public delegate void glCompileShader(uint shader);
    [System.CLSCompliant(false)]
    public delegate bool glCompileShaderARB(uint shaderobj);
    public delegate void glCompressedTexImage2DARB(int target, int level, int internalformat, int width, int height, int border, int imagesize, nint data);
    [System.CLSCompliant(false)]
    public delegate uint glCreateProgram();
    public delegate int glCreateProgramObjectARB();
    [System.CLSCompliant(false)]
    public delegate uint glCreateShader(int shaderType);
    public delegate int glCreateShaderObjectARB(int shaderType);
    /// <summary>
    /// The array must hold at least n elements. This applies to every Gen and Delete delegate that
    /// takes a count and an array.
    /// </summary>
    public delegate void glDeleteBuffersARB(int n, int[] buffers);
    [System.CLSCompliant(false)]
    public delegate void glDeleteFramebuffersEXT(int n, uint[] framebuffers);
    public delegate void glDeleteObjectARB(int obj);
    [System.CLSCompliant(false)]
    public delegate void glDeleteProgram(uint program);
    public delegate void glDeleteProgramsARB(int size, int[] programs);
    public delegate void glDeleteQueriesARB(int n, int[] queries);
    [System.CLSCompliant(false)]
    public delegate void glDeleteRenderbuffersEXT(int n, uint[] renderbuffers);
    [System.CLSCompliant(false)]
    public delegate void glDeleteShader(uint shader);
    public delegate void glDetachObjectARB(int container, int attached);
    [System.CLSCompliant(false)]
    public delegate void glDetachShader(uint program, uint shader);
    public delegate void glDisableVertexAttribArrayARB(int index);
    public delegate void glEnableVertexAttribArrayARB(int index);
    public delegate void glEndQueryARB(int target);
    public delegate void glFogCoordPointerEXT(int type, int stride, nint pointer);
    public delegate void glFogCoorddEXT(double coord);
    public delegate void glFogCoorddvEXT(double[] coord);
    public delegate void glFogCoordfEXT(float coord);
    public delegate void glFogCoordfvEXT(float[] coord);
    [System.CLSCompliant(false)]
    public delegate void glFramebufferRenderbufferEXT(int target, int attachment, int renderbuffertarget, uint renderbuffer);
    [System.CLSCompliant(false)]
    public delegate void glFramebufferTexture1DEXT(int target, int attachment, int textarget, uint texture, int level);
    [System.CLSCompliant(false)]
    public delegate void glFramebufferTexture2DEXT(int target, int attachment, int textarget, uint texture, int level);
    [System.CLSCompliant(false)]
    public delegate void glFramebufferTexture3DEXT(int target, int attachment, int textarget, uint texture, int level, int zoffset);
    public delegate void glGenBuffersARB(int n, int[] buffers);
    [System.CLSCompliant(false)]
    public delegate void glGenFramebuffersEXT(int n, uint[] framebuffers);
    public delegate void glGenProgramsARB(int size, int[] programs);
    public delegate void glGenQueriesARB(int n, int[] queries);
    [System.CLSCompliant(false)]
    public delegate void glGenRenderbuffersEXT(int n, uint[] renderbuffers);
    public delegate void glGenerateMipmapEXT(int target);
    [System.CLSCompliant(false)]
    public delegate void glGetAttachedObjectsARB(uint programObj, int maxCount, ref int count, int[] objects);
    [System.CLSCompliant(false)]
    public delegate int glGetAttribLocationARB(uint programObj, string name);
    public delegate void glGetBufferParameterivARB(int target, int pname, int[] iparams);
    /// <summary>
    /// Receives pointers written by the driver. The array must have room for every value the query
    /// returns.
    /// </summary>
    public delegate void glGetBufferPointervARB(int target, int pname, nint[] iparams);
    public delegate void glGetBufferSubDataARB(int target, int offset, int size, nint data);
    public delegate void glGetCompressedTexImageARB(int target, int lod, nint img);
    public delegate void glGetFramebufferAttachmentParameterivEXT(int target, int attachment, int pname, int[] paramlist);
    public delegate int glGetHandleARB(int pname);
    /// <summary>
    /// The StringBuilder is marshalled as a native character buffer. Its capacity must be at least
    /// maxLength, or the driver can write past the end of the buffer.
    /// </summary>
    [System.CLSCompliant(false)]
    public delegate void glGetInfoLogARB(uint shader, int maxLength, ref int length, System.Text.StringBuilder infoLog);
    public delegate void glGetObjectParameterfvARB(int obj, int pname, float[] fparams);
    public delegate void glGetObjectParameterivARB(int obj, int pname, int[] iparams);
    public delegate void glGetProgramEnvParameterfvARB(int target, int index, float[] fparams);
    /// <summary>
    /// infoLog is caller-allocated native memory of at least maxLength bytes. The caller owns it
    /// and must free it.
    /// </summary>
    [System.CLSCompliant(false)]
    public delegate void glGetProgramInfoLog(uint program, int maxLength, ref int length, nint infoLog);
    public delegate void glGetProgramLocalParameterfvARB(int target, int index, float[] fparams);
    [System.CLSCompliant(false)]
    public delegate void glGetProgramiv(uint program, int pname, ref int parameters);
    public delegate void glGetProgramivARB(int target, int pname, int[] iparams);
    public delegate void glGetQueryObjectivARB(int target, int pname, int[] iparams);
    [System.CLSCompliant(false)]
    public delegate void glGetQueryObjectuivARB(int target, int pname, uint[] iparams);
}
