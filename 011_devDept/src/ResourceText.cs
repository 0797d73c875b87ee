using System.Globalization;
using System.Resources;
using System.Threading;

/// <summary>
/// A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
sealed class ResourceText {

    static ResourceText instance;

    ResourceManager resourceManager;

    internal ResourceText() {
        resourceManager = new System.Resources.ResourceManager(StringResources.GetString(922908594), GetType().Assembly);
    }

    /// <summary>
    /// Returns the cached instance of this class.
    /// </summary>
    static ResourceText GetInstance() {
        // Two threads may each build an instance. CompareExchange keeps only the first, so every
        // caller shares one ResourceManager.
        if (instance == null) {
            var created = new ResourceText();
            Interlocked.CompareExchange(ref instance, created, null);
        }

        return instance;
    }

    /// <summary>
    /// The culture.
    /// </summary>
    static System.Globalization.CultureInfo GetCulture() {
        // A null culture makes ResourceManager use the current UI culture.
        return null;
    }

    /// <summary>
    /// Returns the ResourceManager instance used by this class.
    /// </summary>
    public static System.Resources.ResourceManager GetResourceManager() {
        return GetInstance().resourceManager;
    }

    /// <summary>
    /// Looks up a localized string and formats it with the given arguments.
    /// </summary>
    public static string GetText(string name, object[] args) {
        var current = GetInstance();
        if (current == null) {
            return null;
        }

        var format = current.resourceManager.GetString(name, GetCulture());
        if (args == null || args.Length == 0) {
            return format;
        }

        // String arguments longer than 1024 characters are cut to 1021 characters plus a suffix.
        // The caller's args array is modified in place.
        for (var i = 0; i < args.Length; i++) {
            string text = args[i] as string;
            if (text != null && text.Length > 1024) {
                args[i] = text.Substring(0, 1021) + StringResources.GetString(922908569);
            }
        }

        // A null format here makes string.Format throw ArgumentNullException. That happens when
        // the name is missing, but only when arguments are given.
        return string.Format(CultureInfo.CurrentCulture, format, args);
    }

    public static string GetText(string name) {
        return GetInstance()?.resourceManager.GetString(name, GetCulture());
    }

    /// <summary>
    /// found is always false, whether or not the name exists.
    /// </summary>
    public static string GetText(string name, out bool found) {
        found = false;
        return GetText(name);
    }

    public static object GetObject(string name) {
        return GetInstance()?.resourceManager.GetObject(name, GetCulture());
    }
}
