/*
 * A license component that reports a three-way status from RuntimeInfo.GetNetworkKind. Validate
 * stores one of three looked-up strings in state before running base validation, and GetSubtitle
 * shows that string or, before any Validate call, the first one. The static features list holds
 * the same three strings. Saving with the Signing option requires
 * ActivationLicense.RequiredVersion, and reading delegates to ReadChildren.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

[Serializable]
internal sealed class LicenseStatusCheck : LicenseComponent2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> features;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string state;

    static LicenseStatusCheck()
    {
        features = new List<string>();
        features.Add(StringLookup.GetString(1159728329));
        features.Add(StringLookup.GetString(1159728351));
        features.Add(StringLookup.GetString(1159728366));
    }

    public LicenseStatusCheck()
    {
    }

    public override string GetProductCode()
    {
        return Formatter.FormatMessage(StringLookup.GetString(1159728380), Array.Empty<object>());
    }

    public override string GetDefaultName()
    {
        return StringLookup.GetString(1159727899);
    }

    public override string GetSubtitle()
    {
        return state ?? StringLookup.GetString(1159728329);
    }

    public override IList<string> GetFeatures()
    {
        return features;
    }

    /// <summary>
    /// The session argument is not used. Unknown or Error gives null; otherwise a numeric kind of 3
    /// gives true and 1 gives false.
    /// </summary>
    protected bool? ConvertStatus(LicenseSession session)
    {
        NetworkKind kind = (NetworkKind)RuntimeInfo.GetNetworkKind();
        if (kind == NetworkKind.Unknown || kind == NetworkKind.Error)
        {
            return null;
        }
        return (int)kind > 2;
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession session)
    {
        bool? status = ConvertStatus(session);
        if (!status.HasValue)
        {
            state = StringLookup.GetString(1159728329);
        }
        else
        {
            state = status.Value ? StringLookup.GetString(1159728366) : StringLookup.GetString(1159728351);
        }
        // state is set before base validation, so the subtitle reflects the latest check even if
        // base.Validate fails.
        return base.Validate(session);
    }

    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
    {
        if (options == SaveOptions.Signing)
        {
            RequireVersion(ActivationLicense.RequiredVersion);
        }
        // Always reports success; only the Signing option adds the version requirement.
        return true;
    }

    protected override bool ReadSpecificContent(XmlReader reader)
    {
        return ReadChildren(reader);
    }

    /// <summary>
    /// Has no members or behaviour here.
    /// </summary>
    public sealed class DefaultMarker
    {
        public DefaultMarker()
        {
        }
    }
}
