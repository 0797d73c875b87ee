/// <summary>
/// Parses and formats version strings with major, minor, build and revision numbers, an optional
/// free-text suffix and a product name looked up from the build number. Parse fills every field
/// from text and keeps the text itself, while the System.Version constructor copies the numbers
/// instead. ToString interprets a small per-character format language. CompareTo orders versions
/// field by field, converting strings and System.Version values first. Unset numbers are held as
/// -1.
/// </summary>
internal sealed class RuntimeVersion : System.IFormattable, System.IComparable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int major;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int minor;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int build;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int revision;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string productName;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string suffix;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string source;

    /// <summary>
    /// Parse failures surface as LicensingException.
    /// </summary>
    public RuntimeVersion(string text)
    {
        Parse(text);
    }

    /// <summary>
    /// System.Version reports -1 for an undefined build or revision, which matches the unset value
    /// used here; source and suffix stay null.
    /// </summary>
    public RuntimeVersion(System.Version version)
    {
        major = version.Major;
        minor = version.Minor;
        build = version.Build;
        revision = version.Revision;
        productName = GetFrameworkName(build);
    }

    public int GetMajor()
    {
        return major;
    }

    /// <summary>
    /// The setters change only their own number and leave source and productName as they were, so
    /// ToVersion and the v format still show the parsed text.
    /// </summary>
    public void SetMajor(int value)
    {
        major = value;
    }

    public int GetMinor()
    {
        return minor;
    }

    public void SetMinor(int value)
    {
        minor = value;
    }

    public int GetBuild()
    {
        return build;
    }

    public void SetBuild(int value)
    {
        build = value;
    }

    public int GetRevision()
    {
        return revision;
    }

    public void SetRevision(int value)
    {
        revision = value;
    }

    public string GetProductName()
    {
        return productName;
    }

    public string GetSuffix()
    {
        return suffix;
    }

    public void SetSuffix(string value)
    {
        suffix = value;
    }

    public string GetSource()
    {
        return source;
    }

    public void Reparse(string text)
    {
        Parse(text);
    }

    public void Parse(string text)
    {
        // Every field is reset first, so a partial parse never keeps values from an earlier text.
        major = -1;
        minor = -1;
        build = -1;
        revision = -1;
        productName = null;
        suffix = null;
        source = text;

        if (text != null && text.Length > 0)
        {
            // Dots, spaces and tabs all separate parts; runs of separators produce empty parts,
            // which are skipped.
            string[] parts = text.Split(new char[]
            {
                '.',
                ' ',
                '\t'
            });

            try
            {
                for (int index = 0; index < parts.Length; index++)
                {
                    string part = parts[index].Trim();
                    if (part.Length != 0)
                    {
                        // The first two non-empty parts always become major and minor, even when
                        // they start with R.
                        if (major == -1)
                        {
                            major = SupportUtilities.ParseDigits(part);
                        }
                        else if (minor == -1)
                        {
                            minor = SupportUtilities.ParseDigits(part);
                        }
                        else
                        {
                            if (part.Length > 0)
                            {
                                // After major and minor, a part starting with R or r sets the
                                // revision: R5 gives 5, and a lone R takes the next non-empty
                                // part, which the loop then skips. When a lone R is followed only
                                // by empty parts, the revision is left as it was.
                                if (part[0] == 'R' || part[0] == 'r')
                                {
                                    if (part.Length == 1)
                                    {
                                        index++;
                                        while (index < parts.Length)
                                        {
                                            part = parts[index].Trim();
                                            if (part.Length != 0)
                                            {
                                                break;
                                            }
                                            index++;
                                        }

                                        if (part.Length <= 0)
                                        {
                                            continue;
                                        }

                                        revision = SupportUtilities.ParseDigits(part);
                                    }
                                    else
                                    {
                                        revision = SupportUtilities.ParseDigits(part.Substring(1));
                                    }

                                    continue;
                                }
                            }

                            // Otherwise the parts fill build, then revision, then the suffix. For
                            // 2.0.50727.42 beta 1 this gives build 50727, revision 42, and beta
                            // and 1 joined by the looked-up separator as the suffix. Setting build
                            // also sets productName.
                            if (build == -1)
                            {
                                build = SupportUtilities.ParseDigits(part);
                                productName = GetFrameworkName(build);
                            }
                            else if (revision == -1)
                            {
                                revision = SupportUtilities.ParseDigits(part);
                            }
                            else
                            {
                                if (suffix != null)
                                {
                                    suffix += StringTable.GetString(-908921030);
                                }

                                suffix += part;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception during parsing is rethrown as LicensingException, carrying the
                // original text and the inner exception.
                throw new LicensingException(StringTable.GetString(-908933388), e, new object[]
                {
                    text
                });
            }
        }
    }

    /// <summary>
    /// Maps a fixed set of build numbers, in groups, to six looked-up names; any other build,
    /// including -1, gives null.
    /// </summary>
    private static string GetFrameworkName(int buildNumber)
    {
        switch (buildNumber)
        {
            case 1000:
            case 3300:
                return StringTable.GetString(-908933416);
            case 1100:
            case 5000:
                return StringTable.GetString(-908933422);
            case 2000:
            case 3600:
            case 50727:
                return StringTable.GetString(-908933436);
            case 3000:
            case 4506:
            case 6920:
                return StringTable.GetString(-908933826);
            case 3500:
            case 21022:
            case 30729:
                return StringTable.GetString(-908933840);
            case 4000:
            case 30319:
                return StringTable.GetString(-908933846);
            default:
                return null;
        }
    }

    public override string ToString()
    {
        return ToString(null, null);
    }

    public string FormatWith(string format)
    {
        return ToString(format, null);
    }

    /// <summary>
    /// Each format character is handled on its own. M, m, b and r print that number, with an unset
    /// value shown as 0. x, f and v print the suffix, the product name and the source text, and p
    /// and d print whole versions. Any other character is copied as is, and a null format uses a
    /// looked-up default. For 4.5.7, the format M.m gives 4.5.
    /// </summary>
    public string ToString(string format, System.IFormatProvider formatProvider)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(16);
        if (format == null)
            format = StringTable.GetString(-908933860);
        for (int index = 0; index < format.Length; index++)
        {
            char symbol = format[index];
            switch (symbol)
            {
                case 'M':
                    builder.Append(System.Math.Max(major, 0));
                    break;
                case 'm':
                    builder.Append(System.Math.Max(minor, 0));
                    break;
                case 'b':
                    builder.Append(System.Math.Max(build, 0));
                    break;
                case 'r':
                    builder.Append(System.Math.Max(revision, 0));
                    break;
                case 'x':
                    builder.Append(suffix);
                    break;
                case 'f':
                    builder.Append(productName);
                    break;
                case 'v':
                    builder.Append(source);
                    break;
                // Writes all four numbers through AppendPadded, joined by dots so unset numbers
                // get a placeholder, then the suffix after a space.
                case 'p':

                {
                    AppendPadded(builder, major);

                    builder.Append('.');
                    AppendPadded(builder, minor);

                    builder.Append('.');
                    AppendPadded(builder, build);

                    builder.Append('.');
                    AppendPadded(builder, revision);

                    if (suffix != null)
                    {
                        builder.Append(' ');
                        builder.Append(suffix);
                    }

                    break;
                }

                // Writes the short form: major, then .minor, then either .build and .revision when
                // no product name is known, or the looked-up separator and revision when a product
                // name is known or build is unset. For 3.5.7 with no product name and an unset
                // revision, the result is 3.5.7. The suffix always follows after a space.
                case 'd':
                {
                    if (major >= 0)
                    {
                        builder.Append(major);
                        if (minor >= 0)
                        {
                            builder.Append('.');
                            builder.Append(minor);

                            if (productName != null || build < 0)
                            {
                                if (revision >= 0)
                                {
                                    builder.Append(StringTable.GetString(-908933868));
                                    builder.Append(revision);
                                }
                            }
                            else if (build >= 0)
                            {
                                builder.Append('.');
                                builder.Append(build);
                                if (revision >= 0)
                                {
                                    builder.Append('.');
                                    builder.Append(revision);
                                }
                            }
                        }
                    }

                    if (suffix != null)
                    {
                        builder.Append(' ');
                        builder.Append(suffix);
                    }

                    break;
                }

                // A backslash copies the next character literally, so \M prints M; a trailing
                // backslash prints nothing.
                case '\\':
                {
                    if (index + 1 < format.Length)
                    {
                        builder.Append(format[index + 1]);
                    }

                    index++;
                    break;
                }

                default:
                    builder.Append(symbol);
                    break;
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// For a non-negative value, joins the looked-up prefix and the digits and passes text.Length -
    /// 8 as the start index to AppendFrom. For a negative value, appends a looked-up placeholder.
    /// </summary>
    private static void AppendPadded(System.Text.StringBuilder builder, int value)
    {
        if (value >= 0)
        {
            string text = StringTable.GetString(-908933875);

            text += value.ToString();

            TextHelper.AppendFrom(builder, text, text.Length - 8);
        }
        else
        {
            builder.Append(StringTable.GetString(-908933764));
        }
    }

    public int CompareTo2(RuntimeVersion other)
    {
        return CompareTo(other);
    }

    public int CompareTo3(System.Version other)
    {
        return CompareTo(other);
    }

    /// <summary>
    /// Null, unsupported types and strings or versions that fail to convert all give 1, so this
    /// instance sorts after them.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }

        RuntimeVersion other = obj as RuntimeVersion;
        if (other == null)
        {
            if (obj is string)
            {
                try
                {
                    other = new RuntimeVersion(obj as string);
                }
                catch
                {
                    return 1;
                }
            }
            else if (obj is System.Version)
            {
                try
                {
                    other = new RuntimeVersion((System.Version)obj);
                }
                catch
                {
                    return 1;
                }
            }

            if (other == null)
            {
                return 1;
            }
        }

        // Numbers compare in the order major, minor, build, revision, and an unset -1 sorts before
        // 0, so 1.2 is less than 1.2.0.
        int value = GetMajor();
        int result = value.CompareTo(other.GetMajor());
        if (result != 0)
        {
            return result;
        }

        value = GetMinor();
        result = value.CompareTo(other.GetMinor());
        if (result != 0)
        {
            return result;
        }

        value = GetBuild();
        result = value.CompareTo(other.GetBuild());
        if (result != 0)
        {
            return result;
        }

        value = GetRevision();
        result = value.CompareTo(other.GetRevision());
        if (result != 0)
        {
            return result;
        }

        // With equal numbers, no suffix sorts before any suffix. Two suffixes compare with the
        // culture-sensitive string.CompareTo, and a suffix compared with none gives a positive
        // result.
        if (GetSuffix() == null)
        {
            if (other.GetSuffix() != null)
            {
                return -1;
            }

            return 0;
        }

        return GetSuffix().CompareTo(other.GetSuffix());
    }

    /// <summary>
    /// Builds a System.Version from the stored source text rather than from the fields, so changes
    /// made through the setters are not reflected.
    /// </summary>
    public System.Version ToVersion()
    {
        return new System.Version(source);
    }
}
