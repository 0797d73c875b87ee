/*
 * Wraps native pointers and defines small geometry value types for a rendering layer.
 * NativeObject5, NativeReference2 and ShaderProgram2 wrap raw pointers, and their explicit
 * conversions turn a zero pointer into null. Ray passes itself by reference to Collision for every
 * intersection query, and FromScreenPoint builds a ray by unprojecting a pixel at two depths.
 * ShaderProgram2's string constructor and its BufferView stream path both compile through
 * Initialize, which turns a native failure that carries error text into
 * ShaderCompilationException. WindowHandleWrapper exposes a window handle to the multi-touch
 * interface, and CircularBuffer keeps a fixed ring with a cursor that wraps in both directions.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using RawGeometry;

[Guid("94d99bdb-f1f8-4ab0-b236-7da0170edab1")]
internal sealed partial class NativeObject5 : NativeView
{
	public NativeObject5(IntPtr pointer)
	: base(pointer)
	{
	}

	/// <summary>
	/// A zero pointer gives null instead of a wrapper, so callers can test the result for null.
	/// </summary>
	public static explicit operator NativeObject5(IntPtr pointer)
	{
		if (pointer == IntPtr.Zero)
		{
			return null;
		}
		return new NativeObject5(pointer);
	}

	public int GetValue()
	{
		return GetValueCore();
	}

	public void Apply(NativeState state)
	{
		ApplyCore(state);
	}
}

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Ray : IEquatable<Ray>, IFormattable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector3 Origin;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector3 Direction;

	public Ray(Vector3 origin, Vector3 direction)
	{
		Origin = origin;
		Direction = direction;
	}

	public bool Intersects(ref Vector3 point)
	{
		return Collision.RayIntersectsPoint(ref this, ref point);
	}

	public bool Intersects(ref Ray ray)
	{
		// This overload only reports whether the rays meet, so the crossing point is written to a
		// local and dropped.
		Vector3 point;
		return Collision.RayIntersectsRay(ref this, ref ray, out point);
	}

	public bool Intersects(ref Ray ray, out Vector3 point)
	{
		return Collision.RayIntersectsRay(ref this, ref ray, out point);
	}

	public bool Intersects(ref Plane plane)
	{
		float distance;
		return Collision.RayIntersectsPlane(ref this, ref plane, out distance);
	}

	public bool Intersects(ref Plane plane, out float distance)
	{
		return Collision.RayIntersectsPlane(ref this, ref plane, out distance);
	}

	public bool Intersects(ref Plane plane, out Vector3 point)
	{
		return Collision.RayIntersectsPlane(ref this, ref plane, out point);
	}

	public bool Intersects(ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3)
	{
		float distance;
		return Collision.RayIntersectsTriangle(ref this, ref vertex1, ref vertex2, ref vertex3, out distance);
	}

	public bool Intersects(ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out float distance)
	{
		return Collision.RayIntersectsTriangle(ref this, ref vertex1, ref vertex2, ref vertex3, out distance);
	}

	public bool Intersects(ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out Vector3 point)
	{
		return Collision.RayIntersectsTriangle(ref this, ref vertex1, ref vertex2, ref vertex3, out point);
	}

	public bool Intersects(ref BoundingBox box)
	{
		float distance;
		return Collision.RayIntersectsBox(ref this, ref box, out distance);
	}

	/// <summary>
	/// The box parameter is a copy, so passing it by ref to the other overload leaves the caller's
	/// value untouched.
	/// </summary>
	public bool Intersects(BoundingBox box)
	{
		return Intersects(ref box);
	}

	public bool Intersects(ref BoundingBox box, out float distance)
	{
		return Collision.RayIntersectsBox(ref this, ref box, out distance);
	}

	public bool Intersects(ref BoundingBox box, out Vector3 point)
	{
		return Collision.RayIntersectsBox(ref this, ref box, out point);
	}

	public bool Intersects(ref BoundingSphere sphere)
	{
		float distance;
		return Collision.RayIntersectsSphere(ref this, ref sphere, out distance);
	}

	public bool Intersects(BoundingSphere sphere)
	{
		return Intersects(ref sphere);
	}

	public bool Intersects(ref BoundingSphere sphere, out float distance)
	{
		return Collision.RayIntersectsSphere(ref this, ref sphere, out distance);
	}

	public bool Intersects(ref BoundingSphere sphere, out Vector3 point)
	{
		return Collision.RayIntersectsSphere(ref this, ref sphere, out point);
	}

	/// <summary>
	/// Unprojects the pixel at depth 0 and depth 1 to get points on the near and far planes, then
	/// normalizes their difference. The ray starts on the near plane and points into the scene.
	/// </summary>
	public static Ray FromScreenPoint(int x, int y, Viewport viewport, Matrix4 worldViewProjection)
	{
		Vector3 nearPoint = new Vector3(x, y, 0f);
		Vector3 farPoint = new Vector3(x, y, 1f);
		nearPoint = Vector3.Unproject(nearPoint, viewport.X, viewport.Y, viewport.Width, viewport.Height, viewport.MinDepth, viewport.MaxDepth, worldViewProjection);
		farPoint = Vector3.Unproject(farPoint, viewport.X, viewport.Y, viewport.Width, viewport.Height, viewport.MinDepth, viewport.MaxDepth, worldViewProjection);
		Vector3 direction = farPoint - nearPoint;
		direction.Normalize();
		return new Ray(nearPoint, direction);
	}

	/// <summary>
	/// Equality compares Origin and Direction through ValueEquals, so ==, != and both Equals
	/// overloads always agree.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(Ray left, Ray right)
	{
		return left.ValueEquals(ref right);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(Ray left, Ray right)
	{
		return !left.ValueEquals(ref right);
	}

	public override string ToString()
	{
		// The resource format string gets two arguments, Origin first and then Direction.
		return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984742010), new object[2]
		{
			Origin.ToString(),
			Direction.ToString()
		});
	}

	public string Format(string format)
	{
		return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984742010), new object[2]
		{
			Origin.ToString(format, CultureInfo.CurrentCulture),
			Direction.ToString(format, CultureInfo.CurrentCulture)
		});
	}

	/// <summary>
	/// The provider applies only to the outer format string. The vectors use their parameterless
	/// ToString.
	/// </summary>
	public string Format(IFormatProvider formatProvider)
	{
		return string.Format(formatProvider, ResourceStrings.GetString(984742010), new object[2]
		{
			Origin.ToString(),
			Direction.ToString()
		});
	}

	public string ToString(string format, IFormatProvider formatProvider)
	{
		return string.Format(formatProvider, ResourceStrings.GetString(984742010), new object[2]
		{
			Origin.ToString(format, formatProvider),
			Direction.ToString(format, formatProvider)
		});
	}

	public override int GetHashCode()
	{
		// Multiplying Origin's hash by 397 before the XOR means swapping Origin and Direction
		// usually gives a different hash.
		return Origin.GetHashCode() * 397 ^ Direction.GetHashCode();
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool ValueEquals(ref Ray other)
	{
		return Origin == other.Origin && Direction == other.Direction;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool Equals(Ray other)
	{
		return ValueEquals(ref other);
	}

	public override bool Equals(object value)
	{
		// Any non-Ray value, including null, is unequal.
		if (!(value is Ray))
		{
			return false;
		}
		Ray other = (Ray)value;
		return ValueEquals(ref other);
	}
}

/// <summary>
/// Thin wrapper over a native COM pointer with no members of its own beyond construction.
/// </summary>
[Guid("41e7d1f2-a591-4f7b-a2e5-fa9c843e1c12")]
internal sealed class NativeReference2 : SharpDX.ComObject
{
	public NativeReference2(IntPtr pointer)
	: base(pointer)
	{
	}

	public static explicit operator NativeReference2(IntPtr pointer)
	{
		if (pointer == IntPtr.Zero)
		{
			return null;
		}
		return new NativeReference2(pointer);
	}
}

/// <summary>
/// Sequential layout with 4-byte packing keeps the four floats contiguous, 16 bytes in X, Y, Z, W
/// order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Vector4
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Z;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float W;

	public Vector4(float x, float y, float z, float w)
	{
		X = x;
		Y = y;
		Z = z;
		W = w;
	}
}

[Guid("51b8a949-1a31-47e6-bea0-4b30db53f1e0")]
internal sealed partial class ShaderProgram2 : NativeBuffer2
{
	/// <summary>
	/// Starts with a zero pointer, and Initialize stores the compiled native object into this
	/// instance. The source is copied to unmanaged ANSI memory, and the finally block frees it even
	/// when compilation throws.
	/// </summary>
	public ShaderProgram2(string source, ShaderMacro[] defines, IncludeHandler include, ShaderFlags flags)
	: base(IntPtr.Zero)
	{
		IntPtr sourcePointer = Marshal.StringToHGlobalAnsi(source);
		try
		{
			Initialize(sourcePointer, source.Length, defines, include, flags, this);
		}
		finally
		{
			Marshal.FreeHGlobal(sourcePointer);
		}
	}

	public ShaderProgram2(IntPtr pointer)
	: base(pointer)
	{
	}

	public BufferView Compile(ShaderFlags flags)
	{
		// errors starts as null so the catch can tell whether the native call produced error text.
		// Without it, the original exception is rethrown with its stack intact.
		SharpDX.Direct3D.Blob errors = null;
		SharpDX.Direct3D.Blob result;
		try
		{
			Compile((int)flags, out result, out errors);
		}
		catch (InvalidStateException ex)
		{
			if (errors != null)
			{
				throw new ShaderCompilationException(ex.GetErrorCode(), StringMarshaller.BufferToString(errors));
			}
			throw;
		}
		return new BufferView(result);
	}

	/// <summary>
	/// Disposes the wrapper right away. Callers that need it must use the out overload and dispose
	/// it themselves.
	/// </summary>
	public DocumentHandle Translate(NativeAnsiString target, string entryPoint, ShaderFlags flags)
	{
		ComBufferWrapper wrapper;
		DocumentHandle result = Translate(target, entryPoint, flags, out wrapper);
		wrapper.Dispose();
		return result;
	}

	public DocumentHandle Translate(NativeAnsiString target, string entryPoint, ShaderFlags flags, out ComBufferWrapper wrapper)
	{
		SharpDX.Direct3D.Blob errors = null;
		SharpDX.Direct3D.Blob result;
		try
		{
			Translate(target, entryPoint, (int)flags, out result, out errors, out wrapper);
		}
		catch (InvalidStateException ex)
		{
			if (errors != null)
			{
				throw new ShaderCompilationException(ex.GetErrorCode(), StringMarshaller.BufferToString(errors));
			}
			throw;
		}
		return new DocumentHandle(result);
	}

	public static ShaderProgram2 FromFile(string fileName, ShaderFlags flags)
	{
		// Reads the whole file as text and compiles it with no macros and no include handler.
		return new ShaderProgram2(File.ReadAllText(fileName), (ShaderMacro[])null, (IncludeHandler)null, flags);
	}

	public static ShaderProgram2 FromFile(string fileName, ShaderMacro[] defines, IncludeHandler include, ShaderFlags flags)
	{
		return new ShaderProgram2(File.ReadAllText(fileName), defines, include, flags);
	}

	public static ShaderProgram2 FromBytes(byte[] source, ShaderFlags flags)
	{
		return FromBytes(source, (ShaderMacro[])null, (IncludeHandler)null, flags);
	}

	public static ShaderProgram2 FromStream(Stream stream, ShaderFlags flags)
	{
		return FromStream(stream, (ShaderMacro[])null, (IncludeHandler)null, flags);
	}

	public static ShaderProgram2 FromStream(Stream stream, ShaderMacro[] defines, IncludeHandler include, ShaderFlags flags)
	{
		// A BufferView is compiled straight from its memory without copying. The length is the
		// bytes left after Position, for example Length 1000 and Position 200 give 800. Any other
		// stream is read fully into a byte array.
		if (stream is BufferView)
		{
			ShaderProgram2 program = new ShaderProgram2(IntPtr.Zero);
			Initialize(((BufferView)stream).GetPointer(), (int)(stream.Length - stream.Position), defines, include, flags, program);
			return program;
		}
		return FromBytes(StringMarshaller.ReadAllBytes(stream), defines, include, flags);
	}

	private static void Initialize(IntPtr source, int length, ShaderMacro[] defines, IncludeHandler include, ShaderFlags flags, ShaderProgram2 program)
	{
		SharpDX.Direct3D.Blob errors = null;
		try
		{
			// The include handler is turned into a native pointer, and the program is passed as
			// the object that receives the compiled result.
			NativeBridge.CompileFromMemory(source, length, defines, IncludeMarshaller.GetPointer(include), (int)flags, program, out errors);
		}
		catch (InvalidStateException ex)
		{
			if (errors != null)
			{
				throw new ShaderCompilationException(ex.GetErrorCode(), StringMarshaller.BufferToString(errors));
			}
			throw;
		}
	}

	public static explicit operator ShaderProgram2(IntPtr pointer)
	{
		if (pointer == IntPtr.Zero)
		{
			return null;
		}
		return new ShaderProgram2(pointer);
	}
}

internal sealed class WindowHandleWrapper : devDept.Eyeshot.Control.MultiTouch.IHwndWrapper
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IntPtr handle;

	public WindowHandleWrapper(IntPtr handle)
	{
		this.handle = handle;
		// Empty handlers are subscribed at construction, so raising either event never meets a
		// null delegate. RaiseHandleDestroyed depends on this.
		HandleCreated += (sender, e) => { };
		HandleDestroyed += (sender, e) => { };
	}

	public IntPtr Handle
	{
		get
		{
			return handle;
		}
	}

	public object Source
	{
		get
		{
			// Source returns the same handle, boxed as an object.
			return handle;
		}
	}

	public event EventHandler HandleCreated;

	public event EventHandler HandleDestroyed;

	public bool IsHandleCreated
	{
		get
		{
			// Asks the OS each time, so the result becomes false once the window is destroyed,
			// even though the stored handle does not change.
			return NativeMethods.IsWindow(handle);
		}
	}

	public Point PointToClient(Point point)
	{
		// ScreenToClient rewrites the POINT in place from screen coordinates to coordinates
		// relative to this window's client area.
		devDept.Eyeshot.Control.MultiTouch.Interop.POINT clientPoint = new devDept.Eyeshot.Control.MultiTouch.Interop.POINT
		{
			x = point.X,
			y = point.Y
		};
		NativeMethods.ScreenToClient(handle, ref clientPoint);
		return new Point(clientPoint.x, clientPoint.y);
	}

	internal void RaiseHandleDestroyed()
	{
		HandleDestroyed(this, EventArgs.Empty);
	}
}

/// <summary>
/// Fixed-size ring where position is the slot the next Write fills. Every index wraps modulo
/// items.Length, so capacity must be at least one.
/// </summary>
internal class CircularBuffer<T> : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected readonly T[] items;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int position;

	public CircularBuffer(int capacity)
	{
		items = new T[capacity];
	}

	public virtual void Write(T item)
	{
		items[position] = item;
		// Advances after storing. With capacity 3 and position 2, the cursor wraps to 0.
		position = (position + 1) % items.Length;
	}

	public virtual T StepBack()
	{
		// Moves the cursor back onto the last written slot, so the next Write overwrites the item
		// returned here.
		position = PreviousIndex();
		return items[position];
	}

	public virtual T StepForward()
	{
		// Adding items.Length keeps the sum non-negative before the modulo. With capacity 3 and
		// position 2, this gives (3 + 2 + 1) % 3 = 0.
		position = (items.Length + position + 1) % items.Length;
		return items[position];
	}

	public void OverwritePrevious(T item)
	{
		items[PreviousIndex()] = item;
	}

	public virtual T ReadPrevious()
	{
		return items[PreviousIndex()];
	}

	private int PreviousIndex()
	{
		// C# % keeps the sign of the dividend, so items.Length is added first. With position 0 and
		// capacity 3, this gives (3 + 0 - 1) % 3 = 2 instead of -1.
		return (items.Length + position - 1) % items.Length;
	}

	public void Dispose()
	{
		// Returns early for an empty array.
		if (items?.Length == 0)
		{
			return;
		}
		// Only the first slot is checked for IDisposable. If it is null or not disposable, no slot
		// is disposed.
		if (items[0] is IDisposable)
		{
			foreach (T item in items)
			{
				IDisposable disposable = (IDisposable)item;
				if (disposable == null)
				{
					// The loop stops at the first null slot, so slots after it are not disposed.
					break;
				}
				disposable.Dispose();
			}
		}
	}
}
