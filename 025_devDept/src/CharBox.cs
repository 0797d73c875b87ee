/// <summary>
/// Holds a single character.
/// </summary>
internal sealed class CharBox
{
    /// <summary>
    /// Holds '\0' until SetValue is called.
    /// </summary>
    private char value;

    public CharBox()
    {
    }

    public char GetValue()
    {
        return this.value;
    }

    public void SetValue(char value)
    {
        this.value = value;
    }
}
