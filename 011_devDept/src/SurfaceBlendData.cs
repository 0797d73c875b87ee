/// <summary>
/// One section of a blend along an edge: the support surfaces it rests on, its contact points
/// and the guide parameters it spans.
/// </summary>
internal struct SurfaceBlendData
{
	public devDept.Eyeshot.Entities.Surface StartSurface;
	public devDept.Eyeshot.Entities.Surface EndSurface;
	public devDept.Geometry.PointTangent[] Points;
	public double StartParam;
	public double EndParam;
	public devDept.Eyeshot.Entities.Surface LeftSurface;
	public devDept.Eyeshot.Entities.Surface RightSurface;
	public devDept.Eyeshot.Entities.Curve Guide;
	public devDept.Eyeshot.Entities.Surface.BlendMode Mode;
}
