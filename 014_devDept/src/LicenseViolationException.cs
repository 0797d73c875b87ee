/*
 * Reports a failed license check as a System.ComponentModel.LicenseException whose message is
 * assembled from a ValidationContext. The constructor takes the licensed type and instance from
 * the context and builds the message text. It then copies the error details, creates support
 * information, passes itself back to the context through eej, and stores the license info.
 * Serialization writes only the error details, and the deserialization constructor restores only
 * those, so support and license info are not carried over.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;

using Environment = System.Environment;

[Serializable]
internal sealed class LicenseViolationException : System.ComponentModel.LicenseException, ISerializable
{
    /// <summary>
    /// The base (Type, object, string) constructor receives ecd and ecc as the licensed type and
    /// instance, and BuildMessage runs before the body.
    /// </summary>
    internal LicenseViolationException(ValidationContext info)
        : base(info.ecd(), info.ecc(), BuildMessage(info))
    {
        _errorDetails.rgm(info.ech());

        _supportInfo = new dje_z8JAMNXQF53WZ54M5BP38PLUZEGT385AWF3_ejd();

        info.eej(this);

        this.SetLicenseInfo(info.eci());
    }

    /// <summary>
    /// Restores _errorDetails under the same key that GetObjectData writes, replacing the instance
    /// created by the field initializer.
    /// </summary>
    private LicenseViolationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        if (info != null)
        {
            _errorDetails = info.GetValue(StringTable.cyu(1542129049), typeof(ErrorDetailsStore)) as ErrorDetailsStore;
        }
    }

    public ErrorDetailsStore GetErrorDetails()
    {
        return _errorDetails;
    }

    public dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd GetLicenseInfo()
    {
        return this._licenseInfo;
    }

    private void SetLicenseInfo(dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd installed)
    {
        _licenseInfo = installed;
    }

    public dje_z8JAMNXQF53WZ54M5BP38PLUZEGT385AWF3_ejd GetSupportInfo()
    {
        return this._supportInfo;
    }

    public string GetDetailsText()
    {
        return _errorDetails.rgt(MessageFormatter.gqd(StringTable.cyu(1542129035), new object[0]));
    }

    /// <summary>
    /// Builds the message in this order. First comes a header formatted with product and company.
    /// Then, when any of Module, Edition or Trademark (read through hid, hih and hif) is set, those
    /// parts follow, joined by a separator and wrapped between a prefix string and ')'. Last come
    /// fixed sections separated by blank lines: the formatted error details, their ToString,
    /// optional extra details when ece().enr() holds, and eda framed by two strings that each
    /// include the machine name.
    /// </summary>
    private static string BuildMessage(ValidationContext info)
    {
        AssemblyMetadata metadata = info.ecf();

        StringBuilder builder = new StringBuilder();
        if (metadata.hid() != null)
        {
            builder.Append(MessageFormatter.gqd(StringTable.cyu(1542129066), new object[] { metadata.hid() }));
        }
        if (metadata.hih() != null)
        {
            // The separator is added only between parts, never before the first one.
            if (builder.Length > 0)
            {
                builder.Append(StringTable.cyu(1542152321));
            }
            builder.Append(MessageFormatter.gqd(StringTable.cyu(1542130259), new object[] { metadata.hih() }));
        }
        if (metadata.hif() != null)
        {
            if (builder.Length > 0)
            {
                builder.Append(StringTable.cyu(1542152321));
            }
            builder.Append(MessageFormatter.gqd(StringTable.cyu(1542130298), new object[] { metadata.hif() }));
        }
        if (builder.Length > 0)
        {
            builder.Insert(0, StringTable.cyu(1542130285));
            builder.Append(')');
        }
        // Inserted at the start after the qualifier is built, so the header comes before it.
        builder.Insert(0, MessageFormatter.gqd(StringTable.cyu(1542130202), new object[]
                                                         {
                                                             metadata.hip(),
                                                             metadata.hib()
                                                         }));
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        builder.Append(MessageFormatter.gqd(StringTable.cyu(1542130184), new object[0]));
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        builder.Append(info.ech().rgt(MessageFormatter.gqd(StringTable.cyu(1542129035), new object[0])));
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        builder.Append(MessageFormatter.gqd(StringTable.cyu(1542130225), new object[0]));
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        builder.Append(info.ech().ToString());
        if (info.ece().enr())
        {
            builder.Append(ExceptionDetailsFormatter.fsu(null, null, info));
        }
        builder.AppendFormat(StringTable.cyu(1542130393), Environment.MachineName);
        builder.Append(info.eda());
        builder.AppendFormat(StringTable.cyu(1542130365), Environment.MachineName);
        return builder.ToString();
    }

    [SecurityCritical]
    [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        if (info != null)
        {
            // Only _errorDetails is added on top of the base exception data.
            info.AddValue(StringTable.cyu(1542129049), _errorDetails);
        }
    }

    private readonly dje_z8JAMNXQF53WZ54M5BP38PLUZEGT385AWF3_ejd _supportInfo;
    private dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd _licenseInfo;
    private readonly ErrorDetailsStore _errorDetails = new ErrorDetailsStore();
}
