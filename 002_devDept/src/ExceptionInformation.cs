using System;
using System.Text;
using System.Web.Services.Protocols;
using ZaltaVex.Licensing.v5;

///<summary>Information about an exception that occurred while validating a license.</summary>
[ Serializable ]
internal sealed class ExceptionInformation {

	private string message;
	private string localizedMessage;
	private object data;
	private ErrorSeverity severity;
	private Exception exception;
	private bool isFrozen;

	///<summary>Creates an instance of an ExceptionInformation object.</summary>
	///<param name="message">The message describing the exception.</param>
	public ExceptionInformation(string message) : this(message, null, null, ErrorSeverity.NotSet, new object[0]) { }

	///<summary>Creates an instance of an ExceptionInformation object.</summary>
	///<param name="message">The message describing the exception.</param>
	///<param name="data">The data that's associated with the error.</param>
	///<param name="ex">An exception associated with the error.</param>
	///<param name="severity">The severity of the error.</param>
	///<param name="formatArgs">Substitution arguments for the message.</param>
	public ExceptionInformation(string message, object data, Exception ex, ErrorSeverity severity, params object[] formatArgs) : this(message, data, ex, severity, false, formatArgs) { }

	private DiagnosticList children = new DiagnosticList();

	/// <summary>
	/// Private constructor. noChildren stops recursion, so each detail child added here is a leaf
	/// and never builds its own children.
	/// </summary>
	private ExceptionInformation(string message, object data, Exception ex, ErrorSeverity severity, bool noChildren, params object[] formatArgs) {
		if (message == null)
			message = "Unknown error occurred: no details available.";

		this.message = message;
		this.data = data;
		this.exception = ex;
		// An attached exception with no explicit severity is treated as High. An explicit
		// severity, including NotSet without an exception, is kept as given.
		if (ex != null && severity == ErrorSeverity.NotSet)
			this.severity = ErrorSeverity.High;
		else
			this.severity = severity;

		// If formatting throws, for example because the arguments do not match the placeholders,
		// the raw message is kept, so localizedMessage is never left unset.
		try {
			this.localizedMessage = Formatter.FormatMessage(message, formatArgs);
		}
		catch {
			this.localizedMessage = message;
		}

		// Building child details is best effort. Any failure is swallowed so the constructor still
		// yields a usable top-level message.
		try {
			if (!noChildren) {
				LicensingException wex = ex as LicensingException;

				// A resource keyed by the message plus ":\n" supplies a longer detail line. If the
				// formatter returns the key unchanged, no such resource exists and the exception
				// text is used instead.
				if (!this.message.EndsWith(":\n")) {
					string localizedDetail = Formatter.FormatMessage(this.message + ":\n", new object[0]);

					if (localizedDetail != (this.message + ":\n"))
						GetInnerMessages().AddMessage(new ExceptionInformation(this.message + ":\n", data, ex, ErrorSeverity.NotSet, true, formatArgs));
					else if (ex != null) {
						localizedDetail = ExceptionInformation.GetExceptionMessage(ex);

						// This skips a child that would only repeat the parent's message.
						if (localizedDetail != message)
							GetInnerMessages().AddMessage(new ExceptionInformation(localizedDetail, data, ex, ErrorSeverity.High, true, formatArgs));
					}
				}
				else if (ex != null) {
					string localizedDetail = ExceptionInformation.GetExceptionMessage(ex);

					if (localizedDetail != message)
						GetInnerMessages().AddMessage(new ExceptionInformation(localizedDetail, data, ex, ErrorSeverity.High, true, formatArgs));
				}

				// This attaches to the last child added. If no child was added, the index is -1
				// and the outer catch drops the details.
				if (wex != null && wex.GetHelpLink() != null)
					GetInnerMessages()[GetInnerMessages().Count - 1].GetInnerMessages().AddMessage(new ExceptionInformation(wex.GetHelpLink(), data, ex, ErrorSeverity.Low, true, formatArgs));
			}
		}
		catch {
		}
	}

