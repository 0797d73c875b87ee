using System.Numerics;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Represents a MidPoint constraint.
    /// </summary>
    [System.Serializable]
    public class MidPointConstraint : PointAtConstraint
    {
        /// <summary>
        /// Protected copy constructor. Used by the Clone() method.
        /// </summary>
        /// <param name="another">Original object to clone from</param>
        protected MidPointConstraint( MidPointConstraint another ) : base( ( PointOnConstraint )another )
        {
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="a">Parent <see cref="Sketch"/> object</param>
        internal MidPointConstraint( Sketch a ) : base( a )
        {
        }

        /// <summary>
        /// Initializing constructor
        /// </summary>
        /// <param name="a">Parent <see cref="Sketch"/> object</param>
        /// <param name="b">The point that lies on the given curve</param>
        /// <param name="c">The curve on which the given point must lie on</param>
        internal MidPointConstraint( Sketch a, SketchCurve b, SketchCurve c )
            : base( a, b, c, 0.5 )
        {
        }

        /// <summary>
        /// Serialization Constructor.
        /// </summary>
        protected MidPointConstraint( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// Set the value for the constraint.
        /// </summary>
        /// <param name="val">New value</param>
        public override void SetValue( double val )
        {
            // The argument is ignored so the fraction always stays at the midpoint; the
            // initializing constructor passes 0.5 to the base, which calls this override and
            // stores 0.5 here.
            valueParam.SetValue(0.5);
        }

        /// <summary>
        /// Converts this constraint to its surrogate.
        /// </summary>
        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            // Saves through the midpoint surrogate so a reload rebuilds a MidPointConstraint, not
            // a general point-at constraint with a settable fraction.
            return new devDept.Serialization.MidPointConstraintSurrogate( this );
        }

        /// <summary>
        /// Creates a copy of this constraint.
        /// </summary>
        public override object Clone()
        {
            // Calls the protected copy constructor, which casts to PointOnConstraint so the copy
            // goes through the same base copy path as PointAtConstraint.
            return new MidPointConstraint( this );
        }
    }
}
