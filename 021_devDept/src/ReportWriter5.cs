/*
 * Writes the fixed header and footer lines of the export output obtained from ModelExporter. The
 * header records the source file's base name, the current local date and time, the destination
 * file and folder, and the two version strings. WriteFooter writes two closing lines to the same
 * output.
 */
using System;
using System.IO;

internal sealed class ReportWriter5 {
    public ReportWriter5() {
    }

    internal static void WriteHeader(string srcFullFileName, string destFileName, string destFolder, string sLocalizedDesVersion, string srcVersion) {
        StreamWriter writer = ModelExporter.GetOutput();
        // With no output open, the whole header is skipped.
        if (writer == null) {
            return;
        }
        writer.WriteLine(StringResolver.Lookup(966177546));
        writer.WriteLine(StringResolver.Lookup(966177566));
        writer.WriteLine(StringResolver.Lookup(966177495));
        writer.WriteLine(StringResolver.Lookup(966216145));
        writer.WriteLine(StringResolver.Lookup(966216091));
        writer.WriteLine(StringResolver.Lookup(966216003));
        writer.WriteLine(StringResolver.Lookup(966216029));
        writer.WriteLine(StringResolver.Lookup(966215973));
        writer.WriteLine(StringResolver.Lookup(966215947));

        string line = StringResolver.Lookup(966215961);

        // Only the base name is kept, so "part.dwg" gives "part".
        string filename = Path.GetFileNameWithoutExtension(srcFullFileName);

        line += StringResolver.Lookup(966135370) + filename + StringResolver.Lookup(966184094);

        // Write, not WriteLine, so the file name, the timestamp and the destination file and
        // folder below all end up on one line, closed by the WriteLine that adds the folder.
        writer.Write(line);

        string year, month, date, hour, mins, secs;

        // Each part is formatted with its own looked-up format string before the parts are
        // combined.
        year = DateTime.Now.Year.ToString(StringResolver.Lookup(966215915));
        month = DateTime.Now.Month.ToString(StringResolver.Lookup(966159639));
        date = DateTime.Now.Day.ToString(StringResolver.Lookup(966159639));
        hour = DateTime.Now.Hour.ToString(StringResolver.Lookup(966159639));
        mins = DateTime.Now.Minute.ToString(StringResolver.Lookup(966159639));
        secs = DateTime.Now.Second.ToString(StringResolver.Lookup(966159639));

        string stCreationDateAndTime = string.Format(StringResolver.Lookup(966215910), year, month, date, hour, mins, secs);

        writer.Write(stCreationDateAndTime);
        writer.Write(StringResolver.Lookup(966215879), destFileName);
        writer.WriteLine(StringResolver.Lookup(966215879), destFolder);
        // The source version comes before the localized destination version in the format
        // arguments.
        writer.WriteLine(StringResolver.Lookup(966215848), srcVersion, sLocalizedDesVersion);
        writer.WriteLine(StringResolver.Lookup(966215817));
        writer.WriteLine(StringResolver.Lookup(966177516));
        writer.WriteLine(StringResolver.Lookup(966177530));
    }

    internal static void WriteFooter() {
        StreamWriter writer = ModelExporter.GetOutput();
        writer.WriteLine(StringResolver.Lookup(966177516));
        writer.WriteLine(StringResolver.Lookup(966177526));
    }
}
