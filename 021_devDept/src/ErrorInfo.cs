/*
 * Builds an error record that keeps the untranslated message, its translated display text, an
 * optional details object, a source exception, a severity and a tree of child ErrorInfo entries.
 * The public constructors may add one explanatory child, taken from a translated suffixed form of
 * the message or from the exception's text, plus a detail entry under it for a LocalizedException.
 * Those children are built with the inner flag set, so the expansion goes only one level deep.
 * Format and AppendTo flatten the tree into lines indented with tabs, adding data, file and
 * exception lines in dev mode. Lock freezes a node, its descendants and its child collection, and
 * each setter checks the lock first.
 */
using System;
using System.Text;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class ErrorInfo {
	private string _context;
	private string _message;
	private object _data;
	private System.Exception _sourceException;
	private ErrorSeverity _severity;

	private ActivationRequest _children = new ActivationRequest();
	private bool _protected;

	public ErrorInfo(string message) : this(message, null, null, ErrorSeverity.NotSet) {}
	public ErrorInfo(string message, object data, System.Exception sourceEx, ErrorSeverity severity, params object[] args) : this(message, data, sourceEx, severity, false, args) {}
	/// <summary>
	/// The innerMessage flag is set for the children this constructor creates, which stops them
	/// from adding children of their own.
	/// </summary>
	private ErrorInfo(string message, object data, System.Exception sourceEx, ErrorSeverity severity, bool innerMessage, params object[] args) {
		if (message == null)
			message = StringResolver.Lookup(966177949);
		_context = message;
		_data = data;
		_sourceException = sourceEx;
		// An exception with no explicit severity makes the error High.
		if (sourceEx != null && severity == ErrorSeverity.NotSet)
			_severity = ErrorSeverity.High;
		else
			_severity = severity;
		// If translation throws, the raw message is used as the display text.
		try {
			_message = Translator.Translate(message, args);
		} catch {
			_message = message;
		}

		try {
			if (!innerMessage) {
				LocalizedException inner = sourceEx as LocalizedException;

				// The suffix is appended only when the message does not already end with it; a
				// translation that differs from the suffixed key shows the translator has an
				// entry, so it becomes the child, otherwise the exception's text does unless it
				// equals the message.
				if (!_context.EndsWith(StringResolver.Lookup(966172319))) {
					string msg = Translator.Translate(_context + StringResolver.Lookup(966172319), new object[0]);
					if (msg != _context + StringResolver.Lookup(966172319))
						this.GetChildren().Add(new ErrorInfo(_context + StringResolver.Lookup(966172319), data, sourceEx, ErrorSeverity.NotSet, true, args));
					else if (sourceEx != null) {
						msg = ErrorInfo.BuildMessage(sourceEx);
						if (msg != message)
							this.GetChildren().Add(new ErrorInfo(msg, data, sourceEx, ErrorSeverity.High, true, args));
					}
				} else {
					if (sourceEx != null) {
						string msg = ErrorInfo.BuildMessage(sourceEx);
						if (msg != message)
							this.GetChildren().Add(new ErrorInfo(msg, data, sourceEx, ErrorSeverity.High, true, args));
					}
				}
				// The detail text of a LocalizedException is attached under the most recently
				// added child; any failure in building children is swallowed, so the error itself
				// is still created.
				if (inner != null && inner.GetDetailMessage() != null) {
					this.GetChildren()[this.GetChildren().Count - 1].GetChildren().Add(new ErrorInfo(inner.GetDetailMessage(), data, sourceEx, ErrorSeverity.Low, true, args));
				}
			}
		} catch { }
	}

	public string GetMessage() { return _context; }
	public string GetDisplayMessage() { return _message; }
	public object GetDetails() { return _data; }
	public void SetDetails(object data) { EnsureUnlocked(); _data = data; }
	public ErrorSeverity GetSeverity() {
		// A Derived severity is the highest severity among the children, comparing enum values,
		// and stays NotSet when there are no children.
		if (_severity == ErrorSeverity.Derived) {
			ErrorSeverity s = ErrorSeverity.NotSet;
			foreach (ErrorInfo child in _children)
			{
				ErrorSeverity cs = child.GetSeverity();
				if (cs > s)
					s = cs;
			}
			return s;
		}
		return _severity; 
	}
	public void SetSeverity(ErrorSeverity severity) { EnsureUnlocked(); _severity = severity; }
	public System.Exception GetException() { return _sourceException; }
	public void SetException(System.Exception sourceEx) { EnsureUnlocked(); _sourceException = sourceEx; }
	public ActivationRequest GetChildren() { return _children; }
	public bool IsLocked() { return _protected; }

	public static string BuildMessage(System.Exception ex, LicenseValidator2 validator) {
		if (ex == null)
			return string.Empty;
		try {
			if (validator == null)
				validator = ContextRegistry.GetCurrent();

			// For a SOAP fault, the text is cut after the last marker and before the next newline;
			// if no newline follows, Substring throws and the catch returns the plain message.
			if (ex is System.Web.Services.Protocols.SoapException) {
				string msg = ex.Message;
				if (msg.IndexOf(StringResolver.Lookup(966177890)) > -1) {
					msg = msg.Substring(msg.LastIndexOf(StringResolver.Lookup(966177890)) + 11);
					msg = msg.Substring(0, msg.IndexOf('\n'));
				}
				if (msg.IndexOf(StringResolver.Lookup(966177908)) > -1) {
					msg = msg.Substring(msg.LastIndexOf(StringResolver.Lookup(966177908)) + 3);
				}
				return msg.Trim();
			}
			// Dev mode returns the full exception text, stack trace included.
			if (validator.GetOptions().IsDevMode()) {
				return ex.ToString();
			}

			// The chain is joined from the outermost exception inwards, with a separator between
			// messages; the capacity is only an initial size.
			if (ex.InnerException != null) {
				StringBuilder msgBuilder = new StringBuilder(ex.Message.Length * 3);
				for (System.Exception inner = ex;  inner != null;  inner = inner.InnerException) {
					if (msgBuilder.Length > 0)
						msgBuilder.Append(StringResolver.Lookup(966177870));
					msgBuilder.Append(inner.Message);
				}
				return msgBuilder.ToString();
			} else {
				return ex.Message;
			}
		} catch {
			// Any failure, including a null validator from the registry, falls back to the
			// exception's own message.
			return ex == null ? string.Empty : ex.Message;
		}
	}

	public static string BuildMessage(System.Exception ex) {
		return BuildMessage(ex, null);
	}

	public override string ToString() {
		return Format(null);
	}

	public string Format(LicenseValidator2 validator) {
		if (validator == null)
			validator = ContextRegistry.GetCurrent();

		// The root message has no indent, and its children start at level 1.
		StringBuilder sb = new StringBuilder(255);
		sb.Append(_message);

		if (_children.Count > 0) {
			foreach (ErrorInfo child in _children)
				child.AppendTo(sb, validator, 1);
		}

		return sb.ToString();
	}

	internal void AppendTo(StringBuilder sb, LicenseValidator2 validator, int level) {
		if (sb.Length > 0)
			sb.Append(Environment.NewLine);
		// Each level adds one tab, so a grandchild of the root is indented by two.
		sb.Append('\t', level);
		sb.Append(_message);

		if (validator != null && validator.GetOptions().IsDevMode()) {
			sb.Append(Environment.NewLine);
			if (_data != null) {
				sb.Append('\t', level);
				sb.Append(StringResolver.Lookup(966177882));
				sb.Append(_data.ToString());
				sb.Append(StringResolver.Lookup(966156587));
				sb.Append(_data.GetType().ToString());
				sb.Append(']');
				sb.Append(Environment.NewLine);

				// The file is taken from the details object directly or from a DocumentItem's
				// file, and its URI is printed when one is found.
				ImportedFile artf = _data as ImportedFile;
				if (artf == null && _data is DocumentItem)
					artf = ((DocumentItem)_data).GetFile();

				if (artf != null) {
					sb.Append('\t', level);
					sb.Append(StringResolver.Lookup(966177825));
					sb.Append(artf.GetUri());
					sb.Append(Environment.NewLine);
				}
			}
			if (_sourceException != null) {
				sb.Append('\t', level);
				sb.Append(StringResolver.Lookup(966177890));
				sb.Append(_sourceException.ToString());
				sb.Append(Environment.NewLine);
			}
		}

		if (_children.Count > 0) {
			foreach (ErrorInfo child in _children)
				child.AppendTo(sb, validator, level + 1);
		}
	}

	/// <summary>
	/// The children are locked before their collection, so the whole subtree is frozen when this
	/// returns.
	/// </summary>
	public void Lock() {
		_protected = true;
		foreach (ErrorInfo child in _children)
			child.Lock();
		_children.Lock();
	}

	/// <summary>
	/// The setters call this before changing a field, so a locked error throws a LocalizedException
	/// instead of changing.
	/// </summary>
	internal void EnsureUnlocked() {
		if (_protected) {
			throw new LocalizedException(StringResolver.Lookup(966140543), new object[] {StringResolver.Lookup(966177852)});
		}
	}
}
