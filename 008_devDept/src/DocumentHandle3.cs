/*
 * Managed wrapper over a native COM object that exposes drawing, upload and state calls, turning
 * convenient .NET signatures into the lower-level native calls of this partial class. Arrays and
 * structs are pinned with fixed or taken by address so the native side receives raw pointers. Bool
 * and float arguments become ints and enum values are cast to int. Out parameters are unwrapped
 * into return values. One constructor asks an AutomationHost to create the native object, passing
 * this instance as the last argument; the other adopts an existing pointer. Paired Get and Set
 * members forward to Fetch and Store calls.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Globalization;
using System.Runtime.InteropServices;

[Guid("D0223B96-BF7A-43fd-92BD-A43B0D82B9EB")]
internal partial class DocumentHandle3 : SharpDX.ComObject
{
    public DocumentHandle3(AutomationHost host, int index, ContextHandle2 context, IntPtr window, DocumentOptions options, params BackBufferSettings[] settings)
    {
        host.CreateDocument(index, context, window, options, settings, this);
    }
    public DocumentHandle3(IntPtr pointer) : base(pointer)
    {
    }
    /// <summary>
    /// If the native result is a 32-bit int, the cast treats it as unsigned before widening, so -1
    /// comes back as 4294967295 rather than a negative long.
    /// </summary>
    public long GetStateCode()
    {
        return (uint)FetchStateCode();
    }
    public DeviceType GetCurrentDevice()
    {
        return (DeviceType)NativeBridge.GetDevice(this);
    }
    public string GetVendorName()
    {
        return NativeBridge.GetVendor(this);
    }
    public string GetRendererName()
    {
        return NativeBridge.GetRenderer(this);
    }
    public void DrawElements(DrawMode mode, SharpDX.Mathematics.Interop.RawColorBGRA type, float value, int count)
    {
        // Passes a state count of zero and a null array, the same call DrawElementsWithStates
        // makes when given null.
        DrawElementsCore(0, null, mode, type, value, count);
    }
    public void DrawElementsWithStates(DrawMode mode, SharpDX.Mathematics.Interop.RawColorBGRA type, float value, int count, NativeRect2[] states)
    {
        // A null states array is sent with count 0, so callers need not allocate an empty array.
        DrawElementsCore(states == null ? 0 : states.Length, states, mode, type, value, count);
    }
    public void BindResource(NativeSurface2 surface, SharpDX.Mathematics.Interop.RawColorBGRA type)
    {
        BindResource(surface, default(NativeRect2?), type);
    }
    public void UploadSubImage<S, T>(UploadTarget target, int count, int first, int baseValue, S[] source, Brush2 brush, T[] values) where S : unmanaged where T : unmanaged
    {
        // Both array offsets are zero here; UploadSubImageAtLevel changes only the source offset.
        this.UploadSubImageRegion(target, 0, 0, count, first, baseValue, source, brush, values);
    }
    public void UploadSubImageAtLevel<S, T>(UploadTarget target, int sourceOffset, int count, int first, int baseValue, S[] source, Brush2 brush, T[] values) where S : unmanaged where T : unmanaged
    {
        this.UploadSubImageRegion(target, sourceOffset, 0, count, first, baseValue, source, brush, values);
    }
    /// <summary>
    /// Both arrays stay pinned only while the native call runs, so the native side must finish with
    /// the two addresses before returning. Taking the element at each offset means the data is seen
    /// from there on. An offset equal to the array length, including 0 on an empty array, throws
    /// IndexOutOfRangeException before any native call.
    /// </summary>
    public unsafe void UploadSubImageRegion<S, T>(UploadTarget target, int sourceOffset, int valueOffset, int count, int first, int baseValue, S[] source, Brush2 brush, T[] values) where S : unmanaged where T : unmanaged
    {
        fixed (S* sourcePointer = &source[sourceOffset])
        {
            IntPtr sourceAddress = (IntPtr)sourcePointer;

            fixed (T* valuePointer = &values[valueOffset])
            {
                UploadSubImageCore(target, count, first, baseValue, sourceAddress, brush, (IntPtr)valuePointer, StringMarshaller.SizeOf<T>());
            }
        }
    }
    public void GetFloatValues(int location, float[] values)
    {
        GetFloatValues(location, values, IntPtr.Zero);
    }
    public unsafe void GetFloatValuesWithParams(int location, float[] values, FrameInfo frame)
    {
        // The pointer is the address of this method's own copy of frame and is valid only until
        // the call returns.
        GetFloatValues(location, values, new IntPtr(&frame));
    }
    public void GetFloatMatrix(int location, float[] values)
    {
        GetFloatMatrix(location, values, IntPtr.Zero);
    }
    public unsafe void GetFloatMatrixWithParams(int location, float[] values, ResourceDescriptor descriptor)
    {
        GetFloatMatrix(location, values, new IntPtr(&descriptor));
    }
    public void UploadBufferData<T>(UploadTarget target, int count, T[] data) where T : unmanaged
    {
        UploadBufferDataRange(target, 0, count, data);
    }
    public unsafe void UploadBufferDataRange<T>(UploadTarget target, int offset, int count, T[] data) where T : unmanaged
    {
        // Pins data from offset onward; as with the sub-image upload, an offset at or past the
        // array length throws before the native call.
        fixed (T* pointer = &data[offset])
        {
            UploadBufferDataCore(target, count, (IntPtr)pointer, StringMarshaller.SizeOf<T>());
        }
    }
    public NativeSurface2 CreateHandle(int first, int second)
    {
        return CreateHandle(first, second, NativeOption.None);
    }
    public Color4Bytes[] GetColorTable(int index)
    {
        // The result always has 256 entries whatever the index; the native overload fills that
        // array in place.
        Color4Bytes[] result = new Color4Bytes[256];
        GetColorTable(index, result);
        return result;
    }
    public float[] ReadFloatValues(int location, int count)
    {
        // The same count sizes the array and is passed on; a negative count throws
        // OverflowException at allocation.
        float[] array = new float[count];
        FetchFloatValues(location, array, count);
        return array;
    }
    public int[] ReadIntValues(int location, int count)
    {
        int[] array = new int[count];
        FetchIntValues(location, array, count);
        return array;
    }
    public unsafe int GetIntParameter(ParameterName name)
    {
        // The native call writes through a pointer to this local, which starts at 0, so 0 is
        // returned if nothing is written.
        int num = 0;
        GetIntParameter(name, new IntPtr(&num));
        return num;
    }
    public unsafe int GetIndexedInt(int index, IndexedParameter name)
    {
        int num = 0;
        GetIndexedInt(index, name, new IntPtr(&num));
        return num;
    }
    public unsafe int GetIndexedIntValue(int index, TargetParameter name)
    {
        int num = 0;
        GetIndexedIntValue(index, name, new IntPtr(&num));
        return num;
    }
    public float[] ReadFloatVector(int location, int count)
    {
        float[] array = new float[count];
        FetchFloatVector(location, array, count);
        return array;
    }
    public int[] ReadIntVector(int location, int count)
    {
        int[] array = new int[count];
        FetchIntVector(location, array, count);
        return array;
    }
    public void SetFlagPair(BoundsRecord bounds, bool value)
    {
        SetFlag(bounds.Lower, bounds.Upper, value);
    }
    public void SetFlag(int first, int second, bool value)
    {
        // true is sent as 1 and false as 0.
        SetFlag(first, second, value ? 1 : 0);
    }
    public void SetPairResource(BoundsRecord bounds, NativeSurface2 surface)
    {
        SetPairResource(bounds.Lower, bounds.Upper, surface);
    }
    public void SetFlagWithRef(int index, ref ShortTableSet table, bool value)
    {
        // The native overload takes the int flag before the table reference, the reverse of this
        // method's order.
        SetFlagWithRef(index, value ? 1 : 0, ref table);
    }
    public void Clear()
    {
        // All four pointers are zero; the range overloads below fill the first two with the
        // addresses of their own rect copies.
        Clear(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
    }
    public void ClearRange(NativeRect2 src, NativeRect2 dst)
    {
        ClearRangeWithPointer(src, dst, IntPtr.Zero);
    }
    public unsafe void ClearRangeWithPointer(NativeRect2 src, NativeRect2 dst, IntPtr mask)
    {
        Clear(new IntPtr(&src), new IntPtr(&dst), mask, IntPtr.Zero);
    }
    public unsafe void ClearRangeRaw(NativeRect2 src, NativeRect2 dst, IntPtr mask, IntPtr values)
    {
        Clear(new IntPtr(&src), new IntPtr(&dst), mask, values);
    }
    public void EnableCapability(int capability)
    {
        // Sends bits value 1 through the two-argument SetFlagBits, so neither mode bit from the
        // three-argument overload is added.
        SetFlagBits(capability, 1);
    }
    public unsafe void SetVectorValue(int location, Matrix4Data* values)
    {
        // A single Matrix4Data is sent with a count of 4.
        StoreVectorValues(location, (IntPtr)(void*)values, 4);
    }
    public unsafe void SetVectorValueRef(int location, Matrix4Data values)
    {
        StoreVectorValues(location, new IntPtr(&values), 4);
    }
    public unsafe void SetVectorValueStride(int location, Matrix4Data* values, int count)
    {
        // The count is multiplied by four with a shift, so 3 matrices are sent as 12; the
        // single-value overloads use 4 directly.
        StoreVectorValues(location, (IntPtr)(void*)values, count << 2);
    }
    public void SetIntParameter(ParameterName parameter, bool value)
    {
        SetIntParameter(parameter, value ? 1 : 0);
    }
    public unsafe void SetFloatParameter(ParameterName parameter, float value)
    {
        // Sends the raw IEEE 754 bits of the float as an int instead of converting its value, so
        // 1.0f is sent as 1065353216 (0x3F800000).
        SetIntParameter(parameter, *(int*)((void*)(&value)));
    }
    public void SetEnumParameter<T>(ParameterName parameter, T value) where T : struct, IConvertible
    {
        // The struct, IConvertible constraint also admits types such as int, so the enum
        // requirement is checked here at run time; the value is then converted with the invariant
        // culture.
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException(ResourceStrings.GetString(984718476), ResourceStrings.GetString(984718515));
        }
        SetIntParameter(parameter, value.ToInt32(CultureInfo.InvariantCulture));
    }
    public void SetIndexedParameter(int index, IndexedParameter name, NativeVariant value)
    {
        SetIndexedParameter(index, name, (int)value);
    }
    public void SetIndexedParameterMode(int index, IndexedParameter name, ParameterMode value)
    {
        SetIndexedParameter(index, name, (int)value);
    }
    public unsafe void SetIndexedFloatParameter(int index, IndexedParameter name, float value)
    {
        SetIndexedParameter(index, name, *(int*)((void*)(&value)));
    }
    public void SetFlagBits(int index, int bits, FlagBitsMode mode)
    {
        // The mode becomes one high bit ORed into bits: Secondary adds 0x40000000 and any other
        // mode sets the sign bit 0x80000000, so bits 5 in Secondary mode are sent as 0x40000005.
        int num = mode == FlagBitsMode.Secondary ? 1073741824 : int.MinValue;
        SetFlagBits(index, bits | num);
    }
    public void SetIndexedTarget(int index, TargetParameter name, TargetValue value)
    {
        SetIndexedTarget(index, name, (int)value);
    }
    public void SetIndexedTargetMode(int index, TargetParameter name, TargetMode value)
    {
        SetIndexedTarget(index, name, (int)value);
    }
    public void SetIndexedTargetKind(int index, TargetParameter name, TargetKind value)
    {
        SetIndexedTarget(index, name, (int)value);
    }
    public unsafe void SetIndexedTargetFloat(int index, TargetParameter name, float value)
    {
        SetIndexedTarget(index, name, *(int*)((void*)(&value)));
    }
    public void SetStateRef(StateSlot slot, ref Matrix4Data value)
    {
        StoreState((int)slot, ref value);
    }
    public void SetStateIndexRef(int index, ref Matrix4Data value)
    {
        // Indexed slots start 256 above the StateSlot numbering, so index 2 goes to slot 258;
        // SetStateIndex uses the same offset.
        StoreState(index + 256, ref value);
    }
    public void SetState(StateSlot slot, Matrix4Data value)
    {
        // The by-value overload passes a reference to its own copy, so the caller's value is not
        // touched.
        StoreState((int)slot, ref value);
    }
    public void SetStateIndex(int index, Matrix4Data value)
    {
        StoreState(index + 256, ref value);
    }
    public unsafe void SetVectorArray(int location, Matrix4Data* values)
    {
        StoreVectorArray(location, (IntPtr)(void*)values, 4);
    }
    public unsafe void SetVectorArrayRef(int location, Matrix4Data values)
    {
        StoreVectorArray(location, new IntPtr(&values), 4);
    }
    public unsafe void SetVectorArrayStride(int location, Matrix4Data* values, int count)
    {
        StoreVectorArray(location, (IntPtr)(void*)values, count << 2);
    }
    public void BindTextureTarget(NativeSurface2 src, NativeSurface2 dst, NativeVariant filter)
    {
        // Passes null for both optional rectangles.
        BindTextureTarget(src, default(NativeRect2?), dst, default(NativeRect2?), filter);
    }
    public bool GetBoolState()
    {
        // Reading works by writing true, keeping the value handed back, then writing that value
        // again, so the flag ends as returned but is true between the two calls.
        bool result = (bool)ExchangeStateFlag((RawBool)true);
        ExchangeStateFlag((RawBool)result);
        return result;
    }
    public void SetBoolState(bool value)
    {
        ExchangeStateFlag((RawBool)value);
    }
    public void BindRange(NativeSurface2 src, NativeSurface2 dst)
    {
        // Passes null for both the rectangle and the bounds record.
        BindRange(src, default(NativeRect2?), dst, default(BoundsRecord?));
    }
    public static explicit operator DocumentHandle3(IntPtr pointer)
    {
        // A zero pointer gives null instead of a wrapper around nothing.
        if (pointer != IntPtr.Zero)
        {
            return new DocumentHandle3(pointer);
        }
        return null;
    }
    public AutomationHost GetContext()
    {
        FetchContext(out AutomationHost context);
        return context;
    }
    public GlyphHandle GetSamplerHandle()
    {
        FetchSamplerHandle(out GlyphHandle handle);
        return handle;
    }
    public DeviceContextInfo GetFramebufferHandle()
    {
        FetchFramebufferHandle(out DeviceContextInfo info);
        return info;
    }
    public int GetMaxCount()
    {
        return FetchMaxCount();
    }
    public void SetStateFlag(RawBool flag)
    {
        StoreStateFlag(flag);
    }
    public NativeSurface2 GetBufferHandle()
    {
        FetchBufferHandle(out NativeSurface2 param);
        return param;
    }
    public void SetBufferHandle(NativeSurface2 param)
    {
        StoreBufferHandle(param);
    }
    public ScrollState GetQueryHandle()
    {
        FetchQueryHandle(out ScrollState param);
        return param;
    }
    public void SetQueryHandle(ScrollState param)
    {
        StoreQueryHandle(param);
    }
    public GradientFill GetShaderState()
    {
        FetchShaderState(out GradientFill param);
        return param;
    }
    public void SetShaderState(GradientFill param)
    {
        StoreShaderState(ref param);
    }
    public PixelPair GetVertexState()
    {
        FetchVertexState(out PixelPair param);
        return param;
    }
    public void SetVertexState(PixelPair param)
    {
        StoreVertexState(param);
    }
    public int GetActiveIndex()
    {
        int param;
        FetchActiveIndex(out param);
        return param;
    }
    public void SetActiveIndex(int param)
    {
        StoreActiveIndex(param);
    }
    public NativeRect2 GetScissorBox()
    {
        FetchScissorBox(out NativeRect2 param);
        return param;
    }
    public void SetScissorBox(NativeRect2 param)
    {
        StoreScissorBox(param);
    }
    public RawBool GetStateFlag()
    {
        return FetchStateFlagValue();
    }
    public void SetStateFlagValue(RawBool param)
    {
        StoreStateFlagValue(param);
    }
    public float GetLineWidth()
    {
        return FetchLineWidth();
    }
    public void SetLineWidth(float param)
    {
        StoreLineWidth(param);
    }
    public ComBufferList GetTextureHandle()
    {
        FetchTextureHandle(out ComBufferList param);
        return param;
    }
    public void SetTextureHandle(ComBufferList param)
    {
        StoreTextureHandle(param);
    }
    public DepthSettings GetDepthState()
    {
        FetchDepthState(out DepthSettings param);
        return param;
    }
    public void SetDepthState(DepthSettings param)
    {
        StoreDepthState(param);
    }
    public ComObjectWrapper2 GetRenderState()
    {
        FetchRenderState(out ComObjectWrapper2 param);
        return param;
    }
    public void SetRenderState(ComObjectWrapper2 param)
    {
        StoreRenderState(param);
    }
    public NativeBufferHandle GetViewport()
    {
        FetchViewport(out NativeBufferHandle param);
        return param;
    }
    public void SetViewport(NativeBufferHandle param)
    {
        StoreViewport(param);
    }
    public BlendSettings GetBlendState()
    {
        FetchBlendState(out BlendSettings param);
        return param;
    }
    public void SetBlendState(BlendSettings param)
    {
        StoreBlendState(param);
    }
}
