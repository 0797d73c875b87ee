/*
 * Runs a range of a machining simulation as a background work unit. DoWork cuts the simulation
 * stock along the toolpath vertices between the stored first and last indices, reporting progress
 * with the given text. WorkCompleted then optimises the stock and enables the simulation timeline
 * with the toolpath's length as its duration.
 */
using System.ComponentModel;
using System.Diagnostics;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;

internal sealed class SimulationCutUnit : WorkUnit
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Manufacture Machine;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int firstIndex, lastIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string progressText;

    public SimulationCutUnit(Manufacture machine, int first, int last, string text)
    {
        Machine = machine;
        firstIndex = first;
        lastIndex = last;
        progressText = text;
    }

    public override void DoWork(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // Only the vertices from firstIndex to lastIndex are cut. The worker and event arguments
        // are passed through so Cut can report progress.
        Machine.SimulationStock.Cut(Machine.SimulationToolpath.allVertices, Machine.SimulationTool, this, worker, e, progressText, firstIndex, lastIndex);
    }

    public override void WorkCompleted(object result)
    {
        // The timeline is enabled only after the cut has finished and the stock has been
        // optimised.
        Machine.SimulationStock.Optimize(new CompileParams(Machine));
        Machine.SimulationTimeLine.enabled = true;
        Machine.SimulationTimeLine.SetDuration(Machine.SimulationToolpath.Length());
    }
}
