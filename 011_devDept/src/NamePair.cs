/*
 * Holds two independent strings, and both are null until assigned.
 */
#nullable disable
internal sealed class NamePair
{
  public string FirstName;
  public string SecondName;
}
