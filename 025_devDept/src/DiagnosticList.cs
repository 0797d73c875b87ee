/*
 * Wraps ContainerBase's untyped list, reached through AsList(), as a list of ExceptionInformation
 * diagnostics, passing each add, insert, remove and lookup straight to that list. FormatLines
 * renders every message against a license session, using the current one when none is given, and
 * ToString relies on it. FindMessageText picks one summary text with FindBySeverity, walking
 * top-level messages and one level of their inner messages.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
[Serializable]
internal sealed class DiagnosticList : ContainerBase
{
    public DiagnosticList()
    {
    }

    /// <summary>
    /// A null array adds nothing, because AddMessages returns early on null.
    /// </summary>
    public DiagnosticList(params ExceptionInformation[] array)
    {
        AddMessages(array);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ExceptionInformation this[int index]
    {
        get
        {
            // Items that are not a ExceptionInformation come back as null.
            return AsList()[index] as ExceptionInformation;
        }
        set
        {
            AsList()[index] = value;
        }
    }

    /// <summary>
    /// Returns the position the underlying list's Add reports for the new entry.
    /// </summary>
    public int AddMessage(ExceptionInformation error)
    {
        return AsList().Add(error);
    }

    /// <summary>
    /// Builds the message, appends it, and returns the new instance so the caller can keep working
    /// with it.
    /// </summary>
    public ExceptionInformation AddMessage(string message, object entity, Exception exception, ErrorSeverity severity, params object[] args)
    {
        ExceptionInformation diagnosticMessage = new ExceptionInformation(message, entity, exception, severity, args);
        AddMessage(diagnosticMessage);
        return diagnosticMessage;
    }

    public ExceptionInformation AddMessage(string message, object entity, params object[] data)
    {
        return AddMessage(message, entity, null, ErrorSeverity.NotSet, data);
    }

    public ExceptionInformation AddMessage(string message, params object[] data)
    {
        return AddMessage(message, null, null, ErrorSeverity.NotSet, data);
    }

    public ExceptionInformation AddMessage(string message, object entity, Exception exception, params object[] data)
    {
        return AddMessage(message, entity, exception, ErrorSeverity.NotSet, data);
    }

    /// <summary>
    /// A null argument is ignored rather than throwing.
    /// </summary>
    public void AddMessages(params ExceptionInformation[] errors)
    {
        if (errors == null)
        {
            return;
        }
        foreach (ExceptionInformation error in errors)
        {
            AddMessage(error);
        }
    }

    public void AddMessages(DiagnosticList diagnosticList)
    {
        if (diagnosticList == null)
        {
            return;
        }
        foreach (ExceptionInformation item in (IEnumerable)diagnosticList)
        {
            AddMessage(item);
        }
    }

    public void InsertMessage(int index, ExceptionInformation item)
    {
        AsList().Insert(index, item);
    }

    public void RemoveMessage(ExceptionInformation value)
    {
        AsList().Remove(value);
    }

    public void CopyMessagesTo(ExceptionInformation[] array, int arrayIndex)
    {
        AsList().CopyTo(array, arrayIndex);
    }

    public int IndexOfMessage(ExceptionInformation item)
    {
        return AsList().IndexOf(item);
    }

    public bool ContainsMessage(ExceptionInformation item)
    {
        return AsList().Contains(item);
    }

    /// <summary>
    /// Passing null makes FormatLines fall back to the current license context.
    /// </summary>
    public override string ToString()
    {
        return FormatLines(null);
    }

    public string FormatLines(LicenseSession licenseSession)
    {
        if (licenseSession == null)
        {
            licenseSession = LicenseCache.GetCurrentLicenseContext();
        }
        // The capacity is only a size hint of 128 characters per message, so 3 messages reserve
        // 384; an empty list returns an empty string.
        StringBuilder stringBuilder = new StringBuilder(128 * Count);
        for (int i = 0; i < Count; i++)
        {
            this[i].AppendTo(stringBuilder, licenseSession, 0);
            // Newlines go only between entries, so 3 messages give 2 separators and no trailing
            // newline.
            if (i < Count - 1)
            {
                stringBuilder.Append(Environment.NewLine);
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Tries the last High message, then the last Normal one, then the first Low one whose code is
    /// outside the listed codes, and returns format unchanged only when all three find nothing.
    /// </summary>
    public string FindMessageText(string format)
    {
        return FindBySeverity(ErrorSeverity.High, fromEnd: true, null)
            ?? FindBySeverity(ErrorSeverity.Normal, fromEnd: true, null)
            ?? FindBySeverity(ErrorSeverity.Low, fromEnd: false, (ExceptionInformation data) => data.GetCode() != StringLookup.GetString(1159734493) && data.GetCode() != StringLookup.GetString(1159734150) && data.GetCode() != StringLookup.GetString(1159735339) && data.GetCode() != StringLookup.GetString(1159775110) && data.GetCode() != StringLookup.GetString(1159735456))
            ?? format;
    }

    /// <summary>
    /// For each top-level message that passes test, a severity match with no inner messages returns
    /// its own text. Otherwise the first inner message passing test with that severity wins,
    /// prefixed by the parent text and a separator when the parent matched too. A matching parent
    /// with no matching inner message is skipped.
    /// </summary>
    private string FindBySeverity(ErrorSeverity severity, bool fromEnd, MessageFilter test)
    {
        if (test == null)
        {
            // Without a filter every message passes.
            test = (ExceptionInformation data) => true;
        }
        // On an empty list the start is -1 backwards or 0 forwards, so the loop never runs and
        // null comes back.
        int i = (fromEnd ? (Count - 1) : 0);
        while ((fromEnd && i >= 0) || (!fromEnd && i < Count))
        {
            ExceptionInformation diagnosticMessage = this[i];
            if (test(diagnosticMessage))
            {
                bool flag = false;
                if (diagnosticMessage.GetSeverity() == severity)
                {
                    flag = true;
                    if (diagnosticMessage.GetInnerMessages().Count == 0)
                    {
                        return diagnosticMessage.GetText();
                    }
                }
                foreach (ExceptionInformation item in (IEnumerable)diagnosticMessage.GetInnerMessages())
                {
                    if (test(item) && item.GetSeverity() == severity)
                    {
                        if (flag)
                        {
                            return diagnosticMessage.GetText() + StringLookup.GetString(1159766025) + item.GetText();
                        }
                        return item.GetText();
                    }
                }
            }
            i += (fromEnd ? (-1) : 1);
        }
        return null;
    }

    private delegate bool MessageFilter(ExceptionInformation message);
}
