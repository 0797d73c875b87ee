using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class StringResources
{
    private static System.Resources.ResourceManager resourceManager;

    private static CultureInfo culture;

    internal StringResources()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        bool flag = object.ReferenceEquals(StringResources.resourceManager, null);
        if (flag)
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(StringLookup.GetString(1159898938), typeof(StringResources).Assembly);
            StringResources.resourceManager = manager;
        }
        return StringResources.resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return StringResources.culture;
    }

    internal static void SetCulture(CultureInfo a)
    {
        StringResources.culture = a;
    }

    internal static string GetFirstString()
    {
        return StringResources.GetResourceManager().GetString(StringLookup.GetString(1159898957), StringResources.culture);
    }

    internal static string GetSecondString()
    {
        return StringResources.GetResourceManager().GetString(StringLookup.GetString(1159898970), StringResources.culture);
    }
}
