/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ControlResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ControlResources() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if ((resourceMan == null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(ResourceStrings.GetString(-588578), typeof(ControlResources).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    /// <summary>
    ///   Returns the culture used for all resource lookups of this class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetResourceCulture() {
        return resourceCulture;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }
    
    internal static byte[] GetBytes01() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588573), resourceCulture)));
    }
    
    internal static byte[] GetBytes02() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589034), resourceCulture)));
    }
    
    internal static byte[] GetBytes03() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589049), resourceCulture)));
    }
    
    internal static byte[] GetBytes04() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589004), resourceCulture)));
    }
    
    internal static byte[] GetBytes05() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588969), resourceCulture)));
    }
    
    internal static byte[] GetBytes06() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588942), resourceCulture)));
    }
    
    internal static byte[] GetBytes07() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588897), resourceCulture)));
    }
    
    internal static byte[] GetBytes08() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588920), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap01() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-564575), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap02() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-588870), resourceCulture)));
    }
    
    internal static byte[] GetBytes09() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588885), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap03() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-588833), resourceCulture)));
    }
    
    internal static byte[] GetBytes10() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-588849), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap04() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-588815), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap05() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-588832), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap06() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589295), resourceCulture)));
    }
    
    internal static byte[] GetBytes11() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589299), resourceCulture)));
    }
    
    internal static byte[] GetBytes12() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589260), resourceCulture)));
    }
    
    internal static byte[] GetBytes13() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589221), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap07() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589247), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap08() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589193), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap09() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589213), resourceCulture)));
    }
    
    internal static byte[] GetBytes14() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589159), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap10() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589170), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap11() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589135), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap12() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589094), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap13() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589109), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap14() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589062), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap15() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589078), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap16() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589544), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap17() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589556), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap18() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-557400), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap19() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589514), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap20() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589535), resourceCulture)));
    }
    
    internal static byte[] GetBytes15() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589473), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap21() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589503), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap22() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589442), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap23() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589457), resourceCulture)));
    }
    
    internal static byte[] GetBytes16() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589410), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap24() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589440), resourceCulture)));
    }
    
    internal static byte[] GetBytes17() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589391), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap25() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589401), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap26() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-559599), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap27() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589358), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap28() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-557301), resourceCulture)));
    }
    
    internal static byte[] GetBytes18() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589363), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap29() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-588453), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap30() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589316), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap31() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589336), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap32() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-559131), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap33() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589799), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap34() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589813), resourceCulture)));
    }
    
    internal static byte[] GetBytes19() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589824), resourceCulture)));
    }
    
    internal static byte[] GetBytes20() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-589775), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap35() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589790), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap36() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589741), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap37() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589747), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap38() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589710), resourceCulture)));
    }
    
    internal static System.Drawing.Icon GetIcon01() {
        return ((System.Drawing.Icon)(GetResourceManager().GetObject(ResourceStrings.GetString(-589728), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap39() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589674), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap40() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589692), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap41() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589656), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap42() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-559602), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap43() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589604), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap44() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589629), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap45() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589576), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap46() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-558099), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap47() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589589), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap48() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-589596), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap49() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585964), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap50() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585926), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap51() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585930), resourceCulture)));
    }
    
    internal static byte[] GetBytes21() {
        return ((byte[])(GetResourceManager().GetObject(ResourceStrings.GetString(-585952), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap52() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-559127), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap53() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585909), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap54() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585915), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap55() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585870), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap56() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585873), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap57() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585830), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap58() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585840), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap59() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585843), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap60() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-563117), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap61() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585800), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap62() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585816), resourceCulture)));
    }
    
    internal static System.Drawing.Bitmap GetBitmap63() {
        return ((System.Drawing.Bitmap)(GetResourceManager().GetObject(ResourceStrings.GetString(-585761), resourceCulture)));
    }
}
