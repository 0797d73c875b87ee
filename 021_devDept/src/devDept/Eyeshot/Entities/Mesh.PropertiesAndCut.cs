using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Mesh class useful to define custom meshes created vertex by vertex and triangle by triangle.
	/// </summary>
	public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshGeometry
	{
		#region Texture mapping

		private void ComputeFaceTextureCoords(float boxSizeX, float boxSizeY, float boxSizeZ, Point3D insertionPoint, Transformation blockTransform)
		{
			// computes bounding box in global coordinates
			UpdateBoundingBox(null);
			int texCoordIndex = 0;
			// gets an arbitrary vector
			Vector3D arbitraryN = blockTransform * _normals[_normals.Length > 1 ? 1 : 0];

			// cycles through all the triangles
			for (int i = 0; i < _triangles.Length; i++)
			{
				if (MeshNature == natureType.RichSmooth)
				{
					RichSmoothTriangle triangle = (RichSmoothTriangle)_triangles[i];

					Vector3D normal1 = blockTransform * _normals[triangle.N1];
					Vector3D normal2 = blockTransform * _normals[triangle.N2];
					Vector3D normal3 = blockTransform * _normals[triangle.N3];
					// The sum of the three vertex normals stands for the triangle orientation when
					// resolving the seam case in ProjectTextureCylindrical.
					arbitraryN = normal1 + normal2 + normal3;
					Point3D p1 = blockTransform * Vertices[triangle.V1];
					Point3D p2 = blockTransform * Vertices[triangle.V2];
					Point3D p3 = blockTransform * Vertices[triangle.V3];

					//computes global texture coordinates
					ProjectTextureCylindrical(normal1, p1, arbitraryN, boxSizeX, boxSizeY, boxSizeZ, insertionPoint, out _texCoords[texCoordIndex]);
					triangle.T1 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureCylindrical(normal2, p2, arbitraryN, boxSizeX, boxSizeY, boxSizeZ, insertionPoint, out _texCoords[texCoordIndex]);
					triangle.T2 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureCylindrical(normal3, p3, arbitraryN, boxSizeX, boxSizeY, boxSizeZ, insertionPoint, out _texCoords[texCoordIndex]);
					triangle.T3 = texCoordIndex++;
				}
				else
				{
					RichTriangle triangle = (RichTriangle)_triangles[i];

					// In non smooth natures _normals is indexed by triangle, so it needs one entry
					// per triangle.
					Vector3D normal = blockTransform * _normals[i];
					Point3D p1 = blockTransform * Vertices[triangle.V1];
					Point3D p2 = blockTransform * Vertices[triangle.V2];
					Point3D p3 = blockTransform * Vertices[triangle.V3];

					//computes global texture coordinates
					ProjectTextureCylindrical(normal, p1, arbitraryN, boxSizeX, boxSizeY, boxSizeZ, insertionPoint,
						out _texCoords[texCoordIndex]);
					triangle.T1 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureCylindrical(normal, p2, arbitraryN, boxSizeX, boxSizeY, boxSizeZ, insertionPoint,
						out _texCoords[texCoordIndex]);
					triangle.T2 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureCylindrical(normal, p3, arbitraryN, boxSizeX, boxSizeY, boxSizeZ, insertionPoint,
						out _texCoords[texCoordIndex]);
					triangle.T3 = texCoordIndex++;
				}
			}
		}

		private void ComputeSmoothTextureCoords(float boxSizeX, float boxSizeY, Transformation blockTransform)
		{
			int texCoordIndex = 0;

			// cycles through all the triangles
			for (int i = 0; i < _triangles.Length; i++)
			{
				if (MeshNature == natureType.RichSmooth)
				{
					RichSmoothTriangle triangle = (RichSmoothTriangle)_triangles[i];

					Vector3D normal1 = blockTransform * _normals[triangle.N1];
					Vector3D normal2 = blockTransform * _normals[triangle.N2];
					Vector3D normal3 = blockTransform * _normals[triangle.N3];

					Vector3D arbitraryN = normal1 + normal2 + normal3;
					// The index argument is passed on but ProjectTextureSpherical does not use it.
					ProjectTextureSpherical(texCoordIndex, normal1, arbitraryN, boxSizeX, boxSizeY, out _texCoords[texCoordIndex]);
					triangle.T1 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureSpherical(texCoordIndex, normal2, arbitraryN, boxSizeX, boxSizeY, out _texCoords[texCoordIndex]);
					triangle.T2 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureSpherical(texCoordIndex, normal3, arbitraryN, boxSizeX, boxSizeY, out _texCoords[texCoordIndex]);
					triangle.T3 = texCoordIndex++;
				}
				else
				{
					RichTriangle triangle = (RichTriangle)_triangles[i];

					Vector3D normal = blockTransform * _normals[i];

					//computes global texture coordinates
					ProjectTextureSpherical(texCoordIndex, normal, normal, boxSizeX, boxSizeY, out _texCoords[texCoordIndex]);
					triangle.T1 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureSpherical(texCoordIndex, normal, normal, boxSizeX, boxSizeY, out _texCoords[texCoordIndex]);
					triangle.T2 = texCoordIndex++;

					//computes global texture coordinates
					ProjectTextureSpherical(texCoordIndex, normal, normal, boxSizeX, boxSizeY, out _texCoords[texCoordIndex]);
					triangle.T3 = texCoordIndex++;
				}
			}
		}

		private static void ProjectTextureRadial(Vector3D normal, Point3D p, float boxSizeX, float boxSizeY, float boxSizeZ, Point3D insertionPoint, out PointF pf)
		{
			// angle in YZ plane
			double alphaYZ = Math.PI / 2 + normal.AngleFromXY;

			float xInBox = (float)(p.X - insertionPoint.X) / boxSizeX;
			// Both offsets are divided by boxSizeX, so a zero boxSizeX gives infinite or NaN
			// coordinates.
			float yInBox = (float)(p.Y - insertionPoint.Y) / boxSizeX;

			if (alphaYZ >= (3.0f / 4.0f) * Math.PI)
			{
				pf = new PointF(xInBox, yInBox);
			}
			else if (alphaYZ <= .25f * Math.PI)
			{
				pf = new PointF(xInBox, yInBox);
			}
			else
			{
				// Faces that point neither mostly up nor mostly down get (0,0), which becomes
				// (0.5, 0.5) after the shift below.
				pf = new PointF();
			}

			pf.X = pf.X * boxSizeY;
			pf.Y = pf.Y * boxSizeZ;

			// Adding 0.5 moves the result so that a point at the insertion point maps to the
			// texture centre (0.5, 0.5).
			pf.X = pf.X + 0.5f;
			pf.Y = pf.Y + 0.5f;
		}

		private static void ProjectTextureBox(Vector3D normal, Point3D p, float boxSizeX, float boxSizeY, float boxSizeZ, Point3D insertionPoint, out PointF pf)
		{
			// angle in XY plane
			double alphaXY = normal.AngleInXY;
			// angle in YZ plane
			double alphaYZ = Math.PI / 2 + normal.AngleFromXY;

			float xInBox = (float)(p.X - insertionPoint.X) / boxSizeX;
			float yInBox = (float)(p.Y - insertionPoint.Y) / boxSizeX;
			// All three offsets are scaled by boxSizeX alone; boxSizeY and boxSizeZ are applied
			// only after projection.
			float zInBox = (float)(p.Z - insertionPoint.Z) / boxSizeX;

			// AngleInXY can be negative, so it is brought into [0, 2π) before the 45 degree sector
			// tests.
			if (alphaXY < 0) alphaXY += 2 * Math.PI;
			// Side faces, with alphaYZ between 45 and 135 degrees, are sorted into four sectors of
			// 90 degrees centred on +X, +Y, -X and -Y.
			if ((alphaXY >= (7.0f / 4.0f) * Math.PI || alphaXY < .25f * Math.PI) && (alphaYZ > .25f * Math.PI && alphaYZ < (3.0f / 4.0f) * Math.PI))
			{
				pf = new PointF(yInBox, zInBox);
			}
			else if ((alphaXY >= .25f * Math.PI && alphaXY < (3.0f / 4.0f) * Math.PI) && (alphaYZ > .25f * Math.PI && alphaYZ < (3.0f / 4.0f) * Math.PI))
			{
				pf = new PointF(1 - xInBox, zInBox);
			}
			else if ((alphaXY >= (3.0f / 4.0f) * Math.PI && alphaXY < (5.0f / 4.0f) * Math.PI) && (alphaYZ > .25f * Math.PI && alphaYZ < (3.0f / 4.0f) * Math.PI))
			{
				pf = new PointF(1 - yInBox, zInBox);
			}
			else if ((alphaXY >= (5.0f / 4.0f) * Math.PI && alphaXY < (7.0f / 4.0f) * Math.PI) && (alphaYZ > .25f * Math.PI && alphaYZ < (3.0f / 4.0f) * Math.PI))
			{
				pf = new PointF(xInBox, zInBox);
			}
			else
			{
				// Faces that are mostly vertical in normal are projected onto XY; the lower cap
				// flips V so the image is not mirrored.
				if (alphaYZ >= (3.0f / 4.0f) * Math.PI)
				{
					pf = new PointF(xInBox, yInBox);
				}
				else
				{
					pf = new PointF(xInBox, 1 - yInBox);
				}
			}

			pf.X = pf.X * boxSizeY;
			pf.Y = pf.Y * boxSizeZ;

			pf.X = pf.X + 0.5f;
			pf.Y = pf.Y + 0.5f;
		}

		private static void ProjectTextureCylindrical(Vector3D normal, Point3D p, Vector3D n, float boxSizeX, float boxSizeY, float boxSizeZ, Point3D insertionPoint, out PointF pf)
		{
			// angle in YZ plane
			double alphaYZ = Math.PI / 2 + normal.AngleFromXY;

			float xInBox = (float)(p.X - insertionPoint.X) / boxSizeX;
			float yInBox = (float)(p.Y - insertionPoint.Y) / boxSizeX;
			float zInBox = (float)(p.Z - insertionPoint.Z) / boxSizeX;

			if (alphaYZ > (3.0f / 4.0f) * Math.PI)
				pf = new PointF(xInBox, yInBox);
			else if (alphaYZ < .25f * Math.PI)
				pf = new PointF(xInBox, 1 - yInBox);
			else
			{
				// angle in XY plane
				double alphaXY = normal.AngleInXY;
				if (alphaXY < 0)
					alphaXY += 2 * Math.PI;
				// U goes from -0.5 to 0.5 around the axis; for example alphaXY = π gives 0, and
				// 0.5 after the final shift.
				pf = new PointF((float)(alphaXY / (2 * Math.PI) - .5), 0);

				// At alphaXY near 0 with the normal along +X, the sign of n.Y decides which side
				// of the seam the vertex belongs to, so a triangle across the seam is not
				// stretched over the whole texture.
				if (Math.Abs(alphaXY) < 0.001 && Math.Abs(normal.Y) < 0.001 && n.Y < 0.0) //special case
					pf.X = 0.5f;

				pf.Y = zInBox;
			}

			pf.X = pf.X * boxSizeY;
			pf.Y = pf.Y * boxSizeZ;

			pf.X = pf.X + 0.5f;
			pf.Y = pf.Y + 0.5f;
		}

		private static void ProjectTextureSpherical(int index, Vector3D normal, Vector3D n, float boxSizeX, float boxSizeY, out PointF pf)
		{
			// angle in XY plane
			double alphaXY = normal.AngleInXY;
			if (alphaXY < 0)
				alphaXY += 2 * Math.PI;
			pf = new PointF((float)(alphaXY / (2 * Math.PI) - .5), 0);

			if (Math.Abs(alphaXY) < 0.001 && Math.Abs(normal.Y) < 0.001 && n.Y < 0.0)//special case
				pf.X = 0.5f;

			// angle in YZ plane
			double alphaYZ = Math.PI / 2 + normal.AngleFromXY;

			// V is the polar angle as a fraction of π, centred on zero; a horizontal normal gives
			// alphaYZ = π/2, so V is 0 and 0.5 after the shift.
			pf.Y = (float)(alphaYZ / Math.PI - .5);

			pf.X = pf.X * boxSizeX;
			pf.Y = pf.Y * boxSizeY;

			pf.X = pf.X + 0.5f;
			pf.Y = pf.Y + 0.5f;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets/Sets the mesh vertices.
		/// </summary>
		/// <remarks>Once a property is changed you need to call <see cref="Entity.RegenMode">Regen</see> method.</remarks>
		public override Point3D[] Vertices
		{
			get { return vertices; }
			set
			{
				vertices = value;
				UpdateMeshNature();
				// Normals and edges are cleared because their indices would not match the new
				// vertices; Regen rebuilds them when they are null.
				Normals = null;
				Edges = null;
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Gets/Sets the mesh triangles.
		/// </summary>
		/// <remarks>Once a property is changed you need to call <see cref="Entity.RegenMode">Regen</see> method.</remarks>
		public IndexTriangle[] Triangles
		{
			get { return _triangles; }
			set
			{
				_triangles = value;
				UpdateMeshNature();
				Normals = null;
				Edges = null;
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Edge array. Each edge is made of two vertex indexes. Vertex indexes refer to the <see cref="Vertices" /> property.
		/// Edges are the topological edges of the mesh meaning that they are only between a pair of triangles.
		/// </summary>
		/// <remarks>Once a property is changed you need to call <see cref="Entity.RegenMode">Regen</see> method.</remarks>
		public IndexLine[] Edges
		{
			get { return _edges; }
			set
			{
				_edges = value;
				// A change of edges only needs a recompile, but a pending full regen is not
				// downgraded.
				if (RegenMode == regenType.None)
					RegenMode = regenType.CompileOnly;
			}
		}

		/// <summary>
		/// Type of averaging to be used when <see cref="Normals" /> property is empty and not defined.
		/// </summary>
		/// <remarks>
		/// When NormalAveragingType is set to 'Basic' the list of normals is computed averaging the normals of all the triangles in the neighbours for each vertex.
		/// <br />
		/// When NormalAveragingType is set to 'None' normals are calculated by computing the cross product between the three vertices of each triangle.
		/// Triangles will appear faceted and normals direction will respect the triangle vertices winding.
		/// <br />
		/// When NormalAveragingType is set to 'Auto' custom averaging respects crease angle defined by the <see cref="SmoothingAngle" /> property.
		/// Averaging is computed only on triangles having normal angle lower than the crease angle.
		/// </remarks>
		/// <remarks>Once a property is changed you need to call <see cref="Entity.RegenMode">Regen</see> method.</remarks>
		public normalAveragingType NormalAveragingMode
		{
			get { return _normalAveraging; }
			set
			{
				// Normals are cleared only when the averaging mode really changes, so setting the
				// same value keeps the normals a caller supplied.
				if (value != _normalAveraging)
					_normals = null;

				_normalAveraging = value;
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Angle, used when <see cref="NormalAveragingMode" /> property is set to 'Auto'.
		/// Angle between adjacient triangles above which a crease angle is considered (angle in radians).
		/// If the angle is under the smoothingAngle the normals are averaged, otherwise not averaged.
		/// </summary>
		/// <remarks>Once a property is changed you need to call <see cref="Entity.RegenMode">Regen</see> method.</remarks>
		public double SmoothingAngle
		{
			get { return _smoothingAngle; }
			set
			{
				_smoothingAngle = value;
				// Zero and negative angles are replaced by π/6 (30 degrees), so the crease angle
				// is always positive.
				if (_smoothingAngle <= 0)
					_smoothingAngle = Math.PI / 6;

				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Edge/crease display style. 
		/// </summary>
		public edgeStyleType EdgeStyle
		{
			get { return _edgeStyle; }
			set
			{
				_edgeStyle = value;
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Gets/Sets a list of three dimensional vector representing the normals.
		/// </summary>
		/// <remarks>
		/// If this property is null when the mesh is regenerated, normals will be calculated automatically.
		/// This is needed for smooth shading.
		/// </remarks>
		public Vector3D[] Normals
		{
			get
			{
				return _normals;
			}
			set
			{
				_normals = value;
			}
		}

		/// <summary>
		/// Gets nature of the current mesh according to the its data.
		/// </summary>
		public natureType MeshNature
		{
			get { return _meshNature; }
		}

		/// <summary>
		/// Array of texture coordinates used for texture mapping, the array size must match with the Vertices array size.
		/// </summary>
		public PointF[] TextureCoords
		{
			get => _texCoords;
			set
			{
				_texCoords = value;

				if (RegenMode == regenType.None)
					RegenMode = regenType.CompileOnly;
				else
					RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Sets the method to indicate to the renderer the type of regeneration needed.
		/// </summary>
		public override regenType RegenMode
		{
			get { return base.RegenMode; }
			set
			{
				base.RegenMode = value;
				if (RegenMode == regenType.RegenAndCompile)
				{
					// Any full regen throws away the octree, because it was built from the old
					// geometry.
					octree = null; // forces the octree to be recalculated
				}
			}
		}

		#endregion

		#region Octree

		/// <summary>
		/// Builds an octree.
		/// </summary>
		/// <param name="maxNumTriangles">Sets the maximum number of allowed triangles in an octree leaf.</param>
		public void BuildOctree(Int32 maxNumTriangles = 1000)
		{
			octree = new Octree(this, maxNumTriangles);
			octree.DoWork();
		}

		/// <summary>
		/// Clears octree.
		/// Should be called if the mesh vertices are updated manually
		/// </summary>
		public void ClearOctree()
		{
			octree = null;
		}

		internal TextureMappingData GetTextureMappingData()
		{
			return textureMapping;
		}

		internal void SetTextureMappingData(TextureMappingData newTextureMapping)
		{
			textureMapping = newTextureMapping;
		}

		internal List<Environment.SelectionInfoSubItems> GetSelectionSubItems()
		{
			return selectionSubItems;
		}

		/// <summary>
		/// Gets whether the entity is selected with the 'Face' SelectionFilterMode.
		/// </summary>
		/// <param name="faceIndex">Face index to be checked.</param>
		/// <param name="parents">Parents of mesh if mesh is nested.</param>
		public bool GetFaceSelection(int faceIndex, Stack<BlockReference> parents = null)
		{
			return Environment.SelectionInfoItemBase.IsSubItemSelected<FaceElement>(this, Faces, GetSelectionSubItems(), faceIndex, parents);
		}

		/// <summary>
		/// Gets whether a face is selected or not.
		/// </summary>
		/// <param name="shellIndex">Shell index of selected face.</param>
		/// <param name="faceIndex">Face index of selected face.</param>
		/// <param name="parents">Parents of mesh if mesh is nested.</param>
		public bool GetFaceSelection(int shellIndex, int faceIndex, Stack<BlockReference> parents = null)
		{
			throw new EyeshotException(StringResolver.Lookup(965880836));
		}

		/// <summary>
		/// Sets a face as selected or not selected.
		/// </summary>
		/// <param name="shellIndex">Shell index of selected face.</param>
		/// <param name="faceIndex">Face index of selected face.</param>
		/// <param name="status">Indicates whether the face is selected or not.</param>
		/// <param name="parents">Parents of surface if surface is nested.</param>
		public void SetFaceSelection(int shellIndex, int faceIndex, bool status, Stack<BlockReference> parents = null)
		{
			throw new EyeshotException(StringResolver.Lookup(965880836));
		}

		/// <summary>
		/// Sets a face as selected or not selected.
		/// </summary>
		/// <param name="faceIndex">Face index of selected face.</param>
		/// <param name="status">Indicates whether the face is selected or not.</param>
		/// <param name="parents">Parents of mesh if mesh is nested.</param>
		public void SetFaceSelection(int faceIndex, bool status, Stack<BlockReference> parents = null)
		{
			Environment.SelectionInfoSubItems.SetSubItemSelection<FaceElement>(selectionFilterType.Face, faceIndex, status, this, Faces, GetSelectionSubItems(), parents);
		}

		/// <summary>
		/// Clears all selected faces of a mesh.
		/// </summary>
		/// <param name="parents">Parents of mesh if mesh is nested.</param>
		public void ClearFacesSelection(Stack<BlockReference> parents = null)
		{
			int itemIndex = Environment.SelectedItemBase.FindIndexOfItem<Environment.SelectionInfoSubItems>(new Environment.SelectionInfoSubItems(parents, this), GetSelectionSubItems());
			if (itemIndex >= 0)
			{
				GetSelectionSubItems().RemoveAt(itemIndex);
			}
		}

		/// <summary>
		/// Clears all selected faces for all instances of the current mesh.
		/// </summary>
		/// <remarks>Subentities of nested or referenced (blocks and parts) currently selected objects are also deselected.</remarks>
		public void ClearFacesSelectionForAllInstances()
		{
			GetSelectionSubItems().Clear();
		}

		internal override bool IsSelectionAllowed(Stack<BlockReference> parents, selectionStatusType newSelectionStatus)
		{
			switch (SelectionMode)
			{
				case selectionFilterType.Entity:
					return base.IsSelectionAllowed(parents, newSelectionStatus);
				case selectionFilterType.Face:
					if (GetSelectionSubItems().Count > 0)
					{
						// Only a single parent that is a BlockInstance keeps its own sub items
						// list; deeper nesting uses the mesh's list.
						BlockInstance parentItem = parents.Count == 1 ? parents.Peek() as BlockInstance : null;
						var subItems = parentItem != null ? parentItem.GetSubItems() : GetSelectionSubItems();

						if (Environment.SelectionInfoItem.TryFindSelectionItem<Environment.SelectionInfoSubItems>(parents, this, subItems, out var fItem))
						{
							return Environment.SelectionInfoSubItems.HasAnySubItemSelected(fItem.SubItems, newSelectionStatus);
						}
					}

					break;
			}

			return false;
		}

		/// <summary>
		/// Gets mesh faces collection.
		/// </summary>
		public FaceCollection Faces
		{
			get => _faces;
			set
			{
				_faces = value;
				// Selected face indices refer to the old collection, so they are cleared when it
				// is replaced.
				GetSelectionSubItems().Clear();
			}
		}

		/// <summary>
		/// Returns if any face of the mesh is selected.
		/// </summary>
		public bool IsAnyFaceSelected()
		{
			return Environment.SelectionInfoSubItems.HasAnySubItemSelected<Environment.SelectionInfoSubItems>(GetSelectionSubItems());
		}

		internal override List<Environment.SelectionInfoSubItems> GetSelectionSubItemsList()
		{
			return GetSelectionSubItems();
		}

		/// <summary>
		/// Resets the selection mode to the default value when no more faces are selected.
		/// </summary>
		public void ResetSelectionMode()
		{
			if (!IsAnyFaceSelected())
				this.SelectionMode = selectionFilterType.Entity;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Sets the nature of the current mesh according to the its data.
		/// </summary>
		internal void SetNature(natureType newNature, edgeStyleType newEdgeStyle)
		{
			_meshNature = newNature;
			switch (_meshNature)
			{
				case natureType.Plain:
				case natureType.Smooth:
					// Plain and Smooth triangles carry no per-triangle data, so they map to the
					// simple polygon nature; all others map to RichPolygon.
					entityNature = entityNatureType.Polygon;
					break;
				default:
					entityNature = entityNatureType.RichPolygon;
					break;
			}
			_edgeStyle = newEdgeStyle;
		}

		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		/// <returns>A deep copy of the current object.</returns>
		public override object Clone()
		{
			Mesh obj = new Mesh(this);

			return obj;
		}

		internal override Entity[] GetRegenEntities(Environment scene, bool rawCopy, bool doNotClone, bool wireframe)
		{
			if (wireframe) // wireframe regen 
				return base.GetRegenEntities(scene, rawCopy, doNotClone, wireframe);

			// Regeneration on mesh without triangles throws an exception
			if (this._triangles.Length == 0)
				return new Entity[0];

			if (doNotClone)
			{
				Mesh obj = new Mesh();
				obj.vertices = vertices;
				obj._normals = this._normals;
				// Only the first triangle's type is checked, so the array is assumed to hold one
				// triangle type throughout.
				if (this._triangles[0] is SmoothTriangle)
					obj._triangles = this._triangles;
				else
				{
					obj._triangles = new IndexTriangle[_triangles.Length];
					for (int i = 0; i < _triangles.Length; i++)
					{
						var triangle = _triangles[i];
						// Triangles of other types become SmoothTriangles whose normal indices are
						// the triangle index, which matches per-triangle normals.
						obj._triangles[i] = new SmoothTriangle(triangle.V1, triangle.V2, triangle.V3, i, i, i);
					}
				}

				obj.CopyAttributesFast(this);

				return new Entity[] { obj };
			}

			// A non cloning regen shares the vertex and triangle arrays with this mesh instead of
			// copying them.
			EntityList.PlainMeshEntity helper = new EntityList.PlainMeshEntity();
			helper.vertices = vertices;
			helper._triangles = this._triangles;
			helper.CopyAttributesFast(this);
			return new Entity[] { helper };
		}

		internal override Entity[] GetSelfAsEntities()
		{
			return new Entity[] { this };
		}

		///<summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <filterpriority>2</filterpriority>
		public override void Dispose()
		{

			base.Dispose();

			drawEdgesData.Dispose();
			drawSelectedData.Dispose();

			if (Faces != null)
			{
				Faces.Clear();
			}
		}

		/// <summary>
		/// Checks whether a point is inside the closed mesh or not.
		/// </summary>
		/// <remarks>This method only works on closed form meshes (a.k.a. water tight meshes) and returns always false on open meshes.</remarks>
		public bool IsPointInside(Point3D point)
		{
			// Rays along X, then Z, then Y are tried; -1 means that axis gave no clear count, and
			// the first clear answer is used.
			int n = CountPointCrossings(point, UtilityEx.ExtensionDirection.X);
			if (n != -1)
				return (n == 1);

			n = CountPointCrossings(point, UtilityEx.ExtensionDirection.Z);
			if (n != -1)
				return (n == 1);

			n = CountPointCrossings(point, UtilityEx.ExtensionDirection.Y);
			if (n != -1)
				return (n == 1);

			// If no axis gives a clear count the point is reported as outside, which is also the
			// result on open meshes.
			return false;
		}

		private int CountPointCrossings(Point3D point, UtilityEx.ExtensionDirection axis)
		{
			Segment3D[] rays;

			//all intersections count
			int inters = 0;
			rays = new Segment3D[4];

			Segment3D ray = UtilityEx.CreateBoundingSegment(point, axis, point, point, 0);
			// The second pair of rays is tilted by 10 degrees, so a ray that grazes an edge or
			// vertex can be retried in a slightly different direction.
			Segment3D rayWithOffset = UtilityEx.CreateBoundingSegment(point, axis, point, point, Utility.DegToRad(10));

			// Each bounding segment is split at the point into two half rays, one toward each end,
			// giving four rays per axis.
			rays[0] = new Segment3D(point, ray.P1);
			rays[1] = new Segment3D(ray.P0, point);
			rays[2] = new Segment3D(point, rayWithOffset.P1);
			rays[3] = new Segment3D(rayWithOffset.P0, point);

			//for each of the four rays count the intersections 
			//if the count cannot be determined the next ray is tested
			for (int i = 0; i < rays.Length; i++)
			{
				IntersectionCounter colManager = new IntersectionCounter(vertices, _triangles, Edges);
				inters = colManager.CountCrossings(rays[i], point, axis);
				if (inters != -1)
				{
					return inters;
				}
			}

			// When all four rays are unclear this returns -1, so the caller moves on to the next
			// axis.
			return inters;
		}

		/// <summary>
		/// Cut the mesh with a plane and closes the resulting mesh if the mesh is closed.
		/// </summary>
		/// <param name="plane">Plane of section.</param>
		/// <returns></returns>
		public booleanFailureType CutBy(Plane plane)
		{
			return CutWithMode(plane, CutMode.Auto);
		}

		/// <summary>
		/// Cut the mesh with a plane and closes, or not, the resulting mesh.
		/// </summary>
		/// <param name="plane">Plane of section.</param>
		/// <param name="close">Indicates whether to close the mesh or not. Only closed meshes are closed.</param>
		/// <returns></returns>
		public booleanFailureType CutBy(Plane plane, bool close)
		{
			if (close)
				return CutWithMode(plane, CutMode.Auto);
			else
				return CutWithMode(plane, CutMode.Open);
		}

		internal booleanFailureType CutWithMode(Plane plane, CutMode type)
		{
			// A pending regen runs first so IsClosed, Section and SubdivideBy work on current
			// normals, edges and nature.
			if (this.RegenMode == regenType.RegenAndCompile)
				this.Regen(0);

			ICurve[] intersectionCurves;
			bool closeCut;
			switch (type)
			{
				case CutMode.Close:
					closeCut = true;
					break;
				case CutMode.Open:
					closeCut = false;
					break;
				case CutMode.Auto:
					// In Auto mode the cut is capped only when the mesh is closed; an open mesh
					// gives open contours that cannot be filled.
					closeCut = IsClosed;
					break;
				default:
					closeCut = IsClosed;
					break;
			}

			// gets intersection curves
			intersectionCurves = null;
			if (closeCut)
			{
				// Intersection curves are computed before SubdivideBy changes the vertices, and
				// their points are later matched by exact equality against the subdivided mesh
				// vertices.
				intersectionCurves = this.Section(plane, 0.0);
				// No section curves means the plane misses the mesh, so the mesh is returned
				// unchanged before any data is modified.
				if (intersectionCurves.Length == 0)
					return booleanFailureType.NotIntersecting;
			}

			// see if it intersects
			int numIns = this.SubdivideBy(plane);
			// A zero count from SubdivideBy also means no crossing, and the mesh is left
			// unchanged.
			if (numIns == 0)
				return booleanFailureType.NotIntersecting;

			// retains points inside (negtive) and eliminates points outside (the result vertexes)
			List<Point3D> keptVertices = new List<Point3D>();
			List<IndexTriangle> triangles = new List<IndexTriangle>();

			// search of valid triangles registering new vertices
			int[] vertexIds = new int[vertices.Length];

			for (int i = 0; i < vertexIds.Length; i++)
				vertexIds[i] = -1;

			int numVertices = 0;

			int addedVertices = 0;

			// search of triangles in the intersection zone
			int[][] IntersectionVertexIndex = intersectionCurves == null ? null : new int[intersectionCurves.Length][];
			if (IntersectionVertexIndex != null)
			{
				for (int i = 0; i < intersectionCurves.Length; i++)
				{
					int intVertCount = ((Entity)intersectionCurves[i]).Vertices.Length;
					IntersectionVertexIndex[i] = new int[intVertCount];
					for (int j = 0; j < intVertCount; j++)
						IntersectionVertexIndex[i][j] = -1;
				}
			}

			foreach (IndexTriangle triangle in Triangles)
			{
				Point3D[] pts = new Point3D[] {Vertices[triangle.V1],
					Vertices[triangle.V2],
					Vertices[triangle.V3]};

				int[] vv = new int[3] { triangle.V1, triangle.V2, triangle.V3 };

				Point3D pM = GetMiddlePoint(pts);

				// Only triangles whose middle point has a negative distance to the plane are kept;
				// triangles on the positive side and those lying exactly on the plane are dropped.
				if (plane.DistanceTo(pM) < 0)
				{
					if (intersectionCurves != null)
					{
						for (int i = 0; i < pts.Length; i++)
						{
							Point3D p = pts[i];
							for (int j = 0; j < intersectionCurves.Length; j++)
							{
								Entity entity = (Entity)intersectionCurves[j];
								int z = 0;
								for (; z < entity.Vertices.Length; z++)
								{
									// Exact Point3D equality is required here; a vertex that
									// differs from a curve point by rounding is not linked, and
									// cap triangles that use it are skipped below.
									if (p == entity.Vertices[z])
									{
										//se gia` inserito assegna l'indice in cui e` stato salvato
										if (vertexIds[vv[i]] >= 0)
											IntersectionVertexIndex[j][z] = vertexIds[vv[i]];
										//altrimenti assegna il prossimo indice
										else
											IntersectionVertexIndex[j][z] = numVertices;
										break;
									}
								}
								if (z < entity.Vertices.Length)
									break;
							}
							// numVertices is advanced for each vertex not yet stored, so two new
							// vertices of the same triangle get consecutive predicted indices; it
							// is reset to addedVertices after the triangle is stored.
							if (vertexIds[vv[i]] < 0)
								numVertices++;
						}
					}
					validTriangleCheck(keptVertices, triangles, ref addedVertices, vertexIds, triangle, pts);
					// This resynchronises the predicted index with the real count, so an overcount
					// from repeated vertices in one triangle does not carry over to the next
					// triangle.
					numVertices = addedVertices;
				}
			}

			// stores the new vertices
			vertices = keptVertices.ToArray();

			if (closeCut && intersectionCurves != null)
			{
				// groups closed intersection contours by planar and opening and close them with triangles
				int[] outerPerimIndexes;
				int[][] holes;
				// Each outer loop in outerPerimIndexes has its matching holes in holes, at the
				// same position a.
				UtilityEx.FindLoopIndices(intersectionCurves, out outerPerimIndexes, out holes, 1.0, plane);

				Mesh[] areas = new Mesh[outerPerimIndexes.Length];

				for (int a = 0; a < areas.Length; a++)
				{

					IList<Point3D>[] hYs = new IList<Point3D>[holes[a].Length];
					for (int b = 0; b < holes[a].Length; b++)
						hYs[b] = ((Entity)intersectionCurves[holes[a][b]]).Vertices;

					areas[a] = CreatePlanar(((Entity)intersectionCurves[outerPerimIndexes[a]]).Vertices, hYs, _meshNature);

					int[] meshVertexIds = new int[areas[a].Vertices.Length];

					// finds connections from new boundary box vertices with vertices of the current mesh
					for (int i = 0; i < areas[a].Vertices.Length; i++)
					{
						int j = 0;
						for (; j < intersectionCurves.Length; j++)
						{
							Entity entity = (Entity)intersectionCurves[j];
							int z = 0;
							for (; z < entity.Vertices.Length; z++)
							{
								// The cap points are mapped back to mesh vertex indices by exact
								// equality, so the cap shares vertices with the cut boundary and
								// adds no new ones.
								if (areas[a].Vertices[i] == entity.Vertices[z])
								{
									meshVertexIds[i] = IntersectionVertexIndex[j][z];
									break;
								}
							}
							if (z < entity.Vertices.Length)
								break;
						}

						// nothing found
						if (j == intersectionCurves.Length)
							meshVertexIds[i] = -1;
					}

					// for closed polylines
					foreach (IndexTriangle triangle in areas[a].Triangles)
					{
						int i1 = meshVertexIds[triangle.V1];
						int i2 = meshVertexIds[triangle.V2];
						int i3 = meshVertexIds[triangle.V3];

						// Cap triangles are added only when all three corners map to existing
						// vertices, so the cap can be left partly open when points fail to match.
						if (i1 != -1 && i2 != -1 && i3 != -1)
							AddTriangle(this, i1, i2, i3, triangles);
					}
				}
			}

			_triangles = triangles.ToArray();

			UpdateNormals();
			RegenMode = regenType.RegenAndCompile;

			// Edges are rebuilt from the new triangles because the old edge indices refer to the
			// discarded vertex array.
			edges = Utility.GetEdgesWithoutDuplicates(_triangles, vertices.Length);

			UpdateEdges();

			return booleanFailureType.Success;

		}

		private static void AddTriangle(Mesh mesh, int iV1, int iV2, int iV3, List<IndexTriangle> triangles, IndexTriangle triangleModel)
		{
			int i1 = 0;
			int i2 = 0;
			int i3 = 0;
			int iB1 = 0;
			int iB2 = 0;
			int iB3 = 0;
			switch (mesh._meshNature)
			{
				case natureType.RichPlain:
					// The model triangle must match the mesh nature, or this cast throws
					// InvalidCastException.
					RichTriangle richPlainTriangle = (RichTriangle)triangleModel;
					i1 = richPlainTriangle.T1;
					i2 = richPlainTriangle.T2;
					i3 = richPlainTriangle.T3;
					break;
				case natureType.RichSmooth:
					RichSmoothTriangle richSmoothTriangle = (RichSmoothTriangle)triangleModel;
					i1 = richSmoothTriangle.T1;
					i2 = richSmoothTriangle.T2;
					i3 = richSmoothTriangle.T3;
					iB1 = richSmoothTriangle.N1;
					iB2 = richSmoothTriangle.N2;
					iB3 = richSmoothTriangle.N3;
					break;
			}
			AddTriangle(mesh, iV1, iV2, iV3, triangles, i1, i2, i3, iB1, iB2, iB3);
		}

		private static void AddTriangle(Mesh mesh, int iV1, int iV2, int iV3, List<IndexTriangle> triangles)
		{
			// Cap triangles get texture and normal indices of 0 because they have no source
			// triangle.
			AddTriangle(mesh, iV1, iV2, iV3, triangles, 0, 0, 0, 0, 0, 0);
		}

		private static void AddTriangle(Mesh mesh, int iV1, int iV2, int iV3, List<IndexTriangle> triangles, int iTI1, int iTI2, int iTI3, int iNI1, int iNI2, int iNI3)
		{
			switch (mesh._meshNature)
			{
				case natureType.Plain:
					triangles.Add(new IndexTriangle(iV1, iV2, iV3));
					break;
				case natureType.ColorPlain:
				case natureType.MulticolorPlain:
					// Colored natures give new triangles the entity color, not a color copied from
					// a source triangle.
					triangles.Add(new ColorTriangle(iV1, iV2, iV3, mesh.Color));
					break;
				case natureType.RichPlain:
					triangles.Add(new RichTriangle(iV1, iV2, iV3, iTI1, iTI2, iTI3));
					break;
				case natureType.Smooth:
					triangles.Add(new SmoothTriangle(iV1, iV2, iV3));
					break;
				case natureType.ColorSmooth:
				case natureType.MulticolorSmooth:
					triangles.Add(new ColorSmoothTriangle(iV1, iV2, iV3, mesh.Color));
					break;
				case natureType.RichSmooth:
					triangles.Add(new RichSmoothTriangle(iV1, iV2, iV3, iNI1, iNI2, iNI3, iTI1, iTI2, iTI3));
					break;
				default:
					triangles.Add(new IndexTriangle(iV1, iV2, iV3));
					break;
			}
		}

		// helper methods for VisibilityInRectangle
		/// <summary>
		/// Computes if the entity is inside or crossing the frustum.
		/// </summary>
		protected internal override bool InsideOrCrossingFrustum(FrustumParams data)
		{
			if (!EvaluateIntersectTriangles(data))
				return false;

			return UtilityEx.InsideOrCrossingFrustum(data, vertices, Triangles);
		}

		/// <summary>
		/// Computes if the entity is inside or crossing the screenPolygon.
		/// </summary>
		protected internal override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
		{
			if (!EvaluateIntersectTriangles(data))
				return false;

			return UtilityEx.AnyTriangleInsideScreenPolygon(vertices, Triangles, data);
		}

		/// <summary>
		/// Computes if the entity through the triangle.
		/// </summary>
		protected internal override bool ThroughTriangle(FrustumParams data)
		{
			return ThroughTriangle(data, vertices, _triangles);
		}

		/// <summary>
		/// Computes if the entity through the screenPolygon.
		/// </summary>
		protected internal override bool ThroughTriangleScreenPolygon(ScreenPolygonParams data)
		{
			return ThroughTriangleScreenPolygon(vertices, _triangles, data);
		}

		protected override bool EvaluateIntersectEdges(FrustumParams data)
		{
			// In wireframe without internal wires only topological edges can be hit;
			// EvaluateIntersectTriangles is its exact opposite, so exactly one of the two tests
			// applies.
			return (data.DisplayMode == displayType.Wireframe && !data.Environment.WireframeSettings2.ShowInternalWires);
		}

		protected override bool EvaluateIntersectTriangles(FrustumParams data)
		{
			return (data.DisplayMode != displayType.Wireframe || data.Environment.WireframeSettings2.ShowInternalWires);
		}

		internal override bool IntersectsFrustumEdges(FrustumParams data)
		{
			if (!EvaluateIntersectEdges(data))
				return false;

			var transf = data.Transformation;

			// A null transformation means vertices are already in world space, so the per-vertex
			// multiply is skipped.
			if (transf==null)
			{
				foreach (var edge in Edges)
				{
					if (Utility.IsSegmentInsideOrCrossing(data.Frustum, new Segment3D(vertices[edge.V1], vertices[edge.V2])))
						return true;
				}

			}
			else
			{
				foreach (var edge in Edges)
				{
					if (Utility.IsSegmentInsideOrCrossing(data.Frustum, new Segment3D(transf * vertices[edge.V1], transf * vertices[edge.V2])))
						return true;
				}
			}

			return false;
		}

		internal override bool IntersectsScreenPolygonEdges(ScreenPolygonParams data)
		{
			if (!EvaluateIntersectEdges(data))
				return false;

			var transf = data.Transformation;

			if (transf == null)
			{
				foreach (var edge in Edges)
				{
					if (UtilityEx.IsSegmentInScreenPolygon(vertices[edge.V1], vertices[edge.V2], data))
						return true;
				}

			}
			else
			{
				foreach (var edge in Edges)
				{
					if (UtilityEx.IsSegmentInScreenPolygon(transf * vertices[edge.V1], transf * vertices[edge.V2], data))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Regenerates the entity. 
		/// </summary>
		/// <param name="data"></param>
		public override void Regen(RegenParams data)
		{
			UpdateMeshNature();

			if (_meshNature == natureType.NoNature)
				throw new EyeshotException(StringResolver.Lookup(965881832));

			if (_normals == null)
				UpdateNormals();

			if (_edges == null)
				ComputeEdges();

			// updates face data
			if (Faces != null)
			{
				// cleans faces
				Faces.ClearIfNotSelected(GetSelectionSubItems());
			}

			base.Regen(data);
		}

		/// <summary>
		/// Computes edges if forced or if the mesh is not lightweight.
		/// </summary>
		internal void RefreshEdgeCache(bool forceEdges)
		{
			// Lightweight meshes skip computing edges unless forceEdges asks for them.
			if (forceEdges || !LightWeight)
				edges = Utility.GetEdgesWithoutDuplicates(_triangles, vertices.Length);
		}

		#endregion
	}
}
