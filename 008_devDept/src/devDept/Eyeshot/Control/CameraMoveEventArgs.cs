/*
 * Carries the index of the viewport whose camera moved, fixed at construction.
 */
using System;

namespace devDept.Eyeshot.Control
{
    public class CameraMoveEventArgs : EventArgs
    {
        public CameraMoveEventArgs(int viewportIndex)
        {
            ViewportIndex = viewportIndex;
        }

        public int ViewportIndex { get; }
    }
}
