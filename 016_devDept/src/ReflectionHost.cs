using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class ReflectionHost {

    /// <summary>
    /// Context shared by the registries created here
    /// </summary>
    private static SourceContext sourceContext;

    [ThreadStatic]
    private static Stream resourceStream;

    public static string GetStreamKey()
    {
        return ResourceStrings.GetString(-573252);
    }

    public static Stream GetResourceStream()
    {
        if (resourceStream == null)
        {
            resourceStream = fz.bih(typeof(ReflectionHost).Assembly.GetManifestResourceStream("a7957c597e9445460f10843c2fdb9015"), new byte[] { }, GetStreamKey());
        }
        return resourceStream;
    }

    internal static void InvokeLoader(SlotRegistry a) {
        object[] args = new object[1];
        args[0] = a;
        GetLoader().jie(GetResourceStream(), "", args);
    }

    /// <summary>
    /// Synchronized getter for a registry on the shared context.
    /// </summary>
    /// <returns>A registry on the context shared throughout the process</returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static SlotRegistry GetLoader()
    {
        bool flag = false;
        if (sourceContext == null)
        {
            sourceContext = new SourceContext();
            flag = true;
        }

        SlotRegistry ptr = new SlotRegistry(sourceContext);
        if (flag) {
            InvokeLoader(ptr);
        }
        return ptr;
    }
}
