using System.Drawing;

/// <summary>
/// Strongly typed access to the embedded bitmap and SVG resources.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class ImageResources {
	
	private static global::System.Resources.ResourceManager resourceManager;
	
	private static global::System.Globalization.CultureInfo resourceCulture;
	
	internal ImageResources() {
	}
	
	/// <summary>
	/// Created lazily on first use; there is no locking, so concurrent first calls may each build
	/// one.
	/// </summary>
	internal static global::System.Resources.ResourceManager GetResourceManager() {
		if ((ImageResources.resourceManager == null)) {
			ImageResources.resourceManager = new global::System.Resources.ResourceManager("devDept.Eyeshot.Bitmaps", typeof(ImageResources).Assembly);
		}
		return ImageResources.resourceManager;
	}
	
	internal static global::System.Globalization.CultureInfo GetResourceCulture() {
		// Null means the current UI culture is used for lookups.
		return ImageResources.resourceCulture;
	}
	
	internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
		ImageResources.resourceCulture = value;
	}
	
	internal static System.Drawing.Bitmap GetBitmap01() {
		object obj = ImageResources.GetResourceManager().GetObject("build.Eyeshot.ActivationIcon-224.png", ImageResources.resourceCulture);
		// The cast throws if the resource exists but is not a Bitmap; a missing name gives null.
		return ((System.Drawing.Bitmap)(obj));
	}
	
    internal static System.Drawing.Bitmap GetBitmap02()
    {
        object obj = ImageResources.GetResourceManager().GetObject("oct16divide.png", ImageResources.resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }

	internal static Bitmap GetBitmap03()
	{
		object obj = ImageResources.GetResourceManager().GetObject("HICKO.png", ImageResources.resourceCulture);
		return ((Bitmap)(obj));
	}
	
	internal static Bitmap GetBitmap04() {
		object obj = ImageResources.GetResourceManager().GetObject("bsh28sphere.png", ImageResources.resourceCulture);
		return ((Bitmap)(obj));
	}

    internal static Bitmap GetBitmap05()
    {
        object obj = ImageResources.GetResourceManager().GetObject("eye64icon.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap06()
    {
        object obj = ImageResources.GetResourceManager().GetObject("papowerstrip.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap07()
    {
        object obj = ImageResources.GetResourceManager().GetObject("papowerstrip4.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap08()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pbarrel28barrel.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap09()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pcheckboxes.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap10()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pcheckboxes20.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap11()
    {
        object obj = ImageResources.GetResourceManager().GetObject("PDFEx.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap12()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pedarrow28arrow.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap13()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pedger28dger.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap14()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pedhalt28powerstrip.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap15()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pedpan28panicon.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap16()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pin28pin.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap17()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pradioboxes.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap18()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pselect28select.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap19()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pselect60selectx.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap20()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pspring28springi.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetStringResource01()
    {
        // Returns the SVG markup as a string, or null if the name is absent.
        return GetResourceManager().GetString("EyeshotLOGOVERT.svg", ImageResources.resourceCulture);
    }

    internal static string GetStringResource02()
    {
        return GetResourceManager().GetString("eshtslctinamerican1.svg", ImageResources.resourceCulture);
    }

    internal static Bitmap GetBitmap21()
    {
        object obj = ImageResources.GetResourceManager().GetObject("prversion 28.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap22()
    {
        object obj = ImageResources.GetResourceManager().GetObject("top28matte.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap23()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pvector70white70.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap24()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pvector70black70.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap25()
    {
        object obj = ImageResources.GetResourceManager().GetObject("pscissors70white70.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap26()
    {
        // Loads the same resource name as GetBitmap08.
        object obj = ImageResources.GetResourceManager().GetObject("pbarrel28barrel.png", ImageResources.resourceCulture);
        return ((Bitmap)(obj));
    }
}
