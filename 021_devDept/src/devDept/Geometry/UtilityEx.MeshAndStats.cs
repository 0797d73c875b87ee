using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using Region = devDept.Eyeshot.Entities.Region;

namespace devDept.Geometry
{
	
	public partial class UtilityEx : Utility
	{
		/// <summary>
		/// Builds a mesh of the given nature from vertices and triangles. Each triangle is copied
		/// into the subclass that nature needs, and normals are set per vertex. For the Smooth,
		/// ColorSmooth, MulticolorSmooth and Rich natures, every point must be a PointNormalUv,
		/// otherwise the casts in AssignNormals and AssignTextureCoords throw. Vertex indices are
		/// reused as normal and texture indices, so both arrays line up one-to-one with the points.
		/// </summary>
		internal static Mesh CreateMesh(Point3D[] points, IndexTriangle[] triangles, Mesh.natureType nature, float uOffset, float uScale, float vOffset, float vScale, Entity source, Color? color, bool skipEdges)
		{
			// Rich natures carry texture coordinates, which only matter when the source has a
			// material. Without a material the nature is lowered to its plain or smooth form, and
			// no texture coordinates are built.
			if ((source == null || source.MaterialName == null) && nature == Mesh.natureType.RichPlain)
			{
				nature = Mesh.natureType.Plain;
			}
			else if ((source == null || source.MaterialName == null) && nature == Mesh.natureType.RichSmooth)
			{
				nature = Mesh.natureType.Smooth;
			}

			Mesh mesh = new Mesh(nature);
			int vertexCount = points.Length;
			mesh.Vertices = new Point3D[vertexCount];
			for (int index = 0; index < vertexCount; index++)
			{
				Point3D p = points[index];
				// Multicolor natures need a color on each vertex, so every point gets a fixed
				// default color that can be changed later.
				if (nature == Mesh.natureType.MulticolorPlain || nature == Mesh.natureType.MulticolorSmooth)
				{
					mesh.Vertices[index] = new PointRGB(p.X, p.Y, p.Z, Color.Beige.R, Color.Beige.G, Color.Beige.B);
				}
				else
				{
					mesh.Vertices[index] = new Point3D(p.X, p.Y, p.Z);
				}
			}

			int triangleCount = triangles.Length;
			mesh.Triangles = new IndexTriangle[triangleCount];
			for (int index = 0; index < triangleCount; index++)
			{
				IndexTriangle triangle = triangles[index];
				switch (nature)
				{
				case Mesh.natureType.Plain:
				case Mesh.natureType.MulticolorPlain:
					mesh.Triangles[index] = new IndexTriangle(triangle.V1, triangle.V2, triangle.V3);
					break;
				case Mesh.natureType.ColorPlain:
					// The color is chosen in this order: the explicit color, then the source's own
					// color when it colors by entity, then black.
					if (color.HasValue)
					{
						mesh.Triangles[index] = new ColorTriangle(triangle.V1, triangle.V2, triangle.V3, color.Value.R, color.Value.G, color.Value.B);
					}
					else if (source != null && source.ColorMethod == colorMethodType.byEntity)
					{
						mesh.Triangles[index] = new ColorTriangle(triangle.V1, triangle.V2, triangle.V3, source.Color.R, source.Color.G, source.Color.B);
					}
					else
					{
						mesh.Triangles[index] = new ColorTriangle(triangle.V1, triangle.V2, triangle.V3, 0, 0, 0);
					}

					break;
				case Mesh.natureType.RichPlain:
					mesh.Triangles[index] = new RichTriangle(triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3);
					break;
				case Mesh.natureType.Smooth:
				case Mesh.natureType.MulticolorSmooth:
					mesh.Triangles[index] = new SmoothTriangle(triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3);
					break;
				case Mesh.natureType.ColorSmooth:
					if (color.HasValue)
					{
						mesh.Triangles[index] = new ColorSmoothTriangle(triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3, color.Value.R, color.Value.G, color.Value.B);
					}
					else if (source != null && source.ColorMethod == colorMethodType.byEntity)
					{
						mesh.Triangles[index] = new ColorSmoothTriangle(triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3, source.Color.R, source.Color.G, source.Color.B);
					}
					else
					{
						mesh.Triangles[index] = new ColorSmoothTriangle(triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3, 0, 0, 0);
					}

					break;
				case Mesh.natureType.RichSmooth:
					mesh.Triangles[index] = new RichSmoothTriangle(triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3, triangle.V1, triangle.V2, triangle.V3);
					break;
				}
			}

			// Plain natures get normals computed from triangle faces. Smooth natures take the
			// normals that come with the input points.
			switch (nature)
			{
			case Mesh.natureType.Plain:
			case Mesh.natureType.ColorPlain:
			case Mesh.natureType.MulticolorPlain:
				mesh.UpdateNormals();
				break;
			case Mesh.natureType.Smooth:
			case Mesh.natureType.ColorSmooth:
			case Mesh.natureType.MulticolorSmooth:
				AssignNormals(mesh, points);
				break;
			case Mesh.natureType.RichSmooth:
				AssignNormals(mesh, points);
				AssignTextureCoords(mesh, points, uOffset, uScale, vOffset, vScale);
				break;
			case Mesh.natureType.RichPlain:
				mesh.UpdateNormals();
				AssignTextureCoords(mesh, points, uOffset, uScale, vOffset, vScale);
				break;
			}

			// Edges are set to Free before ComputeEdges runs. When skipEdges is true, edge
			// computation is skipped.
			mesh.EdgeStyle = Mesh.edgeStyleType.Free;
			if (!skipEdges)
			{
				mesh.ComputeEdges();
			}

			// Attributes are copied after the geometry is built, so the mesh takes the source's
			// layer, color and other settings.
			if (source != null)
			{
				mesh.CopyAttributes(source);
			}

			// Recomputed last so the box covers the final vertices.
			mesh.UpdateBoundingBox(null);
			mesh.RegenMode = regenType.CompileOnly;
			return mesh;
		}

