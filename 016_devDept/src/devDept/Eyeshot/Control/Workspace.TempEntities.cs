/*
 * Draws the workspace's temporary entities on top of the scene. Each visible entity is turned into
 * triangle sets and/or line-segment point pairs, kept in per-entity slots indexed like
 * TempEntities. Each entity is then drawn in its own color under alpha and logic-op blending.
 * Invisible and unsupported entities leave their slots null and are skipped. Line width, point
 * size, wire color and blend state are saved first and put back at the end, since each entity
 * changes them.
 */
using System;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Point = devDept.Eyeshot.Entities.Point;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public partial class Workspace
	{
		/// <summary>
		/// Drawing of temporary entities
		/// </summary>
		internal virtual void DrawTempEntities(DrawSceneParams data)
		{
			((Viewport)(object)data.Viewport).ghv(0f, 0.001f);
			Color currentWireColor = data.RenderContext.CurrentWireColor;
			float currentLineWidth = data.RenderContext.CurrentLineWidth;
			float currentPointSize = data.RenderContext.CurrentPointSize;
			data.RenderContext.PushBlendState();
			data.RenderContext.SetState(blendStateType.Alpha | blendStateType.LogicOpNotCopy, false);

			Mesh mesh;
			int i;

			// Jagged arrays indexed by entity position. At most one of the mesh or text-triangle
			// slots is filled per entity, while lines can come with either.
			Entity[][] tempMeshEntities = new Entity[TempEntities.Count][];
			Point3D[][][] tempTextTriangles = new Point3D[TempEntities.Count][][];
			Point3D[][][] tempLines = new Point3D[TempEntities.Count][][];

			for (int z = 0; z < TempEntities.Count; z++)
			{
				Entity entity = TempEntities[z];
				if (entity.Visible == false) continue;
				if (entity is IFace)
				{
					tempMeshEntities[z] = ((IFace)entity).GetTessellation();
					tempLines[z] = new Point3D[tempMeshEntities[z].Length][];
					for (var s = 0; s < tempMeshEntities[z].Length; s++)
					{
						mesh = (Mesh)tempMeshEntities[z][s];
						if (mesh.Normals == null)
							mesh.UpdateNormals();
						if (mesh.Edges == null)
							mesh.ComputeEdges();
						if (mesh.Edges != null)
						{
							// Each IndexLine becomes two consecutive points, so DrawLines gets
							// independent segments: 5 edges give 10 points.
							tempLines[z][s] = new Point3D[mesh.Edges.Length * 2];
							var k = 0;
							for (var e = 0; e < mesh.Edges.Length; e++)
							{
								IndexLine edge = mesh.Edges[e];
								tempLines[z][s][k++] = (Point3D)((Point2D)mesh.Vertices[edge.V1]).Clone();
								tempLines[z][s][k++] = (Point3D)((Point2D)mesh.Vertices[edge.V2]).Clone();
							}
						}
					}
				}
				else if (entity is Dimension dim)
				{
					Point3D[][] triangles = dim.GetTriangles(0.01, this);
					tempTextTriangles[z] = new Point3D[triangles.Length][];
					for (i = 0; i < triangles.Length; i++)
					{
						tempTextTriangles[z][i] = new Point3D[triangles[i].Length];
						Array.Copy(triangles[i], tempTextTriangles[z][i], triangles[i].Length);
					}
					tempLines[z] = new Point3D[1][];
					Point3D[][] curves;
					// Dimension text is tessellated into triangles, and its lines are written into
					// slot 0.
					dim.GetLines(0.01, this, true, out tempLines[z][0], out curves);
				}
				else if (entity is Text)
				{
					tempMeshEntities[z] = ((Text)entity).ConvertToMesh(data.Workspace, true);
				}
				else if (entity is ICurve)
				{
					if (entity is Point)
						tempLines[z] = new Point3D[1][] { new Point3D[] { entity.Vertices[0] } };
					else
					{
						// A polyline of n vertices gives n-1 segments stored as 2n-2 points, with
						// each inner vertex repeated: 4 vertices give 6 points.
						tempLines[z] = new Point3D[1][] { new Point3D[(entity.Vertices.Length) * 2 - 2] };
						int p;
						int k = 0;
						for (p = 0; p < entity.Vertices.Length - 1; p++)
						{
							tempLines[z][0][k++] = entity.Vertices[p];
							tempLines[z][0][k++] = entity.Vertices[p + 1];
						}
					}
				}
				else
					continue;

				// Only supported entities reach this point. The color applies to both the
				// triangles and the lines below.
				data.RenderContext.SetColorWireframe(entity.Color, false);

				if (tempMeshEntities[z] != null)
				{
					for (i = 0; i < tempMeshEntities[z].Length; i++)
					{
						Mesh m = tempMeshEntities[z][i] as Mesh;
						if (m != null)
						{
							if (m.Normals == null)
								m.UpdateNormals();

							// One normal, the mesh's first, is passed for the whole triangle set.
							data.RenderContext.DrawTrianglesPlanar(m.Vertices, m.Triangles, m.Normals[0]);
						}
						else
						{
							FastMesh fm = tempMeshEntities[z][i] as FastMesh;
							if (fm != null)
							{
								// FastMesh data is handed over as raw index, point and normal
								// arrays.
								VBOParams vboParams = new VBOParams();
								vboParams.indices = fm.TriangleArray;
								vboParams.vertices = fm.PointArray;
								vboParams.normals = fm.NormalArray;
								data.RenderContext.DrawIndexedTriangles(vboParams);
							}
						}
					}
				}
				else if (tempTextTriangles[z] != null)
				{
					// Reached only when no mesh slot exists, which among the handled types means
					// dimensions.
					for (int w = 0; w < tempTextTriangles[z].GetLength(0); w++)
						data.RenderContext.DrawTriangles(tempTextTriangles[z][w]);
				}

				if (tempLines[z] != null)
				{
					if (entity is Point)
					{
						// A point uses its LineWeight as point size. Direct3D draws it through the
						// ShiftedPoint shader with a per-point color, and other back ends draw a
						// buffered point.
						data.RenderContext.SetPointSize(entity.LineWeight, false, false);

						if (data.RenderContext.IsDirect3D)
						{
							data.RenderContext.PushShader();
							data.RenderContext.SetShader(shaderType.ShiftedPoint, null, false);
							data.RenderContext.DrawPointsRGB(new PointRGB[] { new PointRGB(tempLines[z][0][0].X, tempLines[z][0][0].Y, tempLines[z][0][0].Z, entity.Color) });
							data.RenderContext.PopShader();
						}
						else
						{
							data.RenderContext.DrawBufferedPoint(tempLines[z][0][0]);
						}
					}
					else
					{
						data.RenderContext.PushShader();
						data.RenderContext.SetLineSize(entity.LineWeight, true, false);

						// Null segment arrays are skipped, as happens for a mesh whose edges stay
						// null.
						for (var w = 0; w < tempLines[z].GetLength(0); w++)
							if (tempLines[z][w] != null)
								data.RenderContext.DrawLines(tempLines[z][w]);

						data.RenderContext.PopShader();
					}
				}
			}

			// Restores the values read before the loop, since each drawn entity overwrote the wire
			// color and possibly the sizes.
			data.RenderContext.SetLineSize(currentLineWidth, true, false);
			data.RenderContext.SetPointSize(currentPointSize, false, false);
			data.RenderContext.SetColorWireframe(currentWireColor, false);
			data.RenderContext.PopBlendState();
		}
	}
}
