/*
 * Wraps an entity's draw buffer: DrawBuffer forwards drawing to it, IsValid reports whether it
 * exists, and Dispose releases it.
 */
using System.Diagnostics;

namespace devDept.Graphics
{
	public class D3DEntityGraphicsData : EntityGraphicsData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal EntityDrawBuffer drawBuffer;
		public D3DEntityGraphicsData()
		{
		}
		public D3DEntityGraphicsData(object parent) : base(parent)
		{
		}
		public override void Dispose()
		{
			if (drawBuffer != null)
			{
				drawBuffer.Dispose();
				// Clearing the field makes IsValid return false and keeps a second Dispose call
				// from disposing the buffer again.
				drawBuffer = null;
			}
		}
		public override void DrawBuffer(RenderContextBase context, int part)
		{
			// A missing buffer is reported through the render context before drawing is attempted.
			if (drawBuffer == null)
			{
				((RenderContext)context).ThrowEntityNotCompiledError(this);
			}
			drawBuffer.Draw(context, part);
		}
		public override void DrawBuffer(RenderContextBase context, bool nextPart)
		{
			if (drawBuffer == null)
			{
				((RenderContext)context).ThrowEntityNotCompiledError(this);
			}
			drawBuffer.Draw(context, nextPart);
		}
		public override bool IsValid()
		{
			return drawBuffer != null;
		}
	}
}
