/// <summary>
/// Carries progress, logging and error state through a meshing run.
/// </summary>
internal sealed class AdvanceResult
{
    public Configuration.MeshSource ProgressCallback;
    private readonly Configuration.MeshOptions options;
    private Configuration.ErrorCatalog.ErrorCodes errorCode;
    private Configuration.ErrorCatalog.MeshWarning interruptCode;
    private string label;
    internal WeightNode Counter = new WeightNode();
    private WeightNode parentCounter = new WeightNode();
    internal WeightNode Progress = new WeightNode();
    public string ErrorMessage = new string(new char[256]);
    public string ErrorDetail = new string(new char[256]);

    /// <summary>
    /// Initialise a new instance
    /// </summary>
    public AdvanceResult(Configuration.MeshOptions options, WeightNode counter, Configuration.ErrorCatalog.ErrorCodes errorCode, Configuration.ErrorCatalog.MeshWarning interruptCode, string errorMessage, string errorDetail, Configuration.MeshSource progressCallback)
    {
        this.options = options;
        Counter = counter;
        // A root context has no parent counter, and its own counter is the top of the progress
        // tree.
        parentCounter = null;
        Progress = counter;
        this.errorCode = errorCode;
        this.interruptCode = interruptCode;
        ErrorMessage = errorMessage;
        ErrorDetail = errorDetail;
        ProgressCallback = progressCallback;
    }

    /// <summary>
    /// Initialise a new instance using an existing instance as the starting point.
    /// </summary>
    /// <param name="parent">The existing instance.</param>
    /// <param name="counter">The counter of the new instance.</param>
    public AdvanceResult(AdvanceResult parent, WeightNode counter)
    {
        options = parent.options;
        Counter = counter;
        parentCounter = parent.Counter;
        // Children share the root Progress, so any report shows overall progress rather than the
        // child's own.
        Progress = parent.Progress;
        // Error and warning state is copied by value, so codes set later on a child never reach
        // its parent.
        errorCode = parent.errorCode;
        interruptCode = parent.interruptCode;
        ErrorMessage = parent.ErrorMessage;
        ErrorDetail = parent.ErrorDetail;
        ProgressCallback = parent.ProgressCallback;
    }

    public AdvanceResult CreateWeightedSubContext(double weight, uint steps)
    {
        // Adds a weighted child node to this counter. The new context inherits the current label.
        AdvanceResult returnValue = new AdvanceResult(this, Counter.AddChild(weight, steps)) { ProgressCallback = ProgressCallback };
        returnValue.SetLabel(GetLabel());
        return returnValue;
    }

    public AdvanceResult CreateIndexedSubContext(int index)
    {
        AdvanceResult returnValue = new AdvanceResult(this, Counter.GetChild(index)) { ProgressCallback = ProgressCallback };
        returnValue.SetLabel(GetLabel());
        return returnValue;
    }

    public void SetTotalSteps(uint limit)
    {
        Counter.RemoveChildren(limit);
    }

    public void Tick(bool bReport)
    {
        Counter.Clear();
        if (bReport) {
            ReportProgress();
        }
    }

    public void Tick(int limit, bool bReport)
    {
        Counter.Clear(limit);
        if (bReport) {
            ReportProgress();
        }
    }

    public void SetPosition(uint limit)
    {
        Counter.AddUsed(limit);
    }

    public void SetCompletedSteps(uint limit)
    {
        Counter.SetUsed(limit);
    }

    public double GetProgress()
    {
        return Progress.Evaluate();
    }

    /// <summary>
    /// Writes a message to the log when its level is low enough.
    /// </summary>
    public void Log(uint level, string message)
    {
        // Only levels 0 and 1 are written, and only when a log writer with an open stream is set.
        if (level < 2u && options.LogWriter != null && options.LogWriter.BaseStream != null) {
            options.LogWriter.Write(message);
        }
    }

    public void Log<Arg>(uint level, string message, Arg subject)
    {

    }

