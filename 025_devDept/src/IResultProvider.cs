internal interface IResultProvider
{
  /// <summary>
  /// Returns an Envelope2, the same type IEnumerableSource.GetFiltered accepts.
  /// </summary>
  Envelope2 GetResult();
}
