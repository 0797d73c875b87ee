using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Silhouette data an entity hands to the hidden-line computation: the entity, the block
	/// references it is nested in and its vertices projected on screen.
	/// </summary>
	public abstract class SilhoWireData
	{
		protected SilhoWireData()
		{
		}

		protected SilhoWireData(Entity entity, Stack<BlockReference> parents)
		{
			Entity = entity;
			Parents = parents;
		}

		/// <summary>
		/// Takes the entity and the parents of <paramref name="copy"/>; the screen data is computed
		/// again for the copy.
		/// </summary>
		protected SilhoWireData(SilhoWireData copy)
		{
			if (copy != null)
			{
				Entity = copy.Entity;
				Parents = copy.Parents;
			}
		}

		/// <summary>
		/// The entity the data comes from.
		/// </summary>
		public Entity Entity;

		/// <summary>
		/// The block references the entity is nested in, innermost on top; null at the top level.
		/// </summary>
		public Stack<BlockReference> Parents;

		/// <summary>
		/// The vertices on screen, one row each: x, y and depth.
		/// </summary>
		public double[,] ScreenVertices;

		/// <summary>
		/// What the data holds: the wires alone, or the wires and the triangles that fill them.
		/// </summary>
		public silhoDataType DataMode;

		/// <summary>
		/// Kinds of silhouette data.
		/// </summary>
		public enum silhoDataType
		{
			WireOnly,
			WireAndTriangles
		}
	}
}
