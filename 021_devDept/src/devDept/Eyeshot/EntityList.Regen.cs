using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	public partial class EntityList
	{
		/// <summary>
		/// Regenerates the entities marked <see cref="regenType.RegenAndCompile"/> with
		/// <paramref name="data"/> or, when null, with a chordal deviation of a thousandth of the
		/// diagonal of the list's box; then recomputes the box.
		/// </summary>
		public void Regen(RegenParams data = null)
		{
			if (data == null)
			{
				UpdateBoundingBox();
				data = new RegenParams(BoxSize != null && BoxSize.Diagonal > 0 ? BoxSize.Diagonal / 1000 : 0.01);
			}

			foreach (Entity ent in baseList)
			{
				if (ent.RegenMode == regenType.RegenAndCompile)
					ent.Regen(data);
			}

			UpdateBoundingBox();
		}
	}
}
