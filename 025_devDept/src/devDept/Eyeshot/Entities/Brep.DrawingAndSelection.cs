/*
 * Handles the drawing, picking, sub-item selection, silhouette and export side of a
 * boundary-representation solid. Compile turns the face tessellations into one compiled draw batch
 * per colour group plus one compiled batch for all edge lines, and the Draw, DrawForShadow and
 * DrawForSelection methods replay those batches unless faces, edges or vertices need per-item
 * handling. Selection state for edges, vertices and faces lives in per-instance selection-info
 * lists, each matched by the block-reference parents stack. Picking gives every edge, vertex and
 * face its own false colour by advancing FalseColorIndex. ToBrepData and ToSerializableEntities
 * copy vertices, edges and face loops into export records.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Translators;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Entities {
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable {

		#region Private methods
		/// <summary>
		/// Collects the tessellation points of the outer faces only (inner loops are not read) and
		/// sets verticesPerItem to 1. It returns true with added false when the current box is
		/// kept, true with added true after building a new box, and false when there are no points.
		/// </summary>
		internal override bool ComputeOrientedBounds(TraversalParams data, out Point2D[] vertices, out bool added, out int verticesPerItem, bool forceRecalc = false) {

			verticesPerItem = 1;
			Point2D[] flatVertices = new Point3D[0];
			vertices = flatVertices;
			added = false;

			List<Point3D> pts = new List<Point3D>(Vertices.Length);

			foreach (Face face in _faces) {
				// The check runs face by face, so a face without a tessellation throws before the
				// bounds are touched.
				if (face.Tessellation == null)
					throw new EyeshotException(StringLookup.GetString(1159800310));

				pts.AddRange(face.Tessellation.GetPoints());
			}

			{
				Point3D[] tempVertices = pts.ToArray(); flatVertices = tempVertices;
				vertices = flatVertices;

				// A non-empty existing box is kept when no regen is pending and forceRecalc is not set;
				// vertices are still returned but added stays false.
				if (_localOB != null && !_localOB.IsEmpty && (RegenMode == regenType.NotNeeded && !forceRecalc)) {
					return true;
				}

				// With no points, OrientedBounding keeps its old value and the caller gets false.
				if (pts.Count > 0) {
					OrientedBounding = new OrientedBoundingBox(tempVertices);
					added = true;
					return true;
				} else
					return false;
			}
		}

		/// <summary>
		/// Appends each outer face's flat coordinate array, with three floats per point, into one
		/// list. Faces whose PointArray is null add nothing. The result is always true, even when
		/// the list is empty.
		/// </summary>
		protected internal override bool GetAllVertices(TraversalParams data, out IList<float> verticesCoords) {
			List<float> pts = new List<float>();

			foreach (Face face in _faces) {
				if (face.Tessellation.PointArray != null)
					pts.AddRange(face.Tessellation.PointArray);
			}

			verticesCoords = pts;
			return true;
		}

		/// <summary>
		/// The box starts inverted, with MaxValue as min and MinValue as max. If no face reports a
		/// box, that inverted pair is returned along with true. For example, face boxes
		/// (0,0,0)-(1,1,1) and (2,-1,0)-(3,0,1) give min (0,-1,0) and max (3,1,1).
		/// </summary>
		protected internal override bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax) {
			boxMin = Point3D.MaxValue;
			boxMax = Point3D.MinValue;

			bool firstTime;
			Point3D facePrjMin;
			Point3D facePrjMax;
			// A face box equals its local box only when no transformation applies: no data, no
			// transformation, or an identity matrix. Only in that case is it cached as localMin
			// and localMax.
			bool identityTransformation = data == null || data.Transformation == null || data.Transformation.IsIdentity();
			firstTime = true;
			foreach (Face f in _faces) {
				if (f.Tessellation.ComputeBoundingBox(data, out facePrjMin, out facePrjMax)) {
					// Then set local bounds if any
					if (identityTransformation) {
						f.Tessellation.localMin = facePrjMin;
						f.Tessellation.localMax = facePrjMax;
					}

					// The first face that returns a box seeds min and max from its minimum corner
					// and then widens them with its maximum corner. Faces whose ComputeBoundingBox
					// returns false are skipped and do not count as first.
					if (firstTime) {
						Utility.InitializeMinMax(facePrjMin, out boxMin, out boxMax);
						Utility.UpdateMinMaxQuick(facePrjMax, boxMin, boxMax);
						firstTime = false;
					} else {
						Utility.UpdateMinMaxQuick(facePrjMin, boxMin, boxMax);
						Utility.UpdateMinMaxQuick(facePrjMax, boxMin, boxMax);
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Passes the camera-axis offset work on to each outer face tessellation.
		/// </summary>
		protected internal override void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams data) {
			foreach(var f in _faces)
				f.Tessellation.ComputeOffsetOnCameraAxes(data);
		}

		/// <summary>
		/// The wire graphics data is created once and then kept, so each Compile only refills it.
		/// </summary>
		protected override void InitGraphicsData(RenderContextBase renderContext) {
			base.InitGraphicsData(renderContext);

			if (_drawWireData == null)
				_drawWireData = renderContext.CreateEntityGraphicsData(this);
		}

		/// <summary>
		/// Initializes data structes necessary to display entity. (If creation methods are called outside viewport GDI+ objects need to be recreated).
		/// </summary>
		/// <param name="data">CompileParams</param>
		public override void Compile(CompileParams data) {
			// Graphics data must exist here because _drawWireData is compiled at the end of this
			// method.
			InitGraphicsData(data.RenderContext);

			UpdateNurbsRegenMode();

			// Edge curves are compiled separately because edge picking and per-edge selection
			// drawing render these curves directly, not the combined wire batch.
			foreach (Edge edge in Edges) {
				((Entity)edge.Curve).Compile(data);
			}

			Material mat = GetMaterial(null, data.Layers, data.Materials);

			linearUnitsType currentUnits = data.Units;
			// The material texture length is converted from the material's units to the model
			// units. Without a material the value is 1.
			_textureLength = mat != null ? (float)(Utility.GetLinearUnitsConversionFactor(mat.LinearUnits, currentUnits) * mat.TextureLength) : 1;

			// Group the triangles by color in color brackets
			ColorGroupCollector groups = new ColorGroupCollector();

			// The flag is reset on every compile and set by any outer or inner face with a
			// non-empty MaterialName. When set, Draw switches to per-face drawing.
			_materialOnFace = false;
			foreach (Face face in _faces) {
				// The face's draw tessellation is used when InitDrawTessellation returns true;
				// otherwise the plain tessellation is used.
				FastMesh mesh = face.InitDrawTessellation()
					? face.drawTessellation
					: face.Tessellation;
				groups.Add(new MeshPart(face, mesh));

				// detect whether there are faces with materials
				if (!(string.IsNullOrEmpty(face.MaterialName))) _materialOnFace = true;
			}

			// Add triangles for inners
			foreach (Face[] innerLoop in _inners) {
				foreach (Face face in innerLoop) {
					FastMesh mesh = face.InitDrawTessellation()
						? face.drawTessellation
						: face.Tessellation;
					groups.Add(new MeshPart(face, mesh));

					// detect whether there are faces with materials
					if (!(string.IsNullOrEmpty(face.MaterialName))) _materialOnFace = true;
				}
			}

			// Old group graphics data is released before the array is replaced with new entries.
			DisposeColorGroupsDrawData();

			// Create data structure that can be drawn with single draw calls
			_colorGroupsDrawData = new (EntityGraphicsData, System.Drawing.Color?)[groups.Groups.Count];
			for (int i = 0; i < _colorGroupsDrawData.Length; i++) {
				(List<MeshPart> templateList, System.Drawing.Color? templateColor) = groups.Groups[i];

				_colorGroupsDrawData[i] = (data.RenderContext.CreateEntityGraphicsData(this), templateColor);

				// Compiling is true only while the render context records this group's draw
				// callback.
				Compiling = true;
				// The texture length goes to the batch only when the entity has a material;
				// otherwise null is passed.
				data.RenderContext.Compile(_colorGroupsDrawData[i].Item1, new MeshPartBatch(templateList, (mat != null) ? _textureLength : (float?)null).Draw);
				Compiling = false;
			}

			Compiling = true;
			data.RenderContext.Compile(_drawWireData, DrawEdgeLines);
			Compiling = false;

			// The regen flag is cleared only after all batches are compiled. Bounds reuse and
			// silhouette drawing wait on this flag.
			regenMode = regenType.NotNeeded;
		}

		/// <summary>
		/// To manage wireframe outer edges drawing.
		/// </summary>
		void DrawEdgeLines(RenderContextBase rc, object additionalData) {
			// Create a list of points that will be drawn all at once
			int vertsNum, m, i;
			int indexList = 0;
			Point3D[] verts, segment;
			int[] offsets = new int[_edges.Length];
			Point3D[] wireVertices;
			// Count vertices first
			for (i = 0; i < _edges.Length; i++) {
				Edge edge = _edges[i];
				offsets[i] = indexList;
				indexList += (((Entity)edge.Curve).Vertices.Length - 1) * 2;
			}

			wireVertices = new Point3D[indexList];

			// Copy the data to the wireframe vertex buffer
			for (m = 0; m < _edges.Length; m++) {
				verts = ((Entity)_edges[m].Curve).Vertices;
				segment = new Point3D[(verts.Length - 1) * 2];

				for (vertsNum = 0; vertsNum < verts.Length - 1; vertsNum++) {
					segment[vertsNum * 2] = verts[vertsNum];
					segment[vertsNum * 2 + 1] = verts[vertsNum + 1];
				}

				Array.Copy(segment, 0, wireVertices, offsets[m], segment.Length);
			}

			// All edge segments are sent in a single draw call.
			rc.DrawLines(wireVertices);
		}
		#endregion

		#region Properties
		/// <summary>
		/// A material change needs only a recompile, but the setter never downgrades a pending
		/// RegenAndCompile.
		/// </summary>
		public override string MaterialName {
			get { return base.MaterialName; }
			set {
				base.MaterialName = value;
				if (RegenMode != regenType.RegenAndCompile)
					RegenMode = regenType.CompileOnly;
			}
		}
		#endregion

		#region Draw Methods

		/// <summary>
		/// Wireframe picking reuses the combined edge batch compiled in Compile.
		/// </summary>
		protected internal override void DrawForSelectionWireframe(DrawForSelectionParams data) {
			data.RenderContext.Draw(_drawWireData);
		}

		/// <summary>
		/// Each edge gets its own false colour, registered with its index i, so a picked colour
		/// maps back to that edge. The index is then advanced so the next edge gets a different
		/// colour.
		/// </summary>
		protected internal override void DrawForSelectionEdges(DrawForSelectionParams data) {
			for (int i = 0; i < Edges.Length; i++) {
				Edge edge = Edges[i];

				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedEdge>(data, this, i);

				((Entity)edge.Curve).Draw(data); // draws the original curve on which rendering of the wireframe is based

				data.FalseColorIndex++;
			}
		}

		/// <summary>
		/// Each vertex is drawn as a single buffered point with its own false colour, registered
		/// with its vertex index.
		/// </summary>
		protected internal override void DrawForSelectionVertices(DrawForSelectionParams data) {
			for (int i = 0; i < Vertices.Length; i++) {
				Point3D pt = Vertices[i];

				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedVertex>(data, this, i);

				data.RenderContext.DrawBufferedPoint(pt);					

				data.FalseColorIndex++;
			}
		}

		/// <summary>
		/// Loop index 0 is the outer faces, and inner loops follow as 1, 2 and so on in _inners
		/// order.
		/// </summary>
		protected internal override void DrawForSelectionFaces(DrawForSelectionParams data) {
			int s = 0;

			int currLoopCnt = 0;

			DrawFaceGroupForSelection(data, _faces, s++, ref currLoopCnt);

			// Draw additional loops
			foreach (Face[] loopFaces in _inners) {
				DrawFaceGroupForSelection(data, loopFaces, s++, ref currLoopCnt);
			}
		}

		private void DrawFaceGroupForSelection(DrawForSelectionParams data, Face[] loopFaces, int loopIndex, ref int currLoopCnt) {
			for (int i = 0; i < loopFaces.Length; i++) {
				Face f = loopFaces[i];

				// The face index i counts within its loop, and loopIndex tells which loop it is,
				// so the pair identifies the face.
				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedFace>(data, this, i, loopIndex);
				data.FalseColorIndex++;
				f.Draw(data, _textureLength);
			}
		}

		/// <summary>
		/// Per-face selection drawing happens only when the entity is not forced gray, its parent
		/// is not selected, and its selection mode is not Entity. In every other case the compiled
		/// colour groups are drawn as a whole.
		/// </summary>
		protected internal override void DrawSelected(DrawParams data) {
			if (!data.ForceGray && !data.ParentSelected && SelectionMode != selectionFilterType.Entity) {

				SelectionInfoSubItems selInfoOuter = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(data.Parents, this, null, FacesSelectionInfo);
				SelectionInfoSubItemsArray selInfoInner = SelectionInfoItemBase.FindInstance<SelectionInfoSubItemsArray>(data.Parents, this, null, InnerFacesSelectionInfo);

				// If this instance has face selection info, faces are drawn one by one by their
				// flags. Otherwise only permanent, non-halo passes redraw all outer faces in the
				// entity selection colour.
				if (selInfoOuter != null)
					DrawSelectedFaceGroup(data, _faces, selInfoOuter.SubItems);
				else if (data.SelectionStatus != selectionStatusType.Temporary && !data.IsDrawingForHalo) {
					SetEntityColorForSelection(data);
					DrawFaceGroup(data, _faces);
				}

				// Also for inner faces
				if (selInfoInner != null) {
					// SubItems holds one flag array per inner loop, indexed the same way as
					// _inners.
					for (int j = 0; j < _inners.Length; j++) {
						DrawSelectedFaceGroup(data, _inners[j], selInfoInner.SubItems[j]);
					}
				}
				else if (data.SelectionStatus != selectionStatusType.Temporary && !data.IsDrawingForHalo) {
					SetEntityColorForSelection(data);
					for (int j = 0; j < _inners.Length; j++) {
						DrawFaceGroup(data, _inners[j]);
					}
				}
			}
			else
				DrawColorGroups(data);
		}

		/// <summary>
		/// In a temporary, non-halo pass, all outer faces first write depth with colour writes off.
		/// Depth testing then switches to LessEqual so the selected faces redrawn at the same depth
		/// still pass. The depth state pushed here is popped at the end.
		/// </summary>
		private void DrawSelectedFaceGroup(DrawParams data, Face[] drawFaces, SelectionInfo[] selInfoArr) {
			// Enable stencil test (when rendering silhouettes)
			if (data.SelectionStatus == selectionStatusType.Temporary && !data.IsDrawingForHalo) {
				data.RenderContext.PushBlendState();
				data.RenderContext.SetState(blendStateType.ColorMaskOff);
				// draw depth buffer (disable color mask) for full entity
				foreach (Face face in _faces) {
					face.Draw(data, _textureLength);
				}

				data.RenderContext.PopBlendState();

				data.RenderContext.PushDepthStencilState();
				data.RenderContext.SetState(depthStencilStateType.DepthTestLessEqual);
			}

			// Draw selected faces first
			SetSelectionColorForSelection(data);

			// selInfoArr runs parallel to drawFaces, so both arrays must have the same length.
			for (int i = 0; i < drawFaces.Length; i++) {
				if (selInfoArr[i].IsFlagSet(data.SelectionStatus)) {
					drawFaces[i].Draw(data, _textureLength);
				}
			}

			// Permanent passes also draw the unselected faces, using their own material or colour
			// unless face colours are suspended.
			if (data.SelectionStatus != selectionStatusType.Temporary && !data.IsDrawingForHalo) {
				// Draw entity templateColor for faces not selected
				SetEntityColorForSelection(data); // sets templateColor for faces not selected here

				for (int i = 0; i < drawFaces.Length; i++) {
					if (!selInfoArr[i].IsFlagSet(data.SelectionStatus)) {
						if ((drawFaces[i].MaterialName != null || drawFaces[i].Color.HasValue) && !suspendFaceColor)
							drawFaces[i].DrawWithMaterial(data, _textureLength);
						else
							drawFaces[i].Draw(data, _textureLength);
					}
				}
			}

			if (data.SelectionStatus == selectionStatusType.Temporary && !data.IsDrawingForHalo) {
				data.RenderContext.PopDepthStencilState();
			}
		}

		/// <summary>
		/// Returns true as soon as one entry carries the Permanent or Temporary flag. An empty
		/// array gives false.
		/// </summary>
		internal static bool HasAnyItemSelected(SelectionInfo[] infos) {
			for(int i = 0; i < infos.Length; i++) {
				if(infos[i].IsFlagSet(selectionStatusType.Permanent) || infos[i].IsFlagSet(selectionStatusType.Temporary))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Draws entity using the color defined at Face level (rather than Entity level)
		/// </summary>
		protected internal void DrawWithFaceMaterial(DrawParams data) {
			// Forced-gray drawing ignores face materials and uses the compiled colour groups.
			if (!data.ForceGray) {
				DrawFaceGroup(data, _faces);

				for (int j = 0; j < _inners.Length; j++) {
					DrawFaceGroup(data, _inners[j]);
				}
			}
			else
				DrawColorGroups(data);
		}

		/// <summary>
		/// Sets selection mode to entity if there are no faces, edges or vertices selected.
		/// </summary>
		public void ResetSelectionMode() {
			// The mode goes back to Entity only when no face, edge or vertex selection is left in
			// any instance.
			if(!IsAnyFaceSelected() && 
				!SelectionInfoSubItems.IsAnySelected(EdgesSelectionInfo) &&
				!SelectionInfoSubItems.IsAnySelected(VerticesSelectionInfo))
				SelectionMode = selectionFilterType.Entity;
		}

		/// <summary>
		/// Allows to set an edge selection.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge to be selected</param>
		/// <param name="status">Selection status</param>
		public void SetEdgeSelection(int edgeIndex, bool status, Stack<BlockReference> parents = null) =>
			SelectionInfoSubItems.SetSubSelection(selectionFilterType.Edge, edgeIndex, status, this, Edges, EdgesSelectionInfo, parents);

		/// <summary>
		/// Gets the status of the selection of an edge.
		/// </summary>
		/// <param name="edgeIndex">index of the edge</param>
		public bool GetEdgeSelection(int edgeIndex, Stack<BlockReference> parents = null) =>
			SelectionInfoItemBase.GetSubSelection(this, Edges, EdgesSelectionInfo, edgeIndex, parents);

		/// <summary>
		/// Deselects all edges of this entity instance.
		/// </summary>
		/// <param name="parents">to specify a single instance of a block reference in the tree</param>
		public void ClearEdgesSelection(Stack<BlockReference> parents) {
			// Only the entry for this parents stack is removed, and the flatten tree is marked
			// dirty. If no entry matches, nothing changes.
			int index = SelectedItemBase.indexOf(new SelectionInfoSubItems( parents, this ), EdgesSelectionInfo);

			if (index >= 0) {
				EdgesSelectionInfo.RemoveAt(index);
				isDirtyForFlattenTree = true;
			}
		}

		/// <summary>
		/// Deselects all edges.
		/// </summary>
		public void ClearEdgesSelectionForAllInstances() {
			// The dirty flag is set only when an edge was selected, but the list is cleared in
			// every case.
			if (IsAnyEdgeSelected())
				isDirtyForFlattenTree = true;

			EdgesSelectionInfo.Clear();
		}

		/// <summary>
		/// Allows to set a vertex selection.
		/// </summary>
		/// <param name="vertexIndex">Index of the vertex to be selected</param>
		/// <param name="status">Selection status</param>
		public void SetVertexSelection(int vertexIndex, bool status, Stack<BlockReference> parents = null) =>
			SelectionInfoSubItems.SetSubSelection(selectionFilterType.Vertex, vertexIndex, status, this, Vertices, VerticesSelectionInfo, parents);

		/// <summary>
		/// Gets the status of the selection of a vertex.
		/// </summary>
		/// <param name="vertexIndex">index of the vertex</param>
		public bool GetVertexSelection(int vertexIndex, Stack<BlockReference> parents = null) =>
			SelectionInfoItemBase.GetSubSelection(this, Vertices, VerticesSelectionInfo, vertexIndex, parents);

		/// <summary>
		/// Deselects all vertices.
		/// </summary>
		/// <param name="parents">to specify a single instance of a block reference in the tree</param>
		public void ClearVerticesSelection(Stack<BlockReference> parents) {
			int index = SelectedItemBase.indexOf(new SelectionInfoSubItems( parents, this ), VerticesSelectionInfo);

			if (index >= 0) {
				VerticesSelectionInfo.RemoveAt(index);
				isDirtyForFlattenTree = true;
			}
		}
		/// <summary>
		/// Deselects all vertices.
		/// </summary>
		public void ClearVerticesSelectionForAllInstances() {
			if (IsAnyVertexSelected())
				isDirtyForFlattenTree = true;

			VerticesSelectionInfo.Clear();
		}

		/// <summary>
		/// Clears the given status across all instances. Only a permanent clear moves Edge mode
		/// back to Entity.
		/// </summary>
		internal void ClearEdgesSelection(selectionStatusType statusType) {
			SelectionInfoSubItems.ClearSelectionInSelectionInfoArray(statusType, this, EdgesSelectionInfo);

			if (statusType == selectionStatusType.Permanent)
				if (SelectionMode == selectionFilterType.Edge)
					SelectionMode = selectionFilterType.Entity;
		}

		/// <summary>
		/// Makes the same call as SetEdgeSelection.
		/// </summary>
		[Obsolete("Use SetEdgeSelection()")]
		public void SelectEdge(int edgeIndex, bool selectionState, Stack<BlockReference> parents = null) =>
			SelectionInfoSubItems.SetSubSelection(selectionFilterType.Edge, edgeIndex, selectionState, this, Edges, EdgesSelectionInfo, parents);

		[Obsolete("Use SetVertexSelection()")]
		public void SelectVertex(int vertexIndex, bool selectionState, Stack<BlockReference> parents = null) =>
			SelectionInfoSubItems.SetSubSelection(selectionFilterType.Vertex, vertexIndex, selectionState, this, Vertices, VerticesSelectionInfo, parents);

		internal void ClearVerticesSelection(selectionStatusType statusType) {
			SelectionInfoSubItems.ClearSelectionInSelectionInfoArray(statusType, this, VerticesSelectionInfo);

			if (statusType == selectionStatusType.Permanent)
				if (SelectionMode == selectionFilterType.Vertex)
					SelectionMode = selectionFilterType.Entity;
		}

		/// <summary>
		/// Entity-level picking draws all compiled colour groups, so the whole solid takes a single
		/// id.
		/// </summary>
		protected internal override void DrawForSelection(DrawForSelectionParams data)
			=> DrawColorGroups(data);

		/// <summary>
		/// Draws brep wireframe and face color
		/// </summary>
		protected internal override void DrawHiddenLines(DrawParams data) {
			// With object hidden-line colouring, face colours are suspended for the base call so
			// faces draw without their own materials. The flag is cleared right after.
			if (data.viewportInternal.parent.HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectHiddenLineColor) {
				suspendFaceColor = true;
				base.DrawHiddenLines(data);
				suspendFaceColor = false;
			} else
				base.DrawHiddenLines(data);
		}

		/// <summary>
		/// Draws brep wireframe and face color
		/// </summary>
		protected internal override void DrawHiddenLinesFast(DrawParams data) {
			if (data.viewportInternal.parent.HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectHiddenLineColor) {
				suspendFaceColor = true;
				base.DrawHiddenLinesFast(data);
				suspendFaceColor = false;
			} else
				base.DrawHiddenLinesFast(data);
		}

		protected internal override void DrawForShadow(RenderParams data)
		=> DrawColorGroups(data);

		/// <summary>
		/// For a group that has a colour, the current wire colour, front and back diffuse and front
		/// ambient are saved, replaced by the group colour and restored after the draw. Groups
		/// without a colour draw with whatever is current.
		/// </summary>
		private void DrawColorGroupsWithColors(DrawParams data) {
			System.Drawing.Color? tmpWireColor = null;
			System.Drawing.Color? tmpDiffuse = null;
			System.Drawing.Color? tmpDiffuseBack = null;
			System.Drawing.Color? tmpAmbient = null;

			foreach (var face in _colorGroupsDrawData) {
				if (face.Item1.IsValid()) {
					if (face.Item2.HasValue) {
						tmpWireColor = data.RenderContext.CurrentWireColor;
						tmpDiffuse = data.RenderContext.CurrentMaterial.Diffuse;
						tmpDiffuseBack = data.RenderContext.CurrentBackMaterial.Diffuse;
						tmpAmbient = data.RenderContext.CurrentMaterial.Ambient;

						//	Override colors with the group color
						SetEntityColorForFace(data, face.Item2.Value);
					}

					data.RenderContext.Draw(face.Item1);

					//	Restore overridden colors
					if (face.Item2.HasValue) {
						data.RenderContext.SetColorWireframe(tmpWireColor.GetValueOrDefault(), false);
						data.RenderContext.SetMaterialFrontDiffuse(tmpDiffuse.GetValueOrDefault(), false);
						data.RenderContext.SetMaterialBackDiffuse(tmpDiffuseBack.GetValueOrDefault(), false);
						data.RenderContext.SetMaterialFrontAmbient(tmpAmbient.GetValueOrDefault(), false);
					}
				}
			}
		}

		/// <summary>
		/// Draws every valid group batch with the current colours and ignores the group colours.
		/// </summary>
		private void DrawColorGroups(DrawParams data) {
			foreach (var templateColorFaceDraw in _colorGroupsDrawData) {
				if (templateColorFaceDraw.Item1.IsValid())
					data.RenderContext.Draw(templateColorFaceDraw.Item1);
			}
		}

		/// <summary>
		/// Face materials take precedence over selection: once any face has a material, the
		/// per-face path handles every case, including forced gray.
		/// </summary>
		protected internal override void Draw(DrawParams data) {
			// if entity has materials assigned to faces use method that draws per face
			if (_materialOnFace) {
				DrawWithFaceMaterial(data);
				return;
			}

			//	Render it
			if (data.Selected)
				DrawSelected(data);
			else {
				if (data.ForceGray || suspendFaceColor)
					DrawColorGroups(data);
				else
					DrawColorGroupsWithColors(data);
			}
		}

		/// <summary>
		/// Draws faces using material on each of them.
		/// </summary>
		private void DrawFaceGroup(DrawParams data, Face[] drawFaces) {
			for (int i = 0; i < drawFaces.Length; i++) {
				if ((drawFaces[i].MaterialName != null || drawFaces[i].Color.HasValue) && !suspendFaceColor)
					drawFaces[i].DrawWithMaterial(data, _textureLength);
				else
					drawFaces[i].Draw(data, _textureLength);
			}
		}
		#endregion

		#region Edge drawing
		/// <summary>
		/// Edges are drawn here only when the viewport does not show them separately. The current
		/// wire colour is made fully opaque, and the line width is scaled by the line-weight
		/// factor.
		/// </summary>
		protected internal override void DrawWireframe(DrawParams data) {
			// Draw wireframe if edges are not shown (all views),
			if (!data.viewportInternal.parent.Wireframe.ShowEdges) {
				RenderContextBase rc = data.RenderContext;
				rc.SetColorWireframe(Color.FromArgb(255, rc.CurrentWireColor));
				rc.SetLineSize(data.Attributes.LineWeight * data.LineWeightFactor, true);

				DrawEdges(data);
			}
		}

		/// <summary>
		/// Per-edge drawing is used under the same conditions as per-face selection drawing;
		/// otherwise the combined wire batch is drawn.
		/// </summary>
		protected internal override void DrawEdges(DrawParams data) {
			// Selected -> individual edge selection
			if (!data.ForceGray && !data.ParentSelected && data.Selected && SelectionMode != selectionFilterType.Entity) {
				DrawEdgesForSelection(data);
			} else
				data.RenderContext.Draw(_drawWireData);
		}

		private void DrawEdgesForSelection(DrawParams data) {
			// Starts unset so the first edge applies its colour and width, selected or not;
			// afterwards colour and width change only where selected and unselected edges
			// alternate.
			bool? selected = null;

			// When this instance has edge selection info, each edge is styled by its flag. In
			// temporary or halo passes unselected edges are skipped entirely.
			SelectionInfoSubItems selInfo = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>( data.Parents, this, null, EdgesSelectionInfo );
			if (selInfo != null) {
				// The current line width is saved so it can be restored after the per-edge width
				// changes.
				float visibileThickness = data.RenderContext.CurrentLineWidth;

				for (int i = 0; i < Edges.Length; i++) {
					if (selInfo.SubItems[i].IsFlagSet(data.SelectionStatus)) {
						if (selected != true) {
							data.RenderContext.SetLineSize(data.EdgeThickness * data.SelectionLineWeightScaleFactor, true);
							data.RenderContext.SetColorWireframe(data.InsideSelectionColor);
							selected = true;
						}
					}
					else {
						if (data.SelectionStatus == selectionStatusType.Temporary || data.IsDrawingForHalo)
							continue;

						if (selected != false) {
							data.RenderContext.SetColorWireframe(data.InsideColor);
							data.RenderContext.SetLineSize(data.EdgeThickness, true);
							selected = false;
						}
					}

					((Entity)Edges[i].Curve).Draw(data);
				}
				// restore previous thickness
				data.RenderContext.SetLineSize(visibileThickness, true);
			}
			else {
				//	Draw all selected
				if (data.SelectionStatus == selectionStatusType.Temporary || data.IsDrawingForHalo)
					return;

				// With no per-edge info, a permanent pass draws every edge curve in the entity
				// selection colour at the normal edge thickness.
				SetEntityColorForSelection(data);
				data.RenderContext.SetLineSize(data.EdgeThickness, true);

				foreach (Edge e in _edges)
					((Entity)e.Curve).Draw(data);
			}
		}
		#endregion

		#region Vertex drawing

		/// <summary>
		/// When SelectionStatus has its default value, vertices are split into those with any
		/// status and those with none. Otherwise only vertices carrying the requested status are
		/// collected, and only when the entity is selected and not forced gray. Without selection
		/// info nothing is drawn.
		/// </summary>
		protected internal override void DrawSelectedVertices(DrawParams data) {
			var verticesWithSelection = new List<Point3D>();
			var verticesWithoutSelection = new List<Point3D>();

			SelectionInfoSubItems selInfo = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>( data.Parents, this, null, VerticesSelectionInfo );
			if (selInfo != null) {

				if (data.SelectionStatus == default(selectionStatusType)) {
					//	Draw all
					for (int i = 0; i < Vertices.Length; i++) {
						if (selInfo.SubItems[i]._selectionStatus != default(selectionStatusType))
							verticesWithSelection.Add(Vertices[i]);
						else
							verticesWithoutSelection.Add(Vertices[i]);
					}
				}
				else {
					if (!data.ForceGray && data.Selected) {
						for (int i = 0; i < Vertices.Length; i++) {
							if (selInfo.SubItems[i].IsFlagSet(data.SelectionStatus))
								verticesWithSelection.Add(Vertices[i]);
						}
					}
				}

				bool colorRestoreNeeded = false;

				if (verticesWithSelection.Count > 0) {
					colorRestoreNeeded = true;
					// Selected vertices are drawn without blending in the selection colour. The
					// colour is then set back to InsideColor before the unselected vertices are
					// drawn.
					data.RenderContext.PushBlendState();
					data.RenderContext.SetState(blendStateType.NoBlend);
					data.RenderContext.SetColorWireframe(data.InsideSelectionColor);
					data.RenderContext.DrawPoints(verticesWithSelection.ToArray());
					data.RenderContext.PopBlendState();
				}

				if (colorRestoreNeeded)
					data.RenderContext.SetColorWireframe(data.InsideColor);

				if (verticesWithoutSelection.Count > 0)
					data.RenderContext.DrawPoints(verticesWithoutSelection.ToArray());
			}
		}
		#endregion

		#region HiddenLinesPreProcess

		internal override SilhoWireData GetHiddenLineSilhouettes(PreProcessSilhouettesParams data) {
			// Only closed solids outside perspective view use the front-facing restriction.
			bool solid = data.Camera.ProjectionMode != projectionType.Perspective && IsClosed;

			// The view normal is cloned before it is transformed, so the camera's own vector is
			// not changed. It is moved into entity space by the inverse of the frustum
			// transformation.
			Vector3D rotatedViewNormalInv = data.Camera.ViewNormal;

			// If it's closed only view visible edges on the front half (|angle| <= 90), otherwise process all
			// if we have camera transformation (regen from silho thread) transform view vector to entity space
			if (solid && data.FrustumParams.Transformation != null) {
				rotatedViewNormalInv = (Vector3D)rotatedViewNormalInv.Clone();

				Transformation t = (Transformation)data.FrustumParams.Transformation.Clone();
				t.Invert();

				rotatedViewNormalInv.TransformBy(t);
			}

			// If the front-facing build for a closed solid returns null, a second build without
			// that restriction is tried. Null is returned only when both builds fail.
			SilhouetteSegments data1 = BuildCombinedMesh(data.KeepHiddenSegments, solid, rotatedViewNormalInv);
			// Fall back to simple silhouettes
			if (data1 is null && solid) {
				data1 = BuildCombinedMesh(data.KeepHiddenSegments, false, rotatedViewNormalInv);
			}

			if (data1 != null) {
				return HiddenLinesView.CreateSilhoWireData(this, data.Parents, data1.Points, data1.Lines, data1.OrderedLines, IsClosed, 0d);
			}
			//	If can't set anything else
			return null;
		}

		internal override SilhoWireData GetMeshSilhouettes(PreProcessSilhouettesParams data) {
			// Silhouettes come from the merged triangle mesh with no ordered lines. Without a
			// mesh, face data holding null is returned.
			FastMesh preMesh = GetMergedFastMesh(true);
			IndexLine[] orderedLines = null;

			if (preMesh != null)
				return HiddenLinesView.CreateSilhoWireData(this, data.Parents, preMesh.PointArray, preMesh.TriangleArray, orderedLines, IsClosed, 0d);

			return new SilhouetteFaceData(this, null);
		}
		#endregion

		#region Silhouettes
		/// <summary>
		/// Sets the width for silhouettes.
		/// </summary>
		/// <param name="data"></param>
		protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams data) {

			// Simple mode uses the silhouette thickness, and other modes use the edge thickness.
			// Entity-level selection scales it: for example, an edge thickness of 2 with a factor
			// of 1.5 gives 3.
			float lw = data.SilhoThickness;

			if (SilhouettesDrawingMode != silhouettesDrawingType.Simple)
				lw = data.EdgeThickness;

			if (data.Selected && SelectionMode.IsSet(selectionFilterType.Entity))
				lw *= data.SelectionLineWeightScaleFactor;

			SetSilhouetteLineSize(data, lw);
		}

		/// <summary>
		/// Draws Silhouettes
		/// </summary>
		protected internal override void DrawSilhouettes(DrawSilhouettesParams data) {

			// Silhouettes are skipped while any regen is pending, because the compiled data may be
			// stale.
			if (Mesh.SkipSilhouettes(data, SelectionMode) || RegenMode != regenType.NotNeeded)
				return;

			// For non-simple modes, border edges are turned off only for this call, and the
			// caller's setting is restored afterwards.
			bool skipBorder = data.SkipBorderEdges;

			if (SilhouettesDrawingMode != silhouettesDrawingType.Simple)
				data.SkipBorderEdges = true;
				
			HiddenLinesView.CreateAndDrawSilhouettes(this, data);

			data.SkipBorderEdges = skipBorder;

			return;
		}
		#endregion

		#region Export data
		internal Boundary ToBrepData(System.Drawing.Color color) {
			Boundary boundary = new Boundary();

			// Only a non-empty string EntityData becomes the sanitized boundary comment.
			if (EntityData != null) {
				string name = EntityData as string;
				if (name != null && !string.IsNullOrEmpty(name))
					boundary.Comment = WriteSTEP.SanitizeName(name);
			}

			for (int i = 0; i < Vertices.Length; i++) {
				Point3D pt = Vertices[i];
				// Each vertex is exported with weight 1 and its array index as its id, which the
				// edges refer to through their start and end indices.
				boundary.Vertices.Add(new Vertex2(pt.X, pt.Y, pt.Z, 1d, i));
			}

			for (int i = 0; i < Edges.Length; i++) {
				Edge edge = Edges[i];
				Edge2 edgeData = new Edge2(TrimCurve.ToExportCurve(edge.Curve).Curve, i, edge.StartPointIndex, edge.EndPointIndex);

				if (edge.EdgeData != null) {
					string edgeName = edge.EdgeData as string;
					if (edgeName != null)
						edgeData.SetName(WriteSTEP.SanitizeName(edgeName));
				}

				boundary.Edges.Add(edgeData);
			}

			// faceIndex is passed by reference through the outer loop and then every inner loop,
			// so face numbering continues across loops instead of restarting.
			int faceIndex = 0;
			List<RangeNode> outerFaces = BuildFaceDefinitions(Faces, boundary, ref faceIndex);
			boundary.OuterLoop.SetBlocks(outerFaces);

			boundary.InnerLoops = new List<DrawingCollections>();
			foreach (Face[] innerLoop in Inners) {
				List<RangeNode> innerFaces = BuildFaceDefinitions(innerLoop, boundary, ref faceIndex);
				DrawingCollections innerCollection = new DrawingCollections();
				innerCollection.SetBlocks(innerFaces);
				boundary.InnerLoops.Add(innerCollection);
			}

			boundary.values = Utility.ColorToDoubleArray(color);
			return boundary;
		}

		internal override ParsedRecord[] ToSerializableEntities(System.Drawing.Color paintColor, Dictionary<string, List<ParsedRecord>> materialGroups, linearUnitsType units) {
			// The export is a single model node that holds one boundary, with the colour groups
			// added against the given material groups.
			ModelNode model = new ModelNode();
			model.SetName(StringLookup.GetString(1159800396));
			model.LinearUnits = units;
			model.GetLoops().Add(ToBrepData(paintColor));

			GetColorGroupsHeight(model, paintColor, materialGroups);
			return new ParsedRecord[] { model };
		}
		#endregion
	}
}
