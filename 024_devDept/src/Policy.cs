using System.Runtime.InteropServices;
internal sealed class Policy {
	private readonly global::System.Collections.Generic.IReadOnlyList<string> names;
	private readonly bool strict;
	private readonly bool caseSensitive;
	private readonly bool verbose;
	private readonly bool debug;
	private readonly ILogWriter resolver;
	public Policy(global::System.Collections.Generic.IReadOnlyList<string> names, bool strict, bool caseSensitive, bool verbose, bool debug, ILogWriter resolver) {
		this.names = names;
		this.strict = strict;
		this.caseSensitive = caseSensitive;
		this.verbose = verbose;
		this.debug = debug;
		this.resolver = resolver;
	}
	public global::System.Collections.Generic.IReadOnlyList<string> GetNames() {
		return names;
	}
	public bool IsStrict() {
		return strict;
	}
	public bool IsCaseSensitive() {
		return caseSensitive;
	}
	public bool IsVerbose() {
		return verbose;
	}
	public bool IsDebug() {
		return debug;
	}
	public ILogWriter GetResolver() {
		return resolver;
	}
}
