/*
 * Runs a Setup against geometry through the SetupNode children and feeds control points to the
 * first child. The constructor leaves exactly one SetupNode, which is what LoadPaths reaches
 * through Children[0].
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Milling;

internal sealed class SetupRunner : Base
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Geometry3D geometry;

	public SetupRunner()
	{
		Children.Clear();
		Children.Add(new SetupNode());
	}

	public void ProcessSetup(Setup setup, Geometry3D geometry, SetupOptions options)
	{
		this.geometry = geometry;
		// Every child must be a SetupNode, or the cast throws.
		foreach (SourceSceneNode item in Children)
		{
			((SetupNode)item).Apply(setup, this.geometry, options);
		}
	}

	public void LoadPaths(IList<ControlPoint> points)
	{
		Children[0].Initialize();
		foreach (ControlPoint item in points)
		{
			Children[0].AddItem(item);
		}
		Children[0].Update();
	}
}
