using System;

namespace devDept.Eyeshot.Control.Labels
{
    /// <summary>
    /// A label drawn over a viewport.
    /// </summary>
    public abstract class Label : ICloneable
    {
        public abstract object Clone();
    }
}
