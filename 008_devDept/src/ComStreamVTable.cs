/*
 * Provides the native callback table for a COM stream interface. One static DelegateTable
 * registers nine stdcall delegates, each bound to the table's own method of the same name, and
 * GetCallbackTable hands that single shared table to the VTableBase machinery. GetPointer goes the
 * other way: it turns a managed IComStream into the interface pointer that native code calls
 * through.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal sealed partial class ComStreamVTable : VTableBase
{
    /// <summary>
    /// Static, so every ComStreamVTable instance returns the same table. The static readonly field
    /// also keeps the delegates referenced for the life of the process, which delegates handed to
    /// native code as function pointers need so they are not collected.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly DelegateTable Delegates = new DelegateTable();

    protected override CallbackTable GetCallbackTable()
    {
        return Delegates;
    }

    public static System.IntPtr GetPointer(IComStream stream)
    {
        return ComObjectBase.GetInterfacePointer(stream);
    }

    private sealed partial class DelegateTable : DelegateTableBase
    {
        /// <summary>
        /// The 9 passed to the base matches the nine RegisterCallback calls below, so keep the two
        /// in step when a callback is added or removed.
        /// </summary>
        public DelegateTable() : base(9)
        {
            this.RegisterCallback(new SeekDelegate(this.Seek));
            this.RegisterCallback(new SetSizeDelegate(this.SetSize));
            this.RegisterCallback(new ReadDelegate(this.Read));
            this.RegisterCallback(new RevertDelegate(this.Revert));
            this.RegisterCallback(new CommitDelegate(this.Commit));
            this.RegisterCallback(new LockRegionDelegate(this.LockRegion));
            this.RegisterCallback(new UnlockRegionDelegate(this.UnlockRegion));
            this.RegisterCallback(new StatDelegate(this.Stat));
            this.RegisterCallback(new CloneDelegate(this.Clone));
        }

        /// <summary>
        /// Every delegate here is stdcall, the COM method convention, and takes as its first
        /// argument the native interface pointer the call arrived through.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner RevertDelegate
        (
            IntPtr self,
            StreamFlags flags
        );

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner CommitDelegate
        (
            IntPtr self
        );

        /// <summary>
        /// Read returns a plain int and reports its results through two out longs, while most other
        /// callbacks return ResourceOwner.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate int ReadDelegate
        (
            IntPtr self,
            IntPtr target,
            long count,
            out long bytesRead,
            out long bytesWritten
        );

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner LockRegionDelegate
        (
            IntPtr self,
            long offset,
            long length,
            LockKind lockKind
        );

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner UnlockRegionDelegate
        (
            IntPtr self,
            long offset,
            long length,
            LockKind lockKind
        );

        /// <summary>
        /// The new position is received as a raw IntPtr rather than an out parameter, so the callee
        /// writes the result through that pointer itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate int SeekDelegate
        (
            IntPtr self,
            long offset,
            System.IO.SeekOrigin origin,
            IntPtr newPosition
        );

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner StatDelegate
        (
            IntPtr self,
            ref NativeEntry.NativeEntryData data,
            StatOptions options
        );

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner CloneDelegate
        (
            IntPtr self,
            out IntPtr clone
        );

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] internal delegate ResourceOwner SetSizeDelegate
        (
            IntPtr self,
            long size
        );
    }
}
