using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace devDept.Diagnostic
{
	/// <summary>
	/// Process-wide diagnostic log. Entries at or above the level of <see cref="TraceSwitch"/> (Off unless
	/// the application configuration or a caller raises it) are appended to <see cref="FilePath"/>.
	/// </summary>
	public sealed class Logger
	{
		private static readonly Lazy<Logger> instance = new Lazy<Logger>(() => new Logger());

		private readonly object sync = new object();

		/// <summary>Gets the shared logger.</summary>
		public static Logger Instance => instance.Value;

		/// <summary>Scopes opened by the callers (pushed on entry, popped on exit).</summary>
		public readonly ConcurrentStack<bool> stack = new ConcurrentStack<bool>();

		private Logger()
		{
			Id = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + "-" + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
			FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "devDept", "Logs", Id + ".log");
		}

		/// <summary>Identifies this log session; it is also the name of the log file.</summary>
		public string Id { get; }

		/// <summary>Full path of the log file.</summary>
		public string FilePath { get; }

		/// <summary>Level filter; its initial value is read from the &lt;switches&gt; section of the application configuration.</summary>
		public TraceSwitch TraceSwitch { get; } = new TraceSwitch("devDept.Diagnostic", "Diagnostic log level", "Off");

		/// <summary>Current level of <see cref="TraceSwitch"/>.</summary>
		public TraceLevel TraceLevel => TraceSwitch.Level;

		/// <summary>When true, the viewport keeps back buffer images for diagnosis.</summary>
		public bool CaptureBackbufferImages { get; set; }

		/// <summary>When true, the viewport draws its diagnostic overlay.</summary>
		public bool DisplayDiagnosticInfo { get; set; }

		/// <summary>Line written between log sections.</summary>
		public string GetSeparator()
		{
			return new string('-', 80) + Environment.NewLine;
		}

		/// <summary>Writes a section header describing the session, process and machine.</summary>
		public void WriteHeader()
		{
			if (TraceLevel == TraceLevel.Off)
				return;

			StringBuilder sb = new StringBuilder();
			sb.Append(GetSeparator());
			sb.AppendLine("Session: " + Id);
			sb.AppendLine("Started: " + DateTime.Now.ToString("u", CultureInfo.InvariantCulture));
			sb.AppendLine("Process: " + Process.GetCurrentProcess().ProcessName + (Environment.Is64BitProcess ? " (64 bit)" : " (32 bit)"));
			sb.AppendLine("Runtime: " + Environment.Version);
			sb.AppendLine("OS version: " + MachineInfo.OsVersion);
			sb.AppendLine("Processors: " + Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture));
			sb.AppendLine("Trace level: " + TraceLevel);
			sb.Append(GetSeparator());
			Append(sb.ToString());
		}

		public void Trace(string message, params object[] args) => Write(TraceLevel.Verbose, null, message, null, args);

		public void Trace(string instanceId, string message, params object[] args) => Write(TraceLevel.Verbose, instanceId, message, null, args);

		public void Info(string message, params object[] args) => Write(TraceLevel.Info, null, message, null, args);

		public void Info(string instanceId, string message, params object[] args) => Write(TraceLevel.Info, instanceId, message, null, args);

		public void Warn(string message, Exception exception, params object[] args) => Write(TraceLevel.Warning, null, message, exception, args);

		public void Warn(string instanceId, string message, params object[] args) => Write(TraceLevel.Warning, instanceId, message, null, args);

		public void Error(string message, Exception exception, params object[] args) => Write(TraceLevel.Error, null, message, exception, args);

		public void Error(string instanceId, string message, Exception exception = null) => Write(TraceLevel.Error, instanceId, message, exception, null);

		private void Write(TraceLevel level, string instanceId, string message, Exception exception, object[] args)
		{
			if (level > TraceLevel)
				return;

			if (args != null && args.Length > 0)
				message = string.Format(CultureInfo.InvariantCulture, message, args);

			StringBuilder sb = new StringBuilder();
			sb.Append(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture));
			sb.Append(' ').Append(level.ToString().ToUpperInvariant());
			sb.Append(" [").Append(System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture)).Append(']');
			if (instanceId != null)
				sb.Append(" <").Append(instanceId).Append('>');
			sb.Append(' ').AppendLine(message);
			if (exception != null)
				sb.AppendLine(exception.ToString());
			Append(sb.ToString());
		}

		private void Append(string text)
		{
			lock (sync)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.AppendAllText(FilePath, text, Encoding.UTF8);
			}
		}
	}
}
