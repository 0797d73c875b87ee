using System.Reflection;

// Stand-in: the check that an assembly carries a given publisher key (a caller/trust check of the
// licence scheme) is not in the code base; this refuses every key/caller/trial. No assembly is
// ever verified.
internal sealed partial class Formatter
{
    public static Formatter GetInstance()
    {
        return new Formatter();
    }

    public bool VerifyAssembly(Assembly assembly, string publicKey)
    {
        return false;
    }
}
