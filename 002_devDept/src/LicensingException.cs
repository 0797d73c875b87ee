/*
 * Carries a licensing error whose message starts as a resource key plus arguments, and turns it
 * into readable text and a diagnostic report. Every public constructor with a template funnels
 * into the four-argument one. That constructor stores the key as both template and message, then
 * calls ResolveMessages, which uses the resources chosen by GetResources and FindResources.
 * Serialization writes message, template, details and severity under four keys and reads them back
 * under the same keys. ToString and the static report methods build text from the type name,
 * message, details, inner exceptions and stack frames.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;

[Serializable()]
sealed class LicensingException : Exception {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string details;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string message;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly object[] arguments;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly string messageTemplate;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly ZaltaVex.Licensing.v5.ErrorSeverity severity = ZaltaVex.Licensing.v5.ErrorSeverity.Normal;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly NameValueCollection argumentValues = new NameValueCollection();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly ErrorList contextEntries = new ErrorList();

    public LicensingException() { }

    public LicensingException(string template, Exception innerException, ZaltaVex.Licensing.v5.ErrorSeverity errorSeverity, params object[] args)
        : base(null, innerException) {
        // message starts equal to messageTemplate, and ResolveMessages treats that equality as the
        // sign that the message has not been localized yet.
        message = template;
        messageTemplate = template;
        arguments = args;
        severity = errorSeverity;
        ResolveMessages();
    }

    public LicensingException(string template, Exception innerException, params object[] args)
        : this(template, innerException, ZaltaVex.Licensing.v5.ErrorSeverity.Normal, args) { }

    public LicensingException(string template, Exception innerException)
        : this(template, innerException, ZaltaVex.Licensing.v5.ErrorSeverity.Normal, new object[0]) { }

    public LicensingException(string template, params object[] args)
        : this(template, null, ZaltaVex.Licensing.v5.ErrorSeverity.Normal, args) { }

    public LicensingException(string template)
        : this(template, null, ZaltaVex.Licensing.v5.ErrorSeverity.Normal, new object[0]) { }

    /// <summary>
    /// Only the four serialized values are restored. The arguments field stays null, and
    /// argumentValues and contextEntries start empty from their field initializers.
    /// </summary>
    protected LicensingException(SerializationInfo info, StreamingContext context)
        : base(info, context) {
        if (info != null) {
            // These keys must match the ones GetObjectData writes; GetString throws
            // SerializationException when a key is missing.
            message = info.GetString(StringTable.Get(-908947406));
            messageTemplate = info.GetString(StringTable.Get(-908969528));
            details = info.GetString(StringTable.Get(-908969922));
            severity = (ZaltaVex.Licensing.v5.ErrorSeverity) info.GetValue(StringTable.Get(-908969948),
                typeof(ZaltaVex.Licensing.v5.ErrorSeverity));
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static readonly LocalizedResources defaultResources = new LocalizedResources(StringTable.Get(-908927750));

    [SecurityCritical()]
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        if (info == null) {
            return;
        }

        // Resolving before writing stores the localized message and details rather than the bare
        // template.
        ResolveMessages();
        base.GetObjectData(info, context);
        info.AddValue(StringTable.Get(-908947406), message);
        info.AddValue(StringTable.Get(-908969528), messageTemplate);
        info.AddValue(StringTable.Get(-908969922), details);
        info.AddValue(StringTable.Get(-908969948), severity);
    }

    public override string Message {
        get { return message; }
    }

    public string GetMessageTemplate() {
        return messageTemplate;
    }

    public ZaltaVex.Licensing.v5.ErrorSeverity GetSeverity() {
        return severity;
    }

    public string GetDetails() {
        return details;
    }

    public void SetDetails(string value) {
        // A value set here wins over resource text, because ResolveMessages fills details only
        // while it is null.
        details = value;
    }

    public ErrorList GetContextEntries() {
        return contextEntries;
    }

    private void ResolveMessages() {
        string text = null;
        LocalizedResources resources = GetResources();
        if (details == null) {
            // The details key is the template with a fixed suffix appended. A result that is null,
            // empty or equal to the key itself leaves details null.
            string detailsKey = messageTemplate + StringTable.Get(-908969957);
            text = resources.Format(detailsKey, true, arguments);
            if (text == null || text.Length == 0 || text == detailsKey) {
                details = null;
            } else {
                details = text;
            }
        }

        // Only a message that still equals the template is looked up, so a message that was
        // already replaced is left alone.
        if (message == messageTemplate) {
            // Assembly resources are tried first, and a result equal to the template counts as not
            // found. If defaultResources also yields nothing, the message stays the template.
            text = resources.Format(messageTemplate, true, arguments);
            if (text != null && text.Length > 0 && text != messageTemplate) {
                message = text;
            } else {
                text = defaultResources.Format(messageTemplate, true, arguments);
                if (text != null && text.Length > 0) {
                    message = text;
                }
            }
        }

        if (arguments != null) {
            for (int index = 0; index < arguments.Length; index++) {
                // Each argument is stored as text under a fixed prefix plus its index, and null
                // stays null. For the arguments {"a", null}, the keys are prefix0 holding "a" and
                // prefix1 holding null.
                argumentValues.Add(StringTable.Get(-908969974) + index.ToString(), arguments[index] == null ? null : arguments[index].ToString());
            }
        }
    }

    private LocalizedResources GetResources() {
        // The class is sealed, so GetType() is always this class, and this check compares its own
        // assembly with ProductLicense's. When they match, only the default resources are used.
        if (GetType().Assembly == typeof(ProductLicense).Assembly) {
            return defaultResources;
        }

        System.Reflection.Assembly assembly = GetType().Assembly;
        string name = assembly.GetName().Name;
        LocalizedResources resources = FindResources(assembly, name);
        if (resources != null) {
            return resources;
        }

        // If no resource is named after the full assembly name, the name without its last
        // dot-separated segment is tried, so A.B.C is followed by A.B.
        resources = FindResources(assembly, name.Substring(0, name.LastIndexOf('.')));
        return resources ?? defaultResources;
    }

    private LocalizedResources FindResources(System.Reflection.Assembly assembly, string baseName) {
        string resourceFile = baseName + StringTable.Get(-908969860);
        foreach (string resourceName in ResourceNames.GetResourceNames(assembly)) {
            // A resource name matches when it ends with the base name alone or with the base name
            // plus the fixed suffix. The result is built from the base name, not from the matched
            // resource name.
            if (resourceName.EndsWith(baseName) || resourceName.EndsWith(resourceFile)) {
                return new LocalizedResources(baseName);
            }
        }

        return null;
    }

    public override string ToString() {
        // Calls ResolveMessages so that instances whose constructor never resolved, such as the
        // parameterless one, still report localized text.
        ResolveMessages();
        string report = BuildExceptionReport(this);
        if (contextEntries.Count > 0) {
            return string.Format(StringTable.Get(-908969875), report, contextEntries);
        }

        return report;
    }

    public static string BuildExceptionReport(Exception exception) {
        return BuildExceptionReport(exception, false);
    }

    public static string BuildExceptionReport(Exception exception, bool includeSourceInfo) {
        if (exception == null) {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();
        string typeName = exception.GetType().Name;
        if (exception.Message != null && exception.Message.Length > 0) {
            builder.AppendFormat(CultureInfo.InvariantCulture, StringTable.Get(-908969894), typeName, exception.Message);
        } else {
            builder.Append(typeName);
        }

        LicensingException licensingException = exception as LicensingException;
        if (licensingException != null && licensingException.GetDetails() != null) {
            builder.Append(Environment.NewLine);
            builder.Append('\t');
            builder.Append(licensingException.GetDetails());
        }

        if (exception.InnerException != null) {
            builder.Append(StringTable.Get(-908969911));
            // The inner exception goes through the one-argument overload, so includeSourceInfo
            // affects only the outermost stack trace.
            builder.Append(BuildExceptionReport(exception.InnerException));
            builder.Append(Environment.NewLine);
            builder.Append(StringTable.Get(-908969794));
            builder.Append(Environment.NewLine);
        }

        // StackTrace is null for an exception that was never thrown, and then no trace section is
        // added.
        if (exception.StackTrace != null) {
            builder.Append(Environment.NewLine);
            builder.Append(GetStackTraceText(exception, includeSourceInfo));
        }

        return builder.ToString();
    }

    public static string GetStackTraceText(Exception exception) {
        return GetStackTraceText(exception, false);
    }

    public static string GetStackTraceText(Exception exception, bool includeSourceInfo) {
        if (exception == null) {
            return string.Empty;
        }

        // Without source info, the runtime's own trace text is returned unchanged.
        if (!includeSourceInfo) {
            return exception.StackTrace;
        }

        return FormatStackTrace(new System.Diagnostics.StackTrace(exception, true), exception.Message);
    }

    /// <summary>
    /// Writes each frame as an optional location followed by Namespace.Type.Method(...), where each
    /// parameter becomes its type name, a fixed separator and its name. Frames are separated by
    /// newlines, with none after the last. For example, method Run of type Job in namespace N is
    /// written as N.Job.Run( followed by its parameters and ).
    /// </summary>
    internal static string FormatStackTrace(StackTrace trace, string message) {
        string locationFormat = StringTable.Get(-908969813);
        string lineEnd = System.Environment.NewLine;
        StringBuilder stackTraceBuilder = new System.Text.StringBuilder(255);
        for (int iStackFrameIdx = 0; iStackFrameIdx < trace.FrameCount; iStackFrameIdx++) {
            System.Diagnostics.StackFrame frame = trace.GetFrame(iStackFrameIdx);
            stackTraceBuilder.Append(StringTable.Get(-908969844));

            // If there is some sort of problem, like a native stack frame, the IL
            // offset may be -1, and we can't find source information.
            if (frame.GetILOffset() != -1) {
                // Reading the file name may throw SecurityException in partial trust.
                string fileName = null;
                try {
                    fileName = frame.GetFileName();
                } catch (System.Security.SecurityException) {
                    // Without access to the file path the location is left out.
                }

                if (fileName != null) {
                    // Filename:
                    stackTraceBuilder.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, locationFormat,
                        fileName, frame.GetFileLineNumber(),
                        frame.GetFileColumnNumber() - 1, message);
                }
            }

            System.Reflection.MethodBase methodInfo = frame.GetMethod();

            System.Type declaringType = methodInfo.DeclaringType;
            if (declaringType != null) {
                // Namespace:
                string declaringTypeNamespace = declaringType.Namespace;
                if (declaringTypeNamespace != null) {
                    stackTraceBuilder.Append(declaringTypeNamespace);
                    if (stackTraceBuilder != null) {
                        stackTraceBuilder.Append('.');
                    }
                }

                stackTraceBuilder.Append(declaringType.Name);
                stackTraceBuilder.Append('.');
            }

            // Method name:
            stackTraceBuilder.Append(methodInfo.Name);
            stackTraceBuilder.Append('(');

            // Arguments:
            System.Reflection.ParameterInfo[] arguments = methodInfo.GetParameters();
            for (int j = 0; j < arguments.Length; j++) {
                string typeName = StringTable.Get(-908969849);
                if (arguments[j].ParameterType != null) {
                    typeName = arguments[j].ParameterType.Name;
                }

                stackTraceBuilder.Append((j != 0 ? StringTable.Get(-908939506) : string.Empty) + typeName +
                                         StringTable.Get(-908921030) + arguments[j].Name);
            }

            stackTraceBuilder.Append(')');
            if (iStackFrameIdx != trace.FrameCount - 1)
                stackTraceBuilder.Append(lineEnd);
        }

        return stackTraceBuilder.ToString();
    }
}
