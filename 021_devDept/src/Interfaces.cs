/*
 * Declares internal contracts and plain data types with no behaviour of their own. They cover
 * cipher, padding and block-decoding interfaces built on byte arrays with int offsets, enumeration
 * and closing contracts, a byte collection, and geometry and selection contracts. They also
 * include change notification, two enums and a COM-imported interface. Callers and implementers
 * meet only through these signatures, so changing a member here must be matched in every
 * implementing type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Linq;




/// <summary>
/// Init takes a bool and an ICipherParameters, and ProcessBlock takes two array-and-offset pairs
/// and returns an int.
/// </summary>
internal interface IBlockCipher
{
	string GetAlgorithmName();
	void Init(bool p0, ICipherParameters p1);
	int GetBlockSize();
	bool IsPartialBlockOkay();
	int ProcessBlock(byte[] p0, int p1, byte[] p2, int p3);
	void Reset();
}

/// <summary>
/// Joins ICloseable and IEnumeratorBase with a typed GetCurrent; SpecialName sets the specialname
/// metadata flag on that method.
/// </summary>
internal interface ResultEnumerator<T0>: ICloseable, IEnumeratorBase
{
	[System.Runtime.CompilerServices.SpecialName]
	T0 GetCurrent();
}

/// <summary>
/// Get hands a byte back through an out parameter and Set takes one by ref, each addressed by an
/// int index; CreateEmpty yields another ByteCollection, and as the contract extends IDisposable
/// each instance is meant to be disposed.
/// </summary>
internal interface ByteCollection: IDisposable
{
	int Count();
	void Get(int p0, out byte p1);
	void Set(int p0, ref byte p1);
	void Clear();
	ByteCollection CreateEmpty();
}


/// <summary>
/// Four int fields, each hidden from debugger variable windows by DebuggerBrowsableState.Never.
/// </summary>
internal struct Handle
{
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value1;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value2;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value3;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value4;
}

/// <summary>
/// ProcessBytes and DoFinal each come in forms that return a new byte array and forms that write
/// into a caller-supplied array at an offset and return an int.
/// </summary>
internal interface IBufferedCipher
{
	string GetAlgorithmName();
	void Init(bool p0, ICipherParameters p1);
	int GetBlockSize();
	int GetOutputSize(int p0);
	int GetUpdateOutputSize(int p0);
	byte[] ProcessBytes(byte[] p0);
	byte[] ProcessBytes(byte[] p0, int p1, int p2);
	int ProcessBytes(byte[] p0, byte[] p1, int p2);
	int ProcessBytes(byte[] p0, int p1, int p2, byte[] p3, int p4);
	byte[] DoFinal();
	byte[] DoFinal(byte[] p0);
	byte[] DoFinal(byte[] p0, int p1, int p2);
	int DoFinal(byte[] p0, int p1);
	int DoFinal(byte[] p0, byte[] p1, int p2);
	int DoFinal(byte[] p0, int p1, int p2, byte[] p3, int p4);
	void Reset();
}

internal interface IEnumerableSource
{
	IEnumeratorBase GetEnumeratorSource();
}

internal interface ICloseable
{
	void Close();
}

internal interface SerialNode
{
	int GetRecordCount();
	byte[] GetPayload();
	long GetTimestamp();
}

internal interface IBlockDecoder
{
	int GetInputSize();
	int GetOutputSize();
	int DecodeBlock(byte[] p0, int p1, int p2, byte[] p3, int p4, RandomNumberGenerator p5);
}


internal interface IPadding
{
	void Reset();
	string GetAlgorithmName();
	int Pad(byte[] p0, int p1);
	int Unpad(byte[] p0);
}



#region delegate


#endregion

/// <summary>
/// Pairs a list of int indices with one SilhoPolygonData; both fields are hidden from the debugger
/// view.
/// </summary>
internal struct PolygonHits
{
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public IList<int> Indices;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public devDept.Eyeshot.SilhoPolygonData Polygon;
}

#region delegate


#endregion


internal interface ResourceResolverBase
{
	bool IsCacheable();
	string GetName();
	bool CanResolve(Uri p0);
}


/// <summary>
/// GetBb returns two Point3D values through out parameters rather than a single box object.
/// </summary>
internal interface IBoundedCurve
{
	void GetBb(out Point3D p0, out Point3D p1);
	Point3D[] GetPointsForBb();
}


#region delegate

internal delegate void ChangeHandler2(object p0, ChangeArgs p1);

#endregion

/// <summary>
/// Handlers are added and removed as ChangeHandler2 delegates, which receive the sender as object
/// plus a ChangeArgs.
/// </summary>
internal interface IFreezable
{
	void AddChangeHandler(ChangeHandler2 p0);
	void RemoveChangeHandler(ChangeHandler2 p0);
	void Lock();
}

internal enum OsFamily
{
	/// <summary>
	/// Zero is the default an unassigned field of this enum holds.
	/// </summary>
	NotSet = 0,
	Windows32s = 0x30,
	Windows9x = 0x40,
	WindowsNT = 0x41,
	Windows2000 = 0x50,
	WindowsXP = 0x51,
	Windows2003 = 0x52,
	WindowsVista = 0x60,
	Windows2008 = 0x61,
	Windows7 = 0x70,
	Windows8 = 0x80,
	Windows2012 = 0x81,
	WindowsCE = 0x10,
	Windows10 = 0x100,
	Windows2016 = 0x101,
	Unknown = 0x1000,
}

#region COM

/// <summary>
/// Imported as an IUnknown-based COM interface, so its methods bind to native vtable slots in
/// declaration order; reordering or inserting methods would route calls to the wrong entry.
/// </summary>
[ComImport()]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IPointerEvents: IDisposable
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	void PointerMoved([In] float p0, [In] float p1);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void CubicCurveTo([In] float p0, [In] float p1, [In] float p2, [In] float p3, [In] float p4, [In] float p5, [In] float p6, [In] float p7, [In] float p8, [In] float p9, [In] float p10, [In] float p11);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ArcTo([In] float p0, [In] float p1, [In] float p2, [In] float p3, [In] float p4, [In] float p5, [In] float p6);
}
#endregion

#region delegate


#endregion



/// <summary>
/// Flags lets values combine bitwise. NTService and WindowsService are both 8, so they are one
/// value. WebServerOrXmlService is 2|4 = 6, and AnyServerOrService is 6|8 = 14, which leaves out
/// NotService (1) and Custom (0x10).
/// </summary>
[Flags]
internal enum ServiceKind
{
	NotSet = 0,
	NotService = 1,
	WebServer = 2,
	XmlWebService = 4,
	NTService = 8,
	WindowsService = 8,
	Custom = 0x10,
	WebServerOrXmlService = WebServer | XmlWebService,
	AnyServerOrService = WebServerOrXmlService | NTService,
}


internal interface IMeshGeometry
{
	devDept.Eyeshot.selectionFilterType SelectionMode {
		get;
		set;
	}

	void ResetSelectionMode();
}


internal interface BaseVisitor
{
	BoundingBox2 CreateBounds();
}


#region delegate


#endregion
