using System;
using System.Drawing;

namespace devDept.Eyeshot.Control.MultiTouch
{
    /// <summary>
    /// One touch contact: its id, where it is, and whether it went down, moved or went up.
    /// </summary>
    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(int id, Point location, bool isPrimaryContact, bool isTouchDown, bool isTouchMove, bool isTouchUp)
        {
            Id = id;
            Location = location;
            IsPrimaryContact = isPrimaryContact;
            IsTouchDown = isTouchDown;
            IsTouchMove = isTouchMove;
            IsTouchUp = isTouchUp;
        }

        public int Id { get; }

        public Point Location { get; }

        public int X => Location.X;

        public int Y => Location.Y;

        public bool IsPrimaryContact { get; }

        public bool IsTouchDown { get; }

        public bool IsTouchMove { get; }

        public bool IsTouchUp { get; }
    }
}
