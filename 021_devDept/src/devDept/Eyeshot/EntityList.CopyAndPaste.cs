using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot
{
	public partial class EntityList
	{
		/// <summary>
		/// What a copy of sketch entities carries to the paste: each copied entity with its sketch
		/// geometry, in copy order, and each constraint among them with the indices of the
		/// entities it binds.
		/// </summary>
		public class DataForCopyAndPaste
		{
			public Dictionary<Entity, SketchCurve> SketchEntities { get; } = new Dictionary<Entity, SketchCurve>();

			public Dictionary<Constraint, int[]> Constraints { get; } = new Dictionary<Constraint, int[]>();
		}

		/// <summary>
		/// Records what a copied entity needs in the destination: its layer goes to includeLayers
		/// unless that layer is excluded.
		/// </summary>
		internal static void FillCollectionToCopy(Entity e, HashSet<string> includeLayers, HashSet<string> excludeLayers,
			HashSet<string> includeGroups, HashSet<string> excludeGroups, HashSet<string> exceptionSet)
		{
			if (e.LayerName != null && !excludeLayers.Contains(e.LayerName))
				includeLayers.Add(e.LayerName);
		}
	}
}
