/// <summary>
/// Holds an edge's start, middle and end points and an index; the two-point constructor leaves
/// Middle unset.
/// </summary>
internal sealed class EdgeRecord
{
  public byp Start;
  public byp Middle;
  public byp End;
  public int Index;

  public EdgeRecord()
  {
  }

  public EdgeRecord(byp start, byp end, int index)
  {
    this.Start = start;
    this.End = end;
    this.Index = index;
  }
}
