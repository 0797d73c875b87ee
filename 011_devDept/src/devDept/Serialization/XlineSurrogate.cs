/*
 * Surrogate for an Xline entity that adds a Direction vector to the point data the base surrogate
 * keeps. CopyDataFromObject reads an entity into the surrogate, and ConvertToObject rebuilds an
 * Xline and writes the stored fields back through CopyDataToObject.
 */
namespace devDept.Serialization
{
	public class XlineSurrogate : PointSurrogate
	{
		#region Public Properties

		/// <summary>
		/// Copied to and from the entity's Direction in the two copy methods.
		/// </summary>
		public Geometry.Vector3D Direction;

		#endregion

		public XlineSurrogate(Eyeshot.Translators.Xline xLine) : base (xLine) { }

		/// <summary>
		/// Makes the base GetPosition reachable from anywhere in this assembly.
		/// </summary>
		protected internal Geometry.Point3D GetPosition() => base.GetPosition();

		protected override Eyeshot.Entities.Entity ConvertToObject()
		{
			// The new Xline is built from this surrogate before the stored fields are copied onto
			// it.
			Eyeshot.Translators.Xline entity = new Eyeshot.Translators.Xline(this);
			CopyDataToObject(entity);

			return entity;
		}

		protected override void CopyDataToObject(Eyeshot.Entities.Entity entity)
		{
			((Eyeshot.Translators.Xline)entity).Direction = this.Direction;

			base.CopyDataToObject(entity);
		}

		protected override void CopyDataFromObject(Eyeshot.Entities.Entity entity)
		{
			Eyeshot.Translators.Xline xline = entity as Eyeshot.Translators.Xline;

			Direction = xline.Direction;

			base.CopyDataFromObject(entity);
		}
	}
}
