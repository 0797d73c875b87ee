/*
 * Computes the intersection of two geometric entities and returns the resulting geometry as a list
 * of entities plus a success flag. The public entry points dispatch on runtime type. Intersect
 * handles same-type pairs of meshes, solids, breps and surfaces, and IntersectEntities handles
 * curves and regions. IntersectInto and IntersectRegionsOrCurves instead fill a list passed by
 * reference. When a boolean operation yields nothing, most paths fall back to boundary curves,
 * intersection loops or contact points, and each point is wrapped in a Point entity. The
 * out-parameter methods report failure through the return value and a message built from localized
 * resource strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class EntityIntersector
{
	/// <summary>
	/// With calculateEntities set, the intersection loops come back as Line entities, one per
	/// segment. Otherwise the boolean intersection solids come back. Both calls use a tolerance of
	/// 0.0, and entities stays null when the library returns null.
	/// </summary>
	private static bool IntersectSolids(Solid a, Solid b, bool calculateEntities, out List<Entity> entities, out string furtherInfos)
	{
		furtherInfos = string.Empty;
		bool flag;
		if (calculateEntities)
		{
			Segment3D[] array = devDept.Eyeshot.Entities.Solid.IntersectionLoops(a, b, 0.0);
			entities = ((array != null) ? (from segment in array
										   select new Line(segment.P0, segment.P1)).ToList<Entity>() : null);
			flag = (array != null && array.Length != 0);
		}
		else
		{
			Solid[] array2 = devDept.Eyeshot.Entities.Solid.Intersection(a, b, 0.0);
			entities = ((array2 != null) ? (from solid in array2
											select (Entity)solid).ToList() : null);
			flag = (array2 != null && array2.Length != 0);
		}
		return flag;
	}

	private static bool IntersectBreps(Brep a, Brep b, bool calculateEntities, bool useAdvancedIntersection, out List<Entity> entities, out string furtherInfos)
	{
		furtherInfos = string.Empty;
		entities = null;
		Point3D[] tamp = null;
		// Brep.Intersect runs in both modes. In entity mode its points are the whole answer. In
		// boolean mode its flag is overwritten on every later path.
		bool result = Brep.Intersect(a, b, useAdvancedIntersection, out tamp);
		if (calculateEntities)
		{
			if (result && tamp != null && tamp.Length != 0)
			{
				entities = new List<Entity>(tamp.Length);
				for (int i = 0; i < tamp.Length; i++)
				{
					Point item = new Point(tamp[i]);
					entities.Add(item);
				}
			}
			return result;
		}
		Brep[] array = null;
		ICurve[] tamp2 = null;
		bool tamp3;
		// An exception from the boolean computation is swallowed, so control falls through to the
		// curve and point fallback below.
		try
		{
			array = Brep.ComputeBooleanResult(a, b, Brep.BooleanOperation2.BrepBoolean, out tamp3, out tamp, out tamp2);
			if (array != null)
			{
				entities = new List<Entity>(array);
				result = (entities.Count > 0);
				return result;
			}
		}
		catch
		{
		}
		// Reached when the boolean result is null or the call threw. The method then succeeds only
		// if curves or points can stand in for the solid result, and curves are preferred, each
		// split into its individual pieces.
		result = false;
		furtherInfos = furtherInfos + Environment.NewLine + StringResources.GetString(922897295);
		if (tamp2 != null && tamp2.Length != 0)
		{
			ICurve[] array2 = tamp2;
			entities = new List<Entity>();
			foreach (ICurve curve in array2)
			{
				ICurve[] individualCurves = curve.GetIndividualCurves();
				for (int j = 0; j < individualCurves.Length; j++)
				{
					entities.Add((Entity)individualCurves[j]);
				}
			}
		}
		else if (tamp != null && tamp.Length != 0)
		{
			entities = new List<Entity>(tamp.Length);
			for (int k = 0; k < tamp.Length; k++)
			{
				Point item2 = new Point(tamp[k]);
				entities.Add(item2);
			}
		}
		if (entities != null && entities.Count > 0)
		{
			furtherInfos = furtherInfos + StringResources.GetString(923201223) + ((entities[0] is ICurve) ? StringResources.GetString(923201184) : StringResources.GetString(923201210)) + StringResources.GetString(922897232);
			result = true;
		}
		else
		{
			furtherInfos = furtherInfos + StringResources.GetString(923201122);
		}
		return result;
	}

	private static bool IntersectSurfaces(Surface a, Surface b, bool calculateEntities, bool useAdvancedIntersection, out List<Entity> entities, out string furtherInfos)
	{
		furtherInfos = string.Empty;
		entities = null;
		if (!calculateEntities)
		{
			furtherInfos = StringResources.GetString(922897189);
		}
		// The tolerance is a thousandth of the smaller control-box diagonal; for example,
		// diagonals of 50 and 200 give 0.05. Entities stays null in both modes, and only the
		// library's flag is returned.
		return devDept.Eyeshot.Entities.Surface.Intersect(new List<Surface>
		{
			b
		}, new List<Surface>
		{
			a
		}, Math.Min(a.GetControlBoxSize().Diagonal, b.GetControlBoxSize().Diagonal) / 1000.0, useAdvancedIntersection);
	}

	private static bool IntersectMeshes(Mesh a, Mesh b, bool calculateEntities, out List<Entity> entities, out string furtherInfos)
	{
		// Inizializza i parametri di output
		entities = null;
		furtherInfos = string.Empty;

		// Se una delle due mesh non ha triangoli, esce
		if (a.Triangles.Length == 0 || a.Vertices.Length == 0 || b.Triangles.Length == 0 || b.Vertices.Length == 0)
		{
			return false;
		}

		// Esegue l'intersezione
		List<Point3D> intersectionPoints = new List<Point3D>();
		bool intersectionFound;
		// A closed mesh on either side uses the mesh overload, while two open meshes go through
		// the raw vertex and triangle overload.
		if (a.IsClosed || b.IsClosed)
		{
			intersectionFound = Utility.IntersectMeshes(a, b, calculateEntities, out intersectionPoints);
		}
		else
		{
			intersectionFound = Utility.IntersectMeshes(a.Vertices, b.Vertices, a.Triangles, b.Triangles, calculateEntities, ref intersectionPoints);
		}

		// Se vengono trovati dei punti di intersezione, crea delle entities ad essi associate
		if (intersectionPoints.Count > 0)
		{
			entities = new List<Entity>(intersectionPoints.Count);
			for (int i = 0; i < intersectionPoints.Count; i++)
			{
				Entity item = new Point(intersectionPoints[i]);
				entities.Add(item);
			}
		}

		// The flag comes from the utility, so it can be true while entities is still null if no
		// points were reported.
		return intersectionFound;
	}

	private static bool IntersectCurve(ICurve a, Entity b, bool calculateEntities, out List<Entity> entities, out string furtherInfos)
	{
		furtherInfos = string.Empty;
		entities = null;
		if (b is ICurve)
		{
			// For two curves, any intersection point means immediate success. With no points,
			// control skips the region test and reaches the failure message.
			Point3D[] array = a.IntersectWith((ICurve)b, 0.0, true);
			if (array.Length != 0)
			{
				entities = new List<Entity>(array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					Point item = new Point(array[i]);
					entities.Add(item);
				}
				return true;
			}
		}
		if (b is Region)
		{
			Region region = (Region)b;
			// Contours are tried in order, and the first one that touches the curve supplies all
			// the points; later contours are not examined.
			for (int j = 0; j < region.ContourList.Count; j++)
			{
				Point3D[] array2 = region.ContourList[j].IntersectWith(a, 0.0, true);
				if (array2.Length != 0)
				{
					entities = new List<Entity>(array2.Length);
					for (int k = 0; k < array2.Length; k++)
					{
						Point item2 = new Point(array2[k]);
						entities.Add(item2);
					}
					return true;
				}
			}
			// With no crossing, if the curve's start point lies inside the region, the whole curve
			// is the result, for example a segment lying fully inside a rectangle.
			if (region.IsPointInside(a.StartPoint))
			{
				entities = new List<Entity>
				{
					(Entity)a
				};
				return true;
			}
		}
		furtherInfos = StringResources.GetString(922897028) + a.GetType() + StringResources.GetString(922896992) + b.GetType() + StringResources.GetString(922896980);
		return false;
	}

	private static bool IntersectRegion(Region a, Entity b, bool calculateEntities, out List<Entity> entities, out string furtherInfos)
	{
		furtherInfos = string.Empty;
		entities = null;
		if (b is ICurve)
		{
			// A curve against a region reuses IntersectCurve with the arguments swapped, so the
			// region becomes the second operand.
			return IntersectCurve((ICurve)b, a, calculateEntities, out entities, out furtherInfos);
		}
		if (b is Region)
		{
			Region region = (Region)b;
			Region[] array = Region.Intersection(a, region);
			entities = ((array != null) ? (from w in array
										   select (Entity)w).ToList() : null);
			return array != null && array.Length != 0;
		}
		furtherInfos = StringResources.GetString(922897028) + a.GetType() + StringResources.GetString(922896992) + b.GetType() + StringResources.GetString(922896980);
		return false;
	}

	public static bool Intersect(Entity a, Entity b, bool calculateEntities, bool useAdvancedIntersection, out List<Entity> entities, out string furtherInfos)
	{
		entities = new List<Entity>();
		furtherInfos = string.Empty;
		// Only matching type pairs are handled, tested in this order, and mixed pairs fall through
		// to the failure message. Entities starts as an empty list, but each helper reassigns it,
		// possibly to null.
		if (a is Mesh && b is Mesh)
		{
			return IntersectMeshes((Mesh)a, (Mesh)b, calculateEntities, out entities, out furtherInfos);
		}
		if (a is Solid && b is Solid)
		{
			return IntersectSolids((Solid)a, (Solid)b, calculateEntities, out entities, out furtherInfos);
		}
		if (a is Brep && b is Brep)
		{
			return IntersectBreps((Brep)a, (Brep)b, calculateEntities, useAdvancedIntersection, out entities, out furtherInfos);
		}
		if (a is Surface && b is Surface)
		{
			return IntersectSurfaces((Surface)a, (Surface)b, calculateEntities, useAdvancedIntersection, out entities, out furtherInfos);
		}
		furtherInfos = StringResources.GetString(922896955) + a.GetType() + StringResources.GetString(922896926) + b.GetType() + StringResources.GetString(922896913);
		return false;
	}

	public static bool IntersectEntities(Entity a, Entity b, bool calculateEntities, bool useAdvancedIntersection, out List<Entity> entities, out string furtherInfos)
	{
		// Dispatch looks only at the type of a; IntersectCurve and IntersectRegion then decide
		// which kinds of b they accept.
		if (a is ICurve)
		{
			return IntersectCurve((ICurve)a, b, calculateEntities, out entities, out furtherInfos);
		}
		if (a is Region)
		{
			return IntersectRegion((Region)a, b, calculateEntities, out entities, out furtherInfos);
		}
		entities = null;
		furtherInfos = StringResources.GetString(922896955) + a.GetType() + StringResources.GetString(922896926) + b.GetType() + StringResources.GetString(922896913);
		return false;
	}

	/// <summary>
	/// Results replace the caller's list rather than being appended to it. Every path ends with a
	/// true return only when the list is non-null and non-empty.
	/// </summary>
	public static bool IntersectInto(Entity a, Entity b, ref List<Entity> entities)
	{
		bool result = true;

		if (a is Brep)
		{
			ICurve[] tamp2 = null;
			Point3D[] tamp = null;
			if (a is Brep && b is Brep)
			{
				// A list already headed by a Brep counts as a finished boolean result and is
				// returned as success without recomputing.
				if (entities != null && entities.Count > 0 && entities[0] is Brep)
					return true;
				try
				{
					Brep[] array = Brep.ComputeBooleanResult((Brep)a, (Brep)b, Brep.BooleanOperation2.BrepBoolean, out bool tamp3, out tamp, out tamp2);
					if (array != null && array.Length != 0)
					{
						entities = new List<Entity>(array.ToList());
						return true;
					}
				}
				catch
				{
					result = false;
				}
			}
			else
			{
				devDept.Eyeshot.Entities.Brep.IntersectionLoops((Brep)a, (Brep)b, out tamp2);
			}
			// When the boolean produced nothing, boundary curves split into pieces are preferred
			// over bare points. After a throw, result is already false, so this fallback fills the
			// list without making the call succeed.
			if (tamp2 != null && tamp2.Length != 0)
			{
				entities = new List<Entity>();
				foreach (ICurve curve in tamp2)
				{
					entities.AddRange(curve.GetIndividualCurves().Select<ICurve, Entity>(c => (Entity)c));
				}
			}
			else if (tamp != null && tamp.Length != 0)
			{
				entities = new List<Entity>(tamp.Select(point => new Point(point)));
			}
		}
		else if (a is Surface)
		{
			Surface s = a as Surface;
			// The tolerance here is a thousandth of b's control-box diagonal alone. Split curves
			// are kept even when the fit status is not Success.
			var status = s.IntersectWith((Surface)b, ((Surface)b).GetControlBoxSize().Diagonal / 1000, out ICurve[] splitCurves);              // try to fit the SSI
			if (splitCurves != null)
			{
				entities = splitCurves.Select(c => (Entity)c).ToList();
			}
			result = status == ssiFailureType.Success;
		}
		else if (a is Solid)
		{
			Solid s = a as Solid;

			if (entities != null && entities.Count > 0 && entities[0] is Solid)
				return true;
			Solid[] array = Solid.Intersection(s, (Solid)b, 0);
			if (array != null && array.Length > 0)
			{
				entities = new List<Entity>(array.ToList());
				return true;
			}

			// With no intersection solid the call fails. Loops are still written out as Line
			// entities, but only into a null list, and the return stays false.
			result = false;
			if (entities == null)
			{
				var loops = devDept.Eyeshot.Entities.Solid.IntersectionLoops(s, (Solid)b, 0.0);
				if (loops != null && loops.Length > 0)
				{
					entities = new List<Entity>(loops.Length);
					foreach (var loop in loops)
					{
						entities.Add(new Line(loop));
					}
				}
			}
		}
		// This is a separate if, not part of the chain above. It casts b to Mesh as well and
		// always asks the utility for the contact points.
		if (a is Mesh)
		{
			Mesh a1 = (Mesh)a;
			Mesh b1 = (Mesh)b;

			List<Point3D> intersectionPoints = new List<Point3D>();
			bool intersectionFound;
			if (a1.IsClosed || b1.IsClosed)
			{
				intersectionFound = Utility.IntersectMeshes(a1, b1, true, out intersectionPoints);
			}
			else
			{
				intersectionFound = Utility.IntersectMeshes(a1.Vertices, b1.Vertices, a1.Triangles, b1.Triangles, true, ref intersectionPoints);
			}

			// Se vengono trovati dei punti di intersezione, crea delle entities ad essi associate
			if (intersectionPoints.Count > 0)
			{
				entities = new List<Entity>(intersectionPoints.Count);
				for (int i = 0; i < intersectionPoints.Count; i++)
				{
					Entity item = new Point(intersectionPoints[i]);
					entities.Add(item);
				}
			}

			result = intersectionFound;
		}
		// Success also needs a non-empty list, so a found flag with no entities becomes false.
		if (result)
			result = entities != null && entities.Count > 0;
		return result;
	}

	// Funzione che calcola l'intersezione di due entità (Curve, Region)
	public static bool IntersectRegionsOrCurves(Entity a, Entity b, ref List<Entity> entities)
	{
		bool result = true;
		// Two regions first try a region boolean. If that comes back empty, the flag turns false,
		// and the contour comparison below still fills entities even though the method will return
		// false.
		if (a is Region && b is Region)
		{
			Region[] array = Region.Intersection((Region)a, (Region)b);
			entities = (array != null ? array.Select(point => (Entity)point).ToList() : null);
			if (array != null && array.Length > 0)
				return result;
			result = false;
		}

		// A curve becomes a one-element array, and a region contributes its contour list, so every
		// curve on one side is tested against every curve on the other.
		ICurve[] tempC1 = a is ICurve ? new ICurve[] { (ICurve)a } : ((Region)a).ContourList.ToArray();
		ICurve[] tempC2 = b is ICurve ? new ICurve[] { (ICurve)b } : ((Region)b).ContourList.ToArray();

		List<Point3D> intPoints = new List<Point3D>();
		for (int i = 0; i < tempC1.Length; i++)
		{
			for (int j = 0; j < tempC2.Length; j++)
			{
				intPoints.AddRange(tempC1[i].IntersectWith(tempC2[j], 0.0, true));
			}
		}

		entities = new List<Entity>(intPoints.Count);
		for (int i = 0; i < intPoints.Count; i++)
		{
			Entity item2 = new Point(intPoints[i]);
			entities.Add(item2);
		}

		if (intPoints.Count == 0)
		{
			// With no crossings, containment is tested from the first curve's start point. For
			// example, a circle wholly inside region a adds all of b's curves.
			if (a is Region && ((Region)a).IsPointInside(tempC2[0].StartPoint))
			{
				foreach (Entity e in tempC2)
				{
					entities.Add(e);
				}
			}
			else if (b is Region && ((Region)b).IsPointInside(tempC1[0].StartPoint))
			{
				foreach (Entity e in tempC1)
				{
					entities.Add(e);
				}
			}
		}

		// Otherwise success means at least one point or contained curve was found.
		if (result)
		{
			result = (entities.Count > 0);
		}
		return result;
	}
}
