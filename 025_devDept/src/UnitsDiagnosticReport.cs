/*
 * Prints a diagnostic report for one export record, pairing each record field with label and
 * terminator text fetched from StringLookup by numeric id. The overload that takes a StreamWriter
 * writes the main lines first to the console and then to the writer, and writes the closing lines
 * to both in turn. The other overload writes only to the console, with its own label ids and
 * unformatted numbers. In both, at most one of the jrx and jry mask lines ends the report, and jrx
 * takes precedence. Prefix and secondaryPrefix are shared static text that Prepend grows at the
 * front.
 */
using System;
using System.IO;

internal static class UnitsDiagnosticReport
{
    /// <summary>
    /// Looked up once, when the class is first initialised; GetHeader returns this cached text.
    /// </summary>
    private static string header = StringLookup.GetString(1159867680);

    /// <summary>
    /// Public and static, so any caller can read or replace it and every report shares it.
    /// </summary>
    public static string Prefix = string.Empty;

    private static string secondaryPrefix = string.Empty;

    public static string GetHeader()
    {
        return header;
    }

    /// <summary>
    /// Each call inserts at the front, so the newest text comes first: Prepend("a","x") followed by
    /// Prepend("b","y") leaves Prefix "ba" and secondaryPrefix "yx".
    /// </summary>
    public static void Prepend(string prefix, string secondary)
    {
        Prefix = Prefix.Insert(0, prefix);
        secondaryPrefix = secondaryPrefix.Insert(0, secondary);
    }

