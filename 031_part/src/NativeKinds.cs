// Kinds of native object that this part's wrappers name in HandleBase<T>; the wrappers use them
// only as type arguments, so they carry no members.
internal sealed class Attachment { }
internal sealed class Journal { }
internal sealed class Timeline { }
internal sealed class NativeArchive { }
internal sealed class NativeDocumentKind { }
