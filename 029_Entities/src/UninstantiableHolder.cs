internal sealed partial class UninstantiableHolder
{
    /// <summary>
    /// Private, so code outside this class cannot construct instances.
    /// </summary>
    private UninstantiableHolder() {}
}
