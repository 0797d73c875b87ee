/*
 * Wraps an entity's compiled vertex batch and forwards draw calls to it. Drawing without a batch
 * first calls the render context's not-compiled error routine, assuming the context is a
 * RenderContext. Dispose releases the batch, after which IsValid and IsVbo report false.
 */
using System;
using System.Diagnostics;

namespace devDept.Graphics
{
    public class D3DEntityGraphicsData : EntityGraphicsData
    {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal VertexBatchBase Buffer;

		public D3DEntityGraphicsData() : base()
		{
		}

		public D3DEntityGraphicsData(object parent) : base(parent)
		{
		}

		public override void Dispose()
		{
			if (Buffer != null)
			{
				Buffer.Dispose();
				// Clearing the field makes a second Dispose skip the batch and turns IsValid
				// false.
				Buffer = null;
			}
		}

		public override void DrawBuffer(RenderContextBase context, int part)
		{
			if (Buffer == null)
			{
				((RenderContext)(object)context).ThrowEntityNotCompiledError(this);
			}

			Buffer.Render(context, part);
		}

		public override void DrawBuffer(RenderContextBase context, bool nextPart)
		{
			if (Buffer == null)
			{
				((RenderContext)(object)context).ThrowEntityNotCompiledError(this);
			}

			Buffer.Render(context, nextPart);
		}

		public override bool IsValid()
		{
			return Buffer != null;
		}

		public override bool IsVbo()
		{
			return IsValid();
		}
	}
}
