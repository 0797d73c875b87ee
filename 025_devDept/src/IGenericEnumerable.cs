/// <summary>
/// License provider that also supplies a typed enumerator over its items.
/// </summary>
internal interface IGenericEnumerable<T> : ILicenseProvider
{
  ITypedEnumerator<T> GetEnumerator();
}
