using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
internal sealed class TargetMemberAttribute : Attribute
{
	public TargetMemberAttribute()
	{
	}
}

internal struct ScreenPoint : IItemProcessor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public PointBase Anchor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	/// <summary>
	/// The reserved fields keep padding in the marshalled layout. They are never written here.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float reserved1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float reserved2;

	public void CopyFrom(PointSource source)
	{
		Anchor.__ncec1881d7f043a3efc08791a(source);
		X = source.xry;
		Y = source.xrz;
	}

	[SpecialName]
	public int GetProcessedCount()
	{
		// Reports the marshalled size of this struct, so adding, removing or reordering fields,
		// including the reserved ones, changes the value native code sees.
		return Marshal.SizeOf<ScreenPoint>(this);
	}
}

[Guid("02177241-69FC-400C-8FF1-93A44DF6861D")]
internal sealed partial class NativeWrapper : AutomationHost
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NativeState inner;

	/// <summary>
	/// The base starts with a zero handle. The factory call comes first, so the session and inner
	/// state attach to an object it has already set up.
	/// </summary>
	public NativeWrapper() : base(IntPtr.Zero)
	{
		ComponentFactory.ynu(32, this);
		SetSession(new SessionHandle(this));
		SetInner(new NativeState(this));
	}

	public NativeWrapper(IntPtr ptr) : base(ptr)
	{
	}

	/// <summary>
	/// Drops the error value. Callers that need to tell why a lookup failed must use the overload
	/// with the out parameter.
	/// </summary>
	public NativeResult2 FindItem(int index)
	{
		NativeError error;
		return FindItem(index, out error);
	}

	public NativeState GetInner()
	{
		return inner;
	}

	private void SetInner(NativeState value)
	{
		inner = value;
	}

	/// <summary>
	/// A zero pointer converts to null, not to a wrapper around nothing, so callers must check for
	/// null.
	/// </summary>
	public static explicit operator NativeWrapper(IntPtr ptr)
	{
		return ((ptr != IntPtr.Zero) ? new NativeWrapper(ptr) : null);
	}
}

[Guid("1217d7a6-5039-418c-b042-9cbe256afd6e")]
internal partial class NativeBuffer3 : NativeRequest
{
	/// <summary>
	/// The base starts with a zero handle, which the context call is given this object to fill in.
	/// </summary>
	public NativeBuffer3(NativeContext context, NativeItem item) : base(IntPtr.Zero)
	{
		context.acun(ref item, this);
	}

	public NativeBuffer3(IntPtr ptr) : base(ptr)
	{
	}

	/// <summary>
	/// Same null-for-zero rule as NativeWrapper.
	/// </summary>
	public static explicit operator NativeBuffer3(IntPtr ptr)
	{
		return ((ptr != IntPtr.Zero) ? new NativeBuffer3(ptr) : null);
	}

	public NativeItem TakeResult()
	{
		ReadResult(out var result);
		return result;
	}
}

internal class ContextHolder
{
	private readonly DataContext context;

	protected ContextHolder(DataContext dataSource)
	{
		context = dataSource;
	}

	public DataContext GetContext()
	{
		return context;
	}
}

/// <summary>
/// May appear many times on one assembly. The one-argument constructor leaves SecondValue null.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyKeyValueAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string firstValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string secondValue;

	[Preserve]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string FirstValue
	{
		get
		{
			return firstValue;
		}
		private set
		{
			firstValue = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Display]
	public string SecondValue
	{
		get
		{
			return secondValue;
		}
		private set
		{
			secondValue = value;
		}
	}

	public AssemblyKeyValueAttribute([Preserve] string reason)
	{
		FirstValue = reason;
	}

	public AssemblyKeyValueAttribute([Preserve] string reason, string name)
	{
		FirstValue = reason;
		SecondValue = name;
	}
}

internal struct RenderState : IStateBinder
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector2 FirstVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector2 SecondVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue FirstSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue SecondSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue ThirdSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue FourthSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Height;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float ScaleX;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float ScaleY;

	[SpecialName]
	public int GetSlot()
	{
		// Same rule as ScreenPoint: the value is the marshalled size, so field changes alter it.
		return Marshal.SizeOf<RenderState>(this);
	}

	public void CopyFrom(SourceState source)
	{
		// Overwrites every field at once from the source's copy of the struct.
		this = source.yzv;
	}
}

