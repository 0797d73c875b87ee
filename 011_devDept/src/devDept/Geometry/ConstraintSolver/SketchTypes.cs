using devDept.Geometry;
using System.Diagnostics.CodeAnalysis;

namespace devDept.Geometry.ConstraintSolver
{
	/// <exclude />
	public enum pointsDistanceOrientationType : byte
	{
		/// <exclude />
		Aligned,
		/// <exclude />
		Horizontal,
		/// <exclude />
		Vertical
	}

	#region ISketchObject
	/// <summary>
	/// 
	/// </summary>
	public interface ISketchBase
	{
		/// <summary>
		/// 
		/// </summary>
		IdPath ObjectId { get; }
	}
	#endregion
}

namespace devDept.Geometry.ConstraintSolver
{
	/// <exclude />
	public interface ISketchCurve
	{
		/// <exclude />
		SketchPoint StartPoint { get; }
		/// <exclude />
		SketchPoint EndPoint { get; }
	}
}
