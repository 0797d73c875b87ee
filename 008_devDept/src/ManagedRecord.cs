/*
 * Converts one record between a managed form, which holds two .NET strings, and a native form,
 * which holds the same values with each string replaced by a pointer to an ANSI copy in unmanaged
 * memory. CopyToNative allocates a fresh ANSI buffer for every non-null string. CopyFromNative
 * reads those pointers back into new managed strings, turning a zero pointer into null.
 * ReleaseNative frees the buffers through FreeUnmanagedMemory. A typical round trip is
 * CopyToNative, passing the native struct to native code, an optional CopyFromNative, and then one
 * ReleaseNative. Every other field is copied by value in both directions.
 */
using SharpDX.Mathematics.Interop;
#pragma warning disable 1591

using devDept;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

/// <summary>
/// Managed side of the pair. Its fields match NativeRecord one for one, in the same order, so the
/// two copy methods can move them by name. The only fields that differ in type are Text01 and
/// Text02.
/// </summary>
internal struct ManagedRecord {
    
    /// <summary>
    /// Int01 through Int25, Int26 and Long01 are copied unchanged in both directions, with no range
    /// checks or conversion, so any value survives a round trip bit for bit.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int01;
    
    /// <summary>
    /// A null value here becomes a zero pointer in NativeRecord.Text01. Any other value, including
    /// an empty string, causes an unmanaged allocation in CopyToNative.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Text01;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int02;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int03;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int04;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int05;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int06;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int07;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int08;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int09;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int10;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int11;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int12;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int13;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int14;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int15;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int16;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int17;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int18;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int19;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int20;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int21;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int22;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int23;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int24;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int25;
    
    /// <summary>
    /// Stamp is an enum value that both copy methods pass through directly, so it is never
    /// validated against the defined FeatureLevel members.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FeatureLevel Stamp;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Long01;
    
    /// <summary>
    /// Text02 follows the same null-to-zero and allocate-on-copy rules as Text01.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Text02;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Int26;
    
    /// <summary>
    /// Handle1, Handle2 and Handle3 keep the RawBool interop type on both sides and are assigned
    /// directly, never converted to or from a .NET bool.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public RawBool Handle1;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public RawBool Handle2;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public RawBool Handle3;
    
    /// <summary>
    /// Frees the string buffers held by the caller's NativeRecord. It does not read or change this
    /// managed record. The pointers in a are not set to zero afterwards, so a must not be released
    /// a second time or handed back to native code once this returns.
    /// </summary>
    internal void ReleaseNative(ref NativeRecord a) {
        a.FreeUnmanagedMemory();
    }
    
    /// <summary>
    /// Rebuilds this record from a native one. The strings are copied into new managed strings, so
    /// the native buffers stay allocated. Whoever filled a still owns them and must free them
    /// separately, for example with ReleaseNative when they came from CopyToNative.
    /// </summary>
    internal void CopyFromNative(ref NativeRecord a) {
        this.Int01 = a.Int01;
        // A zero pointer becomes null. Any other pointer is read as an ANSI string up to its first
        // zero byte, so the buffer must be terminated.
        this.Text01 = ((a.Text01 == System.IntPtr.Zero) 
                    ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(a.Text01));
        this.Int02 = a.Int02;
        this.Int03 = a.Int03;
        this.Int04 = a.Int04;
        this.Int05 = a.Int05;
        this.Int06 = a.Int06;
        this.Int07 = a.Int07;
        this.Int08 = a.Int08;
        this.Int09 = a.Int09;
        this.Int10 = a.Int10;
        this.Int11 = a.Int11;
        this.Int12 = a.Int12;
        this.Int13 = a.Int13;
        this.Int14 = a.Int14;
        this.Int15 = a.Int15;
        this.Int16 = a.Int16;
        this.Int17 = a.Int17;
        this.Int18 = a.Int18;
        this.Int19 = a.Int19;
        this.Int20 = a.Int20;
        this.Int21 = a.Int21;
        this.Int22 = a.Int22;
        this.Int23 = a.Int23;
        this.Int24 = a.Int24;
        this.Int25 = a.Int25;
        this.Stamp = a.Stamp;
        this.Long01 = a.Long01;
        // Text02 is read the same way as Text01: a zero pointer gives null, otherwise the string
        // runs to the first zero byte.
        this.Text02 = ((a.Text02 == System.IntPtr.Zero) 
                    ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(a.Text02));
        this.Int26 = a.Int26;
        this.Handle1 = a.Handle1;
        this.Handle2 = a.Handle2;
        this.Handle3 = a.Handle3;
    }
    
