/*
 * Extension predicates classify an entity by the object its GetSketchIndex call returns.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities;

public static class SketchEntityExtensions
{
	public static bool IsSketchEntity(this Entity entity)
	{
		return entity.GetSketchIndex() is not null;
	}


	public static bool IsConstruction(this Entity entity)
	{
		// A null or non-curve result yields false rather than throwing.
		return entity.GetSketchIndex() as SketchCurve is { } curve && curve.Construction;
	}


	public static bool IsFixed(this Entity entity)
	{
		return entity.GetSketchIndex() as SketchCurve is { } curve && curve.Fixed;
	}
}
