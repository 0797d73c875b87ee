using System.Collections.Generic;

internal interface IEnumerableSource<T>
{
  IEnumerable<T> GetAll();
  /// <summary>
  /// The filtered view takes a ParameterRange, as returned by IResultProvider.GetResult.
  /// </summary>
  IEnumerable<T> GetFiltered(ParameterRange envelope);
}
