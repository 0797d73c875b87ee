/*
 * Represents one validation error: a code, a localized message, a severity, an optional related
 * object and exception, and nested sub-records. The constructor builds at most one extra level of
 * sub-records from a suffixed code lookup or from the exception's message. Severity can be
 * Derived, in which case it is the highest severity among the sub-records. ToString renders the
 * tree with one tab per level and adds detail in developer mode. Freeze makes the whole tree
 * read-only.
 */
using System;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	internal sealed class ValidationRecord
	{
		public ValidationRecord(string errorCode) : this(errorCode, null, null, ErrorSeverity.NotSet) {}
		public ValidationRecord(string errorCode, object relatedObject, Exception exception, ErrorSeverity severity, params object[] values) : this(errorCode, relatedObject, exception, severity, false, values) {}

		private string _errorCode;
		private string _message;
		private object _relatedObject;
		private ErrorSeverity _severity;
		private Exception _exception;
		private ValidationRecordCollection _subRecords    = new ValidationRecordCollection();
		private bool	_isReadOnly;

		/// <summary>
		/// Sub-records are built with suppressCodeLookup set to true, so they never derive
		/// sub-records of their own.
		/// </summary>
		private ValidationRecord(string errorCode, object relatedObject, Exception exception, ErrorSeverity severity, bool suppressCodeLookup, params object[] values)
		{					
			// A null code becomes "UnknownError", and an exception with NotSet severity is raised
			// to High.
			if (errorCode == null) errorCode = "UnknownError";
			_errorCode = errorCode;
			_relatedObject = relatedObject;
			_exception = exception;
			if (exception != null && severity == ErrorSeverity.NotSet)
				_severity = ErrorSeverity.High;
			else
				_severity = severity;
			try
			{
				// If the lookup throws, the raw code is used as the message.
				_message = LocalizedString.Instance.GetString(errorCode, values);
			}
			catch
			{
				_message = errorCode;
			}
			try
			{
				if (!suppressCodeLookup)
				{
					LicenseException e = exception as LicenseException;
					if (!_errorCode.EndsWith(Extension.Description)) // Extension type error so add legacy error
					{
						string s = LocalizedString.Instance.GetString(_errorCode + Extension.Description);
						// The lookup counts as found only when its result differs from the key it
						// was given.
						if (s != _errorCode + Extension.Description)
							_subRecords.Add(new ValidationRecord(_errorCode + Extension.Description, relatedObject, exception, ErrorSeverity.NotSet, true, values));
						else if (exception != null)
						{
							s = GetMessage(exception);
							// The exception's message becomes a sub-record only when it differs
							// from the code itself.
							if (s != errorCode)
								_subRecords.Add(new ValidationRecord(s, relatedObject, exception, ErrorSeverity.High, true, values));
						}
					}
					else if (exception != null)
					{
						string s = GetMessage(exception);
						if (s != errorCode)
							_subRecords.Add(new ValidationRecord(s, relatedObject, exception, ErrorSeverity.High, true, values));
					}
					// The license exception's inner error string is nested under the last
					// sub-record. Any failure during this derivation is swallowed, so the record
					// is still built.
					if (e != null && e.InnerErrorString != null)
						_subRecords[_subRecords.Count - 1]._subRecords.Add(new ValidationRecord(e.InnerErrorString, relatedObject, exception, ErrorSeverity.Low, true, values));
				}
			}
			catch {}
		}


		public string ErrorCode { get { return _errorCode; } }
		public string Message { get { return _message; } }
		public object RelatedObject { get{ return _relatedObject; } set {CheckReadOnly(); _relatedObject = value;} }
		public ErrorSeverity Severity
		{
			get
			{
				// Example: sub-records at Low and High give High; with no sub-records the result
				// is NotSet. This relies on the enum values being ordered by severity.
				if (_severity == ErrorSeverity.Derived)
				{
					ErrorSeverity max = ErrorSeverity.NotSet;
					foreach (ValidationRecord sub in _subRecords)
					{
						ErrorSeverity subSeverity = sub.Severity;
						if (subSeverity > max)
							max = subSeverity;
					}
					return max;
				}
				return _severity;
			}
			set {CheckReadOnly(); _severity = value;}
		}
		public Exception Exception { get { return _exception; } set {CheckReadOnly(); _exception = value;} }
		public ValidationRecordCollection SubRecords { get { return _subRecords; } }
		public bool IsReadOnly { get { return _isReadOnly; } }

		public static string GetMessage(Exception exception, IValidationContext context)
		{
			if (exception == null) return string.Empty;
			try
			{
				if (context == null) context = ValidationContext.Attached;
				// For a SOAP fault, the text after the last "Exception: " marker (11 characters)
				// is kept up to the next newline.
				if (exception is System.Web.Services.Protocols.SoapException)
				{
					string result = exception.Message;
					if (result.IndexOf("Exception: ") > -1)
					{
						result = result.Substring(result.LastIndexOf("Exception: ") + 11);
						result = result.Substring(0, result.IndexOf('\n'));
					}
					if (result.IndexOf("<![CDATA[") > -1)
					{
						result = result.Substring(result.LastIndexOf("<![CDATA[") + 3);
					}
					return result.Trim();
				}
				else if (context.Options.DeveloperMode) return exception.ToString();
				else if (exception.InnerException != null)
				{
					// Messages along the inner-exception chain are joined with a doubled
					// NoProductAccess string as the separator. The factor of three only sizes the
					// builder.
					System.Text.StringBuilder builder = new System.Text.StringBuilder((exception.Message.Length * 3));
					for (Exception e = exception; e != null; e = e.InnerException)
					{
						if (builder.Length > 0) builder.Append(Extension.NoProductAccess + Extension.NoProductAccess);
						builder.Append(e.Message);						
					}
					return builder.ToString();
				}
				return exception.Message;
			}
			catch
			{
				return exception == null ? string.Empty : exception.Message;
			}
		}

		public static string GetMessage(Exception exception)
		{
			return GetMessage(exception, null);
		}
		
		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(IValidationContext context)
		{
			if (context == null) context = ValidationContext.Attached;
			System.Text.StringBuilder b = new System.Text.StringBuilder(255);
			// The top record is written unindented, and its sub-records start at one tab.
			b.Append(_message);
			if (_subRecords.Count > 0)
			{
				foreach (ValidationRecord sub in _subRecords)
					sub.ToString(b, context, 1);
			}
			return b.ToString();
		}

		internal void ToString(System.Text.StringBuilder builder, IValidationContext context, int indent)
		{
			// A newline goes before each entry after the first, so lines never start with an empty
			// entry.
			if (builder.Length > 0)
				builder.Append(Environment.NewLine);
			builder.Append('\t', indent);
			builder.Append(_message);
			// Developer mode adds the related object with its type, the license file name, and the
			// full exception text.
			if (context != null && context.Options.DeveloperMode)
			{
				builder.Append(Environment.NewLine);
				if (_relatedObject != null)
				{
					builder.Append('\t', indent);
					builder.Append("RelatedObject: ");
					builder.Append(_relatedObject.ToString());
					builder.Append(" [");
                    builder.Append(_relatedObject.GetType().ToString());
					builder.Append(']');
					builder.Append(Environment.NewLine);
					LicenseFile f = _relatedObject as LicenseFile;
					if (f == null && _relatedObject is SecureLicense) f = ((SecureLicense)_relatedObject).LicenseFile;
					if (f != null)
					{
						builder.Append('\t', indent);
						builder.Append("LicenseFile: ");
						builder.Append(f.Filename);
						builder.Append(Environment.NewLine);
					}
				}
				if (_exception != null)
				{
					builder.Append('\t', indent);
					builder.Append("Exception: ");
					builder.Append(_exception.ToString());
					builder.Append(Environment.NewLine);
				}
			}
			if (_subRecords.Count > 0)
			{
				foreach (ValidationRecord sub in this._subRecords)
					sub.ToString(builder, context, indent + 1);
			}
		}		

		/// <summary>
		/// Children are frozen before the collection is sealed. Only the setters check the
		/// read-only flag.
		/// </summary>
		public void Freeze()
		{
			_isReadOnly = true;
			foreach (ValidationRecord sub in _subRecords)
			{
				sub.Freeze();
			}
            _subRecords.Seal();
		}

		internal void CheckReadOnly()
		{
			if (_isReadOnly)
				throw new LicenseException(Enums.IDE_READ_ONLY, new object[] { "ValidationRecord" });
		}
	}
}
