/// <summary>
/// Orders two entities by depth through the base comparer, first deriving a flag for each from the
/// layer and material collections given at construction.
/// </summary>
internal sealed class EntityComparer : EntityComparerBase
{
	public EntityComparer(devDept.Geometry.Point3D A_0, devDept.Eyeshot.LayerKeyedCollection A_1, devDept.Eyeshot.MaterialKeyedCollection A_2)
		: base(A_0, A_1, A_2)
	{
	}

	public override int Compare(devDept.Eyeshot.Entities.Entity A_0, devDept.Eyeshot.Entities.Entity A_1)
	{
		bool flag = devDept.Eyeshot.Environment.ahwb(A_0, null, Layers, Materials, null);
		bool flag2 = devDept.Eyeshot.Environment.ahwb(A_1, null, Layers, Materials, null);
		// Each flag is passed beside its own entity, so swapping the arguments swaps the flags
		// too.
		return CompareByDepth(A_0, A_1, flag, flag2);
	}
}
