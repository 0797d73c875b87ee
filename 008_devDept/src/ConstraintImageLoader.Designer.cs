using System.Drawing;

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
internal sealed partial class ConstraintImageLoader {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ConstraintImageLoader() {
    }
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(ResourceStrings.GetString(984766363), typeof(ConstraintImageLoader).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }
    
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }

    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }

    internal static Bitmap BitmapResource01() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984663605), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource02() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984766348), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource03() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984766397), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource04() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984766381), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource05() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983644), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource06() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983629), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static byte[] BinaryResource1() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983617), resourceCulture);
        return ((byte[])(obj));
    }

    internal static Bitmap BitmapResource07() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983664), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource08() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984692213), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource09() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983650), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource10() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983572), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource11() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983555), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource12() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983592), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource13() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983769), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource14() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983752), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource15() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983800), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource16() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983786), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource17() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983702), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource18() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984768191), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource19() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983740), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource20() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983731), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource21() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983717), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource22() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983902), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource23() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983887), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static byte[] BinaryResource2() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983934), resourceCulture);
        return ((byte[])(obj));
    }

    internal static Bitmap BitmapResource24() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983908), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource25() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983829), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource26() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984670739), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource27() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983816), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource28() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984668048), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource29() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984766194), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource30() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983871), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource31() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983859), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource32() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984666572), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource33() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983840), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource34() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984022), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource35() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984011), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource36() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984056), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource37() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984666560), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource38() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984046), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource39() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983961), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource40() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983954), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource41() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984671802), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource42() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983937), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource43() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983990), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource44() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984983974), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource45() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984144), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource46() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984132), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static byte[] BinaryResource3() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984186), resourceCulture);
        return ((byte[])(obj));
    }

    internal static Bitmap BitmapResource47() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984666584), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource48() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984161), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource49() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984087), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource50() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984072), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource51() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984125), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource52() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984112), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource53() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984106), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource54() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984287), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource55() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984670086), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource56() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984274), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource57() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984258), resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap BitmapResource58() {
        object obj = GetResourceManager().GetObject(ResourceStrings.GetString(984984301), resourceCulture);
        return ((Bitmap)(obj));
    }
}
