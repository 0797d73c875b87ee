using System.Collections.Generic;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The public face of a workspace control, as seen by entities, translators and compile parameters.
	/// </summary>
	public interface IWorkspace
	{
		/// <summary>
		/// Gets the document that holds entities, blocks, layers and the other tables.
		/// </summary>
		Document Document { get; }

		/// <summary>
		/// Gets the block collection.
		/// </summary>
		BlockKeyedCollection Blocks { get; }

		/// <summary>
		/// Gets whether the wires of the entities are compiled too.
		/// </summary>
		bool CompileWires { get; }

		/// <summary>
		/// Gets the drawing context of the workspace.
		/// </summary>
		RenderContextBase RenderContext { get; }

		/// <summary>
		/// Gets the viewports of the workspace.
		/// </summary>
		IList<IViewport> Viewports { get; }

		/// <summary>
		/// Gets the viewport that has the focus.
		/// </summary>
		IViewport ActiveViewport { get; }

		/// <summary>
		/// Gets the selection settings.
		/// </summary>
		ISelectionSettings Selection { get; }

		/// <summary>
		/// Gets the turbo settings.
		/// </summary>
		ITurboSettings Turbo { get; }
	}
}
