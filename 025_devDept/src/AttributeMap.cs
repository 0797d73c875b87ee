/// <summary>
/// Named, enableable item that also returns its license entries as an observable string dictionary.
/// </summary>
internal interface AttributeMap : ILicensed
{
  ObservableStringDictionary GetLicense();
}