		private static void AssignNormals(Mesh mesh, Point3D[] points)
		{
			int count = points.Length;
			mesh.Normals = new Vector3D[count];
			for (int i = 0; i < count; i++)
			{
				mesh.Normals[i] = ((PointNormalUv)points[i]).Normal;
			}
		}

		private static void AssignTextureCoords(Mesh mesh, Point3D[] points, float uOffset, float uScale, float vOffset, float vScale)
		{
			int count = points.Length;
			mesh.TextureCoords = new PointF[count];
			for (int i = 0; i < count; i++)
			{
				PointNormalUv val = (PointNormalUv)points[i];
				mesh.TextureCoords[i] = new PointF(uOffset + (float)val.U * uScale, vOffset + (float)val.V * vScale);
			}
		}

		/// <summary>
		/// Searches for entities and blocks of the provided entity list. Renders a dictionary with entity count by type and block.
		/// </summary>
		/// <param name="entityList">The collection of entities.</param>
		/// <param name="blocks">The collection of blocks.</param>
		/// <param name="entitiesCount">Gets the number of entities of the entity list.</param>
		/// <param name="verticesCount">Gets the number of vertices of the entity list.</param>
		/// <param name="trianglesCount">Gets the number of triangles of the entity list.</param>
		/// <param name="blocksDetails">Dictionary containing the details of the entities of the blocks referenced. Entities are sorted alphabetically by type.</param>
		/// <returns>Dictionary containing the number of entities inside the entity list. Entities are sorted alphabetically by type.</returns>
		public static Dictionary<Type, int> GetEntitiesStats(IList<Entity> entityList, BlockKeyedCollection blocks, out int entitiesCount, out int verticesCount, out int trianglesCount, Dictionary<Block, Dictionary<Type, int>> blocksDetails = null)
		{
			// Counts the top-level entities by type. Vertices and triangles inside referenced
			// blocks are added to the totals, but entities inside those blocks are not added to
			// the type counts. The out totals are reset to zero here, not added to earlier values.
			Dictionary<Type, int> dictionary = new Dictionary<Type, int>();
			entitiesCount = (verticesCount = (trianglesCount = 0));
			foreach (Entity item in entityList)
			{
				CountEntities(item, blocks, dictionary, ref entitiesCount, ref verticesCount, ref trianglesCount, false);
			}

			// Order alphabetically
			dictionary = dictionary.OrderBy((KeyValuePair<Type, int> pair) => pair.Key.ToString()).ToDictionary((KeyValuePair<Type, int> pair) => pair.Key, (KeyValuePair<Type, int> pair) => pair.Value);
			if (blocksDetails != null)
			{
				foreach (Block block in blocks)
				{
					// Only blocks flagged as regenerated appear in the details. Adding a block
					// that is already in blocksDetails throws, so the caller must pass an empty
					// dictionary.
					if (!block.regenerated)
					{
						continue;
					}

					Dictionary<Type, int> dictionary2 = new Dictionary<Type, int>();
					int entitiesCount2 = 0;
					int verticesCount2 = 0;
					int trianglesCount2 = 0;
					foreach (Entity item2 in block.Entities)
					{
						CountEntities(item2, blocks, dictionary2, ref entitiesCount2, ref verticesCount2, ref trianglesCount2, false);
					}

					// Order alphabetically
					dictionary2 = dictionary2.OrderBy((KeyValuePair<Type, int> pair) => pair.Key.ToString()).ToDictionary((KeyValuePair<Type, int> pair) => pair.Key, (KeyValuePair<Type, int> pair) => pair.Value);
					blocksDetails.Add(block, dictionary2);
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Searches for entities and blocks of the provided entity and blocks list. Renders a string with entity count by type and block
		/// </summary>
		/// <param name="entityList">The collection of entities.</param>
		/// <param name="blocks">The collection of blocks.</param>
		/// <param name="showTotals">Determines whether the string that will be returned includes the totals of entity, vertex and triangle count.</param>
		/// <param name="showBlocksDetails">Determines whether the string that will be returned includes block details.</param>
		/// <returns>String containing the number of entities inside the entity list. Entities are sorted alphabetically by type.</returns>
		[Obsolete("Use the method that accepts all the master collections instead.")]
		public static string GetEntitiesStats(IList<Entity> entityList, BlockKeyedCollection blocks, bool showTotals, bool showBlocksDetails = false)
		{
			return GetEntitiesStats(entityList, null, blocks, null, null, null, showTotals, showBlocksDetails);
		}

		/// <summary>
		/// Searches for entities and blocks of the provided entity and blocks list. Renders a string with entity count by type and block
		/// </summary>
		/// <param name="entityList">The collection of entities.</param>
		/// <param name="layers">Collection of layers.</param>
		/// <param name="blocks">The collection of blocks.</param>
		/// <param name="materials">Collection of materials.</param>
		/// <param name="textStyles">Collection of text styles.</param>
		/// <param name="lineTypes">Collection of line types.</param>
		/// <param name="showTotals">Determines whether the string that will be returned includes the totals of entity, vertex and triangle count.</param>
		/// <param name="showBlocksDetails">Determines whether the string that will be returned includes block details.</param>
		/// <param name="showCollectionsItems">Determines whether the string that will be returned includes blocks, layers, materials, textStyles ang lineTypes collpetions. Use with caution when the string will be printed somewhere like Console because it can be very big according to the amount of elements in these collections.</param>
		/// <returns>String containing the number of entities inside the entity list. Entities are sorted alphabetically by type.</returns>
		public static string GetEntitiesStats(IList<Entity> entityList, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials, TextStyleKeyedCollection textStyles, LineTypeKeyedCollection lineTypes, bool showTotals, bool showBlocksDetails = false, bool showCollectionsItems = false)
		{
			// The block details dictionary is created only when it is going to be printed.
			Dictionary<Block, Dictionary<Type, int>> dictionary = (!showBlocksDetails) ? null : new Dictionary<Block, Dictionary<Type, int>>();
			int entitiesCount;
			int verticesCount;
			int trianglesCount;
			Dictionary<Type, int> entitiesStats = GetEntitiesStats(entityList, blocks, out entitiesCount, out verticesCount, out trianglesCount, dictionary);
			string separator = global::StringResolver.Lookup(965898326);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(separator);
			AppendTypeCounts(entitiesStats, stringBuilder);
			if (showTotals)
			{
				stringBuilder.AppendLine(separator);
				stringBuilder.AppendLine(global::StringResolver.Lookup(965898240));
				stringBuilder.AppendLine(string.Format(global::StringResolver.Lookup(965898270), global::StringResolver.Lookup(966227912), entitiesCount));
				stringBuilder.AppendLine(string.Format(global::StringResolver.Lookup(965898270), global::StringResolver.Lookup(965874608), verticesCount));
				stringBuilder.AppendLine(string.Format(global::StringResolver.Lookup(965898270), global::StringResolver.Lookup(965881299), trianglesCount));
			}

			stringBuilder.Append(separator);
			if (showCollectionsItems)
			{
				stringBuilder.AppendLine();
				AppendCollectionSection(global::StringResolver.Lookup(965885216), materials, stringBuilder, separator);
				AppendCollectionSection(global::StringResolver.Lookup(965899236), textStyles, stringBuilder, separator);
				AppendCollectionSection(global::StringResolver.Lookup(965899254), lineTypes, stringBuilder, separator);
				stringBuilder.AppendLine();
				// layers is read without a null check, so it must not be null when
				// showCollectionsItems is true. The older overload passes null here.
				stringBuilder.AppendLine(string.Format(global::StringResolver.Lookup(965899207), layers.Count));
				stringBuilder.AppendLine(separator);
				foreach (Layer layer in layers)
				{
					string layerLine = string.Format(global::StringResolver.Lookup(965899178), layer.Name, layer.Color);
					if (!string.IsNullOrEmpty(layer.MaterialName))
					{
						layerLine = layerLine + global::StringResolver.Lookup(965899192) + layer.MaterialName;
					}

					if (!string.IsNullOrEmpty(layer.LineTypeName))
					{
						layerLine = layerLine + global::StringResolver.Lookup(965899146) + layer.LineTypeName;
					}

					layerLine = string.Format(global::StringResolver.Lookup(965899164), layerLine, layer.LineWeight);
					stringBuilder.AppendLine(layerLine);
				}

				// Blocks are listed by name only when the detailed block section below will not
				// already cover them.
				if (!showBlocksDetails)
				{
					AppendCollectionSection(global::StringResolver.Lookup(965885254), blocks, stringBuilder, separator);
				}
			}

			if (showBlocksDetails)
			{
				stringBuilder.AppendLine();
				stringBuilder.AppendLine();
				stringBuilder.AppendLine(string.Format(global::StringResolver.Lookup(965899110), blocks.Count));
				stringBuilder.AppendLine(separator);
				if (dictionary != null)
				{
					foreach (KeyValuePair<Block, Dictionary<Type, int>> item in dictionary)
					{
						stringBuilder.AppendLine(global::StringResolver.Lookup(965899081) + item.Key.Name);
						AppendTypeCounts(item.Value, stringBuilder);
						stringBuilder.AppendLine(separator);
					}
				}
			}

			return stringBuilder.ToString();
		}

		private static void AppendCollectionSection<T>(string title, EyeshotKeyedCollection<T> collection, StringBuilder builder, string separator) where T : IKeyedCollectionItem<T>
		{
			builder.AppendLine();
			builder.AppendLine(string.Format(global::StringResolver.Lookup(966140744), title, collection.Count));
			builder.AppendLine(separator);
			foreach (T item in collection)
			{
				builder.AppendLine(item.GetKey() ?? string.Empty);
			}
		}

		private static void AppendTypeCounts(Dictionary<Type, int> counts, StringBuilder builder)
		{
			foreach (KeyValuePair<Type, int> item in counts)
			{
				// Keeps only the short type name, for example "Mesh" from
				// "devDept.Eyeshot.Entities.Mesh".
				string text = item.Key.ToString().Split(new char[1] { '.' }).Last();
				builder.AppendLine(string.Format(global::StringResolver.Lookup(965898270), text, item.Value));
			}
		}

		/// <summary>
		/// When nested is true, the call comes from inside a block reference. The entity then adds
		/// only to the vertex and triangle totals, not to the entity count or the type counts.
		/// Block names are matched ignoring case, and only the first match is used. A block that
		/// references itself, directly or through other blocks, recurses without end.
		/// </summary>
		private static void CountEntities(Entity entity, BlockKeyedCollection blocks, Dictionary<Type, int> counts, ref int entitiesCount, ref int verticesCount, ref int trianglesCount, bool nested)
		{
			Type type = entity.GetType();
			if (!nested)
			{
				entitiesCount++;
				if (counts.ContainsKey(type))
				{
					counts[type] += 1;
				}
				else
				{
					counts.Add(type, 1);
				}
			}

			if (blocks != null && entity is BlockReference blockReference)
			{
				foreach (Block item in blocks)
				{
					if (item.Name.Equals(blockReference.BlockName, StringComparison.OrdinalIgnoreCase))
					{
						foreach (Entity child in item.Entities)
						{
							CountEntities(child, blocks, counts, ref entitiesCount, ref verticesCount, ref trianglesCount, true);
						}

						break;
					}
				}
			}

			if (entity.Vertices != null)
			{
				verticesCount += entity.Vertices.Length;
			}

			if (entity is Triangle)
			{
				trianglesCount += 1;
				return;
			}

			// Each quad counts as two triangles.
			if (entity is Quad)
			{
				trianglesCount += 2;
				return;
			}

			if (entity is Joint joint)
			{
				IndexTriangle[] triangles = joint.Triangles;
				if (triangles != null)
				{
					trianglesCount += triangles.Length;
				}

				return;
			}

			if (entity is Bar bar)
			{
				IndexTriangle[] triangles2 = bar.Triangles;
				if (triangles2 != null)
				{
					trianglesCount += triangles2.Length;
				}

				return;
			}

			if (entity is Mesh mesh)
			{
				IndexTriangle[] triangles3 = mesh.Triangles;
				if (triangles3 != null)
				{
					trianglesCount += triangles3.Length;
				}

				return;
			}

			if (entity is Region region)
			{
				IndexTriangle[] triangles4 = region.Triangles;
				if (triangles4 != null)
				{
					trianglesCount += triangles4.Length;
				}
			}
		}

		/// <summary>
		/// Types not in includedTypes are skipped along with their whole subtree, so the contents
		/// of a block are reached only when BlockReference itself is included. An empty or null
		/// list includes every type. Unlike CountEntities, nested entities are collected as well,
		/// and block names here are compared with exact case.
		/// </summary>
		private static void CollectEntities(Entity entity, Dictionary<string, Block> blocks, Dictionary<Type, IList<Entity>> entitiesByType, ref int count, List<Type> includedTypes)
		{
			Type type = entity.GetType();
			if (includedTypes != null && includedTypes.Count > 0 && !includedTypes.Contains(type))
			{
				return;
			}

			count++;
			if (entitiesByType.ContainsKey(type))
			{
				entitiesByType[type].Add(entity);
			}
			else
			{
				List<Entity> value = new List<Entity>();
				value.Add(entity);
				entitiesByType.Add(type, value);
			}

			// The exact type is compared, so classes derived from BlockReference are not expanded.
			if (blocks == null || type != typeof(BlockReference))
			{
				return;
			}

			BlockReference blockReference = (BlockReference)entity;
			foreach (KeyValuePair<string, Block> item in blocks)
			{
				if (item.Key.Equals(blockReference.BlockName))
				{
					foreach (Entity child in item.Value.Entities)
					{
						CollectEntities(child, blocks, entitiesByType, ref count, includedTypes);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Searches for entities and blocks of the provided entity list. Entities are divided by type.
		/// </summary>
		/// <param name="entityList">The collection of entities.</param>
		/// <param name="blocks">The collection of blocks.</param>
		/// <param name="includedTypes">The collection of entity types to include.</param>
		public static Dictionary<Type, IList<Entity>> GetEntitiesByType(IList<Entity> entityList, Dictionary<string, Block> blocks, List<Type> includedTypes = null)
		{
			Dictionary<Type, IList<Entity>> dictionary = new Dictionary<Type, IList<Entity>>();
			int count = 0;
			foreach (Entity entity in entityList)
			{
				CollectEntities(entity, blocks, dictionary, ref count, includedTypes);
			}

			return dictionary;
		}

		/// <summary>
		/// Draws the object oriented bounding box of the entity (Must call SetBoundingBoxUpdateApproach(BoundingBoxUpdateApproach.Obb) before using it).
		/// </summary>
		/// <param name="context">The RenderContext to use for bounding box rendering.</param>
		/// <param name="min">The parameter passed by reference when the GetOrientedBoundingBox(BoundingBoxUpdateApproach boundingBoxUpdateApproach, out Point3D min, out Point3D max) method is used.</param>
		/// <param name="max">The parameter passed by reference when the GetOrientedBoundingBox(BoundingBoxUpdateApproach boundingBoxUpdateApproach, out Point3D min, out Point3D max) method is used.</param>
		[Conditional("DRAW_BBOXES")]
		public static void DrawBoundingBox(RenderContextBase context, Point3D min, Point3D max)
		{
			// Nothing is drawn if either corner is null. The two loops draw opposite faces, and
			// the lines join matching corners of those faces, which assumes corner i and corner
			// i+4 sit across from each other.
			if (min != null && max != null)
			{
				Point3D[] boundingBoxCorners = GetBoundingBoxCorners(min, max);
				context.DrawLineLoop(new Point3D[4] { boundingBoxCorners[0], boundingBoxCorners[1], boundingBoxCorners[2], boundingBoxCorners[3] });
				context.DrawLineLoop(new Point3D[4] { boundingBoxCorners[4], boundingBoxCorners[5], boundingBoxCorners[6], boundingBoxCorners[7] });
				context.DrawLines(new Point3D[8]
				{
					boundingBoxCorners[0],
					boundingBoxCorners[4],
					boundingBoxCorners[1],
					boundingBoxCorners[5],
					boundingBoxCorners[2],
					boundingBoxCorners[6],
					boundingBoxCorners[3],
					boundingBoxCorners[7]
				});
			}
		}

		/// <summary>
		/// Tells whether two curves of the same kind trace the same geometry. When reversed is
		/// true, the second curve must run the opposite way. Points, radii and angle spans must
		/// match within 1E-12. Pairs of different kinds always give false.
		/// </summary>
		internal static bool AreCurvesEquivalent(ICurve first, ICurve second, bool reversed)
		{
			double num = 1E-12;
			if (first is Line line && second is Line line2)
			{
				if (reversed && Point3D.AreEqual(line.Vertices[0], line2.Vertices[1], num) && Point3D.AreEqual(line.Vertices[1], line2.Vertices[0], num))
				{
					return true;
				}

				if (!reversed && Point3D.AreEqual(line.Vertices[0], line2.Vertices[0], num) && Point3D.AreEqual(line.Vertices[1], line2.Vertices[1], num))
				{
					return true;
				}
			}
			else if (first is Arc arc && second is Arc arc2)
			{
				// Equal center, radius and angle span, together with a matching start point (or
				// end point when reversed) and a coincident (or opposite) normal, fix the whole
				// arc.
				if (Point3D.AreEqual(arc.Center, arc2.Center, num) && Math.Abs(arc.Radius - arc2.Radius) < 1E-12 && Math.Abs(arc.Domain.Length - arc2.Domain.Length) <= 1E-12)
				{
					if (reversed)
					{
						if (Point3D.AreEqual(arc.StartPoint, arc2.EndPoint, num) && Vector3D.AreOpposite(arc.Plane.AxisZ, arc2.Plane.AxisZ))
						{
							return true;
						}
					}
					else if (Point3D.AreEqual(arc.StartPoint, arc2.StartPoint, num) && Vector3D.AreCoincident(arc.Plane.AxisZ, arc2.Plane.AxisZ))
					{
						return true;
					}
				}
			}
			else if (first is Circle circle && second is Circle circle2)
			{
				if (Point3D.AreEqual(circle.Center, circle2.Center, num) && Math.Abs(circle.Radius - circle2.Radius) < 1E-12 && Point3D.AreEqual(circle.StartPoint, circle2.StartPoint, num))
				{
					if (reversed && Vector3D.AreOpposite(circle.Plane.AxisZ, circle2.Plane.AxisZ))
					{
						return true;
					}

					if (!reversed && Vector3D.AreCoincident(circle.Plane.AxisZ, circle2.Plane.AxisZ))
					{
						return true;
					}
				}
			}
			else if (first is EllipticalArc ellipticalArc && second is EllipticalArc ellipticalArc2)
			{
				// The two semi-axes may be swapped between the ellipses, as long as the X axis of
				// one lines up with the axis that carries the same radius in the other. For
				// example, RadiusX 2 and RadiusY 1 along X matches RadiusX 1 and RadiusY 2 whose Y
				// axis runs along that same line.
				if (Point3D.AreEqual(ellipticalArc.Center, ellipticalArc2.Center, num) && Math.Abs(ellipticalArc.Domain.Length - ellipticalArc2.Domain.Length) <= 1E-12 && ((Math.Abs(ellipticalArc.RadiusX - ellipticalArc2.RadiusX) < 1E-12 && Math.Abs(ellipticalArc.RadiusY - ellipticalArc2.RadiusY) < 1E-12 && Vector3D.AreParallel(ellipticalArc.Plane.AxisX, ellipticalArc2.Plane.AxisX)) || (Math.Abs(ellipticalArc.RadiusY - ellipticalArc2.RadiusX) < 1E-12 && Math.Abs(ellipticalArc.RadiusX - ellipticalArc2.RadiusY) < 1E-12 && Vector3D.AreParallel(ellipticalArc.Plane.AxisX, ellipticalArc2.Plane.AxisY))))
				{
					if (reversed && Point3D.AreEqual(ellipticalArc.StartPoint, ellipticalArc2.EndPoint, num) && Vector3D.AreOpposite(ellipticalArc.Plane.AxisZ, ellipticalArc2.Plane.AxisZ))
					{
						return true;
					}

					if (!reversed && Point3D.AreEqual(ellipticalArc.StartPoint, ellipticalArc2.StartPoint, num) && Vector3D.AreCoincident(ellipticalArc.Plane.AxisZ, ellipticalArc2.Plane.AxisZ))
					{
						return true;
					}
				}
			}
			else if (first is Ellipse ellipse && second is Ellipse ellipse2 && Point3D.AreEqual(ellipse.Center, ellipse2.Center, num) && Point3D.AreEqual(ellipse.StartPoint, ellipse2.StartPoint, num) && ((Math.Abs(ellipse.RadiusX - ellipse2.RadiusX) < 1E-12 && Math.Abs(ellipse.RadiusY - ellipse2.RadiusY) < 1E-12 && Vector3D.AreParallel(ellipse.Plane.AxisX, ellipse2.Plane.AxisX)) || (Math.Abs(ellipse.RadiusY - ellipse2.RadiusX) < 1E-12 && Math.Abs(ellipse.RadiusX - ellipse2.RadiusY) < 1E-12 && Vector3D.AreParallel(ellipse.Plane.AxisX, ellipse2.Plane.AxisY))))
			{
				if (reversed && Vector3D.AreOpposite(ellipse.Plane.AxisZ, ellipse2.Plane.AxisZ))
				{
					return true;
				}

				if (!reversed && Vector3D.AreCoincident(ellipse.Plane.AxisZ, ellipse2.Plane.AxisZ))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sorts two curves' overlap only when both are linear within a thousandth of the tolerance
		/// and collinear; any other pair, or a first curve that is a point or no longer than the
		/// tolerance, gives None.
		/// </summary>
		internal static CurveOverlap ClassifyOverlap(ICurve first, ICurve second, double tolerance)
		{
			if (first.IsPoint || first.Length() <= tolerance)
			{
				return CurveOverlap.None;
			}

			if (first.IsLinear(tolerance * 0.001, out Segment3D segment) && second.IsLinear(tolerance * 0.001, out Segment3D segment2) && Segment3D.AreCollinear(segment, segment2))
			{
				Point3D other = segment2.PointAt(segment2.ClosestPointTo(segment.P0));
				Point3D other2 = segment2.PointAt(segment2.ClosestPointTo(segment.P1));
				Point3D other3 = segment.PointAt(segment.ClosestPointTo(segment2.P0));
				Point3D other4 = segment.PointAt(segment.ClosestPointTo(segment2.P1));
				// Each flag says whether one segment's endpoint lies on the other segment within
				// the tolerance. firstStartOnSecond and firstEndOnSecond test the first curve's ends,
				// secondStartOnFirst and secondEndOnFirst the second curve's ends.
				bool firstStartOnSecond = Point3D.Distance(segment.P0, other) < tolerance;
				bool firstEndOnSecond = Point3D.Distance(segment.P1, other2) < tolerance;
				bool secondStartOnFirst = Point3D.Distance(segment2.P0, other3) < tolerance;
				bool secondEndOnFirst = Point3D.Distance(segment2.P1, other4) < tolerance;
				// All four ends lying on the other segment means the two share both endpoints, in
				// either direction.
				if (firstStartOnSecond && firstEndOnSecond && secondStartOnFirst && secondEndOnFirst)
				{
					return CurveOverlap.Coincident;
				}

				if (firstStartOnSecond)
				{
					if (firstEndOnSecond)
					{
						return CurveOverlap.FirstInsideSecond;
					}

					if (secondStartOnFirst)
					{
						if (secondEndOnFirst)
						{
							return CurveOverlap.SecondInsideFirst;
						}

						// Only one end of each segment lies on the other. If those two ends are
						// the same point, the segments just touch end to end, which is not
						// reported as an overlap. For example, with [0,5] and [5,9] the shared end
						// 5 fails this test, while [0,5] and [3,9] give PartialOverlap.
						if (!(Point3D.Distance(other, other3) < tolerance))
						{
							return CurveOverlap.PartialOverlap;
						}
					}

					if (secondEndOnFirst && !(Point3D.Distance(other, other4) < tolerance))
					{
						return CurveOverlap.PartialOverlap;
					}
				}

				if (firstEndOnSecond)
				{
					if (secondStartOnFirst)
					{
						if (secondEndOnFirst)
						{
							return CurveOverlap.SecondInsideFirst;
						}

						if (!(Point3D.Distance(other2, other3) < tolerance))
						{
							return CurveOverlap.PartialOverlap;
						}
					}

					if (secondEndOnFirst && !(Point3D.Distance(other2, other4) < tolerance))
					{
						return CurveOverlap.PartialOverlap;
					}
				}

				// Checked last so that any case where an end of the first curve lies on the second
				// is decided by the branches above.
				if (secondStartOnFirst && secondEndOnFirst)
				{
					return CurveOverlap.SecondInsideFirst;
				}
			}

			return CurveOverlap.None;
		}

		/// <summary>
		/// Passes through to GetCurveOverlapState and discards its out values.
		/// </summary>
		internal static int GetOverlapCount(ICurve first, ICurve second, double tolerance, ref bool bothMatch)
		{
			return GetCurveOverlapState(first, second, tolerance, ref bothMatch, out var _, out var _, out var _);
		}
	}

	/// <summary>
	/// How two curves lie on each other (see UtilityEx.ClassifyOverlap).
	/// </summary>
	internal enum CurveOverlap
	{
		None,
		Coincident,
		FirstInsideSecond,
		SecondInsideFirst,
		PartialOverlap
	}
}