    public static void WriteReport(ModelNamespace.ExportRecord record, StreamWriter writer)
    {
        string text;
        // The same lvb call, with 40 as its last argument, opens both overloads; only this one
        // passes the writer.
        ReportFormatter.lvb(writer, StringLookup.GetString(1159911116), CollectionUtils.jfp(), 40);
        // The writer block below repeats these labels, fields and order, so any change here must
        // be mirrored there.
        Console.Write(StringLookup.GetString(1159911141) + record.jrg + StringLookup.GetString(1159729621) + record.jrd + StringLookup.GetString(1159910670));
        Console.Write(StringLookup.GetString(1159910658) + record.jrh + StringLookup.GetString(1159729621) + record.jre + StringLookup.GetString(1159910670));
        Console.Write(StringLookup.GetString(1159910699) + record.jri + StringLookup.GetString(1159729621) + record.jrf + StringLookup.GetString(1159910670));
        // From here on, each field line ends with lookup text 1159770178, except the float lines,
        // which use their own closing id.
        Console.Write(StringLookup.GetString(1159910732) + record.jrb + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159910741) + record.jra + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159910782) + record.jqq.__n3db1bf75c6db1c774521b348() + StringLookup.GetString(1159770178));
        // The uint cast means jrq prints as an unsigned number.
        Console.Write(StringLookup.GetString(1159910791) + (uint)record.jrq + StringLookup.GetString(1159770178));
        // jrk, jrm and jrn all go through the same looked-up format string.
        text = string.Format(StringLookup.GetString(1159910833), record.jrk.ToString(StringLookup.GetString(1159811407)));
        Console.Write(text + StringLookup.GetString(1159770178));
        string scaleText = string.Format(StringLookup.GetString(1159910884), record.jrm.ToString(StringLookup.GetString(1159811407)));
        // The concatenated text is itself used as the format with no arguments, so it must hold no
        // unescaped braces, or string.Format throws FormatException.
        string typeText = string.Format(StringLookup.GetString(1159910408) + record.jrn.ToString(StringLookup.GetString(1159811407)) + StringLookup.GetString(1159768733), Array.Empty<object>());
        text = scaleText + typeText;
        Console.Write(text + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159910419) + record.jrj + StringLookup.GetString(1159770178));
        // jrs, jrt and jru are cast to float before printing, so they show float precision.
        Console.Write(StringLookup.GetString(1159867717) + (float)record.jrs + StringLookup.GetString(1159910508));
        Console.Write(StringLookup.GetString(1159867758) + (float)record.jrt + StringLookup.GetString(1159910508));
        Console.Write(StringLookup.GetString(1159867767) + (float)record.jru + StringLookup.GetString(1159910508));
        writer.Write(StringLookup.GetString(1159911141) + record.jrg + StringLookup.GetString(1159729621) + record.jrd + StringLookup.GetString(1159910670));
        writer.Write(StringLookup.GetString(1159910658) + record.jrh + StringLookup.GetString(1159729621) + record.jre + StringLookup.GetString(1159910670));
        writer.Write(StringLookup.GetString(1159910699) + record.jri + StringLookup.GetString(1159729621) + record.jrf + StringLookup.GetString(1159910670));
        writer.Write(StringLookup.GetString(1159910732) + record.jrb + StringLookup.GetString(1159770178));
        writer.Write(StringLookup.GetString(1159910741) + record.jra + StringLookup.GetString(1159770178));
        writer.Write(StringLookup.GetString(1159910782) + record.jqq.__n3db1bf75c6db1c774521b348() + StringLookup.GetString(1159770178));
        writer.Write(StringLookup.GetString(1159910791) + (uint)record.jrq + StringLookup.GetString(1159770178));
        // Here the jrk line and the scale-and-type line end with WriteLine's newline instead of
        // the appended lookup text used on the console.
        text = string.Format(StringLookup.GetString(1159910833), record.jrk.ToString(StringLookup.GetString(1159811407)));
        writer.WriteLine(text);
        scaleText = string.Format(StringLookup.GetString(1159910884), record.jrm.ToString(StringLookup.GetString(1159811407)));
        typeText = string.Format(StringLookup.GetString(1159910408) + record.jrn.ToString(StringLookup.GetString(1159811407)) + StringLookup.GetString(1159768733), Array.Empty<object>());
        text = scaleText + typeText;
        writer.WriteLine(text);
        writer.Write(StringLookup.GetString(1159910419) + record.jrj + StringLookup.GetString(1159770178));
        writer.Write(StringLookup.GetString(1159867717) + (float)record.jrs + StringLookup.GetString(1159910508));
        writer.Write(StringLookup.GetString(1159867758) + (float)record.jrt + StringLookup.GetString(1159910508));
        writer.Write(StringLookup.GetString(1159867767) + (float)record.jru + StringLookup.GetString(1159910508));
        // A jrw below float.MaxValue prints jrv and jrw together; at or above it, only jrv is
        // printed, with a different closing text.
        if (record.jrw < float.MaxValue)
        {
            Console.Write(StringLookup.GetString(1159867800) + (float)record.jrv + StringLookup.GetString(1159812019) + (float)record.jrw + StringLookup.GetString(1159910592));
            writer.Write(StringLookup.GetString(1159867800) + (float)record.jrv + StringLookup.GetString(1159812019) + (float)record.jrw + StringLookup.GetString(1159910592));
        }
        else
        {
            Console.Write(StringLookup.GetString(1159867800) + (float)record.jrv + StringLookup.GetString(1159910615));
            writer.Write(StringLookup.GetString(1159867800) + (float)record.jrv + StringLookup.GetString(1159910615));
        }
        // A non-zero jrx is printed with jrz and jsa and then returns, so the jry line appears
        // only when jrx is zero.
        if ((int)record.jrx != 0)
        {
            int invalidMask = (int)record.jrx;
            Console.Write(StringLookup.GetString(1159811644) + invalidMask + StringLookup.GetString(1159729621) + record.jrz + StringLookup.GetString(1159910654));
            // jsa is written as a separate piece right after the mask line's closing text.
            Console.Write(record.jsa + StringLookup.GetString(1159770178));
            writer.Write(StringLookup.GetString(1159811644) + invalidMask + StringLookup.GetString(1159729621) + record.jrz + StringLookup.GetString(1159910654));
            writer.Write(record.jsa + StringLookup.GetString(1159770178));
            return;
        }
        // Reached only when jrx is zero; jry's line has the same shape as jrx's, with a different
        // label.
        if ((int)record.jry != 0)
        {
            int usageMask = (int)record.jry;
            Console.Write(StringLookup.GetString(1159811634) + usageMask + StringLookup.GetString(1159729621) + record.jrz + StringLookup.GetString(1159910654));
            Console.Write(record.jsa + StringLookup.GetString(1159770178));
            writer.Write(StringLookup.GetString(1159811634) + usageMask + StringLookup.GetString(1159729621) + record.jrz + StringLookup.GetString(1159910654));
            writer.Write(record.jsa + StringLookup.GetString(1159770178));
        }
    }

    /// <summary>
    /// Console-only variant: labels use different lookup ids, jrk, jrm and jrn print with their
    /// default ToString, and the mask choice uses else-if instead of an early return, with the same
    /// result.
    /// </summary>
    public static void WriteReport(ModelNamespace.ExportRecord record)
    {
        ReportFormatter.lvb(StringLookup.GetString(1159911116), CollectionUtils.jfp(), 40);
        Console.Write(StringLookup.GetString(1159867809) + record.jrg + StringLookup.GetString(1159729621) + record.jrd + StringLookup.GetString(1159910670));
        Console.Write(StringLookup.GetString(1159867846) + record.jrh + StringLookup.GetString(1159729621) + record.jre + StringLookup.GetString(1159910670));
        Console.Write(StringLookup.GetString(1159867883) + record.jri + StringLookup.GetString(1159729621) + record.jrf + StringLookup.GetString(1159910670));
        Console.Write(StringLookup.GetString(1159867400) + record.jrb + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867437) + record.jra + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867442) + record.jqq.__n3db1bf75c6db1c774521b348() + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867479) + (uint)record.jrq + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867508) + record.jrk + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867545) + record.jrm + StringLookup.GetString(1159867582) + record.jrn + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867594) + record.jrj + StringLookup.GetString(1159770178));
        Console.Write(StringLookup.GetString(1159867631) + (float)record.jrs + StringLookup.GetString(1159910508));
        Console.Write(StringLookup.GetString(1159867148) + (float)record.jrt + StringLookup.GetString(1159910508));
        Console.Write(StringLookup.GetString(1159867153) + (float)record.jru + StringLookup.GetString(1159910508));
        // The same float.MaxValue rule as in the writer overload decides whether jrw is shown.
        if (record.jrw < float.MaxValue)
        {
            Console.Write(StringLookup.GetString(1159867189) + (float)record.jrv + StringLookup.GetString(1159812019) + (float)record.jrw + StringLookup.GetString(1159910592));
        }
        else
        {
            Console.Write(StringLookup.GetString(1159867189) + (float)record.jrv + StringLookup.GetString(1159910615));
        }
        // jrx still wins over jry; both print their mask as an int, followed by jrz and jsa.
        if ((int)record.jrx != 0)
        {
            int invalidMask = (int)record.jrx;
            Console.Write(StringLookup.GetString(1159811644) + invalidMask + StringLookup.GetString(1159729621) + record.jrz + StringLookup.GetString(1159910654));
            Console.Write(record.jsa + StringLookup.GetString(1159770178));
        }
        else if ((int)record.jry != 0)
        {
            int usageMask = (int)record.jry;
            Console.Write(StringLookup.GetString(1159811634) + usageMask + StringLookup.GetString(1159729621) + record.jrz + StringLookup.GetString(1159910654));
            Console.Write(record.jsa + StringLookup.GetString(1159770178));
        }
    }
}
