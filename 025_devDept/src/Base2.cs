/// <summary>
/// Reports three integers: a count, a maximum and a current index.
/// </summary>
internal interface Base2
{
  int GetCount();
  int GetMaximum();
  int GetIndex();
}
