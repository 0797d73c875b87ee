/*
 * Builds an immutable set of font-reading dependencies in two steps. Callers fill a mutable
 * ReadContext through its setters, then call Build. The ServiceHost constructor copies each
 * reference once and rejects missing required parts.
 */
using System;

internal sealed class ServiceHost {
	/// <summary>
	/// Mutable holder with no validation of its own; the ServiceHost constructor checks its
	/// contents when Build is called.
	/// </summary>
	internal sealed class ReadContext {
		private GlyphLoader clock;
		private FontHeaderTable options;
		private FontMetricsRecord logSink;
		private MetricsEntry cache;
		private GlyphOffsets scheduler;
		private SizedItem resolver;
		private FontFileHeader registry;
		private CMapTable metrics;
		private KerningTable store;
		private TransportInfo transport;
		private FontHeaderBase context;
		public GlyphLoader GetClock() {
			return clock;
		}
		public void SetClock(GlyphLoader a) {
			clock = a;
		}
		public FontHeaderTable GetOptions() {
			return options;
		}
		public void SetOptions(FontHeaderTable a) {
			options = a;
		}
		public FontMetricsRecord GetLogSink() {
			return logSink;
		}
		public void SetLogSink(FontMetricsRecord a) {
			logSink = a;
		}
		public MetricsEntry GetCache() {
			return cache;
		}
		public void SetCache(MetricsEntry a) {
			cache = a;
		}
		public GlyphOffsets GetScheduler() {
			return scheduler;
		}
		public void SetScheduler(GlyphOffsets a) {
			scheduler = a;
		}
		public SizedItem GetResolver() {
			return resolver;
		}
		public void SetResolver(SizedItem a) {
			resolver = a;
		}
		public FontFileHeader GetRegistry() {
			return registry;
		}
		public void SetRegistry(FontFileHeader a) {
			registry = a;
		}
		public CMapTable GetMetrics() {
			return metrics;
		}
		public void SetMetrics(CMapTable a) {
			metrics = a;
		}
		public KerningTable GetStore() {
			return store;
		}
		public void SetStore(KerningTable a) {
			store = a;
		}
		public TransportInfo GetTransport() {
			return transport;
		}
		public void SetTransport(TransportInfo a) {
			transport = a;
		}
		public FontHeaderBase GetContext() {
			return context;
		}
		public void SetContext(FontHeaderBase a) {
			context = a;
		}
		/// <summary>
		/// Each call makes a new ServiceHost from the context's current values. Setter calls after
		/// Build leave an existing host unchanged, although the referenced objects themselves are
		/// shared.
		/// </summary>
		public ServiceHost Build() {
			return new ServiceHost( this );
		}
	}
	private readonly FontHeaderTable options;
	private readonly GlyphLoader clock;
	private readonly FontMetricsRecord logSink;
	private readonly MetricsEntry cache;
	private readonly GlyphOffsets scheduler;
	private readonly SizedItem resolver;
	private readonly TransportInfo transport;
	private readonly FontFileHeader registry;
	private readonly CMapTable metrics;
	private readonly KerningTable store;
	private readonly FontHeaderBase context;
	/// <summary>
	/// Only options, logSink and resolver are required; a null for any of them throws
	/// ArgumentException. Every other field may stay null, so callers of their getters must handle
	/// null.
	/// </summary>
	internal ServiceHost(ServiceHost.ReadContext a) {
		if (a == null)
			throw new ArgumentNullException( ResourceStrings.GetString( 984704373 ) );
		options = a.GetOptions() ?? throw new ArgumentException( ResourceStrings.GetString( 984704366 ) );
		clock = a.GetClock();
		logSink = a.GetLogSink() ?? throw new ArgumentException( ResourceStrings.GetString( 984704315 ) );
		cache = a.GetCache();
		scheduler = a.GetScheduler();
		resolver = a.GetResolver() ?? throw new ArgumentException( ResourceStrings.GetString( 984704504 ) );
		transport = a.GetTransport();
		registry = a.GetRegistry();
		metrics = a.GetMetrics();
		store = a.GetStore();
		context = a.GetContext();
	}
	public FontHeaderTable GetOptions() {
		return options;
	}
	internal GlyphLoader GetClock() {
		return clock;
	}
	public FontMetricsRecord GetLogSink() {
		return logSink;
	}
	public MetricsEntry GetCache() {
		return cache;
	}
	public GlyphOffsets GetScheduler() {
		return scheduler;
	}
	internal SizedItem GetResolver() {
		return resolver;
	}
	public TransportInfo GetTransport() {
		return transport;
	}
	public FontFileHeader GetRegistry() {
		return registry;
	}
	public CMapTable GetMetrics() {
		return metrics;
	}
	internal KerningTable GetStore() {
		return store;
	}
	public FontHeaderBase GetContext() {
		return context;
	}
}