    /// <summary>
    /// Fills a native record from this one. It overwrites a.Text01 and a.Text02 without freeing
    /// whatever they pointed to, so reusing a NativeRecord that already holds buffers leaks them
    /// unless ReleaseNative is called first. Each call allocates new buffers, even when the strings
    /// have not changed.
    /// </summary>
    internal void CopyToNative(ref NativeRecord a) {
        a.Int01 = this.Int01;
        // Each non-null string gets its own newly allocated ANSI buffer, which FreeUnmanagedMemory
        // later releases through Marshal.FreeHGlobal. A null string stores a zero pointer, which
        // CopyFromNative turns back into null.
        a.Text01 = ((this.Text01 == null) 
                    ? System.IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(this.Text01));
        a.Int02 = this.Int02;
        a.Int03 = this.Int03;
        a.Int04 = this.Int04;
        a.Int05 = this.Int05;
        a.Int06 = this.Int06;
        a.Int07 = this.Int07;
        a.Int08 = this.Int08;
        a.Int09 = this.Int09;
        a.Int10 = this.Int10;
        a.Int11 = this.Int11;
        a.Int12 = this.Int12;
        a.Int13 = this.Int13;
        a.Int14 = this.Int14;
        a.Int15 = this.Int15;
        a.Int16 = this.Int16;
        a.Int17 = this.Int17;
        a.Int18 = this.Int18;
        a.Int19 = this.Int19;
        a.Int20 = this.Int20;
        a.Int21 = this.Int21;
        a.Int22 = this.Int22;
        a.Int23 = this.Int23;
        a.Int24 = this.Int24;
        a.Int25 = this.Int25;
        a.Stamp = this.Stamp;
        a.Long01 = this.Long01;
        // Text02 gets a separate allocation from Text01, so freeing one buffer never affects the
        // other.
        a.Text02 = ((this.Text02 == null) 
                    ? System.IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(this.Text02));
        a.Int26 = this.Int26;
        a.Handle1 = this.Handle1;
        a.Handle2 = this.Handle2;
        a.Handle3 = this.Handle3;
    }
    
    /// <summary>
    /// Native-side layout. It is a struct with no explicit layout attribute, so its fields are laid
    /// out sequentially in declaration order. This order must stay identical to the managed
    /// struct's, and to whatever the native side expects, when fields are added or moved.
    /// </summary>
    internal struct NativeRecord {
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int01;
        
        /// <summary>
        /// Text01 either is zero or points to an unmanaged, zero-terminated ANSI buffer. When it
        /// was set by CopyToNative, the buffer is owned by this struct until FreeUnmanagedMemory
        /// runs.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.IntPtr Text01;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int02;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int03;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int04;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int05;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int06;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int07;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int08;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int09;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int10;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int11;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int12;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int13;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int14;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int15;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int16;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int17;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int18;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int19;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int20;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int21;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int22;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int23;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int24;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int25;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FeatureLevel Stamp;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Long01;
        
        /// <summary>
        /// Text02 has the same ownership rule as Text01: it is zero or points to a buffer that
        /// FreeUnmanagedMemory releases.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.IntPtr Text02;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Int26;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public RawBool Handle1;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public RawBool Handle2;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public RawBool Handle3;
        
        /// <summary>
        /// Both pointers go to FreeHGlobal, so any memory placed in Text01 or Text02 must come from
        /// an allocator that FreeHGlobal can release, including whatever Utilities.StringToHGlobalAnsi
        /// returns.
        /// </summary>
        internal void FreeUnmanagedMemory() {
            // The zero check lets a record whose string was null pass through without a free call.
            // A record that was never filled by CopyToNative also passes through safely, because
            // both pointers default to zero.
            if ((this.Text01 != System.IntPtr.Zero)) {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(this.Text01);
            }
            // Text02 is checked on its own, so a record with only one allocated string frees just
            // that one.
            if ((this.Text02 != System.IntPtr.Zero)) {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(this.Text02);
            }
        }
    }
}
#pragma warning restore 1591
