/// <summary>
/// Stores six doubles, each reachable only through its own Get and Set pair. The six-argument
/// constructor sets them through the setters in argument order, while the empty constructor leaves
/// all six at zero. The setters store values as given with no checks, so each getter returns the
/// last value set, including NaN or infinities.
/// </summary>
internal sealed class SixValueHolder
{
    private double value1;

    private double value2;

    private double value3;

    private double value4;

    private double value5;

    private double value6;

    public SixValueHolder()
    {
    }

    public SixValueHolder(
        double first,
        double second,
        double third,
        double fourth,
        double fifth,
        double sixth)
    {
        SetValue1(first);
        SetValue2(second);
        SetValue3(third);
        SetValue4(fourth);
        SetValue5(fifth);
        SetValue6(sixth);
    }

    public double GetValue1()
    {
        return value1;
    }

    public void SetValue1(double value)
    {
        value1 = value;
    }

    public double GetValue2()
    {
        return value2;
    }

    public void SetValue2(double value)
    {
        value2 = value;
    }

    public double GetValue3()
    {
        return value3;
    }

    public void SetValue3(double value)
    {
        value3 = value;
    }

    public double GetValue4()
    {
        return value4;
    }

    public void SetValue4(double value)
    {
        value4 = value;
    }

    public double GetValue5()
    {
        return value5;
    }

    public void SetValue5(double value)
    {
        value5 = value;
    }

    public double GetValue6()
    {
        return value6;
    }

    public void SetValue6(double value)
    {
        value6 = value;
    }
}
