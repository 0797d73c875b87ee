using System;
using System.Diagnostics;

namespace devDept.Eyeshot.Meshing
{
    /// <summary>
    /// Represent sizes on the extremes of a curve.
    /// </summary>
    public class SizesOnCurve
    {

        #region Fields

        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double sizeA;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double sizeB;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for constant size.
        /// </summary>
        /// <param name="size"></param>
        public SizesOnCurve(double size)
        {
            // Zero is accepted and only negatives throw. NaN also passes, because any comparison
            // with NaN is false.
            if(size < 0) 
                throw new ArgumentOutOfRangeException(nameof(size), "Mesh size value must be a positive number.");

            this.sizeA = this.sizeB = size;
        }


        /// <summary>
        /// Constructor for different sizes at the extremes
        /// </summary>
        /// <param name="startSize"></param>
        /// <param name="endSize"></param>
        public SizesOnCurve(double startSize, double endSize)
        {
            // Each end is checked separately, so the exception names the argument that failed.
            if(startSize < 0) 
                throw new ArgumentOutOfRangeException(nameof(startSize), "Mesh start size value must be a positive number.");
            if(endSize < 0) 
                throw new ArgumentOutOfRangeException(nameof(endSize), "Mesh end size value must be a positive number.");

            this.sizeA = startSize;
            this.sizeB = endSize;
        }

        #endregion

        
        /// <summary>
        /// Gets the mesh element's size of the starting end of a curve.
        /// </summary>
        public double StartSize { get { return sizeA; } }


        /// <summary>
        /// Gets the mesh element's size of the ending end of a curve.
        /// </summary>
        public double EndSize { get { return sizeB; } }


        /// <summary>
        /// Allows you to swap the sizes of the extremes of a curve.
        /// </summary>
        public SizesOnCurve Swap()
        {
            // Builds a new instance instead of changing this one, because the fields are readonly.
            // The constructor checks run again but cannot throw, since both values already passed
            // them.
            return new SizesOnCurve(EndSize, StartSize);
        }
    }
}
