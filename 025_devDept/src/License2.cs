/// <summary>
/// Untyped iteration contract made of MoveNext, an object-valued Current and Reset, and
/// ITypedEnumerator builds on it.
/// </summary>
internal interface License2
{
  bool MoveNext();
  object Current();
  void Reset();
}
