/*
 * Serves images and two text resources embedded in the assembly through one ResourceManager that
 * is created on first use. Each getter looks up a fixed resource name under the shared culture
 * field and casts the result: to Bitmap for the GetBitmap methods, and to string through GetString
 * for the two GetStringResource methods. SetResourceCulture changes the culture for every lookup
 * made after it. The initial null value lets the ResourceManager use the current UI culture, with
 * its usual fallback to neutral resources.
 */
using System.Drawing;

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class BitmapResources {
	
	/// <summary>
	/// Created once by GetResourceManager and reused by every getter afterward; nothing in this
	/// class resets it, so the base name and assembly chosen there hold for the process lifetime.
	/// </summary>
	private static global::System.Resources.ResourceManager resourceManager;
	
	/// <summary>
	/// Passed to every lookup and null until SetResourceCulture assigns it; null makes
	/// ResourceManager resolve against CurrentUICulture at each call instead of a fixed culture.
	/// </summary>
	private static global::System.Globalization.CultureInfo resourceCulture;
	
	/// <summary>
	/// All members are static and there is no instance state, so the constructor has nothing to
	/// initialize.
	/// </summary>
	internal BitmapResources() {
	}
	
	/// <summary>
	/// Builds the manager on the first call, with base name devDept.Eyeshot.Bitmaps searched in the
	/// assembly that contains this class, and returns that same instance on every later call.
	/// </summary>
	internal static global::System.Resources.ResourceManager GetResourceManager() {
		if ((BitmapResources.resourceManager == null)) {
			BitmapResources.resourceManager = new global::System.Resources.ResourceManager("devDept.Eyeshot.Bitmaps", typeof(BitmapResources).Assembly);
		}
		return BitmapResources.resourceManager;
	}
	
	/// <summary>
	/// Returns null unless SetResourceCulture has been called.
	/// </summary>
	internal static global::System.Globalization.CultureInfo GetResourceCulture() {
		return BitmapResources.resourceCulture;
	}
	
	/// <summary>
	/// Affects only lookups made after the call; Bitmap objects already returned are not reloaded.
	/// Passing null restores lookup by CurrentUICulture.
	/// </summary>
	internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
		BitmapResources.resourceCulture = value;
	}
	
	internal static System.Drawing.Bitmap GetBitmap01() {
		// When no resource has this name, GetObject returns null and the cast hands null to the
		// caller; a resource stored under this name as another type makes the cast throw
		// InvalidCastException. Every GetBitmap method below follows this pattern with its own
		// name.
		object obj = BitmapResources.GetResourceManager().GetObject("build.Eyeshot.ActivationIcon-224.png", BitmapResources.resourceCulture);
		return ((System.Drawing.Bitmap)(obj));
	}
	
    internal static System.Drawing.Bitmap GetBitmap02()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("oct16divide.png", BitmapResources.resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }

	internal static Bitmap GetBitmap03()
	{
		object obj = BitmapResources.GetResourceManager().GetObject("HICKO.png", BitmapResources.resourceCulture);
		return ((Bitmap)(obj));
	}
	
	internal static Bitmap GetBitmap04() {
		object obj = BitmapResources.GetResourceManager().GetObject("bsh28sphere.png", BitmapResources.resourceCulture);
		return ((Bitmap)(obj));
	}

    internal static Bitmap GetBitmap05()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("eye64icon.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap06()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("papowerstrip.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap07()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("papowerstrip4.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap08()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pbarrel28barrel.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap09()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pcheckboxes.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap10()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pcheckboxes20.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap11()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("PDFEx.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap12()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pedarrow28arrow.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap13()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pedger28dger.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap14()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pedhalt28powerstrip.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap15()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pedpan28panicon.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap16()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pin28pin.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap17()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pradioboxes.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap18()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pselect28select.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap19()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pselect60selectx.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap20()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pspring28springi.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static string GetStringResource01()
    {
        // GetString returns null when no resource has this name and throws
        // InvalidOperationException when the stored value is not a string; the text is returned
        // without any parsing.
        return GetResourceManager().GetString("EyeshotLOGOVERT.svg", BitmapResources.resourceCulture);
    }

    internal static string GetStringResource02()
    {
        return GetResourceManager().GetString("eshtslctinamerican1.svg", BitmapResources.resourceCulture);
    }

    internal static Bitmap GetBitmap21()
    {
        // Names are matched exactly, case included, so this lookup only succeeds if the space
        // inside the name matches the stored resource.
        object obj = BitmapResources.GetResourceManager().GetObject("prversion 28.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap22()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("top28matte.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap23()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pvector70white70.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap24()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pvector70black70.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap25()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pscissors70white70.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }

    internal static Bitmap GetBitmap26()
    {
        object obj = BitmapResources.GetResourceManager().GetObject("pbarrel28barrel.png", BitmapResources.resourceCulture);
        return ((Bitmap)(obj));
    }
}
