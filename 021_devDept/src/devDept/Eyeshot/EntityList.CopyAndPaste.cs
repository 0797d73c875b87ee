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
			public Dictionary<Entity, SketchItem> SketchEntities { get; } = new Dictionary<Entity, SketchItem>();

			public Dictionary<Constraint, int[]> Constraints { get; } = new Dictionary<Constraint, int[]>();
		}
	}
}
