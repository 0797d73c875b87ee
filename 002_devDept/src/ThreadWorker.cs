/*
 * Runs a subclass's Execute on a new background STA thread named by ToString(), and RunAndWait
 * blocks the caller until that run ends. On an exception, Run rethrows if throwOnError is set;
 * otherwise it waits one second and retries once, and logs the first exception if the retry also
 * throws.
 */
using System;
using System.Threading;

internal abstract class ThreadWorker
{
    protected ThreadWorker()
    {
    }

    public void Start2()
    {
        var thread =
            new
                Thread(Run);
        thread.SetApartmentState(
            ApartmentState
                .STA);
        thread.IsBackground =
            true;
        thread.Name =
            ToString();
        thread.Start();
    }

    public void RunAndWait()
    {
        Start2();
        done.WaitOne();
    }

    private void Run()
    {
        try
        {
            Execute();
        }
        catch (Exception ex)
        {
            if (throwOnError)
            {
                throw;
            }

            try
            {
                Thread.Sleep(1000);
                Execute();
            }
            catch
            {
                ErrorLogger.Log(ex);
            }
        }
        finally
        {
            // Set on every path, including a rethrow, so RunAndWait is released even when the run
            // fails.
            done.Set();
        }
    }

    protected abstract void Execute();

    public bool GetThrowOnError()
    {
        return
            throwOnError;
    }

    public void SetThrowOnError(bool value)
    {
        throwOnError = value;
    }

    private readonly ManualResetEvent done =
        new ManualResetEvent(false);

    private bool throwOnError;
}
