using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;

/// <summary>
///   Writes log files; log folder is created in Common Application Data.
///   A log file grows up to 1 Mb, then a new indexed file is started and the older ones are deleted.
/// </summary>
internal sealed class DiagnosticLog
{
    #region Properties
    // Singleton instance
    private static DiagnosticLog _instance;

    /// <summary>
    /// Null means logging is off: WriteEntry returns without writing until a folder is set.
    /// </summary>
    private string _currentPath = null;
    #endregion


    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public DiagnosticLog()
    {
        this.SetLogDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringResolver.Lookup(966144970)));
    }
    #endregion


    #region Methods
    /// <summary>
    ///   Returns the shared instance
    /// </summary>
    public static DiagnosticLog GetInstance()
    {
        // Lazy creation with no lock, so two threads calling first at the same time can each build
        // an instance.
        return _instance ?? (_instance = new DiagnosticLog());
    }

    /// <summary>
    /// Gets the log file folder
    /// </summary>
    public string GetLogDirectory()
    {
        return _currentPath;
    }

    /// <summary>
    /// Sets the log file folder
    /// </summary>
    /// <param name="value">The log folder</param>
    public void SetLogDirectory(string value)
    {
        _currentPath = value;
    }

    /// <summary>
    ///   Log file writer utility
    /// </summary>
    public void WriteEntry(LicenseValidator2 helper, string message)
    {
        if (helper == null)
            throw new ArgumentNullException(StringResolver.Lookup(966144983));
        if (message == null)
            throw new ArgumentNullException(StringResolver.Lookup(966144930));
        // A null folder turns logging off silently rather than failing.
        if (GetLogDirectory() == null)
            return;

        // the log file has a name
        string sFullPath = GetLogFileName(helper);

        // At most three attempts; an IOException waits three seconds and retries, so a locked file
        // can delay the caller by up to nine seconds and the entry is then dropped.
        for (int i = 0; i < 3; ++i)
        {
            try
            {
                // Opened in append mode; UTF8Encoding(false) keeps a byte order mark out of the
                // middle of an existing file.
                using (StreamWriter w = new StreamWriter(sFullPath, true, new UTF8Encoding(false)))
                {
                    w.WriteLine(message);
                    w.WriteLine();
                    w.WriteLine(StringResolver.Lookup(966144957));
                    w.WriteLine();
                }
            }
            catch (IOException)
            {
                // the file may be opened by some other writer: wait and try again
                Thread.Sleep(3000);
                continue;
            }

            // Reached only after a successful write, which ends the retries.
            break;
        }
    }

    /// <summary>
    ///   Replaces the characters that are not allowed in a path
    /// </summary>
    private string SanitizePath(string name)
    {
        StringBuilder sb = new StringBuilder(name);
        // Only path characters are replaced, not file name characters, so a separator in a setting
        // still adds a folder level.
        List<char> invalidChars = new List<char>(Path.GetInvalidPathChars());
        for (int i = 0; i < sb.Length; ++i)
        {
            if (invalidChars.Contains(sb[i]))
                sb[i] = '_';
        }
        return sb.ToString();
    }

    /// <summary>
    ///   Returns a valid name for log file to write, if necessary adding increasing index to file name
    /// </summary>
    private string GetLogFileName(LicenseValidator2 helper)
    {
        string logPath = GetLogDirectory();

        FileInfo wFile = null;

        if (helper.GetOptions().GetSettings().GetFileName() != null)
            logPath = System.IO.Path.Combine(logPath, SanitizePath(helper.GetOptions().GetSettings().GetFileName()));

        if (helper.GetOptions().GetSettings().GetProgramName() != null)
            logPath = Path.Combine(logPath, SanitizePath(helper.GetOptions().GetSettings().GetProgramName()));

        // With neither a file name nor a program name set, the entry assembly name picks the
        // subfolder. GetEntryAssembly can return null when called from unmanaged code.
        if (logPath == GetLogDirectory())
            logPath = Path.Combine(logPath, Assembly.GetEntryAssembly().GetName().Name);

        if (!Directory.Exists(logPath))
        {
            Directory.CreateDirectory(logPath);
            // A newly created folder holds no logs, so the base name is returned without scanning.
            return System.IO.Path.Combine(logPath, StringResolver.Lookup(966144911)); // there are no log files, return the base name
        }

        IList<FileInfo> logFilesInfo = new List<FileInfo>();

        // which log file has the latest LastWriteTimeUtc?
        foreach (string item in Directory.GetFiles(logPath, StringResolver.Lookup(966144913)))
        {
            FileInfo infoLog = new FileInfo(item);
            logFilesInfo.Add(infoLog);

            // The newest file by write time is the one to keep writing to, whatever its name.
            if (wFile == null || wFile.LastWriteTimeUtc < infoLog.LastWriteTimeUtc)
                wFile = infoLog;
        }

        if (wFile == null)
            return System.IO.Path.Combine(logPath, StringResolver.Lookup(966144911)); // there are no log files, return the base name

        // only if the latest log file is bigger than 1 Mb an index is raised in its file name
        long MaxSize = 1048576L; // 1 Mb
        // At most 1048576 bytes (1 Mb) the newest file stays in use; only a larger one starts a
        // new indexed file.
        if (wFile.Length <= MaxSize)
            return wFile.FullName;

        int index = 1;
        string compound = Path.GetFileNameWithoutExtension(wFile.FullName);
        // The index is read after the first dash in the name, so a file ending in "-3" leads to
        // index 4. A name without a dash, or with text that is not a number, restarts at 1.
        int bar = compound.IndexOf('-');
        if (bar != -1)
        {
            if (!int.TryParse(compound.Substring(bar + 1), out index))
                index = 1;
            else
                ++index;
        }

        string logFileName = System.IO.Path.Combine(logPath, StringResolver.Lookup(966144868) + index.ToString() + StringResolver.Lookup(966144883));

        // Notice: Must check again for log file name duplication during increasing
        while (File.Exists(logFileName))
        {
            ++index;
            logFileName = System.IO.Path.Combine(logPath, StringResolver.Lookup(966144868) + index.ToString() + StringResolver.Lookup(966144883));
        }

        // delete the previous log files, not the latest one
        foreach (FileInfo item in logFilesInfo)
            if (!ReferenceEquals(item, wFile))
                item.Delete();

        return logFileName;
    }
    #endregion
}
