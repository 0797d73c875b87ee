/*
 * Immutable bundle of compilation settings: a list of defines, four flags and a log sink, all set
 * once in the constructor and read back through getters. Nothing is validated, so a null list or
 * handler is passed on as given, and the defines list is kept by reference rather than copied.
 */
using System.Collections.Generic;

internal sealed class CompileOptions
{
	private readonly IReadOnlyList<string> defines;

	private readonly bool ignoreCase;

	private readonly bool strictMode;

	private readonly bool debugInfo;

	private readonly bool optimize;

	private readonly ILogSink errorHandler;

	public CompileOptions(IReadOnlyList<string> defines, bool ignoreCase, bool strictMode, bool debugInfo, bool optimize, ILogSink errorHandler)
	{
		this.defines = defines;
		this.ignoreCase = ignoreCase;
		this.strictMode = strictMode;
		this.debugInfo = debugInfo;
		this.optimize = optimize;
		this.errorHandler = errorHandler;
	}

	public IReadOnlyList<string> GetDefines()
	{
		return defines;
	}

	public bool GetIgnoreCase()
	{
		return ignoreCase;
	}

	public bool GetStrictMode()
	{
		return strictMode;
	}

	public bool GetDebugInfo()
	{
		return debugInfo;
	}

	public bool GetOptimize()
	{
		return optimize;
	}

	public ILogSink GetErrorHandler()
	{
		return errorHandler;
	}
}
