/*
 * Runs a validation callback on its own thread, which starts as soon as the worker is built.
 * Callers read the outcome through IsFinished, GetError and GetResult. The worker registers with
 * the session as an observer on creation and removes itself when Run ends, which is also when the
 * completed handler is raised. Cancel marks the worker canceled and aborts the thread. GetResult
 * waits for the thread unless it is finished or canceled.
 */
using System;
using System.Threading;
using ZaltaVex.Licensing.v5;

internal sealed class ValidationWorker
{
    private bool canceled;
    private readonly EventHandler completed;
    private readonly Thread thread;
    private readonly LicenseSession session;
    private readonly bool reportErrors;
    private readonly ValidationCallback callback;
    private readonly object[] arguments;
    private ValidationResult result;
    private bool finished;
    private Exception error;
    public ValidationWorker(ValidationCallback callback, LicenseSession session, bool reportErrors, object[] arguments, EventHandler completed)
    {
        // Registers before the thread starts; the finally block in Run removes the registration.
        session.AddObserver(this);
        this.completed = completed;
        this.session = session;
        this.reportErrors = reportErrors;
        this.callback = callback;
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
            result = callback.Invoke(session, reportErrors, arguments);
            finished = true;
            return;
        }
        catch (Exception ex)
        {
            if (reportErrors)
            {
                // An abort caused by Cancel goes unreported, because Cancel sets canceled before
                // aborting. Any other abort is reported at low severity, and other exceptions at
                // high severity.
                if (ex is ThreadAbortException)
                {
                    if (!canceled)
                    {
                        session.ReportError(StringLookup.GetString(1159765901), null, ex, ErrorSeverity.Low);
                    }
                }
                else
                {
                    session.ReportError(StringLookup.GetString(1159762817), null, ex, ErrorSeverity.High);
                }
            }

            error = ex;
            // A failed callback is treated as canceled, so GetResult returns Canceled while the
            // exception stays available from GetError.
            canceled = true;
            finished = true;
            return;
        }
        finally
        {
            if (completed != null)
            {
                completed.Invoke(this, EventArgs.Empty);
            }

            session.RemoveObserver(this);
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
                session.ReportError(StringLookup.GetString(1159762817), null, ex, ErrorSeverity.High);
            }
        }
    }
    public ValidationResult GetResult()
    {
        // Checked first, so a canceled or failed run returns Canceled without waiting.
        if (canceled)
        {
            return ValidationResult.Canceled;
        }

        if (!finished)
        {
            // Blocks until Run ends; result is set only when the callback returned normally.
            thread.Join();
        }

        return result;
    }
}
