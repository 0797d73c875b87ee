/// <summary>
/// Holds a settable width, index and scale, plus per-index lookups of entries, offsets, depths,
/// sources and nested FaceInput sub-sources.
/// </summary>
internal interface FaceInput
{
  int GetWidth();
  void SetWidth(int value);
  int GetIndex();
  void SetIndex(int value);
  double GetScale();
  void SetScale(double value);
  Element3 GetEntry(int index);
  int GetOffset(int index);
  FaceInput GetSubSource(int index);
  int GetDepth(int index);
  IIndexedSource GetSource(int index);
}
