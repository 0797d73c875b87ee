/*
 * Runs a named action on an item only when a.abei().xup() is at least the configured minimum
 * depth. Below that depth it calls a.abei().xuv() instead and skips the action. Both the name and
 * the action are required, and ToString returns the name.
 */
using System;

internal sealed class PipelineStage
{
    readonly int minimumDepth;
    readonly Action<clc> action;
    readonly string stageName;

    public PipelineStage(string name, int minItemDepth, Action<clc> execute)
    {
        if (name == null)
            throw new ArgumentNullException(StringTable.lha(873861380));
        stageName = name;
        minimumDepth = minItemDepth;
        action = execute ?? throw new ArgumentNullException(StringTable.lha(873861491));
    }

    public string GetName()
    {
        return stageName;
    }
    [System.Diagnostics.DebuggerStepThrough()]
    public void Process(clc a)
    {
        if (a == null)
            throw new ArgumentNullException(StringTable.lha(873861502));
        if (a.abei().xup() < minimumDepth)
            a.abei().xuv();
        else
            action(a);
    }

    public override string ToString()
    {
        return GetName();
    }
}
