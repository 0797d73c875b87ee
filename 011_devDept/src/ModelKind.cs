/// <summary>
/// The kind of surface a STEP face wrapper (ModelWrapper) holds. The wrapper names each kind after
/// the record class it keeps; the reader names the same kinds after the surface they describe, so
/// each kind is listed under both names.
/// </summary>
internal enum ModelKind
{
	None,
	BSplineSurface,
	RationalBSplineSurface,
	BezierSurface,
	Plane,
	Cylinder,
	Cone,
	Torus,
	DegenerateTorus,
	Sphere,
	Revolution,
	Extrusion,
	OffsetSurface,

	WeightedGroup = BSplineSurface,
	Patch = RationalBSplineSurface,
	IndexedGroup = BezierSurface,
	Section = Plane,
	ParsedEntity = Cylinder,
	CurveElement = Cone,
	Beam = Torus,
	HingedBeam = DegenerateTorus,
	PercentCell = Sphere,
	IndexedTerm = Revolution,
	PointLoad = Extrusion,
	SubModel = OffsetSurface,
}
