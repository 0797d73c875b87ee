internal sealed partial class ConstantsHolder {
    /// <summary>
    /// Private, so only code inside this partial class can create instances.
    /// </summary>
    private ConstantsHolder() {
    }
}
