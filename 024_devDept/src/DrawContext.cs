/*
 * Wraps a native drawing context and exposes its pipeline stages, query readback, resource copies
 * and subresource mapping. The handle constructor builds one wrapper per stage around the same
 * handle. OnHandleReleased first creates any missing wrapper and then re-points each one at the
 * context's current handle, so the stage accessors keep matching the live object. The
 * MapSubresource overloads all end in one native map call, and the typed overloads wrap the mapped
 * pointer in a MemoryHandle sized from the resource's description. BindResourceSlot asks the
 * owning session about threading support once, on its first call, and may move the source pointer
 * before binding.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Compression;
using System.Runtime;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal partial class DrawContext : NativeObject2 {
	/// <summary>
	/// Set by the first BindResourceSlot call, so the capability query runs only once per context.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	bool threadingChecked;
	/// <summary>
	/// Filled by that same query. When it is false, a region write on a Deferred-level context has
	/// its data pointer shifted in BindResourceSlot.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	bool supportsCommandLists;
	/// <summary>
	/// Backing store for RasterizerState(). The handle constructor assigns it and OnHandleReleased
	/// refreshes it, like the other stage fields.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	RasterizerStage rasterizerState;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	NativeBufferBinder outputMerger;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	NativeBindings computeShader;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	PipelineState geometryShader;
	/// <summary>
	/// The session creates the deferred context and fills in this object, and the session is then
	/// kept as Inner.
	/// </summary>
	public DrawContext(NativeSession session) : base(IntPtr.Zero) {
		session.CreateDeferredContext(0, this);
		((IHandleProvider)session).GetRefCount();
		Inner = session;
	}
	/// <summary>
	/// Every stage wrapper shares this context's handle, so calls made through any stage reach the
	/// same native object.
	/// </summary>
	public DrawContext(IntPtr handle) : base(handle) {
		SetInputAssembler(new CbiHandle(handle));
		SetVertexShader(new BzgHandle(handle));
		SetRasterizerState(new RasterizerStage(handle));
		SetPixelShader(new BrsHandle(handle));
		SetOutputMerger(new NativeBufferBinder(handle));
		SetComputeShader(new NativeBindings(handle));
		SetGeometryShader(new PipelineState(handle));
		SetDomainShader(new AdcHandle(handle));
		SetHullShader(new BhiHandle(handle));
		SetStreamOutput(new ObjectArrayHandle(handle));
	}
	/// <summary>
	/// restoreState is converted to NativeBool for the native call, and the flags come back through
	/// the out value.
	/// </summary>
	public FlagsResult ReadFlags(bool restoreState) {
		FlagsResult result;
		ReadFlagsNative((NativeBool)restoreState, out result);
		return result;
	}
	public bool TryMap(NativeCounter counter) {
		return TryMap(counter, MapFlags.None);
	}
	/// <summary>
	/// Passes a null pointer and a zero size, so no data is copied. The result is true only when
	/// the native call returns Ok.
	/// </summary>
	public bool TryMap(NativeCounter counter, MapFlags flags) {
		return GetDataNative(counter, IntPtr.Zero, 0, flags) == ComInterface2.Ok;
	}
	public MemoryHandle ReadBuffer(NativeCounter counter) {
		return ReadBuffer(counter, MapFlags.None);
	}
	public bool ReadBuffer<T>(NativeCounter counter, out T value) where T : struct {
		return this.ReadBuffer<T>(counter, MapFlags.None, out value);
	}
	/// <summary>
	/// The buffer is sized from counter.GetCount() and handed whole to the native call. Its return
	/// code is not checked, so the buffer is returned even when nothing was written.
	/// </summary>
	public MemoryHandle ReadBuffer(NativeCounter counter, MapFlags flags) {
		MemoryHandle buffer = new MemoryHandle(counter.GetCount(), true, true);
		GetDataNative(counter, buffer.GetPointer(), (int)buffer.Length, flags);
		return buffer;
	}
	/// <summary>
	/// Drops the success flag of the out overload and returns whatever value that overload
	/// produced.
	/// </summary>
	public T ReadBuffer<T>(NativeCounter counter, MapFlags flags) where T : struct {
		T value;
		this.ReadBuffer<T>(counter, flags, out value);
		return value;
	}
	/// <summary>
	/// The public order is source then destination, but the native call takes the destination
	/// first, so keep the swap when editing either side.
	/// </summary>
	public void CopyResource(NativeHandleBase3 source, NativeHandleBase3 destination) {
		CopyResourceNative(destination, source);
	}
	/// <summary>
	/// The arguments are reordered into the native destination-first layout, with sourceRegion
	/// passed through as given.
	/// </summary>
	public void CopySubresource(NativeHandleBase3 source, int sourceSubresource, WindowRect? sourceRegion, NativeHandleBase3 destination, int destinationSubresource, int destinationX, int destinationY, int destinationZ) {
		CopySubresourceNative(destination, destinationSubresource, destinationX, destinationY, destinationZ, source, sourceSubresource, sourceRegion);
	}
	public void UpdateSubresource(NativeHandleBase3 source, int sourceSubresource, NativeHandleBase3 destination, int destinationSubresource, ColorValue3 format) {
		UpdateSubresourceNative(destination, destinationSubresource, source, sourceSubresource, format);
	}
	/// <summary>
	/// The stream length is mipSize times the bytes per pixel of the texture format. For example, a
	/// mipSize of 256 with a 4-byte format gives 1024 bytes.
	/// </summary>
	public BindingEntry MapSubresource(NativeHandle4 resource, int mipSlice, int arraySlice, MapRange mode, MapOptions options, out MemoryHandle stream) {
		int mipSize;
		BindingEntry entry = MapSubresource((NativeHandleBase3)resource, mipSlice, arraySlice, mode, options, out mipSize);
		stream = new MemoryHandle(entry.handle, (long)(mipSize * PixelFormatInfo.GetBytesPerPixel(resource.GetSpec().Format)), true, true);
		return entry;
	}
	/// <summary>
	/// The stream length is mipSize times entry.offsetX, the value that BindResource passes on as
	/// the row pitch.
	/// </summary>
	public BindingEntry MapSubresource(NativeProgramObject resource, int mipSlice, int arraySlice, MapRange mode, MapOptions options, out MemoryHandle stream) {
		int mipSize;
		BindingEntry entry = MapSubresource((NativeHandleBase3)resource, mipSlice, arraySlice, mode, options, out mipSize);
		stream = new MemoryHandle(entry.handle, (long)(mipSize * entry.offsetX), true, true);
		return entry;
	}
	/// <summary>
	/// Here the length uses entry.offsetY, which BindResource passes on as the depth pitch.
	/// </summary>
	public BindingEntry MapSubresource(ReadRangeWrapper resource, int mipSlice, int arraySlice, MapRange mode, MapOptions options, out MemoryHandle stream) {
		int mipSize;
		BindingEntry entry = MapSubresource((NativeHandleBase3)resource, mipSlice, arraySlice, mode, options, out mipSize);
		stream = new MemoryHandle(entry.handle, (long)(mipSize * entry.offsetY), true, true);
		return entry;
	}
	/// <summary>
	/// A buffer always maps subresource 0 and exposes its whole SizeInBytes through the stream.
	/// </summary>
	public BindingEntry MapSubresource(GpuBuffer buffer, MapRange mode, MapOptions options, out MemoryHandle stream) {
		BindingEntry entry = MapSubresource((NativeHandleBase3)buffer, 0, mode, options);
		stream = new MemoryHandle(entry.handle, (long)buffer.GetDescription().SizeInBytes, true, true);
		return entry;
	}
	/// <summary>
	/// TryMultiplyAdd turns the mip slice and array slice into a subresource index. It also reports
	/// mipSize, which the typed overloads use to size their streams.
	/// </summary>
	public BindingEntry MapSubresource(NativeHandleBase3 resource, int mipSlice, int arraySlice, MapRange mode, MapOptions options, out int mipSize) {
		int subresource = resource.TryMultiplyAdd(mipSlice, arraySlice, out mipSize);
		return MapSubresource(resource, subresource, mode, options);
	}
	/// <summary>
	/// Splits a flat subresource index by the resource's mip count, with mip = index % mipLevels
	/// and array slice = index / mipLevels. With 4 mip levels, index 9 maps to mip 1 of array slice
	/// 2. Buffers ignore the index.
	/// </summary>
	public BindingEntry MapSubresource(NativeHandleBase3 resource, int subresource, MapRange mode, MapOptions options, out MemoryHandle stream) {
		int mipLevels;
		switch (resource.GetResult()) {
			case ResourceDimension.Buffer: {
				return MapSubresource((GpuBuffer)resource, mode, options, out stream);
			}
			case ResourceDimension.Texture1D: {
				NativeHandle4 texture1D = (NativeHandle4)resource;
				mipLevels = texture1D.GetSpec().MipLevels;
				return MapSubresource(texture1D, subresource % mipLevels, subresource / mipLevels, mode, options, out stream);
			}
			case ResourceDimension.Texture2D: {
				NativeProgramObject texture2D = (NativeProgramObject)resource;
				mipLevels = texture2D.GetDescriptor().MipLevels;
				return MapSubresource(texture2D, subresource % mipLevels, subresource / mipLevels, mode, options, out stream);
			}
			case ResourceDimension.Texture3D: {
				ReadRangeWrapper texture3D = (ReadRangeWrapper)resource;
				mipLevels = texture3D.GetDescriptor().MipLevels;
				return MapSubresource(texture3D, subresource % mipLevels, subresource / mipLevels, mode, options, out stream);
			}
		}
		// Any other dimension has no mapping path, so the method throws with the dimension in the
		// message.
		throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, StringTable.GetString(873901761), resource.GetResult()));
	}
	/// <summary>
	/// With DoNotWait, a WasStillDrawing result returns the entry as the native call left it
	/// instead of throwing, so callers using that option must check the entry. Every other result
	/// goes through CheckError.
	/// </summary>
	public BindingEntry MapSubresource(NativeHandleBase3 resource, int subresource, MapRange mode, MapOptions options) {
		BindingEntry entry;
		entry = default(BindingEntry);
		ComInterface2 result = MapSubresourceNative(resource, subresource, mode, options, out entry);
		if ((options & MapOptions.DoNotWait) != 0 && result == (ComInterface2)MapResult.WasStillDrawing) {
			return entry;
		}
		result.CheckError();
		return entry;
	}
	/// <summary>
	/// The entry's handle is the source data, and offsetX and offsetY are sent as the row pitch and
	/// depth pitch. No region is passed.
	/// </summary>
	public void BindResource(BindingEntry entry, NativeHandleBase3 resource, int subresource) {
		BindResourceNative(resource, subresource, default(WindowRect?), entry.handle, entry.offsetX, entry.offsetY);
	}
	public void BindResource(BindingEntry entry, NativeHandleBase3 resource, int subresource, WindowRect region) {
		BindResourceNative(resource, subresource, new WindowRect?(region), entry.handle, entry.offsetX, entry.offsetY);
	}
	/// <summary>
	/// pixelSize and compressed only matter when BindResourceSlot applies its pointer shift.
	/// </summary>
	public void BindResourceSlot(BindingEntry entry, NativeHandleBase3 resource, int pixelSize, int subresource, bool compressed) {
		BindResourceSlot(resource, subresource, default(WindowRect?), entry.handle, entry.offsetX, entry.offsetY, pixelSize, compressed);
	}
	public void BindResourceSlot(BindingEntry entry, NativeHandleBase3 resource, int pixelSize, int subresource, WindowRect region, bool compressed) {
		BindResourceSlot(resource, subresource, new WindowRect?(region), entry.handle, entry.offsetX, entry.offsetY, pixelSize, compressed);
	}
	internal unsafe bool BindResourceSlot(NativeHandleBase3 resource, int subresource, WindowRect? region, IntPtr data, int rowPitch, int depthPitch, int pixelSize, bool compressed) {
		bool needsWorkaround = false;
		bool supportsConcurrentResources;
		// supportsConcurrentResources is read here but not kept. Only supportsCommandLists is
		// stored for later calls.
		if (!threadingChecked) {
			GetInner().QueryPair(out supportsConcurrentResources, out supportsCommandLists);
			threadingChecked = true;
		}
		// The shift applies only to a region write on a Deferred-level context whose session lacks
		// command list support.
		if (region.HasValue && GetFeatureLevel() == FeatureLevel.Deferred) {
			needsWorkaround = !supportsCommandLists;
		}
		IntPtr adjusted = data;
		if (needsWorkaround) {
			WindowRect rect = region.Value;
			// Left, Top, Near and Far are divided by 4, and Right is left as it is for the offset
			// below.
			if (compressed) {
				rect.Left = rect.Left / 4;
				rect.Far = rect.Far / 4;
				rect.Top = rect.Top / 4;
				rect.Near = rect.Near / 4;
			}
			// Moves the pointer back by Right*depthPitch + Top*rowPitch + Left*pixelSize bytes.
			// For compressed data with Left 8, Top 4, pixelSize 16 and rowPitch 512, that is 2*16
			// + 1*512 = 544 bytes plus Right*depthPitch.
			adjusted = (IntPtr)(void*)((byte*)(void*)data - rect.Right * depthPitch - rect.Top * rowPitch - rect.Left * pixelSize);
		}
		// The region is passed unchanged; only the data pointer moves. The return value tells the
		// caller whether the shift happened.
		BindResourceNative(resource, subresource, region, adjusted, rowPitch, depthPitch);
		return needsWorkaround;
	}
	/// <summary>
	/// A zero handle converts to null; any other handle gets a new DrawContext with fresh stage
	/// wrappers.
	/// </summary>
	public static explicit operator DrawContext(IntPtr handle) {
		if (!(handle == IntPtr.Zero)) {
			return new DrawContext(handle);
		}
		return null;
	}
	/// <summary>
	/// After the base release, each stage wrapper is created if missing and then pointed at
	/// GetHandle(), so no stage accessor returns null once this has run.
	/// </summary>
	protected override void OnHandleReleased(IntPtr handle) {
		base.OnHandleReleased(handle);
		if (InputAssembler() == null) {
			SetInputAssembler(new CbiHandle(IntPtr.Zero));
		}
		InputAssembler().SetHandle(GetHandle());
		if (VertexShader() == null) {
			SetVertexShader(new BzgHandle(IntPtr.Zero));
		}
		VertexShader().SetHandle(GetHandle());
		if (RasterizerState() == null) {
			SetRasterizerState(new RasterizerStage(IntPtr.Zero));
		}
		RasterizerState().SetHandle(GetHandle());
		if (PixelShader() == null) {
			SetPixelShader(new BrsHandle(IntPtr.Zero));
		}
		PixelShader().SetHandle(GetHandle());
		if (OutputMerger() == null) {
			SetOutputMerger(new NativeBufferBinder(IntPtr.Zero));
		}
		OutputMerger().SetHandle(GetHandle());
		if (ComputeShader() == null) {
			SetComputeShader(new NativeBindings(IntPtr.Zero));
		}
		ComputeShader().SetHandle(GetHandle());
		if (GeometryShader() == null) {
			SetGeometryShader(new PipelineState(IntPtr.Zero));
		}
		GeometryShader().SetHandle(GetHandle());
		if (DomainShader() == null) {
			SetDomainShader(new AdcHandle(IntPtr.Zero));
		}
		DomainShader().SetHandle(GetHandle());
		if (HullShader() == null) {
			SetHullShader(new BhiHandle(IntPtr.Zero));
		}
		HullShader().SetHandle(GetHandle());
		if (StreamOutput() == null) {
			SetStreamOutput(new ObjectArrayHandle(IntPtr.Zero));
		}
		StreamOutput().SetHandle(GetHandle());
	}
	/// <summary>
	/// These accessors return the cached stage wrappers. Their setters are private, so only the
	/// handle constructor and OnHandleReleased replace them.
	/// </summary>
	public CbiHandle InputAssembler() {
		return inputAssembler;
	}
	private void SetInputAssembler(CbiHandle value) {
		inputAssembler = value;
	}
	public BzgHandle VertexShader() {
		return vertexShader;
	}
	private void SetVertexShader(BzgHandle value) {
		vertexShader = value;
	}
	public RasterizerStage RasterizerState() {
		return rasterizerState;
	}
	private void SetRasterizerState(RasterizerStage value) {
		rasterizerState = value;
	}
	public BrsHandle PixelShader() {
		return pixelShader;
	}
	private void SetPixelShader(BrsHandle value) {
		pixelShader = value;
	}
	public NativeBufferBinder OutputMerger() {
		return outputMerger;
	}
	private void SetOutputMerger(NativeBufferBinder value) {
		outputMerger = value;
	}
	public NativeBindings ComputeShader() {
		return computeShader;
	}
	private void SetComputeShader(NativeBindings value) {
		computeShader = value;
	}
	public PipelineState GeometryShader() {
		return geometryShader;
	}
	private void SetGeometryShader(PipelineState value) {
		geometryShader = value;
	}
	public AdcHandle DomainShader() {
		return domainShader;
	}
	private void SetDomainShader(AdcHandle value) {
		domainShader = value;
	}
	public BhiHandle HullShader() {
		return hullShader;
	}
	private void SetHullShader(BhiHandle value) {
		hullShader = value;
	}
	public ObjectArrayHandle StreamOutput() {
		return streamOutput;
	}
	private void SetStreamOutput(ObjectArrayHandle value) {
		streamOutput = value;
	}
	/// <summary>
	/// Reads the level from the native context on each call, and BindResourceSlot compares the
	/// result with Deferred.
	/// </summary>
	public FeatureLevel GetFeatureLevel() {
		return GetFeatureLevelNative();
	}
	/// <summary>
	/// Also read from the native context on each call, since nothing is cached.
	/// </summary>
	public int GetSampleCount() {
		return GetSampleCountNative();
	}
}
