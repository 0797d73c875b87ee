using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

/// <summary>
/// Handy helper to decouple all the marshaled delegate instances from the interface children's dtor.
/// </summary>
internal class CallbackTable
{
    private readonly List<Delegate> delegates;
    private readonly IntPtr table;

    public CallbackTable(int a)
    {
        // The unmanaged slot table is never freed in this class, and slots that were never
        // registered hold whatever the allocation left in them.
        table = Marshal.AllocHGlobal(IntPtr.Size * a);
        delegates = new List<Delegate>();
    }

    public IntPtr GetTablePointer()
    {
        return this.table;
    }

    /// <summary>
    /// Slots fill in call order; more than the size given at construction writes past the end of
    /// the table.
    /// </summary>
    public unsafe void RegisterCallback(Delegate a)
    {
        // Keep the delegate instance in the list ... else GC fires!
        int i = this.delegates.Count;
        delegates.Add(a);
        var pp = (IntPtr*) table.ToPointer() + i;
        *pp = Marshal.GetFunctionPointerForDelegate(a);
    }
}