	///<summary>Returns the message describing the exception, as the client object
	/// supplied it.  Not formatted.</summary>
	public string GetCode() {
		return this.message;
	}

	///<summary>Returns the message describing the exception with the substitution
	/// arguments applied.  If formatting fails, the unformatted message is returned.</summary>
	public string GetText() {
		return this.localizedMessage;
	}

	///<summary>Additional data that's associated with the exception, and can
	/// be used to determine the context of the thrown exception.</summary>
	public object GetTag() {
		return this.data;
	}

	///<summary>Sets the additional data that's associated with the exception.</summary>
	public void SetTag(object value) {
		ThrowIfFrozen();

		this.data = value;
	}

	///<summary>The severity of the error in the context it's thrown.  When the severity
	/// is <code>Derived</code>, the highest severity of the children is returned.</summary>
	public ErrorSeverity GetSeverity() {
		// Derived severity is computed on each call from the children's current severities. With
		// no children it yields NotSet.
		if (this.severity == ErrorSeverity.Derived) {
			ErrorSeverity derivedSeverity = ErrorSeverity.NotSet;

			foreach (ExceptionInformation inf in this.children) {
				ErrorSeverity childSeverity = inf.GetSeverity();

				// This relies on ErrorSeverity values being ordered so that a larger value means
				// more severe.
				if (childSeverity > derivedSeverity)
					derivedSeverity = childSeverity;
			}

			return derivedSeverity;
		}

		return this.severity;
	}

	///<summary>Sets the severity of the error.</summary>
	public void SetSeverity(ErrorSeverity value) {
		ThrowIfFrozen();

		this.severity = value;
	}

	///<summary>Returns the Exception that caused this task to fail, if any.</summary>
	public Exception GetException() {
		return this.exception;
	}

	///<summary>Sets the Exception that caused this task to fail.</summary>
	public void SetException(Exception value) {
		ThrowIfFrozen();

		this.exception = value;
	}

	///<summary>Returns the list of child information for this exception.</summary>
	public DiagnosticList GetInnerMessages() {
		return this.children;
	}

	///<summary>Returns true if the information can no longer be modified.</summary>
	public bool IsFrozen() {
		return this.isFrozen;
	}

	/// <summary>
	/// Gets the message of an exception.  This also handles error messages
	/// from web services that are nice and prepared with stack traces.
	/// </summary>
	/// <param name="ex">The exception to describe.</param>
	/// <param name="validator">The validator whose options decide how much detail is returned.</param>
	/// <returns>The message to display.</returns>
	public static string GetExceptionMessage(Exception ex, LicenseSession validator) {
		// A null exception yields an empty string rather than throwing.
		if (ex == null)
			return string.Empty;

		try {
			// Without a validator, the current session decides whether developer mode shows full
			// stack traces.
			if (validator == null)
				validator = LicenseCache.GetCurrentLicenseContext();

			// SOAP faults are checked before developer mode, so they are always reduced to the
			// server's message text, never the full ToString.
			if (ex is SoapException) {
				string msg = ex.Message;

				// Keep only the text after the last marker, up to the end of its line...
				if (msg.IndexOf("[Exception] ") > -1) {
					msg = msg.Substring(msg.LastIndexOf("[Exception] ") + 11);
					msg = msg.Substring(0, msg.IndexOf('\n'));
				}

				// Remove the server error at the start...
				if (msg.IndexOf("--->") > -1)
					msg = msg.Substring(msg.LastIndexOf("--->") + 3);

				return msg.Trim();
			}
			else if (validator.GetLicenseSettings().IsDiagnosticsEnabled())
				return ex.ToString();
			else if (ex.InnerException != null) {
				// Inner messages are chained with "\n---> ". For example, an outer "A" with inner
				// "B" gives "A\n---> B". The capacity of three times the outer message length is
				// only a starting size.
				StringBuilder sb = new StringBuilder(ex.Message.Length * 3);

				for (Exception thisExThing = ex; thisExThing != null; thisExThing = thisExThing.InnerException) {
					if (sb.Length > 0)
						sb.Append("\n---> ");

					sb.Append(thisExThing.Message);
				}

				return sb.ToString();
			}

			return ex.Message;
		}
		catch {
			if (ex == null)
				return string.Empty;

			return ex.Message;
		}
	}

