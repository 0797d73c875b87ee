// Kinds of native object that this part's wrappers name in HandleBase<T>; the wrappers use them
// only as type arguments, so they carry no members.
internal sealed class BbElement { }
internal sealed class EvElement { }
internal sealed class GqElement { }
internal sealed class JdElement { }
internal sealed class QeElement { }
internal sealed class RowSource { }
internal sealed class ReportSection { }
internal sealed class TextRun { }
internal sealed class ImageBuffer { }
