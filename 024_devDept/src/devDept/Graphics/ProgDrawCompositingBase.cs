using System.Drawing;

namespace devDept.Graphics
{
	/// <summary>
	/// Off-screen targets of the progressive drawing: each batch of entities is drawn into one of
	/// them and the targets are merged into the back buffer at the end. Every renderer supplies its
	/// own targets.
	/// </summary>
	public abstract class ProgDrawCompositingBase
	{
		/// <summary>
		/// The off-screen targets.
		/// </summary>
		public enum progDrawFrameBuffer
		{
			Main,
			Init,
			Scene,
			CurrentOnscreenClear,
			FinalStitch,
			Polygons,
			Wire,
			Frozen,
			Deg,
			progMouseEventBuffer
		}

		/// <summary>
		/// Creates the targets for the render context; false when they cannot be made.
		/// </summary>
		public abstract bool Init(RenderContextBase renderContext);

		/// <summary>
		/// Resizes the targets to the render context's current size.
		/// </summary>
		public abstract void ResizeTargets();

		/// <summary>
		/// Makes the target the one drawn into, until <see cref="RestoreBuffers"/>.
		/// </summary>
		public abstract void BindTarget(progDrawFrameBuffer target);

		/// <summary>
		/// Draws into the back buffer again.
		/// </summary>
		public abstract void RestoreBuffers();

		public abstract void ClearAllBuffers(Color color, bool clearColor, bool clearDepth);

		public abstract void CopyBackBufferTo(progDrawFrameBuffer target, bool copyColor, bool copyDepth);

		public abstract void CopyToBackBuffer(progDrawFrameBuffer source, bool copyColor, bool copyDepth);

		/// <summary>
		/// Keeps in the first target the nearest depth of the three.
		/// </summary>
		public abstract void MinDepth(progDrawFrameBuffer target, progDrawFrameBuffer first, progDrawFrameBuffer second);

		public abstract void DrawActivePolygons();

		public abstract void DrawActiveWires();

		/// <summary>
		/// Merges the four targets into the back buffer, the nearest fragment winning.
		/// </summary>
		public abstract void BlendDepthWise(progDrawFrameBuffer polygons, progDrawFrameBuffer wires, progDrawFrameBuffer frozen, progDrawFrameBuffer degenerate);
	}
}
