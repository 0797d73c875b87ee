/*
 * Builds COM-facing proxy objects for a callback and keeps them in a table keyed by GUID. Register
 * is meant to run once per instance. It picks the callback's proxy interfaces, creates one proxy
 * for each, maps every attributed interface GUID to a proxy, and copies the GUIDs into unmanaged
 * memory, where GetInterfacePointers exposes a pointer to each. FindComObject and
 * GetInterfacePointer then look a GUID up, and Dispose releases the proxies and the buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

sealed class ComObjectRegistry : CallbackBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	IntPtr guidBuffer;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	IntPtr[] interfacePointers;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly Dictionary<Guid, NativeDisposable> objects = new Dictionary<Guid, NativeDisposable>();

	public ComObjectRegistry() { }

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	static readonly Dictionary<Type, List<Type>> BaseInterfaces = new Dictionary<Type, List<Type>>();

	public IntPtr[] GetInterfacePointers() => interfacePointers;
	void SetInterfacePointers(IntPtr[] value) => interfacePointers = value;

	public unsafe void Register(IComCallback callback)
	{
		callback.SetProxy(this);

		var callbackType = callback.GetType();
		List<Type> types;
		// The chosen interfaces for each callback type are cached in a static table under a lock.
		// Only interfaces that carry ProxyTypeAttribute are kept, and any interface that another
		// kept interface inherits is dropped. Example: a callback implements IA and IB, both
		// attributed, where IA extends IB, plus IDisposable; the list ends up as just IA.
		lock (BaseInterfaces)
		{
			if (!BaseInterfaces.TryGetValue(callbackType, out types))
			{
				var i = callbackType.GetTypeInfo().ImplementedInterfaces;
				types = new List<Type>();
				types.AddRange(i);
				BaseInterfaces.Add(callbackType, types);

				foreach (var type in i)
				{
					var ga = ProxyTypeAttribute.GetFromType(type);
					if (ga == null)
						types.Remove(type);
					else
					{
						var nii = type.GetTypeInfo().ImplementedInterfaces;
						foreach (var ni in nii)
							types.Remove(ni);
					}
				}
			}
		}

		NativeDisposable firstObject = null;
		foreach (var type in types)
		{
			var proxyType = ProxyTypeAttribute.GetFromType(type).ProxyType();

			var proxy = (NativeDisposable)Activator.CreateInstance(proxyType);
			proxy.Attach(callback);
			// The first proxy also answers ComUnknownBase.InterfaceId. Dictionary.Add throws on a
			// GUID that is already present, so Register expects an empty table.
			if (firstObject == null)
			{
				firstObject = proxy;
				objects.Add(ComUnknownBase.InterfaceId, firstObject);
			}

			objects.Add(StringMarshaller.abst(type), proxy);

			var ip = type.GetTypeInfo().ImplementedInterfaces;
			// Attributed base interfaces map to the same proxy, so in the example above, IB's GUID
			// also resolves to IA's proxy.
			foreach (var i in ip)
			{
				var ga = ProxyTypeAttribute.GetFromType(i);
				if (ga != null)
					objects.Add(StringMarshaller.abst(i), proxy);
			}
		}

		// Both passes skip the same two GUIDs and walk the unchanged Keys in the same order, so
		// this count sizes the buffer exactly for the second pass.
		int idx = 0;
		foreach (var guid in objects.Keys)
		{
			if (guid == StringMarshaller.abst(typeof(IUnknownMarker)))
				continue;

			if (guid == StringMarshaller.abst(typeof(IUnknownProxy)))
				continue;

			idx++;
		}

		guidBuffer = Marshal.AllocHGlobal(sizeof(Guid) * idx);
		SetInterfacePointers(new IntPtr[idx]);

		idx = 0;
		{
			var guidPointer = (Guid*)guidBuffer;
			foreach (var guid in objects.Keys)
			{
				if (guid == StringMarshaller.abst(typeof(IUnknownMarker)))
					continue;

				if (guid == StringMarshaller.abst(typeof(IUnknownProxy)))
					continue;

				*(guidPointer + idx) = guid;
				// Each pointer aims into guidBuffer, so these pointers only hold until Dispose
				// frees that buffer.
				GetInterfacePointers()[idx] = new IntPtr(guidPointer + idx);
				idx++;
			}
		}
	}

	internal IntPtr GetInterfacePointer(Type type) => GetInterfacePointer(StringMarshaller.abst(type));
	/// <summary>
	/// Returns IntPtr.Zero when no proxy is registered for the GUID.
	/// </summary>
	internal IntPtr GetInterfacePointer(Guid guid)
	{
		var result = FindComObject(guid);
		if (result != null)
			return result.wtp();

		return IntPtr.Zero;
	}
	internal NativeDisposable FindComObject(Guid guid)
	{
		NativeDisposable result;
		objects.TryGetValue(guid, out result);
		return result;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			foreach (var obj in objects.Values)
				obj.Dispose();

			objects.Clear();

			if (guidBuffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(guidBuffer);
				guidBuffer = IntPtr.Zero;
			}
		}
	}
}
