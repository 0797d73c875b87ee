internal interface IResultProvider
{
  /// <summary>
  /// Returns a ParameterRange, the same type IEnumerableSource.GetFiltered accepts.
  /// </summary>
  ParameterRange GetResult();
}
