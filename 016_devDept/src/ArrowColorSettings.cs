/// <summary>
/// Holds two arrow colour strings, one for X and one for Y, on top of the settings inherited from
/// OriginSymbolSettings. Both are plain read/write properties.
/// </summary>
internal sealed class ArrowColorSettings : OriginSymbolSettings
{
    private string arrowColorX;

    private string arrowColorY;

    public string ArrowColorX
	{
        get
		{
            return this.arrowColorX;
        }
        set
		{
            this.arrowColorX = value;
        }
    }

    public string ArrowColorY
	{
        get
		{
            return this.arrowColorY;
        }
        set
		{
            this.arrowColorY = value;
        }
    }
}
