/// <summary>
/// Mutable holder for two string labels and a decimal amount, each read and written through paired
/// get and set methods with no checks, so labels stay null and the amount zero until set.
/// </summary>
internal sealed class ItemRecord2
{
    private string firstLabel;
    private string secondLabel;
    private decimal amount;

    public ItemRecord2()
    {
    }

    public string GetFirstLabel()
    {
        return firstLabel;
    }

    public void SetFirstLabel(string value)
    {
        firstLabel = value;
    }

    public string GetSecondLabel()
    {
        return secondLabel;
    }

    public void SetSecondLabel(string value)
    {
        secondLabel = value;
    }

    public decimal GetAmount()
    {
        return amount;
    }

    public void SetAmount(decimal value)
    {
        amount = value;
    }
}
