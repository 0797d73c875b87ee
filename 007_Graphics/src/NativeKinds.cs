// Kinds of native object that this part's wrappers name in HandleBase<T>; the wrappers use them
// only as type arguments, so they carry no members.
public interface IComInterface { }
public interface IAnnotationSet { }
public interface IShapeSet { }
public interface ISymbolSet { }
public interface ITextBlockSet { }
public sealed class BufferTypeInfo { }
public sealed class ContextTypeInfo { }
public sealed class DescriptorTypeInfo { }
public sealed class ReferenceTypeInfo { }
public sealed class ResourceTypeInfo { }
