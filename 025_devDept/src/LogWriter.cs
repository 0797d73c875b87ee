/*
 * Appends text entries to log files in a company and product folder below the common application
 * data directory. It rolls over to a new numbered file once the newest file passes 1 MiB. A shared
 * instance is created on first use and reached through GetInstance. WriteLog picks its file
 * through GetLogFilePath, which also creates folders and deletes older files when it starts a new
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

internal sealed class LogWriter
{
	private static LogWriter instance;

	private string logDirectory;

	public LogWriter()
	{
		SetLogDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringLookup.GetString(1159762248)));
	}

	public static LogWriter GetInstance()
	{
		// Created on the first call and reused afterwards.
		return instance ?? (instance = new LogWriter());
	}

	public string GetLogDirectory()
	{
		return logDirectory;
	}

	public void SetLogDirectory(string path)
	{
		logDirectory = path;
	}

	public void WriteLog(LicenseSession data, string description)
	{
		if (data == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159762285));
		}
		if (description == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159762272));
		}
		// A null directory turns logging off without an error.
		if (GetLogDirectory() == null)
		{
			return;
		}
		string filepath = GetLogFilePath(data);
		// Makes up to three attempts. An IOException waits 3 seconds and retries the same path,
		// and after the third failure the entry is dropped silently. Other exceptions, and any
		// thrown by GetLogFilePath, propagate.
		for (int attempt = 0; attempt < 3; attempt++)
		{
			try
			{
				// Appends as UTF-8 without a byte order mark.
				StreamWriter sw = new StreamWriter(filepath, append: true, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
				try
				{
					sw.WriteLine(description);
					sw.WriteLine();
					sw.WriteLine(StringLookup.GetString(1159762299));
					sw.WriteLine();
				}
				finally
				{
					((IDisposable)sw)?.Dispose();
				}
			}
			catch (IOException)
			{
				System.Threading.Thread.Sleep(3000);
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Replaces each character listed by Path.GetInvalidPathChars, such as NUL, with an underscore.
	/// </summary>
	private string SanitizeName(string path)
	{
		StringBuilder saneFilename = new StringBuilder(path);
		List<char> invalidChars = new List<char>(Path.GetInvalidPathChars());
		for (int i = 0; i < saneFilename.Length; i++)
		{
			if (invalidChars.Contains(saneFilename[i]))
			{
				saneFilename[i] = '_';
			}
		}
		return saneFilename.ToString();
	}

	private string GetLogFilePath(LicenseSession data)
	{
		string folderPath = GetLogDirectory();
		FileInfo mostRecent = null;
		if (data.GetLicenseSettings().GetHost().GetCompany() != null)
		{
			folderPath = Path.Combine(folderPath, SanitizeName(data.GetLicenseSettings().GetHost().GetCompany()));
		}
		if (data.GetLicenseSettings().GetHost().GetProduct() != null)
		{
			folderPath = Path.Combine(folderPath, SanitizeName(data.GetLicenseSettings().GetHost().GetProduct()));
		}
		// When neither company nor product is set, the entry assembly name becomes the folder.
		if (folderPath == GetLogDirectory())
		{
			folderPath = Path.Combine(folderPath, Assembly.GetEntryAssembly().GetName().Name);
		}
		if (!Directory.Exists(folderPath))
		{
			// A freshly created folder holds no files, so the default name is returned without
			// scanning.
			Directory.CreateDirectory(folderPath);
			return Path.Combine(folderPath, StringLookup.GetString(1159762309));
		}
		List<FileInfo> files = new List<FileInfo>();
		string[] array = Directory.GetFiles(folderPath, StringLookup.GetString(1159762327));
		foreach (string text in array)
		{
			FileInfo fileInfo = new FileInfo(text);
			files.Add(fileInfo);
			if (mostRecent == null || mostRecent.LastWriteTimeUtc < fileInfo.LastWriteTimeUtc)
			{
				mostRecent = fileInfo;
			}
		}
		if (mostRecent == null)
		{
			return Path.Combine(folderPath, StringLookup.GetString(1159762309));
		}
		// Past 1048576 bytes a new file is started. The number after the first hyphen of the
		// newest file's name is incremented; with no hyphen or no number, 1 is used. For example,
		// suffix 3 gives 4. The number then rises until no file with that name exists.
		if (mostRecent.Length > 1048576)
		{
			int num = 1;
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(mostRecent.FullName);
			int num2 = fileNameWithoutExtension.IndexOf('-');
			if (num2 != -1)
			{
				if (!int.TryParse(fileNameWithoutExtension.Substring(num2 + 1), out num))
				{
					num = 1;
				}
				else
				{
					num++;
				}
			}
			string result = Path.Combine(folderPath, StringLookup.GetString(1159762338) + num + StringLookup.GetString(1159762353));
			while (File.Exists(result))
			{
				num++;
				result = Path.Combine(folderPath, StringLookup.GetString(1159762338) + num + StringLookup.GetString(1159762353));
			}
			// Every file except the newest is deleted, leaving only it and the file about to be
			// written.
			foreach (FileInfo item in files)
			{
				if (item != mostRecent)
				{
					item.Delete();
				}
			}
			return result;
		}
		return mostRecent.FullName;
	}
}
