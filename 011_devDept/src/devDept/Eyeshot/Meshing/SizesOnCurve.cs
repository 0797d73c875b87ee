using System;
using System.Diagnostics;

namespace devDept.Eyeshot.Meshing
{
    /// <summary>
    /// Used to set custom sizes on curves.
    /// </summary>
    public class SizesOnCurve
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double _startSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double _endSize;

        /// <summary>
        /// Constructor. Enter a value greater than 0.
        /// </summary>
        public SizesOnCurve(double size)
        {
            // Only negatives are rejected, so zero is accepted even though the message asks for a
            // positive value. NaN also passes, since every comparison with NaN is false.
            if (size < 0) throw new ArgumentOutOfRangeException("size", "Value must be positive.");

            // A single value gives the same size at both ends, for example 2.5 at the start and
            // 2.5 at the end.
            _startSize = _endSize = size;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SizesOnCurve(double startSize, double endSize)
        {
            if (startSize < 0) throw new ArgumentOutOfRangeException("startSize", "Value must be greater than 0.");
            if (endSize < 0) throw new ArgumentOutOfRangeException("endSize", "Value must be greater than 0.");

            _startSize = startSize;
            _endSize = endSize;
        }

        /// <summary>
        /// Start size.
        /// </summary>
        public double StartSize { get { return _startSize; } }

        /// <summary>
        /// End size.
        /// </summary>
        public double EndSize { get { return _endSize; } }

        /// <summary>
        /// Swap start size with end size.
        /// </summary>
        public SizesOnCurve Swap()
        {
            // Returns a new instance rather than changing this one, because both fields are
            // readonly. Both values already passed the non-negative checks, so the constructor
            // cannot throw here.
            return new SizesOnCurve(EndSize, StartSize);
        }
    }
}
