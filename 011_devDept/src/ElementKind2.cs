/*
 * Defines a closed set of element kinds as static instances, each carrying a resource-loaded
 * label, a ShapeKind, a node count and a linear flag. The static constructor builds all nineteen
 * kinds and lists them in the order they are built, so GetAll, GetIndex and FromNodeCount share
 * that order. Lookups go either by node count, falling back to Quadrilateral, or by exact label,
 * throwing when nothing matches.
 */
using System;
using System.Collections.Generic;

internal sealed partial class ElementKind2
{
	public static readonly ElementKind2 Point;
	public static readonly ElementKind2 Line;
	public static readonly ElementKind2 Triangle;
	public static readonly ElementKind2 Quadrilateral;
	public static readonly ElementKind2 Tetrahedron;
	public static readonly ElementKind2 Pyramid;
	public static readonly ElementKind2 Wedge;
	public static readonly ElementKind2 Hexahedron;
	public static readonly ElementKind2 Pentahedron;
	public static readonly ElementKind2 Septahedron;
	public static readonly ElementKind2 Octahedron;
	public static readonly ElementKind2 Nonahedron;
	public static readonly ElementKind2 Decahedron;
	public static readonly ElementKind2 Hendecahedron;
	public static readonly ElementKind2 Dodecahedron;
	public static readonly ElementKind2 Quadratic;
	public static readonly ElementKind2 QuadraticTriangle;
	public static readonly ElementKind2 QuadraticTetrahedron;
	public static readonly ElementKind2 QuadraticHexahedron;
	/// <summary>
	/// Holds the nineteen kinds in construction order, so position k in GetAll() holds the kind
	/// whose GetIndex() is k.
	/// </summary>
	private static readonly IList<ElementKind2> values;
	public readonly ShapeKind Kind;
	private readonly string label;
	private readonly int index;
	/// <summary>
	/// Next index to hand out; it is 0 when the static constructor starts, which gives Point index
	/// 0 and QuadraticHexahedron index 18.
	/// </summary>
	private static int counter;
	private int nodeCount;
	private bool linear;

	static ElementKind2()
	{
		Point = new ElementKind2(StringResources.GetString(923153151), ShapeKind.Point, 1, isLinear: true);
		Line = new ElementKind2(StringResources.GetString(923153125), ShapeKind.Line, 2, isLinear: true);
		Triangle = new ElementKind2(StringResources.GetString(923153111), ShapeKind.Triangle, 3, isLinear: true);
		Quadrilateral = new ElementKind2(StringResources.GetString(923153096), ShapeKind.Quadrilateral, 4, isLinear: true);
		Tetrahedron = new ElementKind2(StringResources.GetString(923153080), ShapeKind.Tetrahedron, 6, isLinear: false);
		Pyramid = new ElementKind2(StringResources.GetString(923153068), ShapeKind.Pyramid, 7, isLinear: false);
		Wedge = new ElementKind2(StringResources.GetString(923153051), ShapeKind.Wedge, 8, isLinear: false);
		Hexahedron = new ElementKind2(StringResources.GetString(923153034), ShapeKind.Hexahedron, 9, isLinear: false);
		Pentahedron = new ElementKind2(StringResources.GetString(923153017), ShapeKind.Pentahedron, 10, isLinear: false);
		Septahedron = new ElementKind2(StringResources.GetString(923153000), ShapeKind.Septahedron, 11, isLinear: false);
		Octahedron = new ElementKind2(StringResources.GetString(923152983), ShapeKind.Octahedron, 12, isLinear: false);
		Nonahedron = new ElementKind2(StringResources.GetString(923152966), ShapeKind.Nonahedron, 13, isLinear: false);
		Decahedron = new ElementKind2(StringResources.GetString(923152949), ShapeKind.Decahedron, 14, isLinear: false);
		Hendecahedron = new ElementKind2(StringResources.GetString(923152932), ShapeKind.Hendecahedron, 15, isLinear: false);
		Dodecahedron = new ElementKind2(StringResources.GetString(923152915), ShapeKind.Dodecahedron, 16, isLinear: false);
		Quadratic = new ElementKind2(StringResources.GetString(923152898), ShapeKind.Quadratic, 17, isLinear: true);
		QuadraticTriangle = new ElementKind2(StringResources.GetString(923152884), ShapeKind.QuadraticTriangle, 18, isLinear: true);
		QuadraticTetrahedron = new ElementKind2(StringResources.GetString(923152853), ShapeKind.QuadraticTetrahedron, 20, isLinear: true);
		QuadraticHexahedron = new ElementKind2(StringResources.GetString(923152843), ShapeKind.QuadraticHexahedron, 24, isLinear: true);
		values = new List<ElementKind2>();
		// Reset only after every kind has taken its index, so the indexes 0 to 18 assigned above
		// stay as they are.
		counter = 0;
		values.Add(Point);
		values.Add(Line);
		values.Add(Triangle);
		values.Add(Quadrilateral);
		values.Add(Tetrahedron);
		values.Add(Pyramid);
		values.Add(Wedge);
		values.Add(Hexahedron);
		values.Add(Pentahedron);
		values.Add(Septahedron);
		values.Add(Octahedron);
		values.Add(Nonahedron);
		values.Add(Decahedron);
		values.Add(Hendecahedron);
		values.Add(Dodecahedron);
		values.Add(Quadratic);
		values.Add(QuadraticTriangle);
		values.Add(QuadraticTetrahedron);
		values.Add(QuadraticHexahedron);
	}

	/// <summary>
	/// Private, so only the static constructor creates kinds; each call takes the current counter
	/// as its index and then advances it.
	/// </summary>
	private ElementKind2(string txt, ShapeKind id, int nv, bool isLinear)
	{
		nodeCount = nv;
		linear = isLinear;
		label = txt;
		index = counter++;
		Kind = id;
	}

	public bool IsLinear()
	{
		return linear;
	}

	public int NodeCount()
	{
		return nodeCount;
	}

	/// <summary>
	/// Scans GetAll() in index order and returns the first kind with exactly nv nodes. The counts
	/// are all different, so at most one kind can match: nv = 9 gives Hexahedron and nv = 20 gives
	/// QuadraticTetrahedron. A count that no kind has, such as 5, 0 or a negative number, returns
	/// Quadrilateral instead of failing.
	/// </summary>
	public static ElementKind2 FromNodeCount(int nv)
	{
		for (int i = 0; i < GetAll().Count; i++)
		{
			ElementKind2 kind = GetAll()[i];
			if (kind.NodeCount() == nv)
			{
				return kind;
			}
		}
		return Quadrilateral;
	}

	public static IList<ElementKind2> GetAll()
	{
		return values;
	}

	public int GetIndex()
	{
		return index;
	}

	public override string ToString()
	{
		return label;
	}

	/// <summary>
	/// Compares labels with ordinal, case-sensitive string equality, and throws ArgumentException
	/// carrying the unmatched text when no kind has that label.
	/// </summary>
	public static ElementKind2 FromLabel(string str)
	{
		foreach (ElementKind2 kind in values)
		{
			if (kind.label == str)
			{
				return kind;
			}
		}
		throw new ArgumentException(str);
	}
}
