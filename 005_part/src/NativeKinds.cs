// Kinds of native object that this part's wrappers name in HandleBase<T>; the wrappers use them
// only as type arguments, so they carry no members.
public sealed class NativeResourceOne { }
public sealed class NativeResourceTwo { }
public sealed class EntryData { }
public sealed class BufferData { }
public sealed class ShaderData { }
public sealed class NativeContextInfo { }
public sealed class NativeSessionInfo { }
public sealed class NativeSurfaceData { }
public sealed class NativeTextureData { }
