/*
 * Runs a stock-cutting simulation as a background work unit. DoWork cuts the simulation stock
 * along all vertices of the simulation toolpath with the simulation tool. WorkCompleted then
 * optimizes the stock, enables the timeline and passes it the toolpath length.
 */
using devDept;

internal sealed class SimulationCutUnit : WorkUnit
{
    internal devDept.Eyeshot.Control.Manufacture ManufactureControl;

    private int progressUpdateRate;
    private int geometryUpdateRate;
    private string unitSizeString;

    public SimulationCutUnit(devDept.Eyeshot.Control.Manufacture manufacture, int progressUpdateRate, int geometryUpdateRate, string unitSizeString)
    {
        ManufactureControl = manufacture;
        this.progressUpdateRate = progressUpdateRate;
        this.geometryUpdateRate = geometryUpdateRate;
        this.unitSizeString = unitSizeString;
    }

    public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
    {
        // Passes itself, the worker and the event args, plus the unit string and update rates
        // stored by the constructor, straight through to Cut.
        ManufactureControl.SimulationStock.Cut(ManufactureControl.SimulationToolpath.allVertices, ManufactureControl.SimulationTool, this, worker, e, unitSizeString, progressUpdateRate, geometryUpdateRate);
    }

    public override void WorkCompleted(object result)
    {
        ManufactureControl.SimulationStock.Optimize(new devDept.Eyeshot.CompileParams(ManufactureControl));
        ManufactureControl.SimulationTimeLine.enabled = true;
        ManufactureControl.SimulationTimeLine.fpo(ManufactureControl.SimulationToolpath.Length());
    }
}
