using System;
using System.Xml;

/// <summary>
/// Argument checks of the licensing library. Each check takes the value and whether null is
/// allowed; a null value that is not allowed throws ArgumentNullException. Text is kept in the
/// licence XML, so a non-null value must hold only characters XML can carry. The key-code and
/// hashing members are in ArgumentGuard.KeyCode.cs.
/// </summary>
internal static partial class ArgumentGuard
{
    public static void NotNull(object Value, string ParameterName)
    {
        if (Value == null)
            throw new ArgumentNullException(ParameterName);
    }

    public static void ValidateString(string Value, bool AllowNull)
    {
        if (!CheckNull(Value, AllowNull))
            return;
        try
        {
            XmlConvert.VerifyXmlChars(Value);
        }
        catch (XmlException ex)
        {
            throw new ArgumentException(ex.Message, nameof(Value), ex);
        }
    }

    public static void ValidateText(string Value, bool AllowNull) => ValidateString(Value, AllowNull);

    public static void CheckText(string Value, bool AllowNull) => ValidateString(Value, AllowNull);

    public static void Validate(string Value, bool AllowNull) => ValidateString(Value, AllowNull);

    /// <summary>
    /// A non-null value must also read as an absolute or relative URI.
    /// </summary>
    public static void CheckUrl(string Value, bool AllowNull)
    {
        ValidateString(Value, AllowNull);
        Uri uri;
        if (Value != null && !Uri.TryCreate(Value, UriKind.RelativeOrAbsolute, out uri))
            throw new ArgumentException(Value, nameof(Value));
    }

    /// <summary>
    /// A location that reads as an absolute URI is taken as it is; any other is a relative URI.
    /// </summary>
    public static Uri BuildUri(string ResourceLocation, LicenseProfile Profile, object Component, Type TargetType)
    {
        if (ResourceLocation == null)
            throw new ArgumentNullException(nameof(ResourceLocation));
        Uri uri;
        if (Uri.TryCreate(ResourceLocation, UriKind.Absolute, out uri))
            return uri;
        return new Uri(ResourceLocation, UriKind.Relative);
    }

    /// <summary>
    /// True when the code runs without full trust.
    /// </summary>
    public static bool IsRestrictedRuntime()
    {
        return !AppDomain.CurrentDomain.IsFullyTrusted;
    }

    /// <summary>
    /// The clipboard data in the given format, or null when there is none.
    /// </summary>
    public static object GetClipboardData(string Format)
    {
        return System.Windows.Forms.Clipboard.GetData(Format);
    }

    private static bool CheckNull(string Value, bool AllowNull)
    {
        if (Value != null)
            return true;
        if (!AllowNull)
            throw new ArgumentNullException(nameof(Value));
        return false;
    }
}
