using System;
using System.Globalization;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Security.Permissions;
using ZaltaVex.Licensing.v5;

#region #MyException
/// <summary>
/// The exception that is thrown when an error occurs in the licensing framework.
/// </summary>
[Serializable]
internal sealed class LicensingException : Exception, ISerializable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _message = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _technicalMessage = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly object[] _args = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string _resourceId = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ErrorSeverity _severity = ErrorSeverity.Normal;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly NameValueCollection _errorData = new NameValueCollection();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly DiagnosticList _additionalData = new DiagnosticList();

    /// <summary> 
    /// Creates a new instance of the <see cref="LicensingException"/> class.
    /// </summary>
    public LicensingException() { }

    /// <summary> 
    /// Creates a new instance of the <see cref="LicensingException"/> class with a specified
    /// error message, <see cref="ErrorSeverity"/>, and an exception that is the cause of this exception.
    /// </summary> 
    /// <param name="resourceId">A resource identifier or a string that describes the exception.</param>
    /// <param name="innerException">An exception that is the cause of this current exception.</param>
    /// <param name="severity">A member of the <see cref="ErrorSeverity"/> enumeration.</param>
    /// <param name="args">An array of string arguments.</param>
    public LicensingException(string resourceId, Exception innerException,
        ErrorSeverity severity, params object[] args)
        : base(null, innerException)
    {
        // The raw resource id doubles as the message until Resolve replaces it; Resolve keys on
        // this equality to know a lookup is still due.
        this._message = resourceId;
        this._resourceId = resourceId;
        this._args = args;
        this._severity = severity;
        // Messages are resolved eagerly so Message is already localized when the exception is
        // first read.
        Resolve();
    }

    public LicensingException(string resourceId, Exception innerException,
        params object[] args)
        : this(resourceId, innerException, ErrorSeverity.Normal, args)
    { }

    public LicensingException(string resourceId, Exception innerException)
        : this(resourceId, innerException, ErrorSeverity.Normal, new object[] { })
    { }


    public LicensingException(string resourceId, params object[] args)
        : this(resourceId, null, ErrorSeverity.Normal, args)
    { }

    public LicensingException(string resourceId)
        : this(resourceId, null, ErrorSeverity.Normal, new object[] { })
    { }

    /// <summary> 
    /// Creates a new instance of the <see cref="LicensingException"/> class with serialized data.
    /// </summary>
    /// <param name="info">The object that holds the serialized object data.</param>
    /// <param name="context">The contextual information about the source or destination.</param>
    protected LicensingException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // A null info leaves every field at its declared default instead of throwing.
        if (info != null)
        {
            _message = info.GetString(StringLookup.GetString(1159762499));
            _resourceId = info.GetString(StringLookup.GetString(1159735613));
            _technicalMessage = info.GetString(StringLookup.GetString(1159735603));
            // Only these four values round-trip; _args, _errorData and _additionalData start empty
            // again after deserialization.
            _severity = (ErrorSeverity)info.GetValue(StringLookup.GetString(1159735641), typeof(ErrorSeverity));
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly StackResourceLocalizer _resourceManager = new StackResourceLocalizer(StringLookup.GetString(1159776458));

    [SecurityCritical, SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        if (info == null)
            return;

        // Resolving before writing ensures the localized text, not the raw id, is what gets
        // serialized.
        Resolve();

        base.GetObjectData(info, context);

        info.AddValue(StringLookup.GetString(1159762499), _message);
        info.AddValue(StringLookup.GetString(1159735613), _resourceId);
        info.AddValue(StringLookup.GetString(1159735603), _technicalMessage);
        info.AddValue(StringLookup.GetString(1159735641), _severity);
    }

    public override string Message
    {
        get
        {
            return _message;
        }
    }

    public string GetRawMessage()
    {
        return _resourceId;
    }

    public ErrorSeverity GetSeverity()
    {
        return _severity;
    }

    public string GetHelpLink()
    {
        return _technicalMessage;
    }

    public void SetHelpLink(string value)
    {
        this._technicalMessage = value;
    }

    public DiagnosticList GetProperties()
    {
        return _additionalData;
    }

    private void Resolve()
    {
        string resolvedMessage = null;

        StackResourceLocalizer rm = GetResourceManager();

        // The technical text is looked up under the resource id plus a fixed suffix, and only
        // once; a set value, including one from SetHelpLink, is never overwritten.
        if (_technicalMessage == null)
        {
            string techResId = _resourceId + StringLookup.GetString(1159735656);
            resolvedMessage = rm.Localize(techResId, true, _args);
            // A lookup that echoes the key back means no entry exists, so it is treated as absent
            // rather than shown.
            if (resolvedMessage != null && resolvedMessage.Length > 0 && resolvedMessage != techResId)
                _technicalMessage = resolvedMessage;
            else
                _technicalMessage = null;
        }

        // Once _message differs from _resourceId it counts as resolved, so later Resolve calls
        // skip the lookups.
        if (_message == _resourceId)
        {
            resolvedMessage = rm.Localize(_resourceId, true, _args);
            // Any non-empty result other than the key itself is accepted here.
            if (resolvedMessage != null && resolvedMessage.Length > 0 && resolvedMessage != _resourceId)
                _message = resolvedMessage;
            else
            {
                // Falls back to the shared localizer when the owning assembly's localizer has no
                // entry; a non-empty result is taken even if it equals the key.
                resolvedMessage = _resourceManager.Localize(_resourceId, true, _args);

                if (resolvedMessage != null && resolvedMessage.Length > 0)
                    _message = resolvedMessage;
            }
        }

        // Each call appends the arguments again under the same keys, so repeated Resolve calls add
        // duplicate values to each key.
        if (_args != null)
        {
            for (int i = 0; i < _args.Length; i++)
                _errorData.Add(StringLookup.GetString(1159735679) + i.ToString(), _args[i] == null ? null : _args[i].ToString());
        }
    }

    private StackResourceLocalizer GetResourceManager()
    {
        // Inside the licensing assembly the shared static localizer is used directly.
        if (GetType().Assembly == typeof(ActivationLicense).Assembly)
            return _resourceManager;

        Assembly currentAssembly = GetType().Assembly;
        string assemblyName = currentAssembly.GetName().Name;

        StackResourceLocalizer myRM = GetResourceManagerFromAssembly(currentAssembly, assemblyName);

        if (myRM != null)
            return myRM;

        // Second try strips the last dotted segment of the assembly name; a name with no dot makes
        // LastIndexOf return -1 and Substring throw.
        myRM = GetResourceManagerFromAssembly(currentAssembly, assemblyName.Substring(0, assemblyName.LastIndexOf('.')));

        return myRM ?? _resourceManager;
    }

    private StackResourceLocalizer GetResourceManagerFromAssembly(Assembly assembly, string name)
    {
        string partialMatch = name + StringLookup.GetString(1159735665);

        foreach (string resource in ResourceNames.GetResourceNames(assembly))
        {
            // A resource matches when its name ends with the assembly name or with the name plus a
            // fixed suffix; the first match wins.
            if (resource.EndsWith(name) || resource.EndsWith(partialMatch))
                return new StackResourceLocalizer(name);
        }

        return null;
    }


    /// <summary>
    /// Returns a verbose string representation of the current <see cref="Exception"/>.
    /// </summary>
    /// <returns>A verbose string representation of the current <see cref="Exception"/>.</returns>
    public override string ToString()
    {
        // Resolve runs again here, which also re-adds the argument entries described above.
        Resolve();

        string msg = BuildMessage(this);

        // Diagnostic data is appended only when present, so the plain form matches BuildMessage.
        if (_additionalData.Count > 0)
            return String.Format(StringLookup.GetString(1159735682), msg, _additionalData);
        else
            return msg;
    }

    /// <summary>
    /// Returns a verbose string representation of an <see cref="Exception"/>.
    /// </summary>
    /// <param name="e">The exception to create the string from.</param>
    /// <returns>A string representation of <paramref name="e"/>.</returns>
    public static string BuildMessage(Exception e)
    {
        return BuildMessage(e, false);
    }

    /// <summary>
    /// Returns a verbose string representation of an <see cref="Exception"/>.
    /// </summary>
    /// <param name="e">The exception to create the string from.</param>
    /// <param name="verboseStackTrace">A flag that determines whether the verbose version of the stack track is returned.</param>
    /// <returns>A string representation of <paramref name="e"/>.</returns>
    public static string BuildMessage(Exception e, bool verboseStackTrace)
    {
        // A null exception yields an empty string so nested calls can pass InnerException without
        // checks.
        if (e == null)
            return String.Empty;

        StringBuilder sb = new StringBuilder();

        string outerName = e.GetType().Name;

        if (e.Message != null && e.Message.Length > 0)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159735727), outerName, e.Message);
        }
        else
        {
            sb.Append(outerName);
        }

        // Only LicensingException carries a technical message; it is put on its own tab-indented
        // line.
        LicensingException le = e as LicensingException;

        if (le != null && le.GetHelpLink() != null)
        {
            sb.Append(Environment.NewLine);
            sb.Append('\t');
            sb.Append(le.GetHelpLink());
        }

        if (e.InnerException != null)
        {
            sb.Append(StringLookup.GetString(1159735742));
            // Inner exceptions are always rendered non-verbose, whatever flag the outer call got,
            // and recurse down the whole chain.
            sb.Append(BuildMessage(e.InnerException));
            sb.Append(Environment.NewLine);
            sb.Append(StringLookup.GetString(1159735731));
            sb.Append(Environment.NewLine);
        }

        if (e.StackTrace != null)
        {
            sb.Append(Environment.NewLine);
            sb.Append(FormatStackTrace(e, verboseStackTrace));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns a stack trace of the <see cref="Exception"/>.
    /// </summary>
    /// <param name="e">The exception to create the string from.</param>
    /// <returns>A string representation of the stack trace of <paramref name="e"/>.</returns>
    public static string FormatStackTrace(Exception e)
    {
        return FormatStackTrace(e, false);
    }

    /// <summary>
    /// Returns a stack trace of the <see cref="Exception"/>.
    /// </summary>
    /// <param name="e">The exception to create the string from.</param>
    /// <param name="verbose">A flag that determines whether the verbose version of the stack trace is returned.</param>
    /// <returns>A string representation of the stack trace of <paramref name="e"/>.</returns>
    public static string FormatStackTrace(Exception e, bool verbose)
    {
        if (e == null)
            return String.Empty;

        // The non-verbose form is the runtime's own stack trace text, which may be null.
        if (!verbose)
            return e.StackTrace;

        // Verbose form rebuilds the trace with file information so each frame can carry file, line
        // and column.
        return FormatStackTrace(new StackTrace(e, true), e.Message);
    }

    internal static string FormatStackTrace(StackTrace st, string message)
    {
        // Let's make this look like a .net stack trace

        string atPath = StringLookup.GetString(1159735768);
        string newLine = Environment.NewLine;


        StringBuilder sb = new StringBuilder(255);

        for (int i = 0; i < st.FrameCount; i++)
        {
            StackFrame sf = st.GetFrame(i);
            sb.Append(StringLookup.GetString(1159735777));

            // Frames without an IL offset have no source position, so only the method signature is
            // written.
            if (sf.GetILOffset() != StackFrame.OFFSET_UNKNOWN)
            {
                string fileName = null;
                // Reading the file name can demand a permission; on denial the frame is written
                // without a location.
                try
                {
                    fileName = sf.GetFileName();
                }
                catch (SecurityException)
                {
                    // If the demand for displaying filenames fails, then it won't
                    // add the filename to the stack trace.
                }

                if (fileName != null)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, atPath, new object[]{
                                    fileName,
                                    sf.GetFileLineNumber(),
                                    sf.GetFileColumnNumber() - 1,
                                    message});
                }
            }


            MethodBase mb = sf.GetMethod();
            Type dt = mb.DeclaringType;

            // Methods with no declaring type, such as dynamic ones, print the bare method name.
            if (dt != null)
            {
                string ns = dt.Namespace;
                if (ns != null)
                {
                    sb.Append(ns);
                    if (sb != null) sb.Append('.');
                }

                sb.Append(dt.Name);
                sb.Append('.');
            }

            sb.Append(mb.Name);
            sb.Append('(');

            ParameterInfo[] pi = mb.GetParameters();
            for (int parameterIndex = 0; parameterIndex < pi.Length; parameterIndex++)
            {
                // Starts from a fixed placeholder so a parameter with no type still prints
                // something.
                string parameterType = StringLookup.GetString(1159735796);
                if (pi[parameterIndex].ParameterType != null)
                    parameterType = pi[parameterIndex].ParameterType.Name;

                sb.Append((parameterIndex == 0 ? string.Empty : StringLookup.GetString(1159768716)) + parameterType + StringLookup.GetString(1159766025) + pi[parameterIndex].Name);
            }

            sb.Append(')');
            // No trailing newline after the last frame, so callers can append their own
            // separators.
            if (i != st.FrameCount - 1)
                sb.Append(newLine);
        }
        return sb.ToString();
    }
}
#endregion
