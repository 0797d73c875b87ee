/*
 * Wraps a failed license validation as a serializable LicenseException whose message is a full
 * text report. The main constructor builds the message from the validator's product info and error
 * log, then hands the error log to its own report. It also creates a details object, lets the
 * validator attach components and records the last validation node. Only the report is serialized,
 * so after deserialization details and errorNode are null.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

[Serializable]
internal sealed class ReportedLicenseException : LicenseException, ISerializable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly dje_z8JAMNXQF53WZ54M5BP38PLUZEGT385AWF3_ejd details;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd errorNode;

    /// <summary>
    /// Initialized inline. The deserializing constructor replaces it with the stored value, which
    /// becomes null if that value is not an ActivationRequest.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ActivationRequest report = new ActivationRequest();

    /// <summary>
    /// BuildMessage is static because it runs inside the base constructor call, before this
    /// instance can be used.
    /// </summary>
    internal ReportedLicenseException(LicenseValidator2 innerException) : base(innerException.GetTargetType(), innerException.GetTargetObject(), ReportedLicenseException.BuildMessage(innerException))
    {
        this.report.vql(innerException.GetErrorLog());
        this.details = new dje_z8JAMNXQF53WZ54M5BP38PLUZEGT385AWF3_ejd();
        innerException.AttachComponents(this);
        this.SetErrorNode(innerException.GetLastValidation());
    }

    private ReportedLicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        if (info != null)
        {
            this.report = (info.GetValue(StringResolver.Lookup(966158851), typeof(ActivationRequest)) as ActivationRequest);
        }
    }

    public ActivationRequest GetReport()
    {
        return this.report;
    }

    public dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd GetErrorNode()
    {
        return this.errorNode;
    }

    private void SetErrorNode(dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd licenseException_)
    {
        this.errorNode = licenseException_;
    }

    public dje_z8JAMNXQF53WZ54M5BP38PLUZEGT385AWF3_ejd GetDetails()
    {
        return this.details;
    }

    /// <summary>
    /// Uses the same vqs call and translated argument that BuildMessage applies to the validator's
    /// error log.
    /// </summary>
    public string GetSummary()
    {
        return this.report.vqs(Translator.Translate(StringResolver.Lookup(966158865), new object[0]));
    }

    /// <summary>
    /// Builds a parenthetical from the optional values fme, fmi and fmg, with a separator before
    /// each one after the first. If any are present, it adds a prefix in front and a closing
    /// parenthesis. For example, with only fmi set you get the prefix, the fmi text and ")". A
    /// heading made from fmq and fmc is then inserted at position 0.
    /// </summary>
    private static string BuildMessage(LicenseValidator2 licenseException_)
    {
        AssemblyMetadata licenseInfo = licenseException_.GetProductInfo();
        StringBuilder stringBuilder = new StringBuilder();
        if (licenseInfo.fme() != null)
        {
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966157808), new object[] { licenseInfo.fme() }));
        }
        if (licenseInfo.fmi() != null)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append(StringResolver.Lookup(966134271));
            }
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966157785), new object[] { licenseInfo.fmi() }));
        }
        if (licenseInfo.fmg() != null)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append(StringResolver.Lookup(966134271));
            }
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966157728), new object[] { licenseInfo.fmg() }));
        }
        if (stringBuilder.Length > 0)
        {
            stringBuilder.Insert(0, StringResolver.Lookup(966157751));
            stringBuilder.Append(')');
        }
        stringBuilder.Insert(0, Translator.Translate(StringResolver.Lookup(966157696), new object[] { licenseInfo.fmq(), licenseInfo.fmc() }));
        // Each block after the heading is separated by two newlines: a title, the summary, a
        // second title, then the full error log.
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966157714), new object[0]));
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(licenseException_.GetErrorLog().vqs(Translator.Translate(StringResolver.Lookup(966158865), new object[0])));
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966157691), new object[0]));
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(licenseException_.GetErrorLog().ToString());
        // The full error report is appended only when the options' jmh() is true.
        if (licenseException_.GetOptions().jmh())
        {
            stringBuilder.Append(CompatibilityHelper.BuildErrorReport(null, null, licenseException_));
        }
        // The log text is framed by two formatted lines that include the machine name.
        stringBuilder.AppendFormat(StringResolver.Lookup(966157635), Environment.MachineName);
        stringBuilder.Append(licenseException_.GetLogText());
        stringBuilder.AppendFormat(StringResolver.Lookup(966157543), Environment.MachineName);
        return stringBuilder.ToString();
    }
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    [SecurityCritical]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Calls the base first so LicenseException stores its own data. The report is then added
        // under the same key the deserializing constructor reads.
        base.GetObjectData(info, context);
        if (info != null)
        {
            info.AddValue(StringResolver.Lookup(966158851), this.report);
        }
    }
}
