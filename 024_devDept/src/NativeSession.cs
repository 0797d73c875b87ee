/*
 * Wraps a native session object and its draw context in a COM-style managed class. Every
 * constructor that creates a session, except the pointer wrapper, funnels into Initialize, and the
 * static Create overloads funnel into the private Create. Initialize calls
 * D3D11Interop.CreateSession with either an item or a handle and stores the returned context in
 * Resource. Query methods fill a zero-initialized struct through ReadFlag and fall back to a
 * default value when the native read fails. Resource is shared by Initialize, GetResource and
 * DisposeCore. NativeResource separately wraps a factory created through DxgiNative.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

[Guid("db6f6ddb-ac77-4e88-8253-819df9bbf140")]
internal partial class NativeSession : ComObjectBase
{
    /// <summary>
    /// Context returned at creation. GetResource fetches it lazily when it is null, and DisposeCore
    /// releases it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal DrawContext Resource;

    public NativeSession(NativeHandle7 handle) : this(handle, CreateFlags.None)
    {
    }

    public NativeSession(ItemHandle item) : this(item, CreateFlags.None)
    {
    }

    /// <summary>
    /// Handle-based overloads pass a null item, and item-based overloads pass
    /// NativeHandle7.Unknown, so only one source drives each creation.
    /// </summary>
    public NativeSession(NativeHandle7 handle, CreateFlags flags)
    {
        Initialize(null, handle, flags, null);
    }

    public NativeSession(ItemHandle item, CreateFlags flags)
    {
        Initialize(item, NativeHandle7.Unknown, flags, null);
    }

    public NativeSession(NativeHandle7 handle, CreateFlags flags, params ItemTag[] tags)
    {
        Initialize(null, handle, flags, tags);
    }

    public NativeSession(ItemHandle item, CreateFlags flags, params ItemTag[] tags)
    {
        Initialize(item, NativeHandle7.Unknown, flags, tags);
    }

    /// <summary>
    /// Wraps an existing native pointer without calling Initialize, so Resource stays null until
    /// GetResource fetches it.
    /// </summary>
    public NativeSession(nint pointer)
        : base(pointer)
    {
    }

    public static void Create(NativeHandle7 handle, CreateFlags flags, ProcessWindowInfo windowInfo, out NativeSession session, out SessionHandle sessionHandle)
    {
        Create(null, handle, flags, null, windowInfo, out session, out sessionHandle);
    }

    public static void Create(ItemHandle item, CreateFlags flags, ProcessWindowInfo windowInfo, out NativeSession session, out SessionHandle sessionHandle)
    {
        Create(item, NativeHandle7.Unknown, flags, null, windowInfo, out session, out sessionHandle);
    }

    public static void Create(NativeHandle7 handle, CreateFlags flags, ItemTag[] tags, ProcessWindowInfo windowInfo, out NativeSession session, out SessionHandle sessionHandle)
    {
        Create(null, handle, flags, tags, windowInfo, out session, out sessionHandle);
    }

    public static void Create(ItemHandle item, CreateFlags flags, ItemTag[] tags, ProcessWindowInfo windowInfo, out NativeSession session, out SessionHandle sessionHandle)
    {
        Create(item, NativeHandle7.Unknown, flags, tags, windowInfo, out session, out sessionHandle);
    }

    /// <summary>
    /// The constructor is chosen by whether item is null, so a non-null item takes precedence over
    /// handle. The scope passed to SessionHandle is disposed as soon as the handle has been built.
    /// </summary>
    private static void Create(ItemHandle item, NativeHandle7 handle, CreateFlags flags, ItemTag[] tags, ProcessWindowInfo windowInfo, out NativeSession session, out SessionHandle sessionHandle)
    {
        session = item == null ? new NativeSession(handle, flags, tags) : new NativeSession(item, flags, tags);
        using (DisposableScope scope = new DisposableScope())
        {
            sessionHandle = new SessionHandle((NativeItemList)scope, (ComObjectBase)session, windowInfo);
        }
    }

    /// <summary>
    /// The zero-initialized query struct is passed by address along with its size. On failure the
    /// method returns default instead of throwing, so a failed read yields an all-default value.
    /// </summary>
    public unsafe NativeValue QueryParameter(ColorValue3 color)
    {
        NativeQueryParam query = default(NativeQueryParam);
        query.Input = color;
        if (ReadFlag(NativeCommand.FormatSupport2, new IntPtr(&query), NativeMemory.SizeOf<NativeQueryParam>()).IsFailure())
        {
            return default;
        }

        return query.Output;
    }

    public unsafe InlineBuffer QueryInfo()
    {
        InlineBuffer buffer = default(InlineBuffer);
        if (ReadFlag(NativeCommand.Options, new IntPtr(&buffer), NativeMemory.SizeOf<InlineBuffer>()).IsFailure())
        {
            return default;
        }

        return buffer;
    }

    public unsafe NativeStatus QueryStatus()
    {
        NativeStatus status = default(NativeStatus);
        if (ReadFlag(NativeCommand.MinPrecision, new IntPtr(&status), NativeMemory.SizeOf<NativeStatus>()).IsFailure())
        {
            return default;
        }

        return status;
    }

    public unsafe bool QueryEnabled()
    {
        EnabledResult enabled = default(EnabledResult);
        ComInterface2 result = ReadFlag(NativeCommand.D3D9Options, new IntPtr(&enabled), NativeMemory.SizeOf<EnabledResult>());
        // The level reported by GetResult decides how the read result is interpreted.
        if (GetResult() <= ItemTag.Level_9_3)
        {
            return result.IsFailure();
        }

        // At this point a failed read reports false, and a successful one converts the native
        // value to bool.
        if (result.IsFailure())
        {
            return false;
        }

        return (bool)enabled.Value;
    }

    public unsafe bool QueryFlag()
    {
        FlagResult flag = default(FlagResult);
        if (ReadFlag(NativeCommand.ArchitectureInfo, new IntPtr(&flag), NativeMemory.SizeOf<FlagResult>()).IsFailure())
        {
            return false;
        }

        return (bool)flag.Value;
    }

    public unsafe ChannelSet QueryLayout()
    {
        ChannelSet channels = default(ChannelSet);
        if (ReadFlag(NativeCommand.Options1, new IntPtr(&channels), NativeMemory.SizeOf<ChannelSet>()).IsFailure())
        {
            return default;
        }

        return channels;
    }

    public unsafe ManipulationRecord QueryRegion()
    {
        ManipulationRecord record = default(ManipulationRecord);
        if (ReadFlag(NativeCommand.Options2, new IntPtr(&record), NativeMemory.SizeOf<ManipulationRecord>()).IsFailure())
        {
            return default;
        }

        return record;
    }

    public unsafe NativeOptions QueryOptions()
    {
        NativeOptions options = default(NativeOptions);
        if (ReadFlag(NativeCommand.Options3, new IntPtr(&options), NativeMemory.SizeOf<NativeOptions>()).IsFailure())
        {
            return default;
        }

        return options;
    }

    public unsafe NativeCapabilities QueryCapabilities()
    {
        NativeCapabilities capabilities = default(NativeCapabilities);
        if (ReadFlag(NativeCommand.Options4, new IntPtr(&capabilities), NativeMemory.SizeOf<NativeCapabilities>()).IsFailure())
        {
            return default;
        }

        return capabilities;
    }

    public unsafe bool ReadFlag(NativeCommand command)
    {
        // Only Doubles, FormatSupport2 and HardwareOptions are accepted, and any other command
        // throws CodedException.
        switch (command)
        {
            case NativeCommand.Doubles:
                SettingReadResult setting;
                if (ReadFlag(NativeCommand.Doubles, new IntPtr(&setting), NativeMemory.SizeOf<SettingReadResult>()).IsFailure())
                {
                    return false;
                }

                return (bool)setting.Value;

            // Both FormatSupport2 and HardwareOptions issue the HardwareOptions read.
            case NativeCommand.FormatSupport2:
            case NativeCommand.HardwareOptions:
                FlagReadResult flag;
                if (ReadFlag(NativeCommand.HardwareOptions, new IntPtr(&flag), NativeMemory.SizeOf<FlagReadResult>()).IsFailure())
                {
                    return false;
                }

                return (bool)flag.Value;

            default:
                throw new CodedException(StringTable.Get(873901726), new object[0]);
        }
    }

    /// <summary>
    /// Unlike the other queries, this one returns the raw native result so callers can inspect it.
    /// Both out values are false when the read fails.
    /// </summary>
    public unsafe ComInterface2 QueryPair(out bool first, out bool second)
    {
        PairResult pair = default(PairResult);
        ComInterface2 result = ReadFlag(NativeCommand.Threading, new IntPtr(&pair), NativeMemory.SizeOf<PairResult>());
        if (result.IsFailure())
        {
            first = false;
            second = false;
        }
        else
        {
            first = (bool)pair.First;
            second = (bool)pair.Second;
        }

        return result;
    }

    public static ItemTag CreateDefault()
    {
        // A session wrapping a zero pointer receives the created object. Both it and the context
        // are disposed right away, so only the tag survives the call.
        NativeSession session = new NativeSession(IntPtr.Zero);
        D3D11Interop.CreateSession(null, NativeHandle7.Hardware, IntPtr.Zero, CreateFlags.None, null, 0, 7, session, out ItemTag tag, out DrawContext context).ThrowOnFailure();
        context.Dispose();
        session.Dispose();
        return tag;
    }

    public static ItemTag CreateDefault(ItemHandle item)
    {
        NativeSession session = new NativeSession(IntPtr.Zero);
        D3D11Interop.CreateSession(item, NativeHandle7.Unknown, IntPtr.Zero, CreateFlags.None, null, 0, 7, session, out ItemTag tag, out DrawContext context).ThrowOnFailure();
        context.Dispose();
        session.Dispose();
        return tag;
    }

    public unsafe string GetText()
    {
        // The buffer holds 1024 bytes, but length is capped at 1023 so there is always room for
        // the terminator written at buffer[length]. For example, if the call leaves length at 10,
        // buffer[10] becomes the terminator.
        byte* buffer = stackalloc byte[1024];
        int length = 1023;
        if (GetPrivateData(NativeKeys.DebugName, ref length, new IntPtr(buffer)).IsFailure())
        {
            return string.Empty;
        }

        // The string is cut at the length left in length after the call, not at the first zero the
        // native side may have written.
        buffer[length] = 0;
        return Marshal.PtrToStringAnsi(new IntPtr(buffer));
    }

    public void SetText(string text)
    {
        // A null or empty text clears the name by storing zero bytes with a null pointer.
        if (string.IsNullOrEmpty(text))
        {
            SetPrivateData(NativeKeys.DebugName, 0, IntPtr.Zero);
            return;
        }

        nint pointer = NativeMemory.ToAnsiPointer(text);
        // The byte count comes from Encoding.Default and excludes any terminator, which GetText
        // adds itself when reading.
        SetPrivateData(NativeKeys.DebugName, System.Text.Encoding.Default.GetByteCount(text), pointer);
    }

    protected override void DisposeCore(bool disposing)
    {
        // The context is released only on an explicit dispose. Setting it to null keeps a second
        // dispose from touching it again.
        if (disposing && Resource != null)
        {
            ((IDisposable)Resource).Dispose();
            Resource = null;
        }

        base.DisposeCore(disposing);
    }

    private void Initialize(ItemHandle item, NativeHandle7 handle, CreateFlags flags, ItemTag[] tags)
    {
        // The tag count is 0 when tags is null. Resource is written directly through the out
        // parameter, and ThrowOnFailure turns a failed creation into an exception before Resource
        // is used.
        D3D11Interop.CreateSession(item, handle, IntPtr.Zero, flags, tags, tags == null ? 0 : tags.Length, 7, this, out ItemTag tag, out Resource).ThrowOnFailure();
        if (Resource != null)
        {
            ((IHandleProvider)this).GetRefCount();
            // Links the context back to this session, but only when one was returned.
            Resource.Owner = this;
        }
    }

    public static NativeSession CreateWithDependencies(ComObjectBase source, CreateFlags flags, ItemTag[] tags, ItemHandle item, ComObjectBase[] dependencies)
    {
        // The source must be non-null, or ArgumentNullException is thrown before any native call.
        if (source == null)
        {
            throw new ArgumentNullException(StringTable.Get(873901786));
        }

        // The dependencies array must be non-null because its Length is read. It is passed as
        // IHandleProvider[] through array covariance. The returned context is disposed and the tag
        // discarded, leaving only the session.
        int tagCount = tags == null ? 0 : tags.Length;
        IHandleProvider[] providers = dependencies;
        D3D11Interop.CreateSessionWithDependencies(source, flags, tags, tagCount, providers, dependencies.Length, 0, out NativeSession session, out DrawContext context, out ItemTag tag);
        context.Dispose();
        return session;
    }

    public static explicit operator NativeSession(nint pointer)
    {
        // A zero pointer maps to null instead of an empty wrapper.
        if (!(pointer == IntPtr.Zero))
        {
            return new NativeSession(pointer);
        }

        return null;
    }

    public ItemTag GetResult()
    {
        return GetResultNative();
    }

    public CreateFlags GetMode()
    {
        return GetModeNative();
    }

    public ComInterface2 GetInfo()
    {
        return GetInfoNative();
    }

    public DrawContext GetResource()
    {
        // The context is fetched from native code only on first use, then cached in Resource.
        if (Resource == null)
        {
            GetResourceNative(out Resource);
        }

        return Resource;
    }

    public int GetCount()
    {
        return GetCountNative();
    }

    public void SetCount(int count)
    {
        SetCountNative(count);
    }
}

[Guid("50c83a1c-e072-4c48-87b0-3630fa36a6d0")]
internal partial class NativeResource : DisposableScope
{
    /// <summary>
    /// Starts from a zero handle, then creates the factory, passing flag 1 when debug is requested
    /// and 0 otherwise. It asks for the interface GUID of the runtime type and stores the resulting
    /// pointer with SetHandle.
    /// </summary>
    public NativeResource(bool enableDebug = false)
        : this(IntPtr.Zero)
    {
        nint pointer;
        DxgiNative.CreateFactoryWithFlags(enableDebug ? 1 : 0, NativeMemory.GetGuid(GetType()), out pointer);
        SetHandle(pointer);
    }

    public NativeResource(nint pointer)
        : base(pointer)
    {
    }

    public static explicit operator NativeResource(nint pointer)
    {
        // A zero pointer becomes null, and any other pointer is wrapped without creating a new
        // factory.
        return pointer == IntPtr.Zero ? null : new NativeResource(pointer);
    }

    public NativeBool GetHandle()
    {
        return GetHandleNative();
    }
}
