/*
 * Static helpers that support the geometry and Eyeshot entity code. They build a bill of materials
 * from a block hierarchy, compute mass, volume and area, switch clipping planes off and back on,
 * test curves and profiles, and test points against screen polygons. They also split work into CPU
 * ranges and scale sizes and fonts for DPI. The bill of materials runs CreateBOMTable →
 * CreateBillOfMaterials → CollectBlockNames. The integrity check runs CheckDataIntegrity →
 * CheckSharedItems → CheckEnvironmentsShared → RecordSharedItems over the shared static
 * Environments bag. DisableClippingPlanesExcept returns the saved states that
 * RestoreClippingPlanes expects.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

using devDept.Eyeshot;
using Environment = devDept.Eyeshot.Environment;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		public UtilityEx()
		{
		}

		/// <summary>
		/// Process-wide set of environments that may be added from several threads;
		/// CheckSharedItems compares every pair in it to find objects referenced by more than one.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal static ConcurrentBag<Environment> Environments;

		/// <summary>
		/// Message used by both ValidateProfileRay overloads when they throw for an open profile.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static string ProfileErrorText;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static bool IsInitialized;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static int ProcessedCount;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static int PendingCount;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static bool IsEnabled;

		/// <summary>
		/// Runs once before first use of the class, so the bag exists and the flags hold their
		/// starting values before any helper reads them.
		/// </summary>
		static UtilityEx()
		{
			ConcurrentBag<Environment> concurrentBags = new ConcurrentBag<Environment>();
			UtilityEx.Environments = concurrentBags;
			UtilityEx.ProfileErrorText = "";
			UtilityEx.IsInitialized = false;
			UtilityEx.ProcessedCount = 0;
			UtilityEx.PendingCount = 0;
			UtilityEx.IsEnabled = true;
		}

		/// <summary>
		/// Returns true on the first entry whose entity equals a's entity under == and whose
		/// block-reference stack matches a's under SelectedItemBase.afqu; an empty list gives
		/// false.
		/// </summary>
		internal static bool ContainsEntityPath(Tuple<Stack<BlockReference>, Entity> a, List<Tuple<Stack<BlockReference>, Entity>> b)
		{
			foreach (Tuple<Stack<BlockReference>, Entity> current in b)
			{
				if (a.Item2 == current.Item2 && SelectedItemBase.afqu(a.Item1, current.Item1))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds one header row plus one row per distinct part. Each row is 6 high, and the four
		/// columns are 8, 40, 100 and 12 wide. With 3 parts the table has 4 rows.
		/// </summary>
		public static Table CreateBOMTable(EntityList entites, BlockKeyedCollection blocks, String itemNumberText, String partNumberText, String descriptionText, String quantityText, bool partsOnly = true, Table.flowDirection flowDirection = Table.flowDirection.Down, int maxLevel = 2147483647)
		{
			int item;
			int num;
			DataTable dataTable = UtilityEx.CreateBillOfMaterials(entites, blocks, partsOnly, maxLevel);
			int count = dataTable.Rows.Count;
			double[] numArray = new double[count + 1];
			int length = (int)numArray.Length;
			for (item = 0; item < length; item++)
			{
				numArray[item] = 6;
			}
			double[] numArray1 = new double[] { 8, 40, 100, 12 };
			Table table = new Table(Plane.XY, count + 1, 4, numArray, numArray1, 2, flowDirection)
			{
				LineWeight = 0.1f,
				LineWeightMethod = colorMethodType.byEntity
			};
			// Row 0 is the header; data rows start at index 1 below.
			num = 0;
			table.SetTextString(num, 0, itemNumberText);
			table.SetTextString(num, 1, partNumberText);
			table.SetTextString(num, 2, descriptionText);
			table.SetTextString(num, 3, quantityText);
			table.HorzCellMargin = 1;
			item = 1;
			// Columns follow the schema order ID, Part Number, Description, Quantity. Numbers are
			// right aligned and text is left aligned.
			foreach (DataRow dataRow in dataTable.Rows)
			{
				table.SetAlignment(item, 0, Text.alignmentType.MiddleRight);
				table.SetTextString(item, 0, dataRow[0].ToString());
				table.SetAlignment(item, 1, Text.alignmentType.MiddleLeft);
				table.SetTextString(item, 1, dataRow[1].ToString());
				table.SetAlignment(item, 2, Text.alignmentType.MiddleLeft);
				table.SetTextString(item, 2, dataRow[2].ToString());
				table.SetAlignment(item, 3, Text.alignmentType.MiddleRight);
				table.SetTextString(item, 3, dataRow[3].ToString());
				item++;
			}
			return table;
		}

		/// <summary>
		/// Counts how often each block name occurs in the flattened hierarchy. For names [A, A, B]
		/// it produces rows (1, A, description of A, 2) and (2, B, description of B, 1). The ID
		/// follows the order of first appearance, and each key must exist in blocks because its
		/// Description is read.
		/// </summary>
		public static DataTable CreateBillOfMaterials(EntityList entities, BlockKeyedCollection blocks, bool partsOnly, int maxLevel = 2147483647)
		{
			IEnumerable<IGrouping<string, string>> groupings = 
				from a in ((IEnumerable<string>)UtilityEx.CollectBlockNames(entities, blocks, blocks.RootBlockName, partsOnly, 0, maxLevel))
				group a by a;
			DataTable dataTable = UtilityEx.CreateBillOfMaterialsSchema();
			int num = 1;
			foreach (IGrouping<string, string> grouping in groupings)
			{
				dataTable.Rows.Add(new object[] { num, grouping.Key, blocks[grouping.Key].Description, grouping.Count<string>() });
				num++;
			}
			return dataTable;
		}

		private static DataTable CreateBillOfMaterialsSchema()
		{
			return new DataTable()
			{
				Columns = 
				{
					{ "ID", typeof(int) }, 
					{ "Part Number", typeof(string) }, 
					{ "Description", typeof(string) }, 
					{ "Quantity", typeof(int) }
				}
			};
		}

		/// <summary>
		/// Walks the block tree depth first from the root at level 0. Each block reference recurses
		/// into its block at level + 1. Any block with at least one non-reference entity
		/// contributes its own name exactly once per visit. With maxLevel 2, a call at level 3
		/// returns nothing.
		/// </summary>
		private static string[] CollectBlockNames(IList<Entity> entities, BlockKeyedCollection blocks, string blockName, bool partsOnly, int level, int maxLevel)
		{
			List<string> strs = new List<string>();
			if (level > maxLevel)
			{
				return strs.ToArray();
			}
			// Set by the first plain entity so that further plain entities in the same block do
			// not add the name again.
			bool flag = false;
			foreach (Entity entity in entities)
			{
				if (entity is BlockReference)
				{
					string blockName1 = ((BlockReference)entity).BlockName;
					string[] strArrays = UtilityEx.CollectBlockNames(blocks[blockName1].Entities, blocks, blockName1, partsOnly, level + 1, maxLevel);
					strs.AddRange(strArrays);
				}
				else
				{
					if (flag)
					{
						continue;
					}
					strs.Add(blockName);
					flag = true;
				}
			}
			// When assemblies are wanted too, a block made only of references still lists itself
			// once.
			if (!partsOnly && !flag)
			{
				strs.Add(blockName);
			}
			return strs.ToArray();
		}

		/// <summary>
		/// Density is converted to the requested mass units, then divided by the cube of the linear
		/// factor, because density is per unit volume. If the linear factor were 1000, density
		/// would shrink by 1e9. Mass is volume times the converted density, and the converted
		/// density is also returned.
		/// </summary>
		internal static double ComputeMass(Material material, String documentUnit, massUnitsType massUnits, linearUnitsType linearUnits, double volume, out double density)
		{
			double num;
			// With no material, the density defaults to 1 kilogram per cubic meter before
			// conversion.
			if (material == null)
			{
				num = 1;
				density = num * Utility.GetMassUnitsConversionFactor(massUnitsType.Kilograms, massUnits);
				double linearUnitsConversionFactor = Utility.GetLinearUnitsConversionFactor(linearUnitsType.Meters, linearUnits);
				density = density / (linearUnitsConversionFactor * linearUnitsConversionFactor * linearUnitsConversionFactor);
				return volume * density;
			}
			num = material.Density;
			density = num * Utility.GetMassUnitsConversionFactor(material.MassUnits, massUnits);
			double linearUnitsConversionFactor1 = Utility.GetLinearUnitsConversionFactor(material.LinearUnits, linearUnits);
			density = density / (linearUnitsConversionFactor1 * linearUnitsConversionFactor1 * linearUnitsConversionFactor1);
			return volume * density;
		}

		/// <summary>
		/// All meshes feed one accumulator, so the volume is the total and the centroid is that of
		/// the combined solid.
		/// </summary>
		internal static double ComputeVolume(Mesh[] meshes, out Point3D centroid)
		{
			VolumeProperties volumeProperty = new VolumeProperties();
			foreach (Mesh mesh in meshes)
			{
				volumeProperty.Add(mesh.Vertices, mesh.Triangles);
			}
			centroid = volumeProperty.Centroid;
			return volumeProperty.Volume;
		}

		/// <summary>
		/// Like ComputeVolume but accumulates surface area; the centroid is that of all triangles
		/// together.
		/// </summary>
		internal static double ComputeArea(Mesh[] meshes, out Point3D centroid)
		{
			AreaProperties areaProperty = new AreaProperties();
			foreach (Mesh mesh in meshes)
			{
				areaProperty.Add(mesh.Vertices, mesh.Triangles);
			}
			centroid = areaProperty.Centroid;
			return areaProperty.Area;
		}

		/// <summary>
		/// Takes the array returned by DisableClippingPlanesExcept and expects it to have the same
		/// length and order as cplanes.
		/// </summary>
		internal static void RestoreClippingPlanes(ClippingPlaneBase[] cplanes, RenderContextBase ctx, bool[] act)
		{
			for (int i = 0; i < (int)cplanes.Length; i++)
			{
				cplanes[i].Active = act[i];
			}
			ctx.ProcessClippingPlanesVisibility(cplanes, false);
		}

		/// <summary>
		/// Saves every plane's Active flag, then switches off all planes except index j. An index
		/// out of range switches off all of them. Call RestoreClippingPlanes with the returned
		/// array afterwards.
		/// </summary>
		internal static bool[] DisableClippingPlanesExcept(ClippingPlaneBase[] cplanes, RenderContextBase ctx, int j)
		{
			bool[] active = new bool[(int)cplanes.Length];
			for (int i = 0; i < (int)cplanes.Length; i++)
			{
				active[i] = cplanes[i].Active;
				if (i != j)
				{
					cplanes[i].Active = false;
				}
			}
			ctx.ProcessClippingPlanesVisibility(cplanes, false);
			return active;
		}

		/// <summary>
		/// Compares squared distances between each curve's end and the next curve's start and takes
		/// one square root at the end. Gaps of 0.3 and 0.4 give squared 0.09 and 0.16, so the
		/// result is 0.4. A single curve has no gap.
		/// </summary>
		public static double GetMaxGap(IList<ICurve> sorted, bool closed)
		{
			if (sorted.Count == 1)
			{
				return 0;
			}
			double num = double.MinValue;
			// A closed chain also counts the gap from the last curve's end back to the first
			// curve's start.
			if (closed)
			{
				ICurve item = sorted.Last<ICurve>();
				ICurve curve = sorted.First<ICurve>();
				double num1 = Point3D.DistanceSquared(curve.StartPoint, item.EndPoint);
				if (num1 > num)
				{
					num = num1;
				}
			}
			for (int i = 0; i < sorted.Count - 1; i++)
			{
				ICurve item1 = sorted[i];
				ICurve curve1 = sorted[i + 1];
				double num2 = Point3D.DistanceSquared(item1.EndPoint, curve1.StartPoint);
				if (num2 > num)
				{
					num = num2;
				}
			}
			return Math.Sqrt(num);
		}

		/// <summary>
		/// Only reads the flags; unlike the disable and restore pair, it does not call the render
		/// context.
		/// </summary>
		internal static bool[] GetClippingPlanesActive(ClippingPlaneBase[] cplanes, RenderContextBase ctx)
		{
			bool[] active = new bool[(int)cplanes.Length];
			for (int i = 0; i < (int)cplanes.Length; i++)
			{
				active[i] = cplanes[i].Active;
			}
			return active;
		}

		/// <summary>
		/// An empty list gives null. A single curve is returned as is, not wrapped. Two or more
		/// become a CompositeCurve, which may sort and orient them.
		/// </summary>
		public static ICurve SmartAdd(IList<ICurve> curveList, bool sortAndOrient = false)
		{
			if (curveList.Count == 0)
			{
				return null;
			}
			if (curveList.Count > 1)
			{
				return new CompositeCurve(curveList, sortAndOrient);
			}
			return curveList[0];
		}

		/// <summary>
		/// Counts circles first; the joint test runs only when there is at least one circle and
		/// more than two curves. Every joint whose end and start tangents point in opposite
		/// directions is counted. The result is true only when the second such joint lies at the
		/// same point (==) as the first.
		/// </summary>
		internal static bool IsLoopProfile(IList<ICurve> curve)
		{
			int count = curve.Count;
			if (count == 1)
			{
				return false;
			}
			int i = 0;
			foreach (ICurve curve1 in curve)
			{
				if (!(curve1 is Circle))
				{
					continue;
				}
				i++;
			}
			Point3D point3D = null;
			int num = 0;
			if (i > 0 && count > 2)
			{
				// The closing joint from the last curve to the first is checked before the inner
				// joints, so its point is recorded first.
				if (Vector3D.AreOpposite(curve[count - 1].EndTangent, curve[0].StartTangent))
				{
					num++;
					point3D = curve[count - 1].EndPoint;
				}
				for (int j = 0; j < count - 1; j++)
				{
					ICurve item = curve[j];
					ICurve curve2 = curve[j + 1];
					if (Vector3D.AreOpposite(item.EndTangent, curve2.StartTangent))
					{
						num++;
						Point3D endPoint = item.EndPoint;
						// Only the second reversal can succeed. Once num passes 2, later reversals
						// just update point3D and the loop ends false.
						if (num == 2 && endPoint == point3D)
						{
							return true;
						}
						point3D = endPoint;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reads consecutive x, y, z triplets; six floats become two points.
		/// </summary>
		internal static void ToPoint3DArray(float[] floats, out Point3D[] verts)
		{
			verts = new Point3D[(int)floats.Length / 3];
			int num = 0;
			int num1 = 0;
			while (num1 < (int)floats.Length)
			{
				float single = floats[num1];
				int num2 = num1 + 1;
				float single1 = floats[num2];
				int num3 = num2 + 1;
				int num4 = num;
				num = num4 + 1;
				verts[num4] = new Point3D((double)single, (double)single1, (double)floats[num3]);
				num1 = num3 + 1;
			}
		}

		/// <summary>
		/// The box is built at the origin with the p1 to p2 extents and then moved by p1, so its
		/// origin corner lands on p1.
		/// </summary>
		internal static Mesh CreateBoundingBoxMesh(Point3D p1, Point3D p2)
		{
			Size3D size3D = new Size3D(p1, p2);
			Mesh mesh = Mesh.CreateBox(size3D.X, size3D.Y, size3D.Z);
			mesh.Translate(p1.X, p1.Y, p1.Z);
			return mesh;
		}

		public static bool CheckDataIntegrity(out string log, out Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
		{
			return UtilityEx.CheckSharedItems(out log, out sharedItems);
		}

		/// <summary>
		/// Returns true with an empty log and dictionary when fewer than two environments are
		/// registered. Otherwise it checks each unordered pair once (i &lt; j) and ANDs the
		/// results, so any shared object gives false.
		/// </summary>
		internal static bool CheckSharedItems(out string log, out Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
		{
			log = string.Empty;
			sharedItems = new Dictionary<string, Dictionary<object, HashSet<string>>>();
			if (UtilityEx.Environments.Count < 2)
			{
				return true;
			}
			bool flag = true;
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < UtilityEx.Environments.Count - 1; i++)
			{
				Environment environment = UtilityEx.Environments.ElementAt<Environment>(i);
				for (int j = i + 1; j < UtilityEx.Environments.Count; j++)
				{
					Environment environment1 = UtilityEx.Environments.ElementAt<Environment>(j);
					flag = flag & UtilityEx.CheckEnvironmentsShared(environment, environment1, sharedItems);
				}
			}
			// Drops categories that were registered but never received an entry, so only
			// categories with shared objects reach the log.
			sharedItems = sharedItems.Where<KeyValuePair<string, Dictionary<object, HashSet<string>>>>((KeyValuePair<string, Dictionary<object, HashSet<string>>> s) => s.Value.Count > 0).ToDictionary<KeyValuePair<string, Dictionary<object, HashSet<string>>>, string, Dictionary<object, HashSet<string>>>((KeyValuePair<string, Dictionary<object, HashSet<string>>> s) => s.Key, (KeyValuePair<string, Dictionary<object, HashSet<string>>> s) => s.Value);
			// Log layout: the category name, a rule line, one line per object as name followed by
			// the environment ids joined with semicolons, then a blank line.
			foreach (KeyValuePair<string, Dictionary<object, HashSet<string>>> keyValuePair in sharedItems)
			{
				string key = keyValuePair.Key;
				stringBuilder.AppendLine(key);
				stringBuilder.AppendLine("=============================");
				foreach (KeyValuePair<object, HashSet<string>> keyValuePair1 in keyValuePair.Value)
				{
					string name = "";
					object key1 = keyValuePair1.Key;
					switch (key)
					{
						case "Layers":
							name = ((Layer)key1).Name;
							break;
						case "Blocks":
							name = ((Block)key1).Name;
							break;
						case "Materials":
							name = ((Material)key1).Name;
							break;
						case "TextStyles":
							name = ((TextStyle)key1).Name;
							break;
						case "LineTypes":
							name = ((LineType)key1).Name;
							break;
						case "HatchPatterns":
							name = ((HatchPattern)key1).Name;
							break;
						// Entities and any other category use the runtime type name; block
						// references and regions add their ToString text so that instances can be
						// told apart.
						default:
							name = key1.GetType().Name ?? "";
							if (key1 is BlockReference || key1 is devDept.Eyeshot.Entities.Region)
							{
								object[] objArray = new object[] { name, " ", key1.ToString() };
								name = string.Concat(objArray);
							}
							break;
					}
					stringBuilder.AppendLine(string.Concat(name, " :  ", string.Join(";  ", keyValuePair1.Value)));
				}
				stringBuilder.AppendLine();
			}
			log = stringBuilder.ToString();
			return flag;
		}

		/// <summary>
		/// The environment with more blocks becomes the first side of every comparison. Shared
		/// resources are checked per category. Blocks are then compared pairwise within the larger
		/// environment, and each of its blocks against every block of the smaller one, including
		/// pairs inside the smaller one. When the larger environment has no blocks, no entity
		/// comparisons run.
		/// </summary>
		private static bool CheckEnvironmentsShared(Environment e1, Environment e2, Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
		{
			bool flag = true;
			Environment environment = (e1.Blocks.Count >= e2.Blocks.Count ? e1 : e2);
			Environment environment1 = (e1.Blocks.Count >= e2.Blocks.Count ? e2 : e1);
			string instanceId = environment.InstanceId;
			BlockKeyedCollection blocks = environment.Blocks;
			string instanceId1 = environment1.InstanceId;
			BlockKeyedCollection blockKeyedCollections = environment1.Blocks;
			flag = flag & UtilityEx.RecordSharedItems<Layer>(sharedItems, "Layers", environment.Layers, environment1.Layers, instanceId, instanceId1);
			flag = flag & UtilityEx.RecordSharedItems<Block>(sharedItems, "Blocks", environment.Blocks, environment1.Blocks, instanceId, instanceId1);
			flag = flag & UtilityEx.RecordSharedItems<Material>(sharedItems, "Materials", environment.Materials2, environment1.Materials2, instanceId, instanceId1);
			flag = flag & UtilityEx.RecordSharedItems<TextStyle>(sharedItems, "TextStyles", environment.TextStyles, environment1.TextStyles, instanceId, instanceId1);
			flag = flag & UtilityEx.RecordSharedItems<LineType>(sharedItems, "LineTypes", environment.LineTypes, environment1.LineTypes, instanceId, instanceId1);
			flag = flag & UtilityEx.RecordSharedItems<HatchPattern>(sharedItems, "HatchPatterns", environment.HatchPatterns, environment1.HatchPatterns, instanceId, instanceId1);
			for (int i = 0; i < blocks.Count; i++)
			{
				Block item = blocks[i];
				for (int j = i + 1; j < blocks.Count; j++)
				{
					Block block = blocks[j];
					flag = flag & UtilityEx.RecordSharedItems<Entity>(sharedItems, "Entities", item.Entities, block.Entities, instanceId, instanceId);
				}
				for (int k = 0; k < blockKeyedCollections.Count; k++)
				{
					Block item1 = blockKeyedCollections[k];
					flag = flag & UtilityEx.RecordSharedItems<Entity>(sharedItems, "Entities", item.Entities, item1.Entities, instanceId, instanceId1);
					for (int l = k + 1; l < blockKeyedCollections.Count; l++)
					{
						Block block1 = blockKeyedCollections[l];
						flag = flag & UtilityEx.RecordSharedItems<Entity>(sharedItems, "Entities", item1.Entities, block1.Entities, instanceId1, instanceId1);
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Compares every item of l1 with every item of l2 by reference, after casting to object,
		/// so equal but distinct objects do not count. Each hit records both environment ids in a
		/// set, so repeats collapse. The category is created even when nothing is found, and the
		/// result is false if any item is shared.
		/// </summary>
		private static bool RecordSharedItems<T>(Dictionary<string, Dictionary<object, HashSet<string>>> data, string itemsTypeDescription, IEnumerable<T> l1, IEnumerable<T> l2, string envId1, string envId2)
		{
			HashSet<string> strs;
			Dictionary<object, HashSet<string>> objects;
			bool flag1 = true;
			if (!data.TryGetValue(itemsTypeDescription, out objects))
			{
				objects = new Dictionary<object, HashSet<string>>();
				data.Add(itemsTypeDescription, objects);
			}
			foreach (T current in l1)
			{
				foreach (T other in l2)
				{
					if ((object)current != (object)other)
					{
						continue;
					}
					if (!objects.TryGetValue(current, out strs))
					{
						strs = new HashSet<string>();
						objects.Add(current, strs);
					}
					strs.Add(envId1);
					strs.Add(envId2);
					flag1 = false;
				}
			}
			return flag1;
		}

		/// <summary>
		/// Rejects p when its distance to any stored point, divided by min, is below 1e-6. With min
		/// 0.01 that means closer than 1e-8. An empty list always accepts.
		/// </summary>
		internal static bool AddUniquePoint(Point3D p, List<Point3D> pts, double min)
		{
			if (pts.Count == 0)
			{
				pts.Add(p);
				return true;
			}
			foreach (Point3D pt in pts)
			{
				if (Point3D.Distance(pt, p) / min >= 1E-06)
				{
					continue;
				}
				return false;
			}
			pts.Add(p);
			return true;
		}

		/// <summary>
		/// The four IsRelativeEqual variants differ only in threshold. With distTol 0.01, Coarse
		/// accepts differences below 1e-5 and Exact below 1e-8.
		/// </summary>
		internal static bool IsRelativeEqualCoarse(double a, double b, double distTol)
		{
			return Math.Abs(b - a) / distTol < 0.001;
		}

		internal static bool IsRelativeEqualMedium(double a, double b, double distTol)
		{
			return Math.Abs(b - a) / distTol < 0.0001;
		}

		internal static bool IsRelativeEqualFine(double a, double b, double distTol)
		{
			return Math.Abs(b - a) / distTol < 1E-05;
		}

		internal static bool IsRelativeEqualExact(double a, double b, double distTol)
		{
			return Math.Abs(b - a) / distTol < 1E-06;
		}

		/// <summary>
		/// Uses a fixed absolute tolerance of 1e-9 on the distance from the point to the segment.
		/// </summary>
		internal static bool IsPointOnSegment(Point3D p, Segment3D d)
		{
			return Math.Abs(p.DistanceTo(d)) < 1E-09;
		}

		/// <summary>
		/// Lifts the 2D point onto the plane before testing it against the 3D segment.
		/// </summary>
		private static bool IsPointOnSegment(Plane pl, Point2D p, Segment3D d)
		{
			return UtilityEx.IsPointOnSegment(pl.PointAt(p), d);
		}

		internal static bool IsPointInScreenPolygon(RenderContextBase ctx, Point3D pt, IList<Point2D> screenPolygon, double[] mvMatrix, int[] viewport)
		{
			return UtilityEx.IsPointInScreenPolygon(ctx, pt.X, pt.Y, pt.Z, screenPolygon, mvMatrix, viewport);
		}

		/// <summary>
		/// Uses Camera.acmh to get the screen x and y of the model point and tests them against the
		/// polygon; the third output is ignored.
		/// </summary>
		internal static bool IsPointInScreenPolygon(RenderContextBase ctx, double X, double Y, double Z, IList<Point2D> screenPolygon, double[] mvMatrix, int[] viewport)
		{
			double width;
			double height;
			double num;
			devDept.Eyeshot.Camera.acmh(ctx, mvMatrix, viewport, X, Y, Z, out width, out height, out num);
			return Utility.PointInPolygon(new Point2D(width, height), screenPolygon);
		}

		/// <summary>
		/// Builds a rotation from the given plane to the XY plane so that the orientation is judged
		/// in XY coordinates.
		/// </summary>
		internal static bool IsCurveClockwise(Plane plane, ICurve curve)
		{
			Plane plane1 = Plane.XY;
			Transformation transformation = new Transformation();
			transformation.Rotation(plane, plane1);
			return UtilityEx.IsCurveClockwise(transformation, curve);
		}

		/// <summary>
		/// Splits len items into at most one contiguous range per processor, with exclusive end
		/// indices; the last range takes the remainder. For len 10 on 4 processors: [0,2), [2,4),
		/// [4,6), [6,10). When len is smaller than the processor count, each range holds one item.
		/// </summary>
		public static int GetCpuCount(int len, out int[] startIndex, out int[] endIndex)
		{
			int processorCount = System.Environment.ProcessorCount;
			if (processorCount > len)
			{
				processorCount = len;
			}
			int num = len / processorCount;
			int num1 = len % processorCount;
			startIndex = new int[processorCount];
			endIndex = new int[processorCount];
			for (int i = 0; i < processorCount; i++)
			{
				startIndex[i] = num * i;
				endIndex[i] = num * (i + 1);
				if (i == processorCount - 1 && num1 > 0)
				{
					int[] numArray = endIndex;
					int num2 = i;
					numArray[num2] = numArray[num2] + num1;
				}
			}
			return processorCount;
		}

		/// <summary>
		/// Replaces non-overlapping matches from left to right, resuming the search after each
		/// match. For example, "aaa" with "aa" replaced by "b" gives "ba". Text after the last
		/// match is copied unchanged.
		/// </summary>
		internal static string ReplaceAll(string orig, string oldValue, string newValue, StringComparison comparisonType)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int startIndex = 0;
			int num = orig.IndexOf(oldValue, comparisonType);
			while (num != -1)
			{
				stringBuilder.Append(orig, startIndex, num - startIndex);
				stringBuilder.Append(newValue);
				num += oldValue.Length;
				startIndex = num;
				num = orig.IndexOf(oldValue, num, comparisonType);
			}
			stringBuilder.Append(orig, startIndex, orig.Length - startIndex);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Draws the whole source into a new bitmap of the target size and pixel format. Any
		/// failure is rethrown as an EyeshotException.
		/// </summary>
		internal static Bitmap ResizeBitmap(Bitmap img, Size siz)
		{
			Bitmap bitmap;
			try
			{
				Bitmap bitmap1 = new Bitmap(siz.Width, siz.Height, img.PixelFormat);
				using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(bitmap1))
				{
					using (ImageAttributes imageAttribute = new ImageAttributes())
					{
						// Mirrored wrapping lets bicubic sampling at the borders read image pixels
						// instead of empty space, which avoids dark or faded edges.
						imageAttribute.SetWrapMode(WrapMode.TileFlipXY);
						graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
						graphic.DrawImage(img, Rectangle.FromLTRB(0, 0, siz.Width, siz.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imageAttribute);
					}
				}
				bitmap = bitmap1;
			}
			catch
			{
				throw new EyeshotException("Error while resizing image.");
			}
			return bitmap;
		}

		/// <summary>
		/// Casts truncate: a width of 10 at factor 1.25 becomes 12, not 13.
		/// </summary>
		internal static Size ScaleForDpi(Size s, SizeF factor)
		{
			return new Size((int)((float)s.Width * factor.Width), (int)((float)s.Height * factor.Height));
		}

		internal static System.Drawing.Point ScaleForDpi(System.Drawing.Point p, SizeF factor)
		{
			return new System.Drawing.Point((int)((float)p.X * factor.Width), (int)((float)p.Y * factor.Height));
		}

		/// <summary>
		/// The single-value overloads scale by the horizontal factor only.
		/// </summary>
		internal static int ScaleForDpi(int i, SizeF factor)
		{
			return (int)((float)i * factor.Width);
		}

		internal static float ScaleForDpi(float f, SizeF factor)
		{
			return f * factor.Width;
		}

		/// <summary>
		/// Returns null for a null font. Otherwise it builds a new font with the same family, style
		/// and unit and a scaled size, and disposes the input only after the copy exists when
		/// disposeOld is set.
		/// </summary>
		internal static Font ScaleFontForDpi(Font f, bool disposeOld, SizeF factor)
		{
			Font font = null;
			if (f != null)
			{
				string name = f.FontFamily.Name;
				float single = UtilityEx.ScaleForDpi(f.Size, factor);
				FontStyle style = f.Style;
				GraphicsUnit unit = f.Unit;
				font = new Font(name, single, style, unit);
				if (disposeOld)
				{
					f.Dispose();
				}
			}
			return font;
		}

		/// <summary>
		/// Throws for open curves. Otherwise each vertex is transformed and stored as a 2D point,
		/// and the winding is judged on those points.
		/// </summary>
		internal static bool IsCurveClockwise(Transformation t, ICurve curve)
		{
			if (!curve.IsClosed)
			{
				throw new EyeshotException("Entity must be closed an planar for orientation check.");
			}
			Point3D[] point3DArray = ((Entity)curve).Vertices;
			Point2D[] point2D = new Point2D[(int)point3DArray.Length];
			for (int i = 0; i < (int)point3DArray.Length; i++)
			{
				point2D[i] = t * point3DArray[i];
			}
			return Utility.IsOrientedClockwise(point2D);
		}

		/// <summary>
		/// Projects the points onto the plane's 2D coordinates before judging the winding.
		/// </summary>
		internal static bool IsPointsClockwise(IList<Point3D> points, Plane pl)
		{
			Point2D[] point2D = new Point2D[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				point2D[i] = pl.Project(points[i]);
			}
			return Utility.IsOrientedClockwise(point2D);
		}

		/// <summary>
		/// Stops at the first vertex outside. Only the first count vertices are tested. A null or
		/// identity transformation skips the per-vertex multiply.
		/// </summary>
		public static bool AllVerticesInScreenPolygon(ScreenPolygonParams data, IList<Point3D> vertices, int count)
		{
			if (data.Transformation == null || data.Transformation.IsIdentity())
			{
				for (int i = 0; i < count; i++)
				{
					if (!UtilityEx.VertexInScreenPolygon(vertices[i], data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, data.ViewFrame))
					{
						return false;
					}
				}
			}
			else
			{
				for (int j = 0; j < count; j++)
				{
					if (!UtilityEx.VertexInScreenPolygon(data.Transformation * vertices[j], data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, data.ViewFrame))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the screen coordinates from Camera.acmg. The bounding box test runs before the
		/// polygon test and uses strict inequalities, so a point exactly on min or max counts as
		/// outside.
		/// </summary>
		public static bool VertexInScreenPolygon(Point3D pt, IList<Point2D> screenPolygon, Point2D min, Point2D max, double[] modelViewProj, int[] viewFrame)
		{
			double x;
			double y;
			devDept.Eyeshot.Camera.acmg(modelViewProj, viewFrame, pt.X, pt.Y, pt.Z, out x, out y);
			if (x <= min.X || x >= max.X || y <= min.Y || y >= max.Y)
			{
				return false;
			}
			return Utility.PointInPolygon(new Point2D(x, y), screenPolygon);
		}

		/// <summary>
		/// verts holds flat x, y, z triplets and length is counted in floats. The instance
		/// transform is applied through its float matrix before each screen test. Any point outside
		/// ends the loop with false.
		/// </summary>
		internal static bool AllPointsInScreenPolygon(int[] viewFrame, double[] modelViewProj, Transformation instanceTransform, IList<Point2D> screenPolygon, Point2D min, Point2D max, float[] verts, int length)
		{
			if (instanceTransform == null || instanceTransform.IsIdentity())
			{
				for (int i = 0; i < length; i += 3)
				{
					double width;
					double height;
					devDept.Eyeshot.Camera.acmg(modelViewProj, viewFrame, (double)verts[i], (double)verts[i + 1], (double)verts[i + 2], out width, out height);
					if (width <= min.X || width >= max.X || height <= min.Y || height >= max.Y || !Utility.PointInPolygon(new Point2D(width, height), screenPolygon))
					{
						return false;
					}
				}
			}
			else
			{
				float[,] floatMatrix = instanceTransform.GetFloatMatrix();
				for (int j = 0; j < length; j += 3)
				{
					float[] singleArray = Transformation.ActOnLeftOne(verts[j], verts[j + 1], verts[j + 2], floatMatrix);
					double width1;
					double height1;
					devDept.Eyeshot.Camera.acmg(modelViewProj, viewFrame, (double)singleArray[0], (double)singleArray[1], (double)singleArray[2], out width1, out height1);
					if (width1 <= min.X || width1 >= max.X || height1 <= min.Y || height1 >= max.Y || !Utility.PointInPolygon(new Point2D(width1, height1), screenPolygon))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// akmq fills the extracted and planar vertex lists. The orientation flag is whatever
		/// ValidateProfileRay returns for the extracted vertices.
		/// </summary>
		internal static void GetProfilePoints(ICurve curve, IList<ICurve> planarCurves, Vector3D noParamDir, Point3D noParamPt, double min, out IList<Point3D> extractVertices, out IList<IList<Point3D>> planarsVertices, out bool orientSubjectCCW, bool throwExceptionIfOpen)
		{
			UtilityEx.akmq(curve, planarCurves, min, out extractVertices, out planarsVertices);
			orientSubjectCCW = UtilityEx.ValidateProfileRay(extractVertices, noParamDir, noParamPt, throwExceptionIfOpen);
		}

		internal static bool ValidateProfileRay(IList<Point3D> pts, Vector3D noParamDir, Point3D noParamPt, bool throwExceptionIfOpen)
		{
			bool flag = UtilityEx.RayHitsProfile(pts, noParamDir, noParamPt);
			// & binds tighter than &&, so this throws only when the ray misses, throwing is
			// requested and the profile is not closed. The closed check runs only if the first two
			// conditions hold.
			if (!flag & throwExceptionIfOpen && !Utility.IsClosedProfile(pts))
			{
				throw new EyeshotException(UtilityEx.ProfileErrorText);
			}
			return flag;
		}

		internal static bool ValidateProfileRay(Plane pl, IList<Point2D> screen2DPts, Vector3D noParamDir, Point3D noParamPt, bool throwExceptionIfOpen)
		{
			bool flag = UtilityEx.RayHitsProfile(pl, noParamDir, noParamPt, screen2DPts);
			if (!flag & throwExceptionIfOpen && !Utility.IsClosedProfile(screen2DPts))
			{
				throw new EyeshotException(UtilityEx.ProfileErrorText);
			}
			return flag;
		}

		/// <summary>
		/// Tests the segment from noParamPt to noParamPt + noParamDir; a single profile point lying
		/// on it is enough.
		/// </summary>
		internal static bool RayHitsProfile(IList<Point3D> pts, Vector3D noParamDir, Point3D noParamPt)
		{
			Segment3D segment3D = new Segment3D(noParamPt, noParamPt + noParamDir);
			for (int i = 0; i < (int)pts.Count; i++)
			{
				if (UtilityEx.IsPointOnSegment(pts[i], segment3D))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike the 3D overload, both the first and the last 2D points, lifted onto the plane,
		/// must lie on the segment.
		/// </summary>
		internal static bool RayHitsProfile(Plane pl, Vector3D noParamDir, Point3D noParamPt, IList<Point2D> screen2DPts)
		{
			Segment3D segment3D = new Segment3D(noParamPt, noParamPt + noParamDir);
			if (!UtilityEx.IsPointOnSegment(pl, screen2DPts[0], segment3D))
			{
				return false;
			}
			return UtilityEx.IsPointOnSegment(pl, screen2DPts[(int)screen2DPts.Count - 1], segment3D);
		}
	}
}
