/*
 * Wraps native interface pointers in typed handle classes and declares a four-float interop
 * struct. Each handle has an explicit conversion from IntPtr that returns null for a zero pointer
 * instead of wrapping it. Each Read method declares a local, fills it through an inherited
 * out-parameter call and returns it. The two CutterHandle constructors that take a
 * LazyResourceOwner start from a zero pointer and hand the new object to that owner.
 */
using System;
using System.Diagnostics;
using devDept.Geometry;

[System.Runtime.InteropServices.Guid("1ef337e3-58e7-4f83-a692-db221f5ed47e")]
sealed class SurfaceHandle: ComObjectBase {
	public SurfaceHandle(IntPtr p):base(p) {
	}

	/// <summary>
	/// A zero pointer gives null, so callers can test the result for null rather than holding a
	/// handle with no native object.
	/// </summary>
	public static explicit operator SurfaceHandle(IntPtr p) {
		return p==IntPtr.Zero ? null : new SurfaceHandle(p);
	}
}

[System.Runtime.InteropServices.Guid("0C711683-2853-4846-9BB0-F3E60639E46A")]
sealed partial class CutterHandle: arn {
	/// <summary>
	/// Starts with a zero pointer; cmpObj.zus receives p by reference and this object, with no
	/// binding array.
	/// </summary>
	public CutterHandle(LazyResourceOwner cmpObj,cjv p): base(IntPtr.Zero) {
		cmpObj.zus(ref p,null,this);
	}

	public CutterHandle(LazyResourceOwner cmpObj,cjv p,BindingEntry[] cmpPars): base(IntPtr.Zero) {
		cmpObj.zus(ref p,cmpPars,this);
	}

	public CutterHandle(IntPtr p): base(p) {
	}

	public override int __n89af1dcc66b4af09aba98512(int originalWidth, int height, out int width) {
		// phx is read once so both results come from the same DocumentState.
		DocumentState d=phx();
		width=NativeHandleBase3.ShiftClamp(originalWidth,d.Right);
		return NativeHandleBase3.MultiplyAdd(originalWidth,height,d.Bottom);
	}

	public static explicit operator CutterHandle(IntPtr p) {
		return p==IntPtr.Zero ? null : new CutterHandle(p);
	}

	public cjv ReadCutter() {
		cjv gsim;
		qui(out gsim);
		return gsim;
	}
}

[System.Runtime.InteropServices.Guid("31627037-53AB-4200-9061-05FAA9AB45F9")]
partial class DocumentHandle: NativeObject2 {
	public DocumentHandle(IntPtr p):base(p) {
	}

	public static explicit operator DocumentHandle(IntPtr p) {
		return p==IntPtr.Zero ? null : new DocumentHandle(p);
	}

	public GroupHandle ReadChild() {
		GroupHandle streamType;
		qub(out streamType);
		return streamType;
	}

	public IntMatrix3x3 ReadPart() {
		IntMatrix3x3 c;
		qud(out c);
		return c;
	}
}

[System.Runtime.InteropServices.Guid("A048285E-25A9-4527-BD93-D68B68C44254")]
sealed partial class EntityHandle: NativeResultHandle3 {
	public EntityHandle(IntPtr p):base(p) {
	}

	public static explicit operator EntityHandle(IntPtr p) {
		return p==IntPtr.Zero ? null : new EntityHandle(p);
	}

	public HandleUnion2 ReadEntity() {
		HandleUnion2 m;
		qty(out m);
		return m;
	}
}
/// <summary>
/// Sequential layout with 4-byte packing keeps X, Y, Z and W contiguous in declaration order, 16
/// bytes in total.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,Pack=4)]
struct Vector4F {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]public float Y;[DebuggerBrowsable(DebuggerBrowsableState.Never)]public float Z;[DebuggerBrowsable(DebuggerBrowsableState.Never)]public float W;

	public Vector4F(float x,float y,float z,float w) {
		X=x;
		Y=y;
		Z=z;
		W=w;
	}
}
