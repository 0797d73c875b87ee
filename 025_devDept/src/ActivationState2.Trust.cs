// Stand-in: the trust check that lets a licence state vouch for its environment (a caller/trust
// check of the licence scheme) is not in the code base; this refuses every key/caller/trial. No
// state is ever trusted, so LicenseSession.IsEnvironmentUnsafe rests on its own checks alone.
internal sealed partial class ActivationState2
{
    public bool IsTrusted()
    {
        return false;
    }
}
