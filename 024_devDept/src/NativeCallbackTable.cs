/*
 * Holds an unmanaged array of function pointers built from managed delegates; the pointer from
 * GetTablePointer can be handed to native code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class NativeCallbackTable
{
    private readonly List<Delegate> _callbacks;
    private readonly nint _table;

    public NativeCallbackTable(int capacity)
    {
        _table = Marshal.AllocHGlobal(IntPtr.Size * capacity);
        _callbacks = new List<Delegate>();
    }

    public nint GetTablePointer()
    {
        return _table;
    }

    public void Register(Delegate callback)
    {
        int index = _callbacks.Count;
        // Keeping each delegate in the list keeps it reachable, because a pointer from
        // GetFunctionPointerForDelegate stays valid only while its delegate is not collected.
        // Slots fill in registration order, one pointer size apart.
        _callbacks.Add(callback);
        Marshal.WriteIntPtr(_table, index * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(callback));
    }
}
