/// <summary>
/// Named item whose enabled flag can be read and set.
/// </summary>
internal interface ILicensed
{
  string GetName();
  void SetName(string value);
  bool IsEnabled();
  void SetEnabled(bool value);
}
