using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Enumeration for arrowhead types
	/// </summary>
	public enum arrowheadType : byte
	{
		/// <summary>
		/// Normal arrow
		/// </summary>
		Arrow,
		/// <summary>
		/// Line crossing dimension line at 45 deg.
		/// </summary>
		Tick,
		/// <summary>
		/// Circle
		/// </summary>
		Dot,
		/// <summary>
		/// Arrowhead turned 45 deg so that arrowhead and tail arrows are oblique strokes.
		/// </summary>
		Oblique,
		/// <summary>
		/// No arrowhead.
		/// </summary>
		None,
		/// <summary>
		/// Closed, filled triangle.
		/// </summary>
		ClosedFilled,
		/// <summary>
		/// The arrowhead a dimension style gives when it names none: the plain arrow.
		/// </summary>
		Default = Arrow
	};

	/// <exclude />
	public enum elementPositionType : byte
	{
		/// <summary>
		/// 
		/// </summary>
		Auto = 0,

		/// <summary>
		/// 
		/// </summary>
		Inside = 1,

		/// <summary>
		/// 
		/// </summary>
		Outside = 2
	}

	/// <exclude />
	public enum toleranceType : byte
	{
		/// <summary>
		/// None. No dimension tolerance applied.
		/// </summary>
		None,
		/// <summary>
		/// TOLSELECTA:  nominal ± tolerance
		/// </summary>
		Symmetrical,
		/// <summary>
		/// TOLSELECTB: nominal + tolI0 / - tolD0
		/// </summary>
		Deviation,
		/// <summary>
		/// TOLSELECTC: nominal + tolI0 / - tolD0
		/// </summary>
		Limits
	};

	/// <exclude />
	public enum regenType : byte
	{
		/// <summary>
		/// 
		/// </summary>
		NotNeeded,
		/// <summary>
		/// 
		/// </summary>
		RegenAndCompile,
		/// <summary>
		/// 
		/// </summary>
		CompileOnly,
		/// <summary>
		/// Regeneration is needed; compilation follows it later.
		/// </summary>
		RegenOnly
	}

	/// <exclude />
	public enum sweepMethodType
	{
		/// <summary>
		/// Sweep a section along a path by maintaining the orientation of the section to be always normal to the path. Uses the Frenet-Serret formulas.
		/// </summary>
		FrenetSerret,
		/// <summary>
		/// Sweep a section along a path by maintaining the orientation of the section to be always normal to the path. Uses the Rotation Minimizing Frames.
		/// </summary>
		RotationMinimizingFrames,
		/// <summary>
		/// Roadlike as top. This method RoadlikeTop will maintain the section oriented as the top view.
		/// </summary>
		RoadlikeTop,
		/// <summary>
		/// Roadlike as front. This method RoadlikeFront will maintain the section oriented as the front view.
		/// </summary>
		RoadlikeFront,
		/// <summary>
		/// Roadlike as right. This method RoadlikeRight will maintain the section oriented as the right view.
		/// </summary>
		RoadlikeRight,
		/// <summary>
		/// Moves the section along each piece of the path and cuts the pieces by mitre planes at the joints (not for a single line).
		/// </summary>
		SweepToMitre
	}



	/// <exclude />
	public enum entityNatureType : byte
	{
		/// <exclude />
		None,
		/// <summary>
		/// A 2D cloud of points.
		/// </summary>
		Point,
		/// <summary>
		/// A non-periodic 2D polyline.
		/// </summary>
		Wire,
		/// <summary>
		/// A periodic 2D area given by the boundary plus the interior.
		/// </summary>
		Polygon,
		/// <summary>
		/// A periodic 2D area including holes. It's a polygon where the <i>n</i> segmented loop is given as the perimeter and the following <i>m</i> segmented loops as internal holes.
		/// </summary>
		RichPolygon,
		/// <summary>
		/// A curve entity.
		/// </summary>
		Curve,
		/// <summary>
		/// A surface entity.
		/// </summary>
		Surface,
		/// <summary>
		/// A mesh entity.
		/// </summary>
		Mesh,
		/// <summary>
		/// A solid entity.
		/// </summary>
		Solid,
		/// <summary>
		/// An entity given by explicit vertices and faces.
		/// </summary>
		Explicit,
		/// <summary>
		/// A mesh that stands for another entity and is drawn in its place.
		/// </summary>
		ReferenceMesh,
		/// <summary>
		/// A reference to technology data, not drawn.
		/// </summary>
		TechnologyReference,
		/// <summary>
		/// A reference to property data, not drawn.
		/// </summary>
		PropertyReference
	}

	/// <exclude />
	public enum approachType : byte
	{
		/// <exclude />
		None,
		/// <exclude />
		Lead,
		/// <exclude />
		Ramp
	}

	/// <exclude />
	public enum linearDimensionUnitsType : byte
	{
		/// <exclude />
		Scientific = 1,

		/// <exclude />
		Decimal,

		/// <exclude />
		Engineering,

		/// <exclude />
		Architectural,

		/// <exclude />
		Fractional,

		/// <exclude />
		WindowsDesktop
	}


	/// <exclude />
	public enum angleFormatType : byte
	{
		/// <exclude />
		DecimalDegrees,

		/// <exclude />
		Radians,

		/// <exclude />
		Gradians,

		/// <exclude />
		DegMinSec
	}

	/// <exclude />
	public enum motionType : byte
	{
		/// <exclude />
		Undefined,
		/// <exclude />
		G00,
		/// <exclude />
		G01,
		/// <exclude />
		G02,
		/// <exclude />
		G03,
		/// <exclude />
		G81,
		/// <exclude />
		G82,
		/// <exclude />
		G83,
		/// <exclude />
		G84
	}

	/// <exclude />
	public enum knotVectorType
	{
		/// <remarks>
		/// Undefined knot vector type
		/// </remarks>
		Undefined,

		/// <remarks>
		/// The curve starts at the first control point and ends at the last control point.
		/// Multiplicity of first knot and last knot = curve degree + 1 and multiplicity of all internal knots = 1
		/// </remarks>
		ClampedUniform,

		/// <remarks>
		/// The curve starts at the first control point and ends at the last control point.
		/// Multiplicity of first knot and last knot = curve degree +1 and multiplicity of all internal knots > 1
		/// </remarks>
		ClampedNonUniform,

		/// <remarks>
		/// The curve does not start or end at the first or last control point.
		/// Multiplicity of all knots = 1.
		/// </remarks>
		UnClampedUniform,

		/// <remarks>
		/// The curve does not start or end at the first or last control point.
		/// Multiplicity of all knots > 1
		/// </remarks>
		UnClampedNonUniform,

		/// <remarks>
		/// Multiplicity of first knot and last knot = curve degree +1 and
		/// multiplicity of all internal knots = curve degree
		/// </remarks>
		PiecewiseBezier
	}

	/// <exclude />
	public enum haloType
	{
		/// <exclude />
		None,
		/// <exclude />
		Slim,
		/// <exclude />
		Thick,
		Normal = Slim,
	}

	/// <exclude />
	public enum cornerType
	{
		/// <exclude />
		Miter,
		/// <exclude />
		Round,
		/// <exclude />
		Flat
	}

    /// <summary>
    /// Specifies how colors are determined for entities.
    /// </summary>
    public enum colorMethodType : byte
    {
        /// <summary>
        /// Colors are determined by entity properties.
        /// </summary>
        byEntity,
        /// <summary>
        /// Colors are determined by layer properties.
        /// </summary>
        byLayer,
        /// <summary>
        /// Colors are determined by the parent.
        /// </summary>
        byParent
    }

	/// <exclude />
    public interface IEvaluable
    {
		/// <exclude />
        Vector3D[] Evaluate(double u, int d);
    }

	/// <exclude />
    public enum torusType
    {
		/// <exclude />
		Donut,
		/// <exclude />
		Apple,
		/// <exclude />
		Lemon,
		/// <exclude />
		Vortex
	}
}
