/*
 * Holds one validation message as a tree: an error code, its localized text, a related object, a
 * severity, an optional exception and child records. The constructor looks up the text through
 * LicenseUtil.GetText and adds one level of automatic children. These are either an "||INNER" text
 * record or a record built from the exception's message, plus a LicenserException's own code
 * placed under the last child. SetReadOnly freezes the whole tree, after which the setters throw.
 * ToString renders the tree with tab indentation, and inspect operations add object, file and
 * exception detail lines.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Text;

namespace ZaltaVex.Licensing.v5
{
    [Serializable]
    internal sealed class ValidationRecord
    {
        private string _errorCode;
        private string _message;
        private object _relatedObject;
        private ErrorSeverity _severity;
        private System.Exception _exception;
        /// <summary>
        /// Never null, so callers can enumerate sub-records without checking.
        /// </summary>
        private ValidationRecordCollection _subRecords = new ValidationRecordCollection();
        private bool _isReadOnly;

        public ValidationRecord(string errorCode)
            : this(errorCode, null, null, ErrorSeverity.NotSet)
        {
        }

        public ValidationRecord(string errorCode, object relatedObject, System.Exception exception, ErrorSeverity severity, params object[] replacements)
            : this(errorCode, relatedObject, exception, severity, false, replacements) { }

        /// <summary>
        /// Automatic children are built with disallowSubRecords set to true, which stops them from
        /// creating children of their own.
        /// </summary>
        private ValidationRecord(
            string errorCode, object relatedObject, System.Exception exception, ErrorSeverity severity,
            bool disallowSubRecords, params object[] replacements)
        {
            if (errorCode == null)
            {
                errorCode = "Unknown";
            }
            _errorCode = errorCode;
            _relatedObject = relatedObject;
            _exception = exception;
            // An exception with no explicit severity makes the record High. An explicit severity
            // such as Low is kept even when an exception is present.
            if (exception != null && severity == ErrorSeverity.NotSet)
            {
                _severity = ErrorSeverity.High;
            }
            else
            {
                _severity = severity;
            }
            try
            {
                _message = LicenseUtil.GetText(errorCode, replacements);
            }
            catch
            {
                // If the text lookup throws, the raw code serves as the message.
                _message = errorCode;
            }

            // The empty catch below discards any failure while adding children, leaving the record
            // with whatever children were already added.
            try
            {
                if (!disallowSubRecords)
                {
                    LicenserException vclse = exception as LicenserException;

                    // A lookup result equal to the key itself is treated as meaning no "||INNER"
                    // text exists for the code.
                    if (!_errorCode.EndsWith("||INNER"))
                    {
                        string innerErrorCodeMessage = LicenseUtil.GetText(_errorCode + "||INNER");
                        if (innerErrorCodeMessage != _errorCode + "||INNER")
                        {
                            this.SubRecords.Add(new ValidationRecord(_errorCode + "||INNER",
                                relatedObject, exception, ErrorSeverity.NotSet,
                                true, replacements));
                        }
                        else if (exception != null)
                        {
                            string neededCode = ValidationRecord.GetExceptionMessage(exception);
                            // The exception message becomes the child's code, and it is added only
                            // when it differs from the parent's code.
                            if (neededCode != errorCode)
                            {
                                this.SubRecords.Add(new ValidationRecord(neededCode, relatedObject, exception,
                                ErrorSeverity.High, true, replacements));
                            }
                        }
                    }
                    else if (exception != null)
                    {
                        string neededCode = ValidationRecord.GetExceptionMessage(exception);
                        if (neededCode != errorCode)
                        {
                            this.SubRecords.Add(new ValidationRecord(neededCode, relatedObject, exception,
                                ErrorSeverity.High, true, replacements));
                        }
                    }

                    if (vclse != null && vclse.ErrorCode != null)
                    {
                        // The LicenserException's own code goes one level deeper, under the most
                        // recently added child.
                        SubRecords[SubRecords.Count - 1].SubRecords.Add(new ValidationRecord(vclse.ErrorCode, relatedObject,
                            exception, ErrorSeverity.Low, true, replacements));

                    }
                }
            }
            catch
            {
            }
        }

        public string GetErrorCode()
        {
            return _errorCode;
        }

        public string GetMessage()
        {
            return _message;
        }

        public object GetRelatedObject()
        {
            return _relatedObject;
        }

        public void SetRelatedObject(object value)
        {
            CheckIfMutable();
            _relatedObject = value;
        }

        public ErrorSeverity GetErrorSeverity()
        {
            // A Derived record reports the highest severity among its children, recursively, and
            // NotSet when it has none. For example, children at Low and High report High.
            if (_severity == ErrorSeverity.Derived)
            {
                ErrorSeverity severityToReport = ErrorSeverity.NotSet;
                foreach (ValidationRecord rr in this._subRecords)
                {
                    ErrorSeverity checkedSeverity = rr.GetErrorSeverity();
                    if (checkedSeverity > severityToReport)
                    {
                        severityToReport = checkedSeverity;
                    }
                }
                return severityToReport;
            }
            return _severity;
        }

        public void SetErrorSeverity(ErrorSeverity value)
        {
            CheckIfMutable();
            _severity = value;
        }

        public System.Exception GetException()
        {
            return _exception;
        }

        public void SetException(System.Exception value)
        {
            CheckIfMutable();
            _exception = value;
        }

        public ValidationRecordCollection SubRecords
        {
            get { return _subRecords; }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public static string GetExceptionMessage(System.Exception e, ValidationContext context)
        {
            // A null exception gives an empty string rather than null.
            if (e == null)
            {
                return String.Empty;
            }
            try
            {
                if (context == null)
                {
                    context = ValidationContextStack.GetCurrent();
                }

                // For SOAP exceptions, the text from 11 characters into the last "[EXCEPTION TYPE
                // '" marker up to the next newline is kept. After that, anything following the
                // last " :: " is kept, and Trim removes the leading space left by the +3 offset.
                if (e is System.Web.Services.Protocols.SoapException)
                {
                    string exceptionText = e.Message;

                    int is1 = exceptionText.IndexOf("[EXCEPTION TYPE '");
                    if (is1 > -1)
                    {
                        exceptionText = exceptionText.Substring(exceptionText.LastIndexOf("[EXCEPTION TYPE '") + 11);
                        // If no newline follows, Substring throws and the catch returns e.Message.
                        exceptionText = exceptionText.Substring(0, exceptionText.IndexOf('\n'));
                    }

                    if (exceptionText.IndexOf(" :: ") > -1)
                    {
                        exceptionText = exceptionText.Substring(exceptionText.LastIndexOf(" :: ") + 3);
                    }

                    return exceptionText.Trim();
                }
                else if (context.Operation.IsInspect)
                {
                    // Inspect operations get the full exception text, stack trace included. If no
                    // context could be found, this dereference throws and the catch returns
                    // e.Message.
                    return e.ToString();
                }
                else if (e.InnerException != null)
                {
                    // Chains the messages from outer to innermost, as in "Outer :: Middle ::
                    // Root".
                    StringBuilder sb = new StringBuilder(e.Message.Length * 3);
                    System.Exception ie = e;
                    while (ie != null)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" :: ");
                        }
                        sb.Append(ie.Message);

                        ie = ie.InnerException;
                    }
                    return sb.ToString();
                }
                else
                {
                    return e.Message;
                }
            }
            catch
            {
                return (e == null) ? string.Empty : e.Message;
            }
        }

        public static string GetExceptionMessage(System.Exception e)
        {
            return ValidationRecord.GetExceptionMessage(e, null);
        }

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(ValidationContext context)
        {
            if (context == null)
            {
                context = ValidationContextStack.GetCurrent();
            }

            // The top message is written without indentation, and each child is written one tab
            // deeper.
            StringBuilder sb = new StringBuilder(255);
            sb.Append(_message);
            if (_subRecords.Count > 0)
            {
                foreach (ValidationRecord sub in _subRecords)
                {
                    sub.ToStringInternal(sb, context, 1);
                }
            }
            return sb.ToString();
        }

        internal void ToStringInternal(StringBuilder sb, ValidationContext context, int indents)
        {
            // The newline is added only after existing text, so a record written into an empty
            // builder starts without a blank line.
            if (sb.Length > 0)
            {
                sb.Append(Environment.NewLine);
            }
            sb.Append('\t', indents);
            sb.Append(_message);
            // Detail lines are produced only when a context is available and it is an inspect
            // operation.
            if (context != null && context.Operation.IsInspect)
            {
                sb.Append(Environment.NewLine);
                if (_relatedObject != null)
                {
                    sb.Append('\t', indents);
                    sb.Append("[OBJECT '");
                    sb.Append(_relatedObject.ToString());
                    sb.Append("', '");
                    sb.Append(_relatedObject.GetType().ToString());
                    sb.Append(']');
                    sb.Append(Environment.NewLine);

                    LicenseFile testFile = _relatedObject as LicenseFile;
                    // The file name comes from a LicenseFile directly or from a SecureLicense's
                    // File.
                    if (testFile == null && _relatedObject is SecureLicense)
                    {
                        testFile = ((SecureLicense)_relatedObject).File;
                    }
                    if (testFile != null)
                    {
                        sb.Append('\t', indents);
                        sb.Append("[FILENAME '");
                        sb.Append(testFile.LocalFileName);
                        sb.Append(Environment.NewLine);
                    }
                }
                if (_exception != null)
                {
                    sb.Append('\t', indents);
                    sb.Append("[EXCEPTION TYPE '");
                    sb.Append(_exception.ToString());
                    sb.Append(Environment.NewLine);
                }
            }
            if (_subRecords.Count > 0)
            {
                foreach (ValidationRecord sub in _subRecords)
                {
                    sub.ToStringInternal(sb, context, indents + 1);
                }
            }
        }

        public void SetReadOnly()
        {
            // Children are frozen first, then the collection itself, so the tree can no longer be
            // changed at any level.
            _isReadOnly = true;

            foreach (ValidationRecord rr in _subRecords)
            {
                rr.SetReadOnly();
            }
            _subRecords.SetReadOnly();
        }

        internal void CheckIfMutable()
        {
            if (_isReadOnly)
            {
                // Thrown by every setter once SetReadOnly has run.
                throw new ZaltaVex.Licensing.v5.LicenserException(ValidationRecord2.ErrorInstanceMutabilityError,
                    new object[] { "ValidationRecord" });
            }
        }
    }
}
