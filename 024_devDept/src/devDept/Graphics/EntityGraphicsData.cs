using System;

namespace devDept.Graphics
{
    /// <summary>
    /// The graphics buffers an entity (or a part of one) is drawn from, and the object they belong
    /// to. This base holds no buffer: it is never valid and draws nothing; each render context's
    /// subclass keeps its own buffers.
    /// </summary>
    public class EntityGraphicsData : IDisposable
    {
        public EntityGraphicsData()
        {
        }

        public EntityGraphicsData(object parent)
        {
            Parent = parent;
        }

        /// <summary>The entity or element the buffers belong to.</summary>
        public object Parent { get; private set; }

        public void SetParent(object parent)
        {
            Parent = parent;
        }

        /// <summary>Whether the buffers are built.</summary>
        public virtual bool IsValid()
        {
            return false;
        }

        /// <summary>Whether the buffers live in the graphics device.</summary>
        public virtual bool IsVbo()
        {
            return false;
        }

        /// <summary>Draws one part of the buffers.</summary>
        public virtual void DrawBuffer(RenderContextBase context, int part)
        {
        }

        /// <summary>Draws the buffers, going on from the part drawn last when nextPart is true.</summary>
        public virtual void DrawBuffer(RenderContextBase context, bool nextPart)
        {
        }

        /// <summary>Draws the buffers through the Direct3D path.</summary>
        public void DrawD3D(RenderContextBase context, bool nextPart)
        {
            DrawBuffer(context, nextPart);
        }

        public virtual void Dispose()
        {
        }
    }
}
