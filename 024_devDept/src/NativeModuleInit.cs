/// <summary>
/// Static InitModule, tagged for module initialization, registers ComInterface2 with ErrorInfo.
/// </summary>
internal sealed class NativeModuleInit
{
    [InitTag("SharpDX.ModuleInit")]
    internal static void InitModule()
    {
        ErrorInfo.RegisterType(typeof(ComInterface2));
    }
}
