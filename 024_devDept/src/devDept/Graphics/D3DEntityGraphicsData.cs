/*
 * Wraps an entity's Direct3D vertex buffer and forwards draw calls to it. The buffer's presence
 * alone makes the data valid, and disposing releases and clears it.
 */
using System.Diagnostics;

namespace devDept.Graphics
{
    public class D3DEntityGraphicsData : EntityGraphicsData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal BufferInfoD3D VertexBuffer;

        public D3DEntityGraphicsData()
        {
        }

        public D3DEntityGraphicsData(object parent) : base(parent)
        {
        }

        public override void Dispose()
        {
            if (VertexBuffer is not null)
            {
                VertexBuffer.Dispose();
                // Clearing the field makes a second Dispose do nothing and makes IsValid report
                // false afterwards.
                VertexBuffer = null;
            }
        }

        public override void DrawBuffer(RenderContextBase context, int part)
        {
            // The cast requires the context to be a RenderContext; any other subclass throws
            // InvalidCastException here.
            if (VertexBuffer is null)
            {
                ((RenderContext) context).ThrowEntityNotCompiledError(this);
            }

            VertexBuffer.Draw(context, part);
        }

        public override void DrawBuffer(RenderContextBase context, bool nextPart)
        {
            if (VertexBuffer is null)
            {
                ((RenderContext) context).ThrowEntityNotCompiledError(this);
            }

            VertexBuffer.Draw(context, nextPart);
        }

        public override bool IsValid()
        {
            return VertexBuffer is not null;
        }

        public override bool IsVbo()
        {
            // Reports a VBO exactly when a buffer exists.
            return IsValid();
        }
    }
}
