/*
 * Runs a target invocation on a new thread as soon as it is built, and stays registered with the
 * validator as a usage subscriber until the run ends. The worker stores the result or the
 * exception, sets finished and raises the completed handler. Cancel aborts the thread and raises
 * completed itself. WaitForResult blocks on the thread unless the task was canceled.
 */
using System;
using System.Threading;
using ZaltaVex.Licensing.v5;

internal sealed class BackgroundTask
{
    /// <summary>
    /// Set by Cancel and also by any exception in Run, so a failed run also reads as canceled.
    /// </summary>
    private bool canceled;
    private readonly EventHandler completed;
    private readonly Thread thread;
    private readonly LicenseValidator2 validator;
    private readonly bool reportErrors;
    private readonly InvocationTarget target;
    private readonly object[] arguments;
    private ValidationResult result;
    private bool finished;
    private Exception error;

    public BackgroundTask(InvocationTarget target, LicenseValidator2 validator, bool reportErrors, object[] arguments, EventHandler completed)
    {
        validator.AddUsageSubscriber(this);
        this.completed = completed;
        this.validator = validator;
        this.reportErrors = reportErrors;
        this.target = target;
        this.arguments = arguments;
        thread = new Thread(Run);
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

    /// <summary>
    /// Errors are reported only when reportErrors is set; an abort is reported at low severity, and
    /// only when Cancel did not cause it.
    /// </summary>
    private void Run()
    {
        try
        {
            result = target.Invoke(validator, reportErrors, arguments);
            finished = true;
        }
        catch (Exception ex)
        {
            if (reportErrors)
            {
                if (ex is ThreadAbortException)
                {
                    if (!canceled)
                    {
                        validator.ReportError(StringResolver.Lookup(966141998), null, ex, ErrorSeverity.Low, new object[0]);
                    }
                }
                else
                {
                    validator.ReportError(StringResolver.Lookup(966146036), null, ex, ErrorSeverity.High, new object[0]);
                }
            }
            error = ex;
            canceled = true;
            finished = true;
        }
        finally
        {
            if (completed != null)
            {
                completed(this, EventArgs.Empty);
            }
            validator.RemoveUsageSubscriber(this);
        }
    }

    /// <summary>
    /// The flag is set before the abort, so Run's handler sees canceled and skips the low-severity
    /// report.
    /// </summary>
    public void Cancel()
    {
        canceled = true;
        thread.Abort();
        try
        {
            finished = true;
            if (completed != null)
            {
                completed(this, EventArgs.Empty);
            }
        }
        catch (Exception ex)
        {
            if (reportErrors)
            {
                validator.ReportError(StringResolver.Lookup(966146036), null, ex, ErrorSeverity.High, new object[0]);
            }
        }
    }

    /// <summary>
    /// Returns Canceled without joining once the flag is set; otherwise it joins only when the
    /// worker has not finished.
    /// </summary>
    public ValidationResult WaitForResult()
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
