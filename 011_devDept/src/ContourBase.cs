/// <summary>
/// Stores a list of entities with their bounding box.
/// </summary>
internal class ContourBase {

	#region Fields

	public devDept.Geometry.Point3D min;

	public devDept.Geometry.Point3D max;

	public System.Collections.Generic.List< devDept.Eyeshot.Entities.Entity > entities;

	#endregion

	#region Methods

	/// <summary>
	/// Passes the stored min and max corners straight to Size3D; nothing checks that both are set
	/// or that min lies below max.
	/// </summary>
	public devDept.Geometry.Size3D GetSize() {
		return new devDept.Geometry.Size3D(min, max);
	}

	#endregion
}
