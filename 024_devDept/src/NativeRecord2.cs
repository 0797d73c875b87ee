/*
 * Holds a managed copy of a native record. NativeRecordData mirrors the raw form, with the label
 * kept as a pointer plus a length. LoadFrom copies that data field by field and turns the pointer
 * into a string; ToString formats the owner, kind, attributes and label.
 */
using System;
using System.Diagnostics;

internal partial struct NativeRecord2 {
  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  public SourceItem Attributes;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  public LogSeverity Kind;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  public ChangeItem Owner;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  public string Label;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  internal BoxedValue Size;

  internal void LoadFrom( ref NativeRecordData data ) {
    this.Attributes = data.Attributes;
    this.Kind = data.Kind;
    this.Owner = data.Owner;
    // A zero pointer leaves Label null; otherwise exactly size bytes are read as ANSI text, so a
    // size of 5 yields five characters.
    this.Label = data.labelPointer == IntPtr.Zero ? default : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr: data.labelPointer, len: ( int ) data.size);
    this.Size = data.size;
  }

  public override string ToString() {
    return string.Format(StringTable.lha(873901951), this.Owner, this.Kind, this.Attributes, this.Label);
  }
}

internal partial struct NativeRecord2 {
  internal struct NativeRecordData {
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public SourceItem Attributes;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public LogSeverity Kind;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public ChangeItem Owner;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public IntPtr labelPointer;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    public BoxedValue size;
  }
}
