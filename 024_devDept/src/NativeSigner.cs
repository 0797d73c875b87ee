/*
 * P/Invoke declarations for the D3D shader compiler library, plus two public wrappers that create
 * a linker and a function linking graph. Every import passes its pointer arguments as raw void*
 * and returns the native int status, so callers pass addresses of locals for out values and
 * convert the status themselves. Each wrapper sets an out pointer to zero, lets the native call
 * fill it, hands it to a sink and then passes the status to aitp.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeSigner
{
    /// <summary>
    /// Reads a file into a new blob whose pointer is written through contents; fileName points to a
    /// wide-character path.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DReadFileToBlob", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DReadFileToBlob(void* fileName, void* contents);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DWriteBlobToFile", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DWriteBlobToFile(void* blob, void* fileName, NativeBool overwrite);

    /// <summary>
    /// Compiles HLSL source of the given length into bytecode, writing a blob pointer through code
    /// and any diagnostics through errorMessages; flags1 and flags2 are the compile and effect
    /// flags.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCompile", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCompile(void* sourceData, void* sourceDataSize, void* sourceName, void* defines, void* include, void* entryPoint, void* target, int flags1, int flags2, void* code, void* errorMessages);

    /// <summary>
    /// Like D3DCompile, plus a secondary data buffer with its size and flags.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCompile2", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCompile2(void* sourceData, void* sourceDataSize, void* sourceName, void* defines, void* include, void* entryPoint, void* target, int flags1, int flags2, int secondaryDataFlags, void* secondaryData, void* secondaryDataSize, void* code, void* errorMessages);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCompileFromFile", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCompileFromFile(void* fileName, void* defines, void* include, void* entryPoint, void* target, int flags1, int flags2, void* code, void* errorMessages);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DPreprocess", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DPreprocess(void* sourceData, void* sourceDataSize, void* sourceName, void* defines, void* include, void* codeText, void* errorMessages);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DGetDebugInfo", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DGetDebugInfo(void* sourceData, void* sourceDataSize, void* debugInfo);

    /// <summary>
    /// Creates a reflection interface over compiled bytecode; interfaceId points to the GUID of the
    /// interface wanted.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DReflect", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DReflect(void* sourceData, void* sourceDataSize, void* interfaceId, void* reflector);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DReflectLibrary", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DReflectLibrary(void* sourceData, void* sourceDataSize, void* interfaceId, void* reflector);

    /// <summary>
    /// These two produce text disassembly of bytecode, either whole or for a byte range whose end
    /// offset and instruction count are written back.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DDisassemble", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DDisassemble(void* sourceData, void* sourceDataSize, int flags, void* comments, void* disassembly);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DDisassembleRegion", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DDisassembleRegion(void* sourceData, void* sourceDataSize, int flags, void* comments, void* startByteOffset, void* instructionCount, void* finishByteOffset, void* disassembly);

    /// <summary>
    /// Linker and linking-graph creation take only an out pointer, plus flags for the graph; the
    /// two public methods below wrap them.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCreateLinker", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCreateLinker(void* linker);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DLoadModule", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DLoadModule(void* sourceData, void* sourceDataSize, void* module);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCreateFunctionLinkingGraph", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCreateFunctionLinkingGraph(int flags, void* graph);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DGetTraceInstructionOffsets", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DGetTraceInstructionOffsets(void* sourceData, void* sourceDataSize, int flags, void* startInstructionIndex, void* instructionCount, void* offsets, void* totalInstructions);

    /// <summary>
    /// These three copy the input, output or combined signature section of compiled bytecode into a
    /// new blob.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DGetInputSignatureBlob", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DGetInputSignatureBlob(void* sourceData, void* sourceDataSize, void* signatureBlob);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DGetOutputSignatureBlob", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DGetOutputSignatureBlob(void* sourceData, void* sourceDataSize, void* signatureBlob);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DGetInputAndOutputSignatureBlob", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DGetInputAndOutputSignatureBlob(void* sourceData, void* sourceDataSize, void* signatureBlob);

    /// <summary>
    /// Removes the sections chosen by stripFlags and returns the smaller bytecode as a new blob.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DStripShader", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DStripShader(void* shaderBytecode, void* bytecodeLength, int stripFlags, void* strippedBlob);

    /// <summary>
    /// Gets or sets one part of a shader container, selected by part; D3DSetBlobPart returns the
    /// result as a new shader blob.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DGetBlobPart", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DGetBlobPart(void* sourceData, void* sourceDataSize, int part, int flags, void* partBlob);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DSetBlobPart", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DSetBlobPart(void* sourceData, void* sourceDataSize, int part, int flags, void* partData, void* partSize, void* newShader);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCreateBlob", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCreateBlob(void* size, void* blob);

    /// <summary>
    /// Packs several shaders into one compressed blob, and unpacks chosen ones by index.
    /// </summary>
    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DCompressShaders", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DCompressShaders(int shaderCount, void* shaderData, int flags, void* compressedData);

    [DllImport("d3dcompiler_47.dll", EntryPoint = "D3DDecompressShaders", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3DDecompressShaders(void* sourceData, void* sourceDataSize, int shaderCount, int startIndex, void* indices, int flags, void* shaders, void* totalShaders);

    public static unsafe void CreateLinker(ShaderBlobSink sink)
    {
        // Starts at zero, so the value passed on is defined even if the native call leaves it
        // unwritten.
        nint pointer = IntPtr.Zero;
        // The int status is converted to ComInterface2 here and checked only after the pointer has
        // been passed on.
        ComInterface2 result = (ComInterface2)D3DCreateLinker((void*)(&pointer));
        // The sink receives the pointer before aitp handles the status, so it gets whatever the
        // call wrote, or zero, whether or not the call succeeded.
        sink.pez(pointer);
        result.aitp();
    }

    public static unsafe void CreateFunctionGraph(int flags, BlobSink sink)
    {
        nint pointer = IntPtr.Zero;
        // Same sequence as CreateLinker, with the flags passed straight through.
        ComInterface2 result = (ComInterface2)D3DCreateFunctionLinkingGraph(flags, (void*)(&pointer));
        sink.pez(pointer);
        result.aitp();
    }
}
