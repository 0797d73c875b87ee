/*
 * Builds, for one callback object, a table mapping interface GUIDs to NativeObjectBase2 shadows,
 * plus an unmanaged array of those GUIDs with a pointer to each. Initialize picks the callback
 * type's interfaces that carry ProxyStubAttribute, creates one shadow per interface from the
 * attribute's target type, and registers it under the interface's GUID and the GUIDs of its
 * attributed bases; the first shadow is also registered under ComObjectBase4.InterfaceId.
 * GetInterfacePointer and FindComObject only read that table and return IntPtr.Zero or null for an
 * unregistered GUID, including before Initialize runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

internal sealed class ComInterface : ComBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IntPtr nativeGuids;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IntPtr[] pointers;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Dictionary<Guid, NativeObjectBase2> shadows = new Dictionary<Guid, NativeObjectBase2>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly Dictionary<Type, List<Type>> typeInterfaces = new Dictionary<Type, List<Type>>();

	public ComInterface()
	{
	}

	public IntPtr[] GetPointers()
	{
		return pointers;
	}

	private void SetPointers(IntPtr[] value)
	{
		pointers = value;
	}

	public unsafe void Initialize(IDisposableChain callback)
	{
		callback.SetInner(this);

		Type type = callback.GetType();
		List<Type> interfaces;

		// The cache is static and shared by every instance, so lookups and inserts go under its
		// lock; each callback type's interface list is worked out once.
		lock (typeInterfaces)
		{
			if (!typeInterfaces.TryGetValue(type, out interfaces))
			{
				IEnumerable<Type> implemented = type.GetTypeInfo().ImplementedInterfaces;
				interfaces = new List<Type>();
				interfaces.AddRange(implemented);
				typeInterfaces.Add(type, interfaces);

				// An interface without ProxyStubAttribute is dropped, and an attributed one
				// removes its own base interfaces from the list, since those are registered under
				// its shadow below. For example, with attributed IB deriving from attributed IA,
				// only IB gets a shadow and IA's GUID maps to that same shadow.
				foreach (Type item in implemented)
				{
					if (ProxyStubAttribute.ReadFrom(item) == null)
					{
						interfaces.Remove(item);
					}
					else
					{
						foreach (Type inherited in item.GetTypeInfo().ImplementedInterfaces)
						{
							interfaces.Remove(inherited);
						}
					}
				}
			}
		}

		NativeObjectBase2 first = null;
		foreach (Type item in interfaces)
		{
			NativeObjectBase2 shadow = (NativeObjectBase2)Activator.CreateInstance(ProxyStubAttribute.ReadFrom(item).GetTargetType());
			shadow.Initialize(callback);
			if (first == null)
			{
				first = shadow;
				shadows.Add(ComObjectBase4.InterfaceId, first);
			}
			// Dictionary.Add throws on a repeated key, so each GUID can be claimed by only one
			// shadow.
			shadows.Add(NativeMemory.GetGuid(item), shadow);

			foreach (Type inherited in item.GetTypeInfo().ImplementedInterfaces)
			{
				if (ProxyStubAttribute.ReadFrom(inherited) != null)
				{
					shadows.Add(NativeMemory.GetGuid(inherited), shadow);
				}
			}
		}

		// The GUIDs of ams and IHandleProvider stay in the table but are left out of the native
		// array; this count sizes that array.
		int count = 0;
		foreach (Guid id in shadows.Keys)
		{
			if (id != NativeMemory.GetGuid(typeof(ams)) && id != NativeMemory.GetGuid(typeof(IHandleProvider)))
			{
				count++;
			}
		}

		// A Guid is 16 bytes, so three counted GUIDs take a 48-byte unmanaged block.
		nativeGuids = Marshal.AllocHGlobal(NativeMemory.SizeOf<Guid>() * count);
		SetPointers(new IntPtr[count]);

		int index = 0;
		Guid* guids = (Guid*)nativeGuids;
		foreach (Guid id in shadows.Keys)
		{
			// This loop must apply the same filter as the counting loop, or index would run past
			// count.
			if (id != NativeMemory.GetGuid(typeof(ams)) && id != NativeMemory.GetGuid(typeof(IHandleProvider)))
			{
				guids[index] = id;
				// Each pointer addresses its GUID inside nativeGuids, so the array points into
				// that unmanaged block.
				GetPointers()[index] = new IntPtr(guids + index);
				index++;
			}
		}
	}

	internal IntPtr GetInterfacePointer(Type type)
	{
		return GetInterfacePointer(NativeMemory.GetGuid(type));
	}

	internal IntPtr GetInterfacePointer(Guid id)
	{
		NativeObjectBase2 shadow = FindComObject(id);
		if (shadow != null)
		{
			return shadow.pey();
		}
		return IntPtr.Zero;
	}

	internal NativeObjectBase2 FindComObject(Guid id)
	{
		NativeObjectBase2 shadow;
		shadows.TryGetValue(id, out shadow);
		return shadow;
	}
}
