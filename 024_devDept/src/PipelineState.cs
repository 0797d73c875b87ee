/*
 * Wraps a native pipeline-state handle for reading and writing viewports, scissor rectangles and
 * the depth-stencil view. Array reads use two native calls: the first, with a null pointer,
 * reports the count, and the second fills a pinned managed array of that length. Element types are
 * checked only by size, against AffineMatrix2 for raw data and IntQuad for instance data.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Runtime;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Collections;
using devDept.Eyeshot.Displays.Shading;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Faceting;
using devDept.Eyeshot.Geometry;
using devDept.Eyeshot.Rendering;
using devDept.Geometry;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed partial class PipelineState : NativeObject {
	public PipelineState(IntPtr handle) : base(handle) {
	}
	/// <summary>
	/// Throws ArgumentException before any native call unless T has the same size as AffineMatrix2.
	/// </summary>
	public T[] ReadRawData<T>() where T : struct {
		if (NativeMemory.SizeOf<T>() != NativeMemory.SizeOf<AffineMatrix2>()) {
			throw new ArgumentException(StringTable.GetString(873901892), StringTable.GetString(873901952));
		}
		int count = 0;
		// A null pointer asks only for the count. With a count of zero, the returned array is
		// empty.
		ReadRawDataNative(ref count, IntPtr.Zero);
		T[] items = new T[count];
		this.ReadRawData<T>(items);
		return items;
	}
	/// <summary>
	/// The array length is passed as the capacity. The count the native call writes back is
	/// dropped, so callers cannot see how many slots were filled.
	/// </summary>
	public unsafe void ReadRawData<T>(T[] items) where T : struct {
		if (NativeMemory.SizeOf<T>() != NativeMemory.SizeOf<AffineMatrix2>()) {
			throw new ArgumentException(StringTable.GetString(873901892), StringTable.GetString(873902064));
		}
		int count = items.Length;
		fixed (T* pointer = items) {
			void* data = (void*)pointer;
			ReadRawDataNative(ref count, (IntPtr)data);
		}
	}
	/// <summary>
	/// There is no size check here. The overload it calls rejects a T whose size differs from
	/// IntQuad, but only after the count query has run.
	/// </summary>
	public T[] ReadInstanceData<T>() where T : struct {
		int count = 0;
		ReadInstanceDataNative(ref count, IntPtr.Zero);
		T[] items = new T[count];
		this.ReadInstanceData<T>(items);
		return items;
	}
	public unsafe void ReadInstanceData<T>(T[] items) where T : struct {
		if (NativeMemory.SizeOf<T>() != NativeMemory.SizeOf<IntQuad>()) {
			throw new ArgumentException(StringTable.GetString(873902079), StringTable.GetString(873901115));
		}
		int count = items.Length;
		fixed (T* pointer = items) {
			void* data = (void*)pointer;
			ReadInstanceDataNative(ref count, (IntPtr)data);
		}
	}
	/// <summary>
	/// The rectangle is built on the stack and passed by address with a count of 1.
	/// </summary>
	public unsafe void SetScissorRect(int left, int top, int right, int bottom) {
		IntQuad rect = new IntQuad {Left = left, Top = top, Right = right, Bottom = bottom};
		SetScissorRectsNative(1, (IntPtr)(&rect));
	}
	/// <summary>
	/// The six floats are packed into one AffineMatrix2 and sent as a single viewport.
	/// </summary>
	public unsafe void SetViewportBounds(float m11, float m12, float m21, float m22, float offsetX, float offsetY) {
		AffineMatrix2 matrix = default(AffineMatrix2);
		matrix.M11 = m11;
		matrix.M12 = m12;
		matrix.M21 = m21;
		matrix.M22 = m22;
		matrix.OffsetX = offsetX;
		matrix.OffsetY = offsetY;
		AffineMatrix2 viewport = matrix;
		SetViewportsNative(1, (IntPtr)(&viewport));
	}
	/// <summary>
	/// viewports must point to count contiguous AffineMatrix2 values that stay valid for the
	/// duration of the call.
	/// </summary>
	public unsafe void SetViewports(AffineMatrix2* viewports, int count) {
		SetViewportsNative(count, (IntPtr)viewports);
	}
	/// <summary>
	/// A zero handle converts to null; any other handle yields a new PipelineState.
	/// </summary>
	public static explicit operator PipelineState(IntPtr handle) {
		if (!(handle == IntPtr.Zero)) {
			return new PipelineState(handle);
		}
		return null;
	}
	public ObjectReference GetDepthStencilView() {
		ObjectReference view;
		GetDepthStencilViewNative(out view);
		return view;
	}
	public void SetDepthStencilView(ObjectReference view) {
		SetDepthStencilViewNative(view);
	}
}
