/*
 * Logging target with trace, plus warning and error overloads that can carry an exception.
 */
using System;

internal interface ILogSink
{
	void Warning(string message);

	void Warning(string message, Exception exception);

	void Trace(string message);

	void Error(string message);

	void Error(string message, Exception exception);
}
