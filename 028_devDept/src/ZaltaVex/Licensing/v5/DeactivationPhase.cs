namespace ZaltaVex.Licensing.v5;

/// <summary>
/// An enumerator specifying the current phase of a deactivation.
/// </summary>
public enum DeactivationPhase
{
    /// <summary>
    /// The method is currently checking whether an deactivation is permitted or not.
    /// </summary>
    CheckPermission,
    /// <summary>
    /// The method is free to modify data and perform actions that will result in a deactivation.
    /// </summary>
    Commit
}