internal struct NativeTextRecord
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Text;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Matrix4Data Kind;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Handle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Extra;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Extra2;

	internal void FreeNative(ref NativeTextRecord.NativeTextBlock block)
	{
		block.FreeTextPointer();
	}

	internal void ReadFromNative(ref NativeTextRecord.NativeTextBlock block)
	{
		// A zero pointer reads back as null rather than an empty string, so null survives a
		// write-then-read round trip.
		Text = ((block.TextPointer == IntPtr.Zero) ? null : Marshal.PtrToStringAnsi(block.TextPointer));
		Kind = block.Kind;
		Handle = block.Handle;
		Extra = block.Extra;
		Extra2 = block.Extra2;
	}

	/// <summary>
	/// The string written here is a new native copy whenever Text is not null. The block then owns
	/// it and must be released through FreeNative once the native side is done with it.
	/// </summary>
	internal void WriteToNative(ref NativeTextRecord.NativeTextBlock block)
	{
		block.TextPointer = ((Text == null) ? IntPtr.Zero : StringMarshaller.abtb(Text));
		block.Kind = Kind;
		block.Handle = Handle;
		block.Extra = Extra;
		block.Extra2 = Extra2;
	}

	/// <summary>
	/// Mirrors NativeTextRecord field for field with the string held as a raw pointer. Field order must
	/// match the outer struct and the native layout.
	/// </summary>
	internal struct NativeTextBlock
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr TextPointer;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Matrix4Data Kind;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Handle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Extra;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Extra2;

		internal void FreeTextPointer()
		{
			// Freeing is skipped for a zero pointer, which is what a null Text writes. TextPointer
			// is not reset afterwards, so the same block must not be freed twice.
			if (TextPointer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(TextPointer);
			}
		}
	}
}

internal static class AssemblyInfoHelper
{
	private static readonly System.Reflection.Assembly ownAssembly;

	static AssemblyInfoHelper()
	{
		ownAssembly = typeof(AssemblyInfoHelper).Assembly;
	}

	/// <summary>
	/// Manifest resource names are returned as is for other assemblies. For this helper's own
	/// assembly the '|'-separated extra names are appended after the real ones, with no duplicate
	/// check.
	/// </summary>
	private static string[] MergeResourceNames(System.Reflection.Assembly assembly)
	{
		var flag = assembly == ownAssembly;
		var array = assembly.GetManifestResourceNames();
		if (!flag)
		{
			return array;
		}
		string[] array2;
		int num;
		int num2;
		{
			var array3 = ResourceStrings.GetString(984958252 /*0x3ae85ccc*/).Split('|');
			array2 = array3;
			num = array.Length;
			num2 = array2.Length;
			// Growing in place keeps the real names at indexes 0..num-1. With 3 real and 2 extra
			// names, the new length is 5 and the extras land at 3 and 4.
			Array.Resize(ref array, num + num2);
		}
		for (var i = 0; i != num2; i++)
		{
			array[num + i] = array2[i];
		}
		return array;
	}

	internal static string[] GetResourceNames(System.Reflection.Assembly assembly)
	{
		var result = MergeResourceNames(assembly);
		return result;
	}

	/// <summary>
	/// Only the assembly that holds this helper gets extra names; any other assembly's references
	/// come back unchanged. The extra names go first and keep their order. A real reference is
	/// appended only if its full name is not already in the list, so a name in both places appears
	/// once, in the extra name's slot.
	/// </summary>
	internal static System.Reflection.AssemblyName[] GetReferencedAssemblyNames(System.Reflection.Assembly assembly)
	{
		var flag = assembly == ownAssembly;
		var referencedAssemblies = assembly.GetReferencedAssemblies();
		if (!flag)
		{
			return referencedAssemblies;
		}
		var array = ResourceStrings.GetString(984958241 /*0x3ae85c9f*/).Split('|');
		var list = new List<string>(referencedAssemblies.Length + array.Length);
		var array2 = array;
		foreach (var item in array2)
		{
			list.Add(item);
		}
		var array3 = referencedAssemblies;
		foreach (var assemblyName in array3)
		{
			var fullName = assemblyName.FullName;
			// List.Contains compares whole strings, ordinally, so a full name that differs only in
			// case or spacing still counts as new.
			if (!list.Contains(fullName))
			{
				list.Add(fullName);
			}
		}
		var count = list.Count;
		var array4 = new System.Reflection.AssemblyName[count];
		for (var j = 0; j != count; j++)
		{
			// Each entry is parsed back into an AssemblyName; an extra name that is not a valid
			// display name throws here.
			array4[j] = new System.Reflection.AssemblyName(list[j]);
		}
		return array4;
	}
}
