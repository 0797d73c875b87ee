/*
 * Appends text entries to a log file in a per-application folder under the machine-wide
 * application-data directory, starting a new numbered file once the newest one grows past 1 MiB.
 * WriteEntry checks its arguments, asks GetLogFilePath for the target file, then makes up to three
 * write attempts with pauses between them. GetLogFilePath builds subfolders from two optional
 * values reached through the validator's options, passing each through SanitizePath. When it
 * starts a new file, it deletes every older log file in that folder. A shared instance is
 * available through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;

/// <summary>
/// Writes diagnostic entries to a size-limited log file.
/// </summary>
internal sealed class DiagnosticLog
{
	/// <summary>
	/// Created on the first GetInstance call and returned on every later call.
	/// </summary>
	private static DiagnosticLog instance;
	private string logFolder;

	/// <summary>
	/// Basic constructor.
	/// </summary>
	public DiagnosticLog()
	{
		SetLogFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TLogger"));
	}

	/// <summary>
	/// Static instance
	/// </summary>
	public static DiagnosticLog GetInstance()
	{
		if (instance == null)
			return instance = new DiagnosticLog();
		else
			return instance;
	}

	/// <summary>
	/// Retrieves the current directory where the log is saved.
	/// </summary>
	public string GetLogFolder()
	{
		return logFolder;
	}

	/// <summary>
	/// Sets the current directory where the log is saved.
	/// </summary>
	/// <param name="value"></param>
	public void SetLogFolder(string value)
	{
		logFolder = value;
	}

	/// <summary>
	/// Appends an entry to the log file, retrying when the file is busy.
	/// </summary>
	public void WriteEntry(LicenseValidator validator, string description)
	{
		if (validator == null)
			throw new ArgumentNullException(StringTable.plg(-908946173));
		if (description == null)
			throw new ArgumentNullException("description");
		// If the folder has been set to null, the entry is dropped without any error.
		if (GetLogFolder() == null)
			return;

		string path = GetLogFilePath(validator);

		// An IOException, such as the file being held by another writer, waits 3 seconds and
		// retries. After the third failure the entry is lost without an exception, while other
		// exception types still propagate.
		for (int attempt = 0; attempt < 3; attempt++)
		{
			try
			{
				using (StreamWriter writer = new StreamWriter(path, true, new UTF8Encoding(false)))
				{
                    writer.WriteLine(description);
                    writer.WriteLine();
					writer.WriteLine("---------------------------------------------------------------");
					writer.WriteLine();
					// Leaves the retry loop after a successful write, and disposing the writer
					// still flushes the text to disk.
					break;
				}
			}
			catch (IOException)
			{
				Thread.Sleep(3000);
			}
		}
	}

	private string SanitizePath(string value)
	{
		StringBuilder builder = new StringBuilder(value);
		List<char> invalidChars = new List<char>(Path.GetInvalidPathChars());
		for (int i = 0; i < builder.Length; i++)
		{
			// Each character listed by Path.GetInvalidPathChars becomes '_', so the value can be
			// used as a folder name.
			if (invalidChars.Contains(builder[i]))                               // If we match any
				builder[i] = '_';                       // Replace them w/ an underscore
		}
		return builder.ToString();
	}

	private string GetLogFilePath(LicenseValidator validator)
	{
		string folder = logFolder;
		FileInfo latest = null;

		if (validator.GetOptions().qus().xmn() != null)
			folder = Path.Combine(folder, SanitizePath(validator.GetOptions().qus().xmn()));
		if (validator.GetOptions().qus().xnb() != null)
			folder = Path.Combine(folder, SanitizePath(validator.GetOptions().qus().xnb()));

		// If neither optional value added a subfolder, the entry assembly's name is used instead,
		// which gives each application its own folder.
		if (folder == logFolder)
			folder = Path.Combine(folder, Assembly.GetEntryAssembly().GetName().Name);
		if (!Directory.Exists(folder))
		{
			// A newly created folder holds no log files, so the scan is skipped and the base file
			// name is used.
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, "TrasparentIssues.txt");
		}

		List<FileInfo> files = new List<FileInfo>();
		foreach (string fileName in Directory.GetFiles(folder, "TrasparentIssues*.txt"))
		{
			FileInfo file = new FileInfo(fileName);
			files.Add(file);
			// Picks the file with the newest last-write time, not the highest number in its name.
			if (latest == null || latest.LastWriteTimeUtc < file.LastWriteTimeUtc)
				latest = file;
		}
		if (latest == null)
			return Path.Combine(folder, "TrasparentIssues.txt");
		// A file up to 1048576 bytes (1 MiB) keeps being appended to.
		if (latest.Length <= 1048576)
			return latest.FullName;

		// If the newest file is "TrasparentIssues-4", the text after the dash parses to 4, so
		// index becomes 5. A name with no dash keeps index 1, and an unparsable suffix resets it
		// to 1.
		int index = 1;
		string baseName = Path.GetFileNameWithoutExtension(latest.FullName);
		int dash = baseName.IndexOf('-');
		if (dash != -1)
			if (int.TryParse(baseName.Substring(dash + 1), out index))
				index++;
			else
				index = 1;
		string newPath = Path.Combine(folder, "TrasparentIssues-" + index.ToString() + ".txt");
		// Skips past numbered names that already exist, so an existing file is never reused.
		while (File.Exists(newPath))
		{
			index++;
			newPath = Path.Combine(folder, "TrasparentIssues-" + index.ToString() + ".txt");
		}

		// Reference comparison keeps only the newest file, so the folder ends up holding that file
		// plus the new one once it is written.
		foreach (FileInfo file in files)
			if ((object)file != (object)latest)
				file.Delete();

		return newPath;
	}
}
