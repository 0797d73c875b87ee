/// <summary>
/// Holds three mutable name strings, each with a getter and a setter. The constructor stores its
/// arguments through the setters, and no value is checked, so null or empty names are kept as
/// given.
/// </summary>
internal sealed class LabelSet
{
    private string firstName;
    private string secondName;
    private string thirdName;

    public LabelSet(string first, string second, string third)
    {
        SetFirstName(first);
        SetSecondName(second);
        SetThirdName(third);
    }

    public string GetFirstName()
    {
        return firstName;
    }

    public void SetFirstName(string value)
    {
        firstName = value;
    }

    public string GetSecondName()
    {
        return secondName;
    }

    public void SetSecondName(string value)
    {
        secondName = value;
    }

    public string GetThirdName()
    {
        return thirdName;
    }

    public void SetThirdName(string value)
    {
        thirdName = value;
    }
}
