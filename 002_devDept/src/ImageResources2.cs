[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ImageResources2 {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;
    internal ImageResources2() {
    }
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galvavel.Kernel.Registration.Properties.Resources", typeof(ImageResources2).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    internal static global::System.Globalization.CultureInfo GetResourceCulture() {
        return resourceCulture;
    }
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    internal static global::System.Drawing.Bitmap GetBitmap01() {
        object obj = GetResourceManager().GetObject("AgeIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap02() {
        object obj = GetResourceManager().GetObject("BackgroundImage", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap03() {
        object obj = GetResourceManager().GetObject("BackgroundImageMajor", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap04() {
        object obj = GetResourceManager().GetObject("BackgroundImageMinor", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap05() {
        object obj = GetResourceManager().GetObject("BackgroundImageMinorHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap06() {
        object obj = GetResourceManager().GetObject("BannerLeftSide", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap07() {
        object obj = GetResourceManager().GetObject("BannerLeftSideMajor", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap08() {
        object obj = GetResourceManager().GetObject("BannerLeftSideMinor", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap09() {
        object obj = GetResourceManager().GetObject("BannerLeftSideMinorHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap10() {
        object obj = GetResourceManager().GetObject("BannerRightSide", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap11() {
        object obj = GetResourceManager().GetObject("BannerRightSideMajor", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap12() {
        object obj = GetResourceManager().GetObject("BannerRightSideMinor", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap13() {
        object obj = GetResourceManager().GetObject("BannerRightSideMinorHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap14() {
        object obj = GetResourceManager().GetObject("BrainstormingIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap15() {
        object obj = GetResourceManager().GetObject("BrainstormingIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap16() {
        object obj = GetResourceManager().GetObject("BullsEyeIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap17() {
        object obj = GetResourceManager().GetObject("BusinessIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap18() {
        object obj = GetResourceManager().GetObject("BusinessIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap19() {
        object obj = GetResourceManager().GetObject("CalendarIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap20() {
        object obj = GetResourceManager().GetObject("CalendarIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap21() {
        object obj = GetResourceManager().GetObject("CancelIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap22() {
        object obj = GetResourceManager().GetObject("CancelIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap23() {
        object obj = GetResourceManager().GetObject("CarnationIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap24() {
        object obj = GetResourceManager().GetObject("CarnationIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap25() {
        object obj = GetResourceManager().GetObject("CheckIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap26() {
        object obj = GetResourceManager().GetObject("CheckIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap27() {
        object obj = GetResourceManager().GetObject("ContactsIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap28() {
        object obj = GetResourceManager().GetObject("ContactsIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap29() {
        object obj = GetResourceManager().GetObject("CreditCardIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap30() {
        object obj = GetResourceManager().GetObject("CreditCardIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap31() {
        object obj = GetResourceManager().GetObject("Bitmap31", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap32() {
        object obj = GetResourceManager().GetObject("Bitmap32", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static string GetString01() {
        return GetResourceManager().GetString("DefaultProductName", resourceCulture);
    }
    internal static string GetString02() {
        return GetResourceManager().GetString("DefaultVendorName", resourceCulture);
    }
    internal static global::System.Drawing.Bitmap GetBitmap33() {
        object obj = GetResourceManager().GetObject("DollarAccountIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap34() {
        object obj = GetResourceManager().GetObject("ExpireIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap35() {
        object obj = GetResourceManager().GetObject("ExpireIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap36() {
        object obj = GetResourceManager().GetObject("ExpiredIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap37() {
        object obj = GetResourceManager().GetObject("ExpiredIconHD", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
    internal static global::System.Drawing.Bitmap GetBitmap38() {
        object obj = GetResourceManager().GetObject("FingerIcon", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
}
