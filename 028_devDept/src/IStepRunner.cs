/// <summary>
/// Runs one step on a document and control with a string argument, returning its outcome.
/// </summary>
internal interface IStepRunner
{
    TaskOutcome Execute(Document document, ControlBase control, string argument);
}
