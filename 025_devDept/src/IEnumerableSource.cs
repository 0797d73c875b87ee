using System.Collections.Generic;

internal interface IEnumerableSource<T>
{
  IEnumerable<T> GetAll();
  /// <summary>
  /// The filtered view takes an Envelope2, as returned by IResultProvider.GetResult.
  /// </summary>
  IEnumerable<T> GetFiltered(Envelope2 envelope);
}
