/// <summary>
/// At module initialization, marked by InitTag, registers the Descriptors type with ErrorInfo.
/// </summary>
internal sealed class ModuleInitializer
{
    public ModuleInitializer()
    {
    }

    [InitTag("SharpDX.ModuleInit")]
    internal static void
        RegisterModule()
    {
        ErrorInfo.RegisterType(typeof(Descriptors));
    }
}
