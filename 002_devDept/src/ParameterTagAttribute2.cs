/// <summary>
/// An attribute with no members that applies only to method parameters.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Parameter)]
sealed class ParameterTagAttribute2 : System.Attribute
{
    public ParameterTagAttribute2()
    {

    }
}
