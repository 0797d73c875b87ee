internal sealed class ReportWriter2 : object
{
    public ReportWriter2()
    {
    }

    internal static void WriteHeader(string iin, string bDXAPIVersion, string revisionNumber, string autoVersion, string owner, System.IO.StreamWriter w)
    {
        // A null writer makes the header a no-op, but WriteFooter has no such check.
        if (w == null)
        {
            return;
        }
        w.WriteLine(StringResources.GetString(923145228));
        w.WriteLine(StringResources.GetString(923145208));
        w.WriteLine(StringResources.GetString(923168615));
        w.WriteLine(StringResources.GetString(923145194));
        w.WriteLine(StringResources.GetString(923145136));
        w.WriteLine(StringResources.GetString(923145080));
        w.WriteLine(StringResources.GetString(923145070));
        string sectionString = StringResources.GetString(923145024);
        string fileName = System.IO.Path.GetFileName(iin);
        sectionString = string.Concat(new string[]
        {
            sectionString,
            StringResources.GetString(923163797),
            fileName,
            StringResources.GetString(923147986)
        });
        w.Write(sectionString);
        // The current time is read separately for each field, so fields can come from different
        // seconds if the clock rolls over in between.
        string year = System.DateTime.Now.Year.ToString(StringResources.GetString(923145007));
        string month = System.DateTime.Now.Month.ToString(StringResources.GetString(923144996));
        string day = System.DateTime.Now.Day.ToString(StringResources.GetString(923144996));
        string hour = System.DateTime.Now.Hour.ToString(StringResources.GetString(923144996));
        string minute = System.DateTime.Now.Minute.ToString(StringResources.GetString(923144996));
        string second = System.DateTime.Now.Second.ToString(StringResources.GetString(923144996));
        string timeString = string.Concat(new string[] { StringResources.GetString(923163797), year, StringResources.GetString(923172393), month, StringResources.GetString(923172393), day, StringResources.GetString(923160620), hour, StringResources.GetString(923144987), minute, StringResources.GetString(923144987), second, StringResources.GetString(923147986) });
        w.Write(timeString);
        w.Write(StringResources.GetString(923144979), bDXAPIVersion);
        w.Write(StringResources.GetString(923144979), revisionNumber);
        w.WriteLine(StringResources.GetString(923144964), owner, autoVersion);
        w.WriteLine(StringResources.GetString(923144933));
        w.WriteLine(StringResources.GetString(923144887));
        w.WriteLine(StringResources.GetString(923144873));
    }

    internal static void WriteFooter(System.IO.StreamWriter w)
    {
        w.WriteLine(StringResources.GetString(923144887));
        w.WriteLine(StringResources.GetString(923144861));
    }
}
