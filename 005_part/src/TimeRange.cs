internal struct TimeRange
{
public long Start;
public long End;
}
