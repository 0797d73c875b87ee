/// <summary>
/// Declares the internal contracts and plain data layouts shared by the renderer and its
/// byte-processing helpers, with no behaviour of their own. The byte side pairs whole-array and
/// (offset, length) forms of each operation, and every method that writes into a caller array also
/// takes an output offset. The drawing side pairs IRenderItem with ShaderParameters2 and
/// IRenderTarget with FrameData; IInputLayoutBinder takes both kinds in BindResource and
/// BindBuffer. Enumeration layers a typed IItemEnumerator&lt;T&gt; over the untyped IItemCursor.
/// The structs fix the byte layouts that are passed to Direct3D 11.
/// </summary>
internal interface IDataSource { int GetLength(); byte[] GetData(); long GetOffset(); }

/// <summary>
/// Most processing calls come in two forms: a whole-array one that returns a new array and an
/// (offset, length) one over part of the input. The ProcessBlock and ProcessBlockTo families write
/// into a caller-supplied output at outputOffset instead, so the caller allocates and sizes that
/// buffer. GetOutputSize and GetUpdateOutputSize are the only members here that take just a length.
/// SetState's dm argument is passed through unchanged by this contract.
/// </summary>
internal interface ICipherTransform { string GetName(); void SetState(bool forEncryption, dm parameters); int GetBlockSize(); int GetOutputSize(int length); int GetUpdateOutputSize(int length); byte[] TransformData(byte[] input); byte[] TransformRange(byte[] input, int offset, int length); int ProcessBlock(byte[] input, byte[] output, int outputOffset); int ProcessBlockRange(byte[] input, int offset, int length, byte[] output, int outputOffset); byte[] GetState(); byte[] FinalizeData(byte[] input); byte[] FinalizeRange(byte[] input, int offset, int length); int ComputeLength(byte[] output, int outputOffset); int ProcessBlockTo(byte[] input, byte[] output, int outputOffset); int ProcessBlockRangeTo(byte[] input, int offset, int length, byte[] output, int outputOffset); void Reset(); }

/// <summary>
/// The random source is passed in on each EncryptWithRandom call rather than held by the interface,
/// so every call can use a different generator.
/// </summary>
internal interface IEncryptionParameters { int GetKeySize(); int GetIvSize(); int EncryptWithRandom(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, System.Security.Cryptography.RandomNumberGenerator random); }

internal interface ITextCodec { void Flush(); string GetName(); int GetByteCount(byte[] buffer, int offset); int GetTotalByteCount(byte[] buffer); }

/// <summary>
/// SetOwner has the same (bool, dm) shape as ICipherTransform.SetState. CopyBlock takes no length,
/// so the amount copied depends on the implementation, and GetBlockSize is the only size this
/// contract reports.
/// </summary>
internal interface IResultHandler { string GetTitle(); void SetOwner(bool enabled, dm parameters); int GetBlockSize(); bool IsEnabled(); int CopyBlock(byte[] input, int inputOffset, byte[] output, int outputOffset); void Activate(); }

internal delegate void CompletionHandler();

/// <summary>
/// Every method except the InputLayout getter and setter takes the DeviceContext as an argument.
/// </summary>
internal interface IInputLayoutBinder { void BindResource(SharpDX.Direct3D11.DeviceContext context, ShaderParameters2 parameters); void BindBuffer(SharpDX.Direct3D11.DeviceContext context, FrameData frame); SharpDX.Direct3D11.InputLayout GetInputLayout(); void SetInputLayout(SharpDX.Direct3D11.InputLayout layout); void ApplyState(SharpDX.Direct3D11.DeviceContext context, bool enabled); void ApplyFlag(SharpDX.Direct3D11.DeviceContext context, bool enabled); }

/// <summary>
/// A collection exposes two routes to its items: the typed GetEnumerator here and, through
/// IRendererProvider, the untyped IItemCursor from GetRenderer.
/// </summary>
internal interface IItemCollection<T> : IRendererProvider { IItemEnumerator<T> GetEnumerator(); }

internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams parameters);

internal interface IRenderItem { void Attach(ShaderParameters2 parameters); int GetIndex(); }

internal interface IRendererProvider { IItemCursor GetRenderer(); }

/// <summary>
/// Because the interface is declared with an IUnknown base, its declared methods map to vtable
/// slots in order. Reordering, inserting or removing a method therefore misroutes calls to the
/// native object. SetMatrix takes twelve floats as four rows of three, from m11 to m43.
/// </summary>
[System.Runtime.InteropServices.ComImport]
[System.Runtime.InteropServices.Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
internal interface IComMatrixSetter : System.IDisposable { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void SetPoint([System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y); [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void SetMatrix([System.Runtime.InteropServices.In] float m11, [System.Runtime.InteropServices.In] float m12, [System.Runtime.InteropServices.In] float m13, [System.Runtime.InteropServices.In] float m21, [System.Runtime.InteropServices.In] float m22, [System.Runtime.InteropServices.In] float m23, [System.Runtime.InteropServices.In] float m31, [System.Runtime.InteropServices.In] float m32, [System.Runtime.InteropServices.In] float m33, [System.Runtime.InteropServices.In] float m41, [System.Runtime.InteropServices.In] float m42, [System.Runtime.InteropServices.In] float m43); [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void SetPlacement([System.Runtime.InteropServices.In] float first, [System.Runtime.InteropServices.In] float second, [System.Runtime.InteropServices.In] float third, [System.Runtime.InteropServices.In] float fourth, [System.Runtime.InteropServices.In] float fifth, [System.Runtime.InteropServices.In] float sixth, [System.Runtime.InteropServices.In] float seventh); }

internal interface IDisposalHook { void Release(); }

/// <summary>
/// This Current hides IItemCursor's object-returning Current, so callers that hold the typed
/// interface get T without a cast. Release comes from IDisposalHook.
/// </summary>
internal interface IItemEnumerator<T> : IItemCursor, IDisposalHook { [System.Runtime.CompilerServices.SpecialName] new T Current(); }

internal interface IItemCursor { bool MoveNext(); object Current(); void Reset(); }

internal interface IRenderTarget { void Attach(FrameData frame); int GetIndex(); }

internal struct IntRange { [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public int Start; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public int End; }

/// <summary>
/// Center, Radius and Angle use 8 + 4 + 4 bytes and fill the first 16-byte block. The four matrices
/// add 256 bytes and the three colours 48, for 320 bytes in all, a multiple of 16. Field order sets
/// the memory layout, so reordering moves each value to a different offset.
/// </summary>
internal struct ShaderConstants { [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 Center; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Radius; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Angle; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix WorldMatrix; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix ViewMatrix; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix ProjectionMatrix; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Matrix TransformMatrix; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 AmbientColor; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 DiffuseColor; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 SpecularColor; }

/// <summary>
/// The data fields total 100 bytes: two Vector4 (32), four Vector2 (32), Color (16) and five
/// weights (20). The three private padding floats raise this to 112, a multiple of 16. Adding,
/// removing or reordering fields changes the stride and the offsets that any matching input layout
/// expects.
/// </summary>
internal struct VertexData { [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Position; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Normal; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 TexCoord0; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 TexCoord1; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 TexCoord2; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector2 TexCoord3; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Vector4 Color; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Weight0; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Weight1; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Weight2; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Weight3; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public float Weight4; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private float padding0; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private float padding1; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private float padding2; }

/// <summary>
/// Three Color4 values of 16 bytes each, 48 bytes in all, in the order ambient, diffuse, specular.
/// </summary>
internal struct ColorTriplet { [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Color4 Ambient; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Color4 Diffuse; [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public SharpDX.Color4 Specular; }