	/// <summary>
	/// Gets the message of an exception.  This also handles error messages
	/// from web services that are nice and prepared with stack traces.
	/// </summary>
	/// <param name="ex">The exception to describe.</param>
	/// <returns>The message to display.</returns>
	public static string GetExceptionMessage(Exception ex) {
		return GetExceptionMessage(ex, null);
	}

	/// <summary>
	/// Default display message.
	/// </summary>
	/// <returns>Formatted string detailing the exception and its children.</returns>
	public override string ToString() {
		return FormatTree(null);
	}

	/// <summary>
	/// Formats the exception and its children using the options of the supplied validator.
	/// </summary>
	/// <param name="validator">The validator whose options decide how much detail is shown.  This can be <c>null</c>.</param>
	/// <returns>Formatted string detailing the exception.</returns>
	public string FormatTree(LicenseSession validator) {
		if (validator == null)
			validator = LicenseCache.GetCurrentLicenseContext();

		// The root message is written without indentation. Children start at tab level 1 and each
		// nesting level adds one tab.
		StringBuilder sb = new StringBuilder(255);

		sb.Append(this.localizedMessage);

		if (children.Count > 0) {
			foreach (ExceptionInformation valIner in children)
				valIner.AppendTo(sb, validator, 1);
		}

		return sb.ToString();
	}

	internal void AppendTo(StringBuilder sb, LicenseSession validator, int tabLevel) {
		// A newline is added only when text already precedes this entry, so a lone entry does not
		// start with a blank line.
		if (sb.Length > 0)
			sb.Append(Environment.NewLine);

		sb.Append('\t', tabLevel);
		sb.Append(this.localizedMessage);

		// Data, source location and exception details are written only in developer mode.
		// Otherwise only the indented messages appear.
		if (validator != null && validator.GetLicenseSettings().IsDiagnosticsEnabled()) {
			sb.Append(Environment.NewLine);

			if (this.data != null) {
				sb.Append('\t', tabLevel);
				sb.Append("[Data] ");
				sb.Append(this.data.ToString());
				sb.Append(" (");
				sb.Append(this.data.GetType().ToString());
				sb.Append(']');
				sb.Append(Environment.NewLine);

				LicenseDocument document = data as LicenseDocument;

				// When the data is a ProductLicense, its license file supplies the source
				// location.
				if (document == null && data is ActivationLicense)
					document = ((ActivationLicense) data).GetDocument();

				if (document != null) {
					sb.Append('\t', tabLevel);
					sb.Append("[Source ID] ");
					sb.Append(document.GetLocation());
					sb.Append(Environment.NewLine);
				}
			}

			if (this.exception != null) {
				sb.Append('\t', tabLevel);
				sb.Append("[Exception] ");
				sb.Append(this.exception.ToString());
				sb.Append(Environment.NewLine);
			}
		}

		if (children.Count > 0) {
			foreach (ExceptionInformation valIner in children)
				valIner.AppendTo(sb, validator, tabLevel + 1);
		}
	}

	///<summary>Stop the information from being modified further...</summary>
	public void Freeze() {
		// The whole tree is frozen depth first, so no child stays editable under a frozen parent.
		this.isFrozen = true;

		foreach (ExceptionInformation child in this.children)
			child.Freeze();

		// Reset is called after every child has been frozen, so the list is changed only once the
		// recursion over it has finished.
		this.children.Clear2();
	}

	/// <summary>
	/// Every setter calls this first, so a frozen instance throws instead of changing.
	/// </summary>
	internal void ThrowIfFrozen() {
		if (this.isFrozen)
			throw new LicensingException("The exception information is read-only.", new object[] { "Exceptions" });
	}
}
