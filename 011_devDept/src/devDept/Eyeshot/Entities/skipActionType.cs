using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <exclude />
	public enum skipActionType { Skip, DoAnyway, Remove }
}
