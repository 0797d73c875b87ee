/*
 * Runs a validation delegate on a background thread that starts in the constructor. The worker
 * registers itself with the validator for the length of the run. GetResult blocks on Join until
 * Run has finished, unless the work was canceled. Cancel aborts the thread and raises the
 * completion handler itself.
 */
using System;
using System.Threading;
using ZaltaVex.Licensing.v5;

internal sealed class ValidationWorker
{
	private bool canceled;
	private readonly EventHandler completed;
	private readonly Thread thread;
	private readonly LicenseValidator validator;
	private readonly bool reportErrors;
	private readonly LicenseValidator3 validation;
	private readonly object[] arguments;
	private ValidationResult result;
	private bool finished;
	private Exception error;

	/// <summary>
	/// Registers before the thread starts, so the RemoveAuthState in Run's finally block always
	/// follows the add.
	/// </summary>
	public ValidationWorker(LicenseValidator3 validation, LicenseValidator validator, bool reportErrors, object[] arguments, EventHandler completed)
	{
		validator.AddAuthState(this);
		this.completed = completed;
		this.validator = validator;
		this.reportErrors = reportErrors;
		this.validation = validation;
		this.arguments = arguments;
		thread = new Thread(new ThreadStart(Run));
		thread.Start();
	}

	public bool IsFinished()
	{
		return finished;
	}

	public Exception GetError()
	{
		return error;
	}

	private void Run()
	{
		try
		{
			result = validation.Invoke(validator, reportErrors, arguments);
			finished = true;
		}
		catch (Exception ex)
		{
			// Only reports when reportErrors is set. An abort is reported at low severity and only
			// if Cancel did not cause it; any other exception is reported at high severity. Any
			// exception also sets canceled, so GetResult then returns Canceled.
			if (reportErrors)
			{
				if (ex is ThreadAbortException)
				{
					if (!canceled)
					{
						validator.ReportError(StringTable.Get(-908947718), null, ex, ErrorSeverity.Low, Array.Empty<object>());
					}
				}
				else
				{
					validator.ReportError(StringTable.Get(-908947168), null, ex, ErrorSeverity.High, Array.Empty<object>());
				}
			}
			error = ex;
			canceled = true;
			finished = true;
		}
		finally
		{
			// The handler runs on success and on failure. After Cancel, it can run both from
			// Cancel and from this block.
			if (completed != null)
			{
				completed.Invoke(this, EventArgs.Empty);
			}
			validator.RemoveAuthState(this);
		}
	}

	public void Cancel()
	{
		canceled = true;
		thread.Abort();
		try
		{
			finished = true;
			if (completed != null)
			{
				completed.Invoke(this, EventArgs.Empty);
			}
		}
		catch (Exception ex)
		{
			if (reportErrors)
			{
				validator.ReportError(StringTable.Get(-908947168), null, ex, ErrorSeverity.High, Array.Empty<object>());
			}
		}
	}

	/// <summary>
	/// canceled is checked before waiting, so a canceled worker returns at once without joining the
	/// thread.
	/// </summary>
	public ValidationResult GetResult()
	{
		if (canceled)
		{
			return ValidationResult.Canceled;
		}
		if (!finished)
		{
			thread.Join();
		}
		return result;
	}
}