    public void Log<Arg1, Arg2>(uint level, string message, Arg1 subject1, Arg2 subject2)
    {

    }

    /// <summary>
    /// Get the current error type.
    /// </summary>
    public Configuration.ErrorCatalog.ErrorCodes GetErrorCode()
    {
        return errorCode;
    }

    /// <summary>
    /// Get the current warning type.
    /// </summary>
    public Configuration.ErrorCatalog.MeshWarning GetInterruptCode()
    {
        return interruptCode;
    }

    /// <summary>
    /// Does the instance suggest an error has occured?
    /// </summary>
    public bool HasError()
    {
        return errorCode != Configuration.ErrorCatalog.ErrorCodes.CM2_NO_ERROR;
    }

    /// <summary>
    /// Update the status of the instance with a new error, but not overwriting an existing error.
    /// </summary>
    public void SetErrorCode(Configuration.ErrorCatalog.ErrorCodes code, string caller, string subject)
    {
        // The first error wins. Later calls leave the code and both messages unchanged. caller and
        // subject must be non-null.
        if (errorCode == Configuration.ErrorCatalog.ErrorCodes.CM2_NO_ERROR) {
            errorCode = code;
            ErrorMessage = string.Copy(caller);
            ErrorDetail = string.Copy(subject);
        }
    }

    /// <summary>
    /// Update the status of the instance with a new warning, unless a warning or an error is already set.
    /// </summary>
    public void SetInterruptCode(Configuration.ErrorCatalog.MeshWarning code, string caller, string subject)
    {
        // The first warning wins, and no warning is recorded once an error is set. Both kinds
        // share the same message fields.
        if (interruptCode == Configuration.ErrorCatalog.MeshWarning.CM2_NO_WARNING && errorCode == Configuration.ErrorCatalog.ErrorCodes.CM2_NO_ERROR) {
            interruptCode = code;
            ErrorMessage = string.Copy(caller);
            ErrorDetail = string.Copy(subject);
        }
    }

    public void SetDataError(string caller, string subject)
    {
        SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_DATA_ERROR, caller, subject);
    }

    public void SetBoundaryError(string caller, string subject)
    {
        SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_BOUNDARY_ERROR, caller, subject);
    }

    /// <summary>
    /// Clear the error type and the error messages.
    /// </summary>
    public void ClearError()
    {
        // The interrupt code is not cleared here.
        errorCode = Configuration.ErrorCatalog.ErrorCodes.CM2_NO_ERROR;
        ErrorMessage = string.Copy(string.Empty);
        ErrorDetail = string.Copy(string.Empty);
    }

    /// <summary>
    /// Reports the progress to the callback.
    /// </summary>
    /// <returns>true if the callback asked to stop.</returns>
    public bool ReportProgress()
    {
        bool interrupted = false;
        if (options.UseTimer && Progress != null) {
            double progress = GetProgress();
            // The callback must be set whenever UseTimer is on. The percentage is truncated, so
            // 0.996 reports 99. A false return asks to stop.
            if (!ProgressCallback.Invoke(GetLabel(), (int)(progress * 100.0))) {
                interrupted = true;
            }
        }
        return interrupted;
    }

    /// <summary>
    /// Perform a progress report and set an interruption when the callback asks to stop.
    /// </summary>
    /// <returns>true if an error or an interruption has occured.</returns>
    public bool CheckInterrupted()
    {
        // Once an error or an interruption is recorded, the callback is no longer invoked.
        if (errorCode == Configuration.ErrorCatalog.ErrorCodes.CM2_NO_ERROR && interruptCode != Configuration.ErrorCatalog.MeshWarning.CM2_INTERRUPTION && ReportProgress()) {
            interruptCode = Configuration.ErrorCatalog.MeshWarning.CM2_INTERRUPTION;
            ErrorMessage = string.Copy(StringResources.GetString(922883730));
            ErrorDetail = string.Copy(string.Empty);
        }
        return HasError() || interruptCode == Configuration.ErrorCatalog.MeshWarning.CM2_INTERRUPTION;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }
}
