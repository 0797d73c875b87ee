using System.Numerics;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
	/// <summary>
	/// Represents PointAt constraint.
	/// </summary>
	[System.Serializable]
	public class PointAtConstraint : PointOnConstraint
	{
		/// <summary>
		/// Protected copy constructor.
		/// </summary>
		protected PointAtConstraint(PointOnConstraint another)
		    : base( another )
		{
		}

		/// <summary>
		/// Class constructor
		/// </summary>
		internal PointAtConstraint(SketchInternal a)
		    : base( a )
		{
		}

		/// <summary>
		/// Initializing constructor.
		/// </summary>
		internal PointAtConstraint(SketchInternal a, SketchCurve b, SketchCurve c, double d)
		    : base( a, b, c, false )
		{
			// Virtual call from a constructor: a derived override such as the midpoint one runs
			// here and decides what value is stored.
			SetValue( d );
		}

		/// <summary>
		/// Serialization Constructor.
		/// </summary>
		protected PointAtConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}

		/// <summary>
		/// Flag that defines this constraint as reference only
		/// </summary>
		public override bool Reference
		{
			// Reading always gives false, and setting always passes false to the base, so this
			// constraint is never reference-only.
			get { return false; }
			set { base.Reference = false; }
		}

		/// <summary>
		/// Converts this constraint to its surrogate.
		/// </summary>
		public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.PointAtConstraintSurrogate( this );
		}

		/// <summary>
		/// Creates a copy of this constraint.
		/// </summary>
		public override object Clone()
		{
			// The cast picks the protected copy constructor rather than any other overload.
			return new PointAtConstraint( ( PointOnConstraint )this );
		}

		/// <summary>
		/// Rebuilds this constraint for a new pair, keeping the current fraction and accepting the
		/// point and curve in either order.
		/// </summary>
		internal override Constraint CreateFromPointAndCurve( SketchCurve currItem, SketchCurve nextItem = null )
		{
			PointAtConstraint currPAtCnt;
			// Whichever item is the point becomes the constrained point, and the other one is the
			// curve.
			if( currItem is SketchPoint )
			{
				currPAtCnt = new PointAtConstraint( SketchInternal, currItem, nextItem, value.andh() );
			}
			else
			{
				currPAtCnt = new PointAtConstraint( SketchInternal, nextItem, currItem, value.andh() );
			}
			return currPAtCnt;
		}
	}
}
