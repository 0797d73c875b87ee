/// <summary>
/// Has no fields or behaviour, so instances differ only by reference identity.
/// </summary>
internal sealed class EmptyState {
    public EmptyState() {
    }
}
