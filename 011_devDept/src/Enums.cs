/// <summary>
/// Plain enumerations of feature kinds, tool shapes, build modes, user levels, activation modes and
/// mesh element types. None uses bit flags, and each names its zero value, so default instances are
/// well defined.
/// </summary>
internal enum FeatureKind : int
{
	NONE = 0,
	VERTEX = 1,
	VERTEX_CYL = 2,
	EDGE = 3,
	EDGE_HORIZ = 4,
	EDGE_SHAFT = 5,
	EDGE_HORIZ_CYL = 6,
	EDGE_HORIZ_TOR = 7,
	EDGE_BALL = 8,
	EDGE_POS = 9,
	EDGE_NEG = 10,
	EDGE_CYL = 11,
	EDGE_CONE = 12,
	EDGE_CONE_BASE = 13,
	FACET = 14,
	FACET_TIP = 15,
	FACET_CYL = 16,
	ERROR = 17,
}

internal enum ToolShape : int
{
	ball = 0,
	bull = 1,
	flat = 2,
	drill = 3,
	generic = 4,
}

internal enum BuildMode : int
{
	None = 0,
	Runtime = 1,
	Debug = 2,
}

/// <summary>
/// Byte-backed, so it takes one byte where it is stored.
/// </summary>
internal enum UserLevel : byte
{
	None = 0,
	Developer = 1,
	EndUser = 2,
}

internal enum ActivationMode : byte
{
	Deactivation = 0,
	Activation = 1,
	Check = 2,
}

internal enum Cm2ElementType : int
{
	CM2_UNKNOWN_ELEMENT_TYPE = 0,
	/// <summary>
	/// Sits below zero, so a default or zero-initialized value reads as CM2_UNKNOWN_ELEMENT_TYPE,
	/// never as CM2_NONE.
	/// </summary>
	CM2_NONE = -1,
	CM2_NODE = 1,
	CM2_EDGE_MIX = 2,
	CM2_EDGE2 = 3,
	CM2_EDGE3 = 4,
	CM2_FACE_MIX = 5,
	CM2_FACET3 = 6,
	CM2_FACEQ4 = 7,
	CM2_FACET6 = 8,
	CM2_FACEQ8 = 9,
	CM2_FACEQ9 = 10,
	CM2_SOLID_MIX = 11,
	CM2_TETRA4 = 12,
	CM2_TETRA10 = 13,
	CM2_PYRAMID5 = 14,
	CM2_PYRAMID13 = 15,
	CM2_PYRAMID14 = 16,
	CM2_WEDGE6 = 17,
	CM2_WEDGE15 = 18,
	CM2_WEDGE18 = 19,
	CM2_HEXA8 = 20,
	CM2_HEXA20 = 21,
	CM2_HEXA27 = 22,
}
