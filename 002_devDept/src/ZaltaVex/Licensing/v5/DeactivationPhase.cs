/*
 * Two deactivation phases: CheckPermission is 0, the default, and Commit is 1.
 */
namespace ZaltaVex.Licensing.v5 {
    public enum DeactivationPhase
    {

        CheckPermission = 0,

        Commit = 1,
    }
}
