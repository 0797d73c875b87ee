#pragma warning disable 618
#pragma warning disable 168
#pragma warning disable 1591

/// <summary>
/// Serializable so it can cross app domains; the message, key, details and severity go into the
/// stream, but the arguments and request do not.
/// </summary>
[global::System.Serializable]
internal sealed class LocalizedException : global::System.Exception, global::System.Runtime.Serialization.ISerializable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string details;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private string message;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly object[] arguments;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly string messageKey;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly global::ZaltaVex.Licensing.v5.ErrorSeverity severity = global::ZaltaVex.Licensing.v5.ErrorSeverity.Normal;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly global::System.Collections.Specialized.NameValueCollection argumentValues = new global::System.Collections.Specialized.NameValueCollection();
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly global::ActivationRequest request = new global::ActivationRequest();
    public LocalizedException()
    {
    }
    private static readonly global::Localizer defaultLocalizer = new global::Localizer(global::StringResolver.Lookup(966161918));
    /// <summary>
    /// The message starts out equal to the key. LocalizeMessage swaps it for localized text and
    /// relies on that equality to tell whether localization has happened yet.
    /// </summary>
    public LocalizedException(string messageKey, global::System.Exception innerException, global::ZaltaVex.Licensing.v5.ErrorSeverity severity, params object[] arguments) : base((string)null, innerException)
    {
        this.message = messageKey;
        this.messageKey = messageKey;
        this.arguments = arguments;
        this.severity = severity;
        this.LocalizeMessage();
    }

    public LocalizedException(string messageKey, global::System.Exception innerException, params object[] arguments) : this(messageKey, innerException, global::ZaltaVex.Licensing.v5.ErrorSeverity.Normal, arguments)
    {
    }

    public LocalizedException(string messageKey, global::System.Exception innerException) : this(messageKey, innerException, global::ZaltaVex.Licensing.v5.ErrorSeverity.Normal, new object[0])
    {
    }

    public LocalizedException(string messageKey, params object[] arguments) : this(messageKey, (global::System.Exception)null, global::ZaltaVex.Licensing.v5.ErrorSeverity.Normal, arguments)
    {
    }

    public LocalizedException(string messageKey) : this(messageKey, (global::System.Exception)null, global::ZaltaVex.Licensing.v5.ErrorSeverity.Normal, new object[0])
    {
    }

    /// <summary>
    /// Restores the already localized message, so a deserialized instance does not need its
    /// arguments to show text.
    /// </summary>
    protected LocalizedException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
        if (info != null)
        {
            this.message = info.GetString(global::StringResolver.Lookup(966145766));
            this.messageKey = info.GetString(global::StringResolver.Lookup(966172332));
            this.details = info.GetString(global::StringResolver.Lookup(966172346));
            this.severity = (global::ZaltaVex.Licensing.v5.ErrorSeverity)info.GetValue(global::StringResolver.Lookup(966172288), typeof(global::ZaltaVex.Licensing.v5.ErrorSeverity));
        }
    }

    [global::System.Security.SecurityCritical]
    [global::System.Security.Permissions.SecurityPermissionAttribute(global::System.Security.Permissions.SecurityAction.LinkDemand, Flags = global::System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
    {
        if (info == null)
        {
            return;
        }
        // Localizes before writing, so the stream holds the resolved message and details rather
        // than the raw key.
        this.LocalizeMessage();
        base.GetObjectData(info, context);
        info.AddValue(global::StringResolver.Lookup(966145766), (object)this.message);
        info.AddValue(global::StringResolver.Lookup(966172332), (object)this.messageKey);
        info.AddValue(global::StringResolver.Lookup(966172346), (object)this.details);
        info.AddValue(global::StringResolver.Lookup(966172288), (object)this.severity);
    }

    public override string Message
    {
        get
        {
            return this.message;
        }
    }

    public string GetMessageKey()
    {
        return this.messageKey;
    }

    public global::ZaltaVex.Licensing.v5.ErrorSeverity GetSeverity()
    {
        return this.severity;
    }

    public string GetDetails()
    {
        return this.details;
    }

    public void SetDetails(string value)
    {
        this.details = value;
    }

    public global::ActivationRequest GetRequest()
    {
        return this.request;
    }

    /// <summary>
    /// Details are looked up only while they are still null, under the message key plus a suffix. A
    /// result that is empty or just echoes the key counts as "no details" and leaves them null.
    /// </summary>
    private void LocalizeMessage()
    {
        string text = null;
        global::Localizer localizer = this.GetLocalizer();
        if (this.details == null)
        {
            string detailsKey = this.messageKey + global::StringResolver.Lookup(966172319);
            text = localizer.Localize(detailsKey, true, this.arguments);
            if (text == null || text.Length == 0 || text == detailsKey)
            {
                this.details = null;
            }
            else
            {
                this.details = text;
            }
        }
        // Runs only while the message is still the raw key, so later calls keep an already
        // localized message. If the assembly's own localizer only echoes the key, the shared
        // default localizer is tried next.
        if (this.message == this.messageKey)
        {
            text = localizer.Localize(this.messageKey, true, this.arguments);
            if (text != null && text.Length > 0 && text != this.messageKey)
            {
                this.message = text;
            }
            else
            {
                text = global::LocalizedException.defaultLocalizer.Localize(this.messageKey, true, this.arguments);
                if (text != null && text.Length > 0)
                {
                    this.message = text;
                }
            }
        }
        // Records each argument under a name ending in its index (0, 1, 2, ...). A null argument
        // is stored as a null value.
        if (this.arguments != null)
        {
            for (int index = 0; index < this.arguments.Length; index++)
            {
                this.argumentValues.Add(global::StringResolver.Lookup(966172270) + index.ToString(), this.arguments[index] == null ? null : this.arguments[index].ToString());
            }
        }
    }

    /// <summary>
    /// Exceptions from the library's own assembly always use the default localizer. Other
    /// assemblies look for a resource named after the full assembly name, then after the name with
    /// its last dotted part removed, and fall back to the default.
    /// </summary>
    private global::Localizer GetLocalizer()
    {
        if (this.GetType().Assembly == typeof(global::DocumentItem).Assembly)
        {
            return global::LocalizedException.defaultLocalizer;
        }
        global::System.Reflection.Assembly assembly = this.GetType().Assembly;
        string assemblyName = assembly.GetName().Name;
        global::Localizer localizer = this.FindLocalizer(assembly, assemblyName);
        if (localizer != null)
        {
            return localizer;
        }
        localizer = this.FindLocalizer(assembly, assemblyName.Substring(0, assemblyName.LastIndexOf('.')));
        return localizer ?? global::LocalizedException.defaultLocalizer;
    }

    private global::Localizer FindLocalizer(global::System.Reflection.Assembly assembly, string baseName)
    {
        // A resource matches when its manifest name ends with either the bare base name or the
        // base name plus the suffix.
        string resourceName = baseName + global::StringResolver.Lookup(966172280);
        foreach (string name in global::ManifestResourceLister.cos(assembly))
        {
            if (name.EndsWith(baseName) || name.EndsWith(resourceName))
            {
                return new global::Localizer(baseName);
            }
        }
        return null;
    }

    /// <summary>
    /// Localizes first so that an exception serialized before localization still prints translated
    /// text. The activation request is appended only when it holds entries.
    /// </summary>
    public override string ToString()
    {
        this.LocalizeMessage();
        string text = global::LocalizedException.FormatException((global::System.Exception)this);
        if (this.request.Count > 0)
        {
            return string.Format(global::StringResolver.Lookup(966172233), (object)text, (object)this.request);
        }
        return text;
    }

    public static string FormatException(global::System.Exception exception)
    {
        return global::LocalizedException.FormatException(exception, false);
    }

    /// <summary>
    /// Returns empty for null. An inner exception is formatted recursively without file info and
    /// framed by separator strings. The stack trace is added only when the runtime has one, which
    /// is not the case for an exception that was never thrown.
    /// </summary>
    public static string FormatException(global::System.Exception exception, bool withFileInfo)
    {
        if (exception == null)
        {
            return string.Empty;
        }
        global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder();
        string typeName = exception.GetType().Name;
        if (exception.Message == null || exception.Message.Length <= 0)
        {
            builder.Append(typeName);
        }
        else
        {
            builder.AppendFormat((global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture, global::StringResolver.Lookup(966172254), new object[]{ typeName, exception.Message });
        }
        global::LocalizedException localized = exception as global::LocalizedException;
        if (localized != null && localized.GetDetails() != null)
        {
            builder.Append(global::System.Environment.NewLine);
            builder.Append('\t');
            builder.Append(localized.GetDetails());
        }
        if (exception.InnerException != null)
        {
            builder.Append(global::StringResolver.Lookup(966172205));
            builder.Append(global::LocalizedException.FormatException(exception.InnerException));
            builder.Append(global::System.Environment.NewLine);
            builder.Append(global::StringResolver.Lookup(966172218));
            builder.Append(global::System.Environment.NewLine);
        }
        if (exception.StackTrace != null)
        {
            builder.Append(global::System.Environment.NewLine);
            builder.Append(global::LocalizedException.FormatStackTrace(exception, withFileInfo));
        }
        return builder.ToString();
    }

    public static string FormatStackTrace(global::System.Exception exception)
    {
        return global::LocalizedException.FormatStackTrace(exception, false);
    }

    public static string FormatStackTrace(global::System.Exception exception, bool withFileInfo)
    {
        if (exception == null)
        {
            return string.Empty;
        }
        // Without file info the runtime's own trace text is returned unchanged, and it is null for
        // an exception that was never thrown.
        if (!withFileInfo)
        {
            return exception.StackTrace;
        }
        return global::LocalizedException.FormatStackTrace(new global::System.Diagnostics.StackTrace(exception, true), exception.Message);
    }

    internal static string FormatStackTrace(global::System.Diagnostics.StackTrace trace, string message)
    {
        string fileFormat = global::StringResolver.Lookup(966172175);
        string newLine = global::System.Environment.NewLine;
        global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder(255);
        // Frames are joined with newlines and no newline follows the last one.
        for (int frameIndex = 0; frameIndex < trace.FrameCount; frameIndex++)
        {
            global::System.Diagnostics.StackFrame frame = trace.GetFrame(frameIndex);
            builder.Append(global::StringResolver.Lookup(966171112));
            // An IL offset of -1 means the frame has no position, so no file, line or column can
            // be read for it.
            if (frame.GetILOffset() != -1)
            {
                string fileName = null;
                // Reading file names can throw SecurityException under partial trust. When it
                // does, the file part is left out and the frame is still printed.
                try
                {
                    fileName = frame.GetFileName();
                }
                catch (global::System.Security.SecurityException)
                {
                }
                if (fileName != null)
                {
                    // The column is shifted by one, so a runtime column of 1 prints as 0.
                    builder.AppendFormat((global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture, fileFormat, new object[]{ fileName, frame.GetFileLineNumber(), frame.GetFileColumnNumber() - 1, message });
                }
            }
            global::System.Reflection.MethodBase method = frame.GetMethod();
            global::System.Type declaringType = method.DeclaringType;
            if (declaringType != (global::System.Type)null)
            {
                string namespaceName = declaringType.Namespace;
                if (namespaceName != null)
                {
                    builder.Append(namespaceName);
                    if (builder != null)
                    {
                        builder.Append('.');
                    }
                }
                builder.Append(declaringType.Name);
                builder.Append('.');
            }
            builder.Append(method.Name);
            builder.Append('(');
            global::System.Reflection.ParameterInfo[] parameters = method.GetParameters();
            for (int paramIndex = 0; paramIndex < parameters.Length; paramIndex++)
            {
                // A placeholder type name is kept when the parameter type cannot be resolved.
                string parameterTypeName = global::StringResolver.Lookup(966171107);
                if (parameters[paramIndex].ParameterType != (global::System.Type)null)
                {
                    parameterTypeName = parameters[paramIndex].ParameterType.Name;
                }
                builder.Append((paramIndex != 0 ? global::StringResolver.Lookup(966134271) : string.Empty) + parameterTypeName + global::StringResolver.Lookup(966152686) + parameters[paramIndex].Name);
            }
            builder.Append(')');
            if (frameIndex != trace.FrameCount - 1)
            {
                builder.Append(newLine);
            }
        }
        return builder.ToString();
    }
}
