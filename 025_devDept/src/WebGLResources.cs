using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class WebGLResources
{
    private static System.Resources.ResourceManager resourceManager;

    private static CultureInfo culture;

    internal WebGLResources()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        bool flag = object.ReferenceEquals(WebGLResources.resourceManager, null);
        if (flag)
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(StringLookup.GetString(1159898938), typeof(WebGLResources).Assembly);
            WebGLResources.resourceManager = manager;
        }
        return WebGLResources.resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return WebGLResources.culture;
    }

    internal static void SetCulture(CultureInfo a)
    {
        WebGLResources.culture = a;
    }

    internal static string GetFirstString()
    {
        return WebGLResources.GetResourceManager().GetString(StringLookup.GetString(1159898957), WebGLResources.culture);
    }

    internal static string GetSecondString()
    {
        return WebGLResources.GetResourceManager().GetString(StringLookup.GetString(1159898970), WebGLResources.culture);
    }
}
