/// <summary>
/// Plain holder pairing a First value and a Second value of two types.
/// </summary>
internal sealed class ResultPair
{
  public uk First;

  public oo Second;
}
