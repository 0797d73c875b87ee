/*
 * Wraps a native module handle and exposes typed getters and setters, each of which forwards to a
 * single lowercase helper; a zero handle converts to null.
 */
using System;
using System.Runtime.InteropServices;

[global::System.Runtime.InteropServices.GuidAttribute("ae02eedb-c735-4690-8d52-5a8dc20213aa")]
internal partial class NativeHandleBase2 : NativeModuleHandle {
    public NativeHandleBase2(nint a) : base(a)
    {
    }
    public void Invoke(ComObjectBase a, Item b, out Item c)
    {
        llg(ref b, out c, a);
    }
    /// <summary>
    /// Uses two calls: the first lkz call, with a null array, leaves c holding the count used to
    /// size the array. A second call fills the array only when c is positive, so zero items return
    /// an empty array.
    /// </summary>
    public Item[] GetItems(ColorValue3 a, ItemKind b)
    {
        int c = 0;
        lkz(a, (int) b, ref c, null);
        Item[] d = new Item[c];
        if (c > 0) {
            lkz(a, (int) b, ref c, d);
        }
        return d;
    }
    public static explicit operator NativeHandleBase2(nint a)
    {
        if (a != global::System.IntPtr.Zero) {
            return new NativeHandleBase2(a);
        }
        return null;
    }
    public CharacterLayout GetFrame()
    {
        llf(out CharacterLayout a);
        return a;
    }
    public SpectrumState GetSurface()
    {
        llk(out SpectrumState a);
        return a;
    }
    public BlockSet GetBuffer()
    {
        llm(out BlockSet a);
        return a;
    }
    public void SetBuffer(BlockSet a)
    {
        lll(ref a);
    }
    public FileStampRecord GetLayout()
    {
        FileStampRecord a;
        llp(out a);
        return a;
    }
}
