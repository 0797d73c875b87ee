/*
 * Runs a machining simulation cut as a background work unit. DoWork cuts the stock along every
 * toolpath vertex with the tool and the stored file, width and height. WorkCompleted then
 * optimizes the resulting stock and enables the timeline, with its scrollbar sized to the toolpath
 * length.
 */
using System.ComponentModel;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;

internal sealed class SimulationCutWork : devDept.WorkUnit
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal devDept.Eyeshot.Control.Manufacture Machine;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int height;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string file;

	public SimulationCutWork(devDept.Eyeshot.Control.Manufacture manufacture, int w, int h, string file)
	{
		Machine = manufacture;
		width = w;
		height = h;
		this.file = file;
	}

	public override void DoWork(BackgroundWorker worker, DoWorkEventArgs e)
	{
		// The unit itself, the worker and the event args are passed along with the cut data.
		Machine.SimulationStock.Cut(Machine.SimulationToolpath.allVertices, Machine.SimulationTool, this, worker, e, file, width, height);
	}

	public override void WorkCompleted(object arg)
	{
		// Optimize runs before the timeline is enabled, so the timeline only becomes usable after
		// the stock has been optimized.
		Machine.SimulationStock.Optimize(new CompileParams(Machine));
		Machine.SimulationTimeLine.enabled = true;
		Machine.SimulationTimeLine.ScrollBarMaximum(Machine.SimulationToolpath.Length());
	}
}
