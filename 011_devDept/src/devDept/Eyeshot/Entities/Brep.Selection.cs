using devDept.Geometry;
using devDept.Graphics;
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation entity.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Extrudes up to the face intersected with a sketch. Only planar sketches are allowed. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="amount">Amount expressed in document current units.</param>
		/// <returns></returns>
		public bool ExtrudeIntersect(SketchEntity sketch, double amount)
		{
			if (ExtrudeIntersect(sketch.Sketch, amount))
			{
				// A successful feature changes the topology, so a full regeneration and recompile
				// is requested; on failure RegenMode is left unchanged.
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Extrudes up to the face intersected with a sketch. Only planar sketches are allowed. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="amount">Amount expressed in document current units.</param>
		/// <param name="angleInRadians">The angle, in radians, to extend or reduce the profile from 90 degrees.</param>
		/// <returns></returns>
		public bool ExtrudeIntersect(SketchEntity sketch, double amount, double angleInRadians)
		{
			if (ExtrudeIntersect(sketch.Sketch, amount, angleInRadians))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Extrudes up to the face intersected with a sketch. Only planar sketches are allowed. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="amount">Amount interval expressed in document current units.</param>
		/// <returns></returns>
		public bool ExtrudeIntersect(SketchEntity sketch, Interval amount)
		{
			if (ExtrudeIntersect(sketch.Sketch, amount))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to carve some material out of an existing solid adding a revolved section. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="angle">Angle of rotation in radians</param>
		/// <param name="axis">Revolution axis. It has to be contained inside the plane where the sketch is.</param>
		/// <param name="center">Revolution axis center. It has to be contained inside the plane where the sketch is.</param>
		/// <returns></returns>
		public bool RevolveRemove(SketchEntity sketch, double angle, Vector3D axis, Point3D center)
		{
			if (RevolveRemove(sketch.Sketch, angle, axis, center))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to carve some material out of an existing solid adding a revolved section. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="startAngle">Start angle in radians</param>
		/// <param name="deltaAngle">Delta angle in radians</param>
		/// <param name="axis">Revolution axis. It has to be contained inside the plane where the sketch is.</param>
		/// <param name="center">Revolution axis center. It has to be contained inside the plane where the sketch is.</param>
		/// <returns></returns>
		public bool RevolveRemove(SketchEntity sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			if (RevolveRemove(sketch.Sketch, startAngle, deltaAngle, axis, center))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to revolve a new section and combine it with an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="angle">Angle of rotation in radians</param>
		/// <param name="axis">Revolution axis. It has to be contained inside the plane where the sketch is.</param>
		/// <param name="center">Revolution axis center. It has to be contained inside the plane where the sketch is.</param>
		/// <returns></returns>
		public bool RevolveAdd(SketchEntity sketch, double angle, Vector3D axis, Point3D center)
		{
			if (RevolveAdd(sketch.Sketch, angle, axis, center))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to revolve a new section and combine it with an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="startAngle">Start angle in radians</param>
		/// <param name="deltaAngle">Delta angle in radians</param>
		/// <param name="axis">Revolution axis. It has to be contained inside the plane where the sketch is.</param>
		/// <param name="center">Revolution axis center. It has to be contained inside the plane where the sketch is.</param>
		/// <returns></returns>
		public bool RevolveAdd(SketchEntity sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			if (RevolveAdd(sketch.Sketch, startAngle, deltaAngle, axis, center))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to revolve a new section and intersect its volume with an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="angle">Angle of rotation in radians</param>
		/// <param name="axis">Revolution axis. It has to be contained inside the plane where the sketch is.</param>
		/// <param name="center">Revolution axis center. It has to be contained inside the plane where the sketch is.</param>
		/// <returns></returns>
		public bool RevolveIntersect(SketchEntity sketch, double angle, Vector3D axis, Point3D center)
		{
			if (RevolveIntersect(sketch.Sketch, angle, axis, center))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to revolve a new section and intersect its volume with an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="startAngle">Start angle in radians</param>
		/// <param name="deltaAngle">Delta angle in radians</param>
		/// <param name="axis">Revolution axis. It has to be contained inside the plane where the sketch is.</param>
		/// <param name="center">Revolution axis center. It has to be contained inside the plane where the sketch is.</param>
		/// <returns></returns>
		public bool RevolveIntersect(SketchEntity sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			if (RevolveIntersect(sketch.Sketch, startAngle, deltaAngle, axis, center))
			{
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		/// <summary>
		/// This method allows you to sweep a Section along a given path and add it to an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="rail">A rail used to sweep the section. The rail curve must be continous.</param>
		/// <param name="methodType">Option to reduce the distortions of the local coordinate systems at the curve tangents. Allowed options are <see cref="sweepMethodType.RotationMinimizingFrames"/>, <see cref="sweepMethodType.KahanMatrix"/>, <see cref="sweepMethodType.RotationMinimizingFramesWithKahan"/>.</param>
		/// <returns></returns>
		public bool SweepAdd(SketchEntity sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			// Unlike the extrude and revolve wrappers, the sweep wrappers return the result
			// directly without setting RegenMode.
			return SweepAdd(sketch.Sketch, rail, methodType);
		}

		/// <summary>
		/// This method allows you to sweep a Section along a given path and intersect it with an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="rail">A rail used to sweep the section. The rail curve must be continous.</param>
		/// <param name="methodType">Option to reduce the distortions of the local coordinate systems at the curve tangents. Allowed options are <see cref="sweepMethodType.RotationMinimizingFrames"/>, <see cref="sweepMethodType.KahanMatrix"/>, <see cref="sweepMethodType.RotationMinimizingFramesWithKahan"/>.</param>
		/// <returns></returns>
		public bool SweepIntersect(SketchEntity sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			// Delegates to SweepIntersect with the same arguments.
			return SweepIntersect(sketch.Sketch, rail, methodType);
		}

		/// <summary>
		/// This method allows you to sweep a Section along a given path and remove its volumefrom an existing solid. Method requires a license of Eyeshot Ultimate to work.
		/// </summary>
		/// <param name="sketch">Planar sketch.</param>
		/// <param name="rail">A rail used to sweep the section. The rail curve must be continous.</param>
		/// <param name="methodType">Option to reduce the distortions of the local coordinate systems at the curve tangents. Allowed options are <see cref="sweepMethodType.RotationMinimizingFrames"/>, <see cref="sweepMethodType.KahanMatrix"/>, <see cref="sweepMethodType.RotationMinimizingFramesWithKahan"/>.</param>
		/// <returns></returns>
		public bool SweepRemove(SketchEntity sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			// Delegates to SweepRemove with the same arguments.
			return SweepRemove(sketch.Sketch, rail, methodType);
		}

		/// <summary>
		/// Use this property to get the per Instance face selection information.
		/// </summary>
		public List<SelectionInfoSubItems> FacesSelectionInfo
		{
			get { return selectedFaces; }
		}

		internal List<SelectionInfoSubItemsArray> InnerFacesSelectionInfo
		{
			get { return hoveredFaces; }
		}

		internal List<SelectionInfoSubItems> EdgesSelectionInfo
		{
			get { return selectedLoops; }
		}

		internal List<SelectionInfoSubItems> VerticesSelectionInfo
		{
			get { return secondarySelections; }
		}

		/// <summary>
		/// Gets the entity selected edges (if any) in given <see cref="Block"/> context.
		/// </summary>
		/// <param name="parents"></param>
		/// <returns></returns>
		public Edge[] GetSelectedEdges(Stack<BlockReference> parents = null)
		{
			// in given context
			SelectionInfoSubItems item = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(parents, this, null, EdgesSelectionInfo);

			var edgesSelected = new List<Edge>();

			// The null result means no selection entry exists for this context, unlike an empty
			// array, which means an entry exists but nothing is selected.
			if (item == null) { return null; }

			for (int i = 0; i < item.SubItems.Length; i++)
				if (item.SubItems[i].Selected) { edgesSelected.Add(Edges[i]); }

			return edgesSelected.ToArray();
		}

		/// <summary>
		/// Gets the entity selected faces in the Outer shell (if any) in given <see cref="Block"/> context.
		/// </summary>
		/// <param name="parents"></param>
		/// <returns></returns>
		public Face[] GetSelectedFaces(Stack<BlockReference> parents = null)
		{
			SelectionInfoSubItems item = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(parents, this, null, FacesSelectionInfo);

			var facesSelected = new List<Face>();

			// Returns null, not an empty array, when this context has no face selection entry.
			if (item == null) { return null; }

			for (int i = 0; i < item.SubItems.Length; i++)
				if (item.SubItems[i].Selected) { facesSelected.Add(Faces[i]); }

			return facesSelected.ToArray();
		}

		/// <summary>
		/// Gets the entity selected vertices (if any) in given <see cref="Block"/> context.
		/// </summary>
		/// <param name="parents"></param>
		/// <returns></returns>
		public Point3D[] GetSelectedVertices(Stack<BlockReference> parents = null)
		{
			SelectionInfoSubItems item = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(parents, this, null, VerticesSelectionInfo);

			var vertSelected = new List<Point3D>();

			// Returns null, not an empty array, when this context has no vertex selection entry.
			if (item == null) { return null; }

			for (int i = 0; i < item.SubItems.Length; i++)
				if (item.SubItems[i].Selected) { vertSelected.Add(Vertices[i]); }

			return vertSelected.ToArray();
		}

		/// <summary>
		/// Use to get the entity selected faces in one of the Inner shell faces (if any) in given <see cref="Block"/> context.
		/// </summary>
		/// <param name="parents"></param>
		/// <returns></returns>
		public Face[] GetSelectedInnerFaces(Stack<BlockReference> parents = null)
		{
			SelectionInfoSubItemsArray item = SelectionInfoItemBase.FindInstance<SelectionInfoSubItemsArray>(parents, this, null, InnerFacesSelectionInfo);

			var facesSelected = new List<Face>();

			// Returns null, not an empty array, when this context has no inner-face selection
			// entry.
			if (item == null) { return null; }

			// The outer index is the inner shell and the inner index is the face within it,
			// matching Inners[j][i].
			for (int j = 0; j < item.SubItems.GetLength(0); j++)
				for (int i = 0; i < item.SubItems[j].Length; i++)
					if (item.SubItems[j][i].Selected) { facesSelected.Add(Inners[j][i]); }

			return facesSelected.ToArray();
		}

		/// <summary>
		/// Configures what can be selected on this entity.
		/// </summary>
		public selectionFilterType SelectionMode
		{
			get => selectionFilter;
			set => selectionFilter = value;
		}

		protected internal override bool SelectedInternal()
		{
			// Sub-item selection applies whenever the mode is anything other than whole-entity
			// selection.
			return !(SelectionMode == selectionFilterType.Entity);
		}

		/// <summary>
		/// Use this method to determine if any face (in all Block instances) is selected.
		/// </summary>
		/// <returns></returns>
		public bool IsAnyFaceSelected()
		{
			if (SelectionInfoSubItems.IsAnySelected(FacesSelectionInfo)) { return true; }
			// Inner shell selections are checked in every context after the outer faces, returning
			// on the first selected face found.
			foreach (SelectionInfoSubItemsArray item in InnerFacesSelectionInfo)
				foreach (SelectionInfo[] subArray in item.SubItems)
					if (SelectionInfoSubItems.IsAnySelected(subArray)) { return true; }
			return false;
		}

		/// <summary>
		/// Use this method to determine if any edge (in all Block instances) is selected.
		/// </summary>
		/// <returns></returns>
		public bool IsAnyEdgeSelected()
		{
			return SelectionInfoSubItems.IsAnySelected(EdgesSelectionInfo);
		}

		/// <summary>
		/// Use this method to determine if any vertex (in all Block instances) is selected.
		/// </summary>
		/// <returns></returns>
		public bool IsAnyVertexSelected()
		{
			return SelectionInfoSubItems.IsAnySelected(VerticesSelectionInfo);
		}

		internal override List<SelectionInfoSubItems> GetFacesSelectionInfoList()
		{
			return FacesSelectionInfo;
		}

		internal override int GetFaceCount()
		{
			return Faces.Length;
		}

		/// <summary>
		/// Gets if the face at the given face index is selected in the given <see cref="Block"/> context.
		/// </summary>
		/// <param name="faceIndex"></param>
		/// <param name="parents"></param>
		/// <returns></returns>
		public bool GetFaceSelection(int faceIndex, Stack<BlockReference> parents = null)
		{
			return SelectionInfoItemBase.IsSubItemSelected<Face>(this, Faces, FacesSelectionInfo, faceIndex, parents);
		}

		/// <summary>
		/// Gets if the face (of a Inner shell) at the given face index is selected in the given <see cref="Block"/> context.
		/// </summary>
		/// <param name="shellIndex">Index of the inner shell.</param>
		/// <param name="faceIndex">Index of the inner face.</param>
		/// <param name="parents"></param>
		/// <returns></returns>
		public bool GetFaceSelection(int shellIndex, int faceIndex, Stack<BlockReference> parents = null)
		{
			// Shell index 0 addresses the outer shell; any other index n maps to inner shell n-1.
			if (shellIndex == 0) { return GetFaceSelection(faceIndex, parents); }

			int index = shellIndex - 1;

			// Rejects shell indices that do not map to an existing inner shell, including negative
			// ones.
			if (index < 0 || index >= Inners.GetLength(0)) { throw new EyeshotException(StringResources.GetString(923175780)); }

			// Looks up this context's inner-face selection or creates it sized from Inners, so
			// reading a selection can add an entry to InnerFacesSelectionInfo.
			SelectionInfoSubItemsArray faceSelInfo = SelectionInfoItemBase.FindInstanceOrCreate(parents, this, null, InnerFacesSelectionInfo, -1, Inners);

			// Only the upper bound of the face index is checked here; a negative index goes on to
			// the array access.
			if (faceIndex >= faceSelInfo.SubItems[index].Length)
				throw new EyeshotException(StringResources.GetString(923175751));

			return faceSelInfo.SubItems[index][faceIndex].Selected;
		}

		/// <summary>
		/// Sets the face selection at the given face index in the given <see cref="Block"/> context.
		/// </summary>
		/// <param name="faceIndex"></param>
		/// <param name="status"></param>
		/// <param name="parents"></param>
		public void SetFaceSelection(int faceIndex, bool status, Stack<BlockReference> parents = null)
		{
			SetFaceSelection(0, faceIndex, status, parents);
		}

		/// <summary>
		/// Sets the face (of a Inner shell) selection at the given face index in the given <see cref="Block"/> context.
		/// </summary>
		/// <param name="shellIndex">Index of the inner shell.</param>
		/// <param name="faceIndex">Index of the inner face.</param>
		/// <param name="status"></param>
		/// <param name="parents"></param>
		public void SetFaceSelection(int shellIndex, int faceIndex, bool status, Stack<BlockReference> parents = null)
		{
			if (shellIndex == 0)
			{
				SelectionInfoSubItems.SetSubItemSelected<Face>(selectionFilterType.Face, faceIndex, status, this, Faces, FacesSelectionInfo, parents);
				return;
			}

			SelectionInfoSubItemsArray.SetNestedSubItemSelected(selectionFilterType.Face, shellIndex, faceIndex, status, this, Inners, InnerFacesSelectionInfo, parents);
		}

		/// <summary>
		/// Clears the faces selection in the given <see cref="Block"/> context.
		/// </summary>
		/// <param name="parents"></param>
		public void ClearFacesSelection(Stack<BlockReference> parents = null)
		{
			// in given context
			int index = SelectedItemBase.IndexOfItem(new SelectionInfoSubItems(parents, this), FacesSelectionInfo);
			// Removing the whole entry for this context clears all its face flags at once; the
			// tree is marked dirty only when an entry actually existed.
			if (index >= 0)
			{
				FacesSelectionInfo.RemoveAt(index);
				isDirtyForFlattenTree = true;
			}

			index = SelectedItemBase.IndexOfItem(new SelectionInfoSubItemsArray(parents, this), InnerFacesSelectionInfo);
			if (index >= 0)
			{
				InnerFacesSelectionInfo.RemoveAt(index);
				isDirtyForFlattenTree = true;
			}
		}

		/// <summary>
		/// Clears the faces selection for all <see cref="Block"/> context instances of this entity, if any.
		/// </summary>
		public void ClearFacesSelectionForAllInstances()
		{
			// Dirtiness is checked before clearing, because afterwards nothing would appear
			// selected.
			if (IsAnyFaceSelected())
			{
				isDirtyForFlattenTree = true;
			}

			FacesSelectionInfo.Clear();
			InnerFacesSelectionInfo.Clear();
		}

		internal override bool IsSelected(Stack<BlockReference> parents, selectionStatusType status)
		{
			// In whole-entity mode the sub-item tables are ignored and the base entity selection
			// decides.
			if (SelectionMode == selectionFilterType.Entity)
			{
				return base.IsSelected(parents, status);
			}

			bool selected = false;

			// Each sub-item kind is consulted only when its flag is set in the mode, so entries
			// left over from a previous mode do not count.
			if ((SelectionMode & selectionFilterType.Face) != 0)
			{
				// The Count checks skip the lookup when no face selection exists in any context.
				if (FacesSelectionInfo.Count > 0 && SelectionInfoItem.TryFindItemIn(parents, this, FacesSelectionInfo, out SelectionInfoSubItems selInfo))
					selected |= SelectionInfoSubItems.IsAnySelected(selInfo.SubItems, status);

				if (InnerFacesSelectionInfo.Count > 0 && SelectionInfoItem.TryFindItemIn(parents, this, InnerFacesSelectionInfo, out SelectionInfoSubItemsArray selInfoArr))
					selected |= SelectionInfoSubItemsArray.HasFlagSet(selInfoArr.SubItems, status);
			}

			if ((SelectionMode & selectionFilterType.Edge) != 0 &&
				SelectionInfoItem.TryFindItemIn(parents, this, EdgesSelectionInfo, out SelectionInfoSubItems edgeSelInfo))
				selected |= SelectionInfoSubItems.IsAnySelected(edgeSelInfo.SubItems, status);

			if ((SelectionMode & selectionFilterType.Vertex) != 0 &&
				SelectionInfoItem.TryFindItemIn(parents, this, VerticesSelectionInfo, out SelectionInfoSubItems pointSelInfo))
				selected |= SelectionInfoSubItems.IsAnySelected(pointSelInfo.SubItems, status);

			return selected;
		}

		internal override void ClearSelectionFaces(selectionStatusType status)
		{
			SelectionInfoSubItems.ResetSelection(status, this, FacesSelectionInfo);
			// Temporary flags are cleared in place and the entries kept. Any other status drops
			// all inner-face entries and falls back from face-only mode to entity mode.
			if (status == selectionStatusType.Temporary)
			{
				foreach (SelectionInfoSubItemsArray i in InnerFacesSelectionInfo)
					foreach (SelectionInfo[] j in i.SubItems)
						for (int k = 0; k < j.Length; k++)
							j[k].UnsetFlag(status);
			}
			else
			{
				// Checked before the inner entries are cleared so the flatten tree is marked dirty
				// if something was selected.
				if (IsAnyFaceSelected()) { isDirtyForFlattenTree = true; }
				InnerFacesSelectionInfo.Clear();
				if (SelectionMode == selectionFilterType.Face) { SelectionMode = selectionFilterType.Entity; }
			}
		}

		/// <summary>
		/// Use this method to set the face selection at the given face index.
		/// </summary>
		/// <param name="faceIndex"></param>
		/// <param name="selectionState"></param>
		/// <param name="parents"></param>
		[Obsolete("Use SetFaceSelection()")]
		public void SelectFace(int faceIndex, bool selectionState, Stack<BlockReference> parents = null)
		{
			SelectFace(0, faceIndex, selectionState, parents);
		}

		/// <summary>
		/// Use this method to set the face selection (of a Inner shell) at the given face index.
		/// </summary>
		/// <param name="shellIndex">Index of the inner shell.</param>
		/// <param name="faceIndex">Index of the inner face.</param>
		/// <param name="selectionState"></param>
		/// <param name="parents"></param>
		[Obsolete("Use SetFaceSelection()")]
		public void SelectFace(int shellIndex, int faceIndex, bool selectionState, Stack<BlockReference> parents = null)
		{
			SetFaceSelection(shellIndex, faceIndex, selectionState, parents);
		}

		internal override List<SelectedSubItem> ClearSelectionFaces(Stack<BlockReference> parents, selectionStatusType status)
		{
			var selectedSubItems = new List<SelectedSubItem>();

			// in given context
			SelectionInfoSubItems faceSelInfo = SelectionInfoItemBase.FindInstanceOrCreate(parents, this, null, FacesSelectionInfo, Faces.Length, null);

			int count = 0;

			// The counter passed along is the shell index, 0 for the outer shell and 1 onward for
			// inner shells, as in face picking.
			selectedSubItems.AddRange(ClearChildrenItemsSelection<SelectedFace>(status, parents, this, faceSelInfo.SubItems, count++));

			SelectionInfoSubItemsArray faceSelInfoArr = SelectionInfoItemBase.FindInstanceOrCreate(parents, this, null, InnerFacesSelectionInfo, -1, Inners);

			if (faceSelInfoArr.SubItems != null)
			{
				for (int i = 0; i < Inners.Length; i++)
				{
					selectedSubItems.AddRange(ClearChildrenItemsSelection<SelectedFace>(status, parents, this, faceSelInfoArr.SubItems[i], count++));
				}
			}

			return selectedSubItems;
		}

		private void DisposeGraphicsBuffers()
		{
			if (graphicsBuffers != null)
			{
				foreach ((EntityGraphicsData, Color?) item in graphicsBuffers)
				{
					item.Item1.Dispose();
				}
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Entity" />.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			DisposeGraphicsBuffers();

			// Edge curves are entities themselves and own graphics resources, so each is disposed
			// along with the faces.
			foreach (Edge edge in Edges)
			{
				((Entity)edge.Curve).Dispose();
			}

			DisposeFaces(faceArray);

			if (Inners != null)
			{
				foreach (Face[] fArray in Inners)
				{
					DisposeFaces(fArray);
				}
			}

			// The wireframe data and draw data may never have been created, hence the null checks.
			graphicsData?.Dispose();
			drawData?.Dispose();
		}

		private static void DisposeFaces(Face[] faces)
		{
			if (faces != null)
			{
				foreach (Face f in faces)
				{
					f.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns a <see cref="String" /> that represents this instance.
		/// </summary>
		/// <param name="linearUnits"></param>
		/// <param name="massUnits"></param>
		/// <param name="layers"></param>
		/// <param name="materials"></param>
		/// <param name="blocks"></param>
		/// <returns></returns>
		public override string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
		{
			var sb = new StringBuilder(base.Dump(linearUnits, massUnits, layers, materials, blocks));

			sb.AppendLine(StringResources.GetString(923175724) + edgeItems.Length);
			// Shell count is inner shells plus one for the outer shell.
			sb.AppendLine(StringResources.GetString(923175699) + (inners.Length + 1));
			sb.AppendLine(StringResources.GetString(923175673) + faceArray.Length);

			for (int i = 0; i < inners.Length; i++)
			{
				Face[] innerFaces = inners[i];
				sb.AppendLine(StringResources.GetString(923175627) + (i + 1) +
							  StringResources.GetString(923175593) + innerFaces.Length);
			}

			sb.AppendLine(StringResources.GetString(923175583) + IsClosed);
			sb.AppendLine(StringResources.GetString(923175567) + GetError());

			double area = double.NaN;
			Point3D centroidArea = null;

			double volume = double.NaN;
			Point3D centroidVolume = null;

			double mass = double.NaN;
			double convertedDensity = double.NaN;

			// Area, volume and mass are computed only when no regeneration is pending; otherwise a
			// notice is printed and they stay NaN.
			if (RegenMode == regenType.RegenAndCompile)
			{
				sb.AppendLine("*********************");
				sb.AppendLine(StringResources.GetString(923175552));
				sb.AppendLine("*********************");
			}
			else
			{
				area = GetArea(out centroidArea);
				volume = GetVolume(out centroidVolume);
				mass = GetMass(GetMaterial(materials, layers), linearUnits, massUnits, out convertedDensity);
			}

			sb = AddDumpItems(sb, area, centroidArea, volume, centroidVolume, mass, convertedDensity, linearUnits, massUnits, materials, layers);

			return sb.ToString();
		}

		/// <summary>
		/// Calculates the total area of the quads composing the faces.
		/// </summary>
		/// <param name="centroid">Centroid of the solid.</param>
		/// <returns>The area of the solid.</returns>
		public double GetArea(out Point3D centroid)
		{
			var ap = new AreaProperties();
			ap.Add(GetFaceMeshes());

			centroid = ap.Centroid;
			return ap.Area;
		}

		/// <summary>
		/// Calculates the total volume of shells contained in the Brep.
		/// If the shells are not closed objects the result will not be coherent.
		/// </summary>
		/// <param name="centroid">Centroid of the solid.</param>
		/// <returns>The volume of the solid.</returns>
		public double GetVolume(out Point3D centroid)
		{
			var vp = new VolumeProperties();
			vp.Add(GetFaceMeshes());

			centroid = vp.Centroid;
			return vp.Volume;
		}

		/// <summary>
		/// Calculates the principal axes of inertia of the Brep and the moments of inertia about the three principal axes.
		/// </summary>
		/// <param name="axisX">The principal x-axis.</param>
		/// <param name="axisY">The principal y-axis.</param>
		/// <param name="axisZ">The principal z-axis.</param>
		/// <param name="ix">The component of the moment of inertia about the x-axis.</param>
		/// <param name="iy">The component of the moment of inertia about the y-axis.</param>
		/// <param name="iz">The component of the moment of inertia about the z-axis.</param>
		public void GetPrincipalAxes(out Vector3D axisX, out Vector3D axisY, out Vector3D axisZ, out double ix, out double iy, out double iz)
		{
			var vp = new VolumeProperties();
			vp.Add(GetFaceMeshes());

			// The inertia axes are computed about the volume centroid of the tessellated shells,
			// using the same meshes as GetVolume.
			vp.GetPrincipalAxes(vp.Volume, vp.Centroid, out axisX, out axisY, out axisZ, out ix, out iy, out iz);
		}

		/// <summary>
		///  Calculates the principal axes of inertia of the Brep.
		/// </summary>
		/// <param name="axisX">The principal x-axis.</param>
		/// <param name="axisY">The principal y-axis.</param>
		/// <param name="axisZ">The principal z-axis.</param>
		public void GetPrincipalAxes(out Vector3D axisX, out Vector3D axisY, out Vector3D axisZ)
		{
			double ix, iy, iz;
			GetPrincipalAxes(out axisX, out axisY, out axisZ, out ix, out iy, out iz);
		}

		/// <summary>
		/// Gets the mass based on the given material. If the density is defined in units that are not compatible with the given linear units a message to the trace listeners is issued and 0 is returned.
		/// </summary>
		/// <param name="material"></param>
		/// <param name="linearUnits"></param>
		/// <param name="massUnits"></param>
		/// <param name="convertedDensity">The density value (converted from the one defned in the material) using the units passed into this method. If the density is defined in units that are not compatible with the given linear units zero is returned. </param>
		/// <returns></returns>
		public double GetMass(Material material, linearUnitsType linearUnits, massUnitsType massUnits, out double convertedDensity)
		{
			Point3D centroid;
			// Mass is derived from the tessellated volume and the material density converted into
			// the requested units.
			return UtilityEx.ComputeMass(material, MaterialName, massUnits, linearUnits, GetVolume(out centroid), out convertedDensity);
		}

		Mesh[] GetFaceMeshes()
		{
			// Outer and inner shells are both tessellated as plain meshes; area and volume are
			// taken from these triangles, so precision follows the tessellation.
			var quads = new List<Mesh>(faceArray.Length);

			// Outer shell
			quads.AddRange(TessellateFaces(faceArray, Mesh.natureType.Plain));

			// Inner shells
			foreach (Face[] innerShell in inners)
				quads.AddRange(TessellateFaces(innerShell, Mesh.natureType.Plain));

			return quads.ToArray();
		}

		internal override bool CalculateBoundingBox(TraversalParams data, out Point2D[] points, out bool boundingBoxOnly, out int vertexStride, bool force = false)
		{
			vertexStride = 1;
			points = Point3D.ZeroArray;
			boundingBoxOnly = false;

			var pts = new List<Point3D>((Vertices.Length));

			// Only outer shell faces feed the point set, since inner shells lie inside the outer
			// boundary.
			foreach (Face item in faceArray)
			{
				// Every outer face must already be tessellated; the bounding box cannot be
				// computed from untessellated faces, so this throws rather than skipping the face.
				if (item.Tessellation == null)
				{
					throw new EyeshotException(StringResources.GetString(923175507));
				}

				pts.AddRange(item.Tessellation.GetPoints());
			}

			points = pts.ToArray();

			// When a local oriented box exists that does not need recomputing, and either no
			// regeneration is pending or force is set, the gathered points are returned without
			// rebuilding the box.
			if (_localOB != null && !_localOB.ShouldComputeBox && (RegenMode == regenType.NotNeeded || force))
			{
				return true;
			}

			if (pts.Count > 0)
			{
				OrientedBounding = new OrientedBoundingBox(points);
				boundingBoxOnly = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="verticesCoords"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		protected internal override bool GetAllVertices(TraversalParams data, out IList<float> verticesCoords)
		{
			var allVertices = new List<float>();

			// Outer shell
			CollectVertexCoords(faceArray, allVertices);

			// Inner shells
			foreach (Face[] innerShell in inners)
				CollectVertexCoords(innerShell, allVertices);

			verticesCoords = allVertices;

			return true;
		}

		static void CollectVertexCoords(Face[] shell, List<float> verticesCoords)
		{
			foreach (Face face in shell)
			{
				// Faces with no point array add nothing, so the flat list holds three floats per
				// point only from tessellated faces.
				if (face.Tessellation.PointArray != null)
					verticesCoords.AddRange(face.Tessellation.PointArray);
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="boxMin"></param>
		/// <param name="boxMax"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		protected internal override bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
		{
			boxMin = Point3D.MaxValue;
			boxMax = Point3D.MinValue;

			bool dataTransformationIsNullOrIdentity = data == null || data.Transformation == null || data.Transformation.IsIdentity();

			bool firstTime = true;

			// Outer shell
			ExpandBoundingBox(faceArray,
				data, ref boxMin, ref boxMax, dataTransformationIsNullOrIdentity, ref firstTime);

			// Inner shells
			foreach (Face[] innerShell in inners)
				ExpandBoundingBox(innerShell,
					data, ref boxMin, ref boxMax, dataTransformationIsNullOrIdentity, ref firstTime);

			// Always true, even when no face contributed; in that case the box keeps its MaxValue
			// and MinValue start values.
			return true;
		}

		private static void ExpandBoundingBox(Face[] shell,
			TraversalParams data, ref Point3D boxMin, ref Point3D boxMax, bool dataTransformationIsNullOrIdentity, ref bool firstTime)
		{
			foreach (Face item in shell)
			{
				// Faces whose tessellation reports no box are skipped entirely and never
				// initialise the running min and max.
				if (item.Tessellation.ComputeBoundingBox(data, out Point3D pMin, out Point3D pMax))
				{
					// Local extents are cached on the tessellation only when no transformation
					// applies, so the cached values are always in the entity's own space.
					if (dataTransformationIsNullOrIdentity)
					{
						item.Tessellation.localMin = pMin;
						item.Tessellation.localMax = pMax;
					}

					// The first contributing face seeds min and max from its own extents instead
					// of updating the MaxValue and MinValue start values.
					if (firstTime)
					{
						Utility.InitializeMinMax(pMin, out boxMin, out boxMax);
						Utility.UpdateMinMaxQuick(pMax, boxMin, boxMax);
						firstTime = false;
					}
					else
					{
						Utility.UpdateMinMaxQuick(pMin, boxMin, boxMax);
						Utility.UpdateMinMaxQuick(pMax, boxMin, boxMax);
					}
				}
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="data"></param>
		protected internal override void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams data)
		{
			// Outer shell
			ComputeFacesOffsetOnCameraAxes(faceArray, data);

			// Inner shells
			foreach (Face[] innerShell in inners)
				ComputeFacesOffsetOnCameraAxes(innerShell, data);
		}

		private static void ComputeFacesOffsetOnCameraAxes(Face[] shell, OffsetOnCameraAxesParams data)
		{
			foreach (Face item in shell)
			{
				item.Tessellation.ComputeOffsetOnCameraAxes(data);
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="renderContext"></param>
		protected override void InitGraphicsData(RenderContextBase renderContext)
		{
			base.InitGraphicsData(renderContext);

			if (graphicsData == null)
			{
				graphicsData = renderContext.CreateEntityGraphicsData(this); //wireframe
			}
		}

		internal override bool UseMaterialTextureLength
		{
			get { return true; }
		}

		/// <summary>
		/// Updates veiwport buffers based on current entity state.
		/// </summary>
		/// <param name="data"></param>
		public override void Compile(CompileParams data)
		{
			InitGraphicsData(data.RenderContext);

			foreach (Edge item in Edges)
			{
				((Entity)item.Curve).Compile(data);
			}

			var faceVBOsManager = new ColorGrouper();

			Material mat = GetMaterial(data.Materials, data.Layers, data.ParentMaterial);
			linearUnitsType currentUnits = data.Units;
			// Reset before scanning so the flag reflects only the faces present at this compile;
			// any face with a non-empty material name sets it.
			anyFaceHasMaterial = false;

			foreach (Face item in faceArray)
			{
				// The draw tessellation is used when the face can build one, otherwise the plain
				// tessellation is compiled instead.
				FastMesh mesh = item.InitDrawTessellation() ? item.drawTessellation : item.Tessellation;

				faceVBOsManager.AddToGroup(new ColorItem(item, mesh));

				if (!string.IsNullOrEmpty(item.MaterialName))
				{
					anyFaceHasMaterial = true;
				}
			}

			foreach (Face[] innerFaces in inners)
			{
				foreach (Face item in innerFaces)
				{
					FastMesh mesh = item.InitDrawTessellation() ? item.drawTessellation : item.Tessellation;

					faceVBOsManager.AddToGroup(new ColorItem(item, mesh));

					if (!string.IsNullOrEmpty(item.MaterialName))
					{
						anyFaceHasMaterial = true;
					}
				}
			}

			// Previous per-colour buffers are released before the array is replaced, otherwise
			// their graphics resources would be orphaned on every recompile.
			DisposeGraphicsBuffers();

			// One graphics buffer is created per colour group from the grouper, so faces sharing a
			// colour are drawn from a single VBO and the stored Color? travels with its buffer.
			graphicsBuffers = new (EntityGraphicsData, Color?)[faceVBOsManager.Groups.Count];

			for (int i = 0; i < graphicsBuffers.Length; i++)
			{
				(List<ColorItem> vboSubList, Color? color) = faceVBOsManager.Groups[i];

				graphicsBuffers[i] = (data.RenderContext.CreateEntityGraphicsData(this), color);

				// Compiling is raised only around each VBO build and lowered straight after, so it
				// is true only while a buffer is actually being compiled.
				Compiling = true;
				float? materialTextureLength = null;
				// The texture scale is computed only for legacy rendering with a material: the
				// material texture length is converted from the material's linear units into the
				// current units. It is also cached for later use by face selection drawing.
				if (data.GetUseLegacyRendering() && mat != null)
				{
					cachedScale = (float)(Utility.GetLinearUnitsConversionFactor(mat.LinearUnits, currentUnits) * mat.TextureLength);

					materialTextureLength = cachedScale;
				}

				var faceVBOsManager1 = new TriangleMeshBuilder(vboSubList, materialTextureLength);
				data.RenderContext.CompileVBO(graphicsBuffers[i].Item1, faceVBOsManager1.Draw, faceVBOsManager1.BuildVbo(), false);
				Compiling = false;
			}

			Compiling = true;
			data.RenderContext.Compile(graphicsData, delegate (RenderContextBase renderContext, object param)
			{
				int positionInArr = 0;
				// Each edge curve with n vertices contributes n-1 segments, stored as 2(n-1)
				// points; e.g. a curve of 5 vertices takes 8 slots. This pass records where each
				// edge's block starts so the second pass can copy into a single array.
				var indicesPositionInBrep = new int[edgeItems.Length];
				for (int i = 0; i < edgeItems.Length; i++)
				{
					Edge curve = edgeItems[i];
					indicesPositionInBrep[i] = positionInArr;
					positionInArr += (((Entity)curve.Curve).Vertices.Length - 1) * 2;
				}

				// Sized from the offsets of the first pass, so the second pass must use the same
				// per-edge count of 2(n-1) points or the copies overrun or leave gaps.
				var allLines = new Point3D[positionInArr];
				for (int j = 0; j < edgeItems.Length; j++)
				{
					Point3D[] vertices = ((Entity)edgeItems[j].Curve).Vertices;

					// Consecutive vertices are paired into independent segments, duplicating
					// interior points, because DrawLines takes point pairs rather than a polyline;
					// e.g. points A,B,C become A,B,B,C.
					var coupleVertices = new Point3D[(vertices.Length - 1) * 2];
					for (int ii = 0; ii < vertices.Length - 1; ii++)
					{
						coupleVertices[ii * 2] = vertices[ii];
						coupleVertices[ii * 2 + 1] = vertices[ii + 1];
					}

					Array.Copy(coupleVertices, 0, allLines, indicesPositionInBrep[j], coupleVertices.Length);
				}

				renderContext.DrawLines(allLines);
			}, null);
			Compiling = false;

			// Marking the state as not needing regeneration happens last, after every buffer and
			// the edge wireframe have been compiled.
			RegenMode = regenType.NotNeeded;
		}

		/// <summary>
		/// Manages MaterialName property.
		/// </summary>
		public override string MaterialName
		{
			get
			{
				return base.MaterialName;
			}
			set
			{
				base.MaterialName = value;
				// A pending full regeneration is left in place; only otherwise is a recompile
				// requested, since a new material affects only the compiled buffers.
				if (RegenMode != regenType.RegenAndCompile)
				{
					RegenMode = regenType.CompileOnly;
				}
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="data"></param>
		protected internal override void DrawForSelectionWireframe(GfxDrawForSelectionParams data)
		{
			data.RenderContext.Draw(graphicsData);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="data"></param>
		protected internal override void DrawForSelectionEdges(GfxDrawForSelectionParams data)
		{
			for (int i = 0; i < Edges.Length; i++)
			{
				Edge edge = Edges[i];
				// The edge index i is registered before the false colour index is advanced, so
				// each edge gets a distinct picking colour mapped back to this entity and index.
				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedEdge>(data, this, i);
				((Entity)edge.Curve).Draw(data);
				data.FalseColorIndex++;
			}
		}

		protected internal override void DrawForSelectionVertices(GfxDrawForSelectionParams data)
		{
			for (int i = 0; i < Vertices.Length; i++)
			{
				Point3D p = Vertices[i];
				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedVertex>(data, this, i);
				data.RenderContext.DrawBufferedPoint(p);
				data.FalseColorIndex++;
			}
		}

		protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams data)
		{
			int sel = 0;

			int inner = 0;
			// Shell index 0 is the outer shell and inner shells follow from 1, the same numbering
			// the shell-index overloads of GetFaceSelection and SetFaceSelection use.
			DrawFacesForSelection(data, faceArray, inner++, ref sel);

			foreach (Face[] innerShell in inners)
				DrawFacesForSelection(data, innerShell, inner++, ref sel);
		}

		private void DrawFacesForSelection(GfxDrawForSelectionParams data, Face[] shell, int innerIndex, ref int sel)
		{
			for (int j = 0; j < shell.Length; j++)
			{
				Face face = shell[j];
				// The face index passed here restarts at 0 for every shell; the shell index is
				// what tells faces of different shells apart in the id map.
				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedFace>(data, this, j, innerIndex);
				data.FalseColorIndex++;
				face.Draw(data, cachedScale);
			}
		}
	}
}
