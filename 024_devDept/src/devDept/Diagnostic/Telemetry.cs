using System;
using System.Collections.Concurrent;

namespace devDept.Diagnostic
{
	/// <summary>
	/// Counts, for this process, how many times each feature of each module is used, and traces every use to the <see cref="Logger"/>.
	/// Nothing is sent anywhere.
	/// </summary>
	public sealed class Telemetry
	{
		/// <summary>Module a recorded feature belongs to.</summary>
		public enum moduleType
		{
			WPF,
			VolumeBoolean
		}

		private static readonly Lazy<Telemetry> instance = new Lazy<Telemetry>(() => new Telemetry());

		private readonly ConcurrentDictionary<string, int> usages = new ConcurrentDictionary<string, int>();

		/// <summary>Gets the shared instance.</summary>
		public static Telemetry Instance => instance.Value;

		private Telemetry()
		{
		}

		/// <summary>Records one use of <paramref name="feature"/> in <paramref name="module"/>.</summary>
		public void AddUsage(string feature, moduleType module)
		{
			string key = module + "/" + feature;
			int count = usages.AddOrUpdate(key, 1, (k, n) => n + 1);
			Logger.Instance.Trace(string.Format("Usage {0} #{1}", key, count));
		}
	}
}
