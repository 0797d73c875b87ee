using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using devDept.Eyeshot;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq.Expressions;
using Label = devDept.Eyeshot.Control.Labels.Label;
using Region = devDept.Eyeshot.Entities.Region;
using System.Windows.Forms;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Base class of the Model and Drawing classes.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region DocuMeta

		/// <summary>
		/// Orders the curves into one connected sequence that begins with the curve at startIndex.
		/// A curve joins the chain when one of its ends meets the current open end; a curve whose
		/// end point matches is reversed in place, so the caller's curve objects are changed.
		/// Curves that never connect are left out of the result, and the input list itself is not
		/// reordered.
		/// </summary>
		static ICurve[] ChainCurves(
			IList<ICurve> curves, int startIndex)
		{
			LinkedListNode<ICurve> node;
			ICurve curve;
			var min = Point3D.MaxValue;
			var max = Point3D.MinValue;
			LinkedList<ICurve> remaining;
			int index;
			int attempts;

			// Builds one bounding box around all the curves so the end-point gap can be measured
			// relative to the size of the whole set, not in absolute units. Every curve must be an
			// Entity, or the cast throws.
			foreach (var item in curves)
			{
				foreach (var corner in ((Entity)item).EstimateBoundingBox(null, null))
				{
					if (corner.X < min.X)
					{
						min.X = corner.X;
					}

					if (corner.X > max.X)
					{
						max.X = corner.X;
					}

					if (corner.Y < min.Y)
					{
						min.Y = corner.Y;
					}

					if (corner.Y > max.Y)
					{
						max.Y = corner.Y;
					}

					if (corner.Z < min.Z)
					{
						min.Z = corner.Z;
					}

					if (corner.Z > max.Z)
					{
						max.Z = corner.Z;
					}
				}
			}

			// Example: if the box spans from (0,0,0) to (3,4,0), the diagonal is 5, and a gap of
			// 0.004 becomes a ratio of 0.0008 for comparison with TOL3. If all the curves collapse
			// to a single point, the diagonal is zero and the ratio becomes NaN or infinity, so
			// nothing links.
			double diagonal = new Size3D(min, max).Diagonal;
			var chain = new List<ICurve>();
			remaining = new LinkedList<ICurve>();

			// Every curve except the start curve becomes a candidate, and each is kept in its
			// original order.
			for (index = 0; index < curves.Count; index++)
			{
				if (index != startIndex)
				{
					remaining.AddLast(curves[index]);
				}
			}

			// The candidate list is filled before this check runs, but a null start curve still
			// throws before any chaining is done.
			if (curves[startIndex] == null)
			{
				throw new System.ArgumentException(
				              ResourceStrings.GetString(984975633), ResourceStrings.GetString(984975661));
			}

			curve = curves[startIndex];
			var endPoint = curve.EndPoint;
			chain.Add(curve);
			node = remaining.First;
			attempts = 0;

			// Walks the candidate list in a circle. Removing a linked curve moves to the node
			// after it, so a candidate passed over earlier is tried again once the chain's open
			// end has moved.
			while (node != null)
			{
				curve = node.Value;

				if (curve == null)
				{
					throw new System.ArgumentException(
					              ResourceStrings.GetString(984975633), ResourceStrings.GetString(984975654));
				}

				var start = curve.StartPoint;
				var end = curve.EndPoint;

				// The candidate's start point touches the open end, so the curve keeps its
				// direction and its own end point becomes the new open end.
				if (Point3D.Distance(start, endPoint) / diagonal < Utility.TOL3)
				{
					endPoint = end;
					chain.Add(curve);
					var next = Utility.CircularNext(node);
					remaining.Remove(node);
					node = next;
					// The miss counter is reset after a successful link, because the remaining
					// candidates can now match the new open end.
					attempts = 0;
				}
				else if (Point3D.Distance(end, endPoint) / diagonal < Utility.TOL3)
				{
					endPoint = start;
					curve.Reverse();
					chain.Add(curve);
					var next = Utility.CircularNext(node);
					remaining.Remove(node);
					node = next;
					attempts = 0;
				}
				else
				{
					node = Utility.CircularNext(node);
				}

				// The loop stops when no candidates are left, or when about one full pass finds no
				// match. attempts counts misses in a row, and once it exceeds the remaining count
				// every node has been tried against the current open end.
				if (node == null || attempts > remaining.Count || remaining.Count == 0)
				{
					break;
				}

				attempts++;
			}

			return (chain.ToArray());
		}

		/// <summary>
		/// Regenerates the curve at the given chordal error and returns its tessellated vertices
		/// without the last one. This lets consecutive curves be joined without repeating the
		/// shared point. The curve's own vertex array is copied first, so that array is not
		/// shortened.
		/// </summary>
		static Point3D[] GetTrimmedVertices(
			double chordalError, ICurve curve)
		{
			var entity = (Entity)curve;
			entity.Regen(chordalError);
			var vertices = new Point3D[entity._vertices.Length];
			Array.Copy(entity._vertices, vertices, entity._vertices.Length);
			Array.Resize(ref vertices, vertices.Length - 1);
			return (vertices);
		}

		/// <summary>
		/// Samples a Line, Circle or Arc at a fixed arc length and drops the last point, for the
		/// same reason as the trimmed vertices above. The check is on the exact type, so subclasses
		/// of these three types throw as well.
		/// </summary>
		static Point3D[] GetCurvePointsByLength(
			double length, ICurve curve)
		{
			Point3D[] points;

			if (curve.GetType() == typeof(Line))
			{
				points = ((Line)curve).GetPointsByLength(length);
			}
			else if (curve.GetType() == typeof(Circle))
			{
				points = ((Circle)curve).GetPointsByLength(length);
			}
			else if (curve.GetType() == typeof(Arc))
			{
				points = ((Arc)curve).GetPointsByLength(length);
			}
			else
			{
				throw new EyeshotException(
				              ResourceStrings.GetString(984975835));
			}

			Array.Resize(ref points, points.Length - 1);
			return (points);
		}
		#endregion

		/// <summary>
		/// Occurs when the SetView is called.
		/// </summary>
		[Category("Workspace"), Description("Occurs when the SetView is called.")]
		public event ViewChangedEventHandler ViewChanged
		{
			add { ViewChanged2 += value; }
			remove { ViewChanged2 -= value; }
		}

		/// <summary>
		/// Raised by the viewport with itself as the sender, so handlers receive the viewport
		/// rather than this workspace.
		/// </summary>
		internal void RaiseViewChanged(
			IViewport viewport, viewType view)
		{
			if (ViewChanged2 != null)
			{
				ViewChanged2(viewport, new ViewChangedEventArgs(view));
			}
		}

		/// <summary>
		/// Occurs when entity selection has changed.
		/// </summary>
		[Description("Occurs when entity selection has changed."), Category("Workspace")]
		public event SelectionChangedEventHandler SelectionChanged
		{
			add { SelectionChanged2 += value; }
			remove { SelectionChanged2 -= value; }
		}

		/// <summary>
		/// Fits the camera to contain the active entities.
		/// </summary>
		public virtual void ZoomFit()
		{
			ZoomFit(GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Fits the camera to contain all the entities.
		/// </summary>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		public virtual void ZoomFit(int margin)
		{
			// The fit is run on a single block reference that wraps the whole scene. Passing false
			// for entitiesOnly leaves room for labels and other non-entity content to count in the
			// fit.
			ZoomFitEntities(new List<Entity>() { CreateParentBlockReference() }, false, margin, AnimateCamera, false);
		}

		/// <summary>
		/// Fits the camera to contain selectedOnly entities or all the entities.
		/// </summary>
		/// <param name="selectedOnly">true to fit selected entities only.</param>
		public virtual void ZoomFit(bool selectedOnly)
		{
			ZoomFit(selectedOnly, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Fits the camera to contain selectedOnly entities or all the entities.
		/// </summary>
		/// <param name="selectedOnly">true to fit selected entities only.</param>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		public virtual void ZoomFit(bool selectedOnly, int margin)
		{
			ZoomFitEntities(new List<Entity>() { CreateParentBlockReference() }, selectedOnly, margin, AnimateCamera, false);
		}

		/// <summary>
		/// Fits the camera to contain the specified list of entities.
		/// </summary>
		/// <param name="entList">List of entities to include in the fit.</param>
		/// <param name="selectedOnly">true to fit selected entities only.</param>
		public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly)
		{
			ZoomFit(entList, selectedOnly, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Fits the camera to contain the specified list of entities only.
		/// </summary>
		/// <param name="entList">List of entities to include in the fit.</param>
		/// <param name="selectedOnly">true to fit selected entities only.</param>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly, int margin)
		{
			// Unlike the overloads above, this one fits only the listed entities (entitiesOnly is
			// true).
			ZoomFitEntities(entList, selectedOnly, margin, AnimateCamera, true);
		}

		void ZoomFitEntities(IList<Entity> entities, bool selectedOnly, int margin, bool animate, bool entitiesOnly)
		{
			GetActiveViewport().ZoomFitCore(entities, selectedOnly, GetActiveViewport().Zoom.FitLabels, GetActiveViewport().Zoom.PerspectiveFitMode, false, entitiesOnly, margin, animate, true, false);
		}

		/// <summary>
		/// Scales the viewport to contain all fully selected entities maintaining proportions.
		/// </summary>
		public virtual void ZoomFitSelectedLeaves()
		{
			ZoomFitSelectedLeaves(GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Scales the viewport to contain all fully selected leaves or all entities in the viewport maintaining proportions.
		/// </summary>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		public virtual void ZoomFitSelectedLeaves(int margin)
		{
			ZoomFitSelectedLeaves(margin, GetActiveViewport().Zoom.PerspectiveFitMode);
		}

		/// <summary>
		/// Scales the viewport to contain all fully selected leaves or all entities in the viewport maintaining proportions.
		/// </summary>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		/// <param name="perspectiveFitMode">The perspectiveFitType to use in this zoom fit operation.</param>
		public virtual void ZoomFitSelectedLeaves(int margin, Camera.perspectiveFitType perspectiveFitMode)
		{
			GetActiveViewport().ZoomFitSelectedLeaves(margin, perspectiveFitMode);
		}

		/// <summary>
		/// Fits the camera to contain the specified list of entities.
		/// </summary>
		/// <param name="items">List of entities to include in the fit.</param>
		public virtual void ZoomFit(IList<SelectedItem> items)
		{
			ZoomFit(items, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Fits the camera to contain the specified list of entities.
		/// </summary>
		/// <param name="items">List of entities to include in the fit.</param>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		public virtual void ZoomFit(IList<SelectedItem> items, int margin)
		{
			GetActiveViewport().ZoomFit(items, margin);
		}

		/// <summary>
		/// Fits the camera to contain the specified list of entities.
		/// </summary>
		/// <param name="items">List of entities to include in the fit.</param>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		/// <param name="perspectiveFitMode">The perspectiveFitType to use in this zoom fit operation.</param>
		public virtual void ZoomFit(IList<SelectedItem> items, int margin, Camera.perspectiveFitType perspectiveFitMode)
		{
			GetActiveViewport().ZoomFit(items, margin, perspectiveFitMode);
		}

		/// <summary>
		/// Zooms in a window region specified by two points located on the diagonal.
		/// </summary>
		/// <param name="p1">A <see cref="System.Drawing.Point"/> in viewport coordinates.</param>
		/// <param name="p2">A <see cref="System.Drawing.Point"/> in viewport coordinatesrelative to the <see cref="Control"/></param>
		public virtual void ZoomWindow(System.Drawing.Point p1, System.Drawing.Point p2)
		{
			GetActiveViewport().ZoomWindowCore(p1, p2, AnimateCamera);
		}

		/// <summary>
		/// The suppressed state is the pending view-change flag, so suppressing also sets
		/// IsViewChangePending.
		/// </summary>
		internal bool IsSuppressed()
		{
			return IsViewChangePending;
		}

		internal void SetSuppressed(
			bool value)
		{
			IsViewChangePending = value;
		}

		bool IsNotSuppressed()
		{
			return (!IsSuppressed());
		}

		internal void Suppress()
		{
			SetSuppressed(true);
		}

		/// <summary>
		/// Set the current view by view type.
		/// </summary>
		/// <param name="view">Camera viewType to set. Cannot be <see cref="viewType.Custom"/></param>
		/// <exception cref="ArgumentException">View cannot be <see cref="viewType.Custom"/>.</exception>
		public void SetView(viewType view)
		{
			EnsureViewportExists();
			GetActiveViewport().SetView(view);
		}

		/// <summary>
		/// Set the current view by view type.
		/// </summary>
		/// <param name="view">Camera <see cref="viewType"/></param>
		/// <param name="fit"><b>true</b> to scale the viewport to contain all the entities.</param>
		/// <param name="animate"><b>true</b> to animate the camera position and direction.</param>
		/// <exception cref="ArgumentException">View cannot be <see cref="viewType.Custom"/>.</exception>
		public void SetView(viewType view, bool fit, bool animate)
		{
			SetView(view, fit, animate, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Set the current view by view type.
		/// </summary>
		/// <param name="view">Camera <see cref="viewType"/></param>
		/// <param name="fit"><b>true</b> to scale the viewport to contain all the entities.</param>
		/// <param name="animate"><b>true</b> to animate the camera position and direction.</param>
		/// <param name="margin">An integer value representing the margin in percentage of the final camera distance.</param>
		/// <param name="selectedOnly">true to fit selected entities only.</param>
		/// <exception cref="ArgumentException">View cannot be <see cref="viewType.Custom"/>.</exception>
		public void SetView(viewType view, bool fit, bool animate, int margin, bool selectedOnly = false)
		{
			EnsureViewportExists();
			GetActiveViewport().SetView(view, fit, animate, margin, selectedOnly, 0);
		}

		/// <summary>
		/// Set the current view by rotation, center of rotation, position and zoom factor.
		/// </summary>
		/// <param name="rotation">Camera <see cref="Quaternion">rotation</see>.</param>
		/// <param name="target">Camera <see cref="Point3D">target</see>.</param>
		/// <param name="distance">Camera <see cref="Camera.Distance">distance</see>.</param>
		/// <param name="zoomFactor">Camera <see cref="Camera.ZoomFactor">factor</see>.</param>
		public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor)
		{
			EnsureViewportExists();
			GetActiveViewport().SetView(rotation, target, distance, zoomFactor, AnimateCamera);
		}

		/// <summary>
		/// Set the current view by rotation, center of rotation, position and zoom factor.
		/// </summary>
		/// <param name="rotation">Camera <see cref="Quaternion">rotation</see>.</param>
		/// <param name="target">Camera <see cref="Point3D">target</see>.</param>
		/// <param name="distance">Camera <see cref="Camera.Distance">distance</see>.</param>
		/// <param name="zoomFactor">Camera <see cref="Camera.ZoomFactor">factor</see>.</param>
		/// <param name="animate"><b>true</b> to animate the camera position and direction.</param>
		public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor, bool animate)
		{
			EnsureViewportExists();
			GetActiveViewport().SetView(rotation, target, distance, zoomFactor, animate);
		}

		/// <summary>
		/// Adds the current view to the SavedViews collection.
		/// </summary>
		public void SaveView()
		{
			EnsureViewportExists();
			GetActiveViewport().SavedViews.Save();
		}

		/// <summary>
		/// Sets back the previous view to the current one.
		/// </summary>
		public void PreviousView()
		{
			EnsureViewportExists();
			GetActiveViewport().SavedViews.Previous();
		}

		/// <summary>
		/// Resets to the next view.
		/// </summary>
		public void NextView()
		{
			EnsureViewportExists();
			GetActiveViewport().SavedViews.Next();
		}

		/// <summary>
		/// If true, animates the camera in the commands that change its position or orientation.
		/// </summary>
		/// <remarks>The default is false.</remarks>
		[Category("Workspace"), Description("If true, animates the camera in the commands that change its position or orientation.")]
		public bool AnimateCamera
		{
			get { return animateCamera; }
			set { animateCamera = value; }
		}

		bool IsCameraAnimated()
		{
			return (AnimateCamera);
		}

		void DisableCameraAnimation()
		{
			AnimateCamera = false;
		}

		/// <summary>
		/// Gets or sets the duration of the camera animation.
		/// </summary>
		/// <remarks>The default is 300 milliseconds.</remarks>
		[Category("Workspace"), Description("Gets or sets the duration of the camera animation.")]
		public int AnimateCameraDuration
		{
			// The duration is stored in SelectionVersion, so setting either property changes the
			// other.
			get { return SelectionVersion; }
			set { SelectionVersion = value; }
		}

		/// <summary>
		/// 300 is the documented default duration. Any other value counts as customized and is
		/// restored by ResetAnimateDuration.
		/// </summary>
		bool HasCustomAnimateDuration()
		{
			return (!(AnimateCameraDuration == 300));
		}

		void ResetAnimateDuration()
		{
			AnimateCameraDuration = 300;
		}

		/// <summary>
		/// Overridden to do special stuff with double clicks on viewport when in dynamic zoom action.
		/// </summary>
		/// <param name="e">Unused.</param>
		protected override void OnDoubleClick(EventArgs e)
		{
			// Passing an empty rectangle releases any cursor clip that was set during a dynamic
			// action before the double click is handled.
			this.ClipCursor(System.Drawing.Rectangle.Empty);

			if (touchManager != null && touchManager.IsMultiTouchActive())
				RaiseMultiTouchDoubleClick((System.Windows.Forms.MouseEventArgs)e);

			base.OnDoubleClick(e);
		}

		internal void RaiseMouseSelection(System.Windows.Forms.MouseEventArgs e)
		{
			if (touchManager != null && touchManager.IsMultiTouchActive())
			{
				if (multiTouchSelectionHandler != null)
					multiTouchSelectionHandler(this, e);
			}
		}

		internal bool IsMultipleSelectionActive()
		{
			// Holding Ctrl turns on multiple (toggle) selection even when the MultipleSelection
			// property is false.
			return MultipleSelection || (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control;
		}

		void ProcessMouseSelection(
			System.Windows.Forms.MouseButtons buttons)
		{
			ProcessPickSelection(buttons, System.Drawing.Rectangle.Empty);
		}

		internal void ProcessPickSelection(
			System.Windows.Forms.MouseButtons buttons, System.Drawing.Rectangle pickRectangle)
		{
			var viewport = GetActiveViewport();

			if (buttons == System.Windows.Forms.MouseButtons.Left ||
			    buttons == System.Windows.Forms.MouseButtons.Right)
			{
				if (IsSelectByPickAction())
				{
					var invert = IsMultipleSelectionActive();
					var eventArgs = new SelectionChangedEventArgs();
					// Without multiple selection, the previous selection is cleared first, and
					// everything it held is recorded in the removed items of the same event
					// arguments.
					ClearPreviousSelection(invert, viewport, eventArgs, false);

					// Label picking can still go ahead when there are no entities, because labels
					// are separate from Entities.
					if (Entities.Count > 0 ||
					    currentAction == actionType.SelectVisibleByPickLabels)
					{
						System.Drawing.Point location, corner;
						System.Drawing.Size size;
						GetNormalizedSelectionBox(out location, out corner, out size);

						if (currentAction == actionType.SelectByPick ||
						    currentAction == actionType.SelectVisibleByPickLabels ||
						    currentAction == actionType.SelectVisibleByPick ||
						    currentAction == actionType.SelectVisibleByPickPreselect)
						{
							// Pick actions ignore the dragged box and use a square PickBoxSize
							// region centred on the mouse-down point.
							size.Width = PickBoxSize;
							size.Height = PickBoxSize;
						}

						switch (currentAction)
						{
							case actionType.SelectByPick:

								// A caller-supplied pick rectangle is used unchanged. Only an
								// empty one is rebuilt from the mouse position.
								if (pickRectangle.IsEmpty)
								{
									pickRectangle = CreateScreenRectangle(viewport, location, size, true);
								}

								if (currentAction == actionType.SelectByPick)
								{
									ProcessSelection(pickRectangle, true, invert, eventArgs, true);
									OnSelectionChanged(eventArgs);
								}

								break;

							case actionType.SelectVisibleByPick:

							case actionType.SelectVisibleByPickLabels:

							case actionType.SelectVisibleByPickPreselect:

								if (pickRectangle.IsEmpty)
								{
									pickRectangle = CreateScreenRectangle(viewport, location, size, true);
								}

								switch (currentAction)
								{
									case actionType.SelectVisibleByPick:
									case actionType.SelectVisibleByPickPreselect:
										ProcessSelectionVisibleOnly(pickRectangle, true, invert, eventArgs, true, false);
										OnSelectionChanged(eventArgs);
										break;

									case actionType.SelectVisibleByPickLabels:
										ProcessSelectionVisibleOnlyLabels(pickRectangle, true, invert, eventArgs, true);
										// A label pick raises the viewport's label event instead
										// of SelectionChanged.
										viewport.FireLabelSelectionChanged(eventArgs);
										break;
								}

								break;
						}
					}

					Invalidate();
				}
			}
		}

		void ClearPreviousSelection(
			bool invert, Viewport viewport, SelectionChangedEventArgs eventArgs, bool visibleOnly)
		{
			// The flag picks the selection state being cleared, such as plain Selected or
			// SelectedAndVisible, depending on visibleOnly.
			var flag = SelectionInfo.GetSelectionFlag(visibleOnly);
			var removed = new List<SelectedItem>();

			if (invert == false)
			{
				// In label-pick mode only labels are deselected, and entity selection is left as
				// it is.
				if (ActionMode == actionType.SelectVisibleByPickLabels)
				{
					foreach (Label label in viewport.Labels)
					{
						if (label._selectionInfo.SelectionInfo.IsFlagSet(flag))
							removed.Add(new SelectedItem(label));

						label.Selected = false;
					}
				}
				else
				{
					foreach (var block in Blocks)
					{
						VectorView vectorView;
						var firstIndex = 0;

						// In a Drawing, a block referenced only by one VectorView that is not in
						// scope has its first hdlCount entities skipped. Those entities keep their
						// selection flag.
						if (this is Drawing && flag == selectionStatusType.SelectedAndVisible &&
						    block.referencesToMe.Count == 1)
						{
							vectorView = block.referencesToMe.First() as VectorView;

							if (vectorView != null && !vectorView.inScope)
								firstIndex = vectorView.hdlCount;
						}

						CollectSelectedEntities(block.Entities, flag, removed, firstIndex);
					}

					// The selected segments of each VectorView are cleared only when the plain
					// Selected flag is in use.
					if (flag == selectionStatusType.Selected && (this is Drawing))
					{
						foreach (var entity in Entities)
						{
							var view = entity as VectorView;

							if (view != null)
							{
								view.selectedHdlSegments.Clear();
							}
						}
					}
				}
			}

			eventArgs.RemovedItems = removed;
		}

		void CollectSelectedEntities(IList<Entity> entities, selectionStatusType flag,
			List<SelectedItem> items, int firstIndex)
		{
			// Gathers entities, instances and sub-items carrying the flag into items. Whole-entity
			// and instance flags are unset here, while sub-item flags are only reported.
			for (var i = firstIndex; i < entities.Count; i++)
			{
				var entity = entities[i];

				if (entity._selectionInfo.SelectionInfo.IsFlagSet(flag))
				{
					items.Add(new SelectedItem(entity));
					entity._selectionInfo.SelectionInfo.UnsetFlag(flag);
				}

				CollectSelectedInstances(flag, entity, entity.InstanceSelectionInfo, items);

				if (entity is Mesh)
				{
					CollectSelectedSubItemArrays(flag, entity, ((Mesh) entity).FacesSelectionInfo, items);
				}
				else if (entity is Solid)
				{
					CollectSelectedSubItemArrays(flag, entity, ((Solid) entity).FacesSelectionInfo, items);
				}
				else if (entity is Brep)
				{
					CollectSelectedSubItemArrays(flag, entity, ((Brep) entity).FacesSelectionInfo, items);
					CollectSelectedSubItemArrays(flag, entity, ((Brep) entity).InnerFacesSelectionInfo, items);
					CollectSelectedSubItemArrays(flag, entity, ((Brep) entity).EdgesSelectionInfo, items);
					CollectSelectedSubItemArrays(flag, entity, ((Brep) entity).VerticesSelectionInfo, items);
				}
				else if (entity is CompositeCurve)
				{
					CollectSelectedSubItemArrays(flag, entity, ((CompositeCurve) entity).SubCurvesSelectionInfo, items);
				}
				else if (entity is Region)
				{
					CollectSelectedSubItemArrays(flag, entity, ((Region) entity).SubContoursSelectionInfo, items);
				}
				else if (entity is SketchEntity)
				{
					CollectSelectedSubItemArrays(flag, entity, ((SketchEntity) entity).SketchPointsSelectionInfo, items);
					CollectSelectedSubItemArrays(flag, entity, ((SketchEntity) entity).SketchCurvesSelectionInfo, items);
				}

				// Instance records are dropped once no instance is left selected, so stale entries
				// do not build up.
				if (((ISelectableItem) entity).IsAnyInstanceSelected() == false)
				{
					entity.InstanceSelectionInfo.Clear();
				}
			}
		}

		static void CollectSelectedInstances(selectionStatusType flag, Entity entity,
			List<SelectionInfoItem> instances, List<SelectedItem> items)
		{
			for (var i = 0; i < instances.Count; i++)
			{
				if (instances[i].SelectionInfo.IsFlagSet(flag))
				{
					items.Add(new SelectedItem(instances[i].Parents, entity));
					instances[i].SelectionInfo.UnsetFlag(flag);
				}
			}
		}

		static void CollectSelectedSubItemArrays(selectionStatusType flag, Entity entity,
			List<SelectionInfoSubItems> subItemsList, List<SelectedItem> items)
		{
			for (var i = 0; i < subItemsList.Count; i++)
			{
				var subItems = subItemsList[i].SubItems;

				if (subItems != null)
				{
					for (var j = 0; j < subItems.Length; j++)
					{
						if (subItems[j].IsFlagSet(flag))
						{
							items.Add(new SelectedItem(subItemsList[i].Parents, entity));
							// Each sub-item group is reported at most once, no matter how many of
							// its sub-items carry the flag.
							break;
						}
					}
				}
			}
		}

		static void CollectSelectedSubItemArrays(selectionStatusType flag, Entity entity,
			List<SelectionInfoSubItemsArray> subItemsList, List<SelectedItem> items)
		{
			for (var i = 0; i < subItemsList.Count; i++)
			{
				var subItems = subItemsList[i].SubItems;

				for (var j = 0; j < subItems.GetLength(0); j++)
				{
					var row = subItems[j];

					if (row != null)
					{
						for (var k = 0; k < row.Length; k++)
						{
							// Unlike the flat overload, this adds one item for every flagged
							// sub-item, so one group can produce several entries.
							if (row[k].IsFlagSet(flag))
							{
								items.Add(new SelectedItem(subItemsList[i].Parents, entity));
							}
						}
					}
				}
			}
		}

		void HandleMouseUpSelection(
			System.Windows.Forms.MouseEventArgs e)
		{
			var viewport = GetActiveViewport();

			if ((e.Button == System.Windows.Forms.MouseButtons.Left) &&
			    currentAction == actionType.ZoomWindow)
			{
				// Zooming requires the drag to move on both axes. A purely horizontal or vertical
				// drag would give a window of zero area.
				if (LastMouseDownPoint.X != LastMousePoint.X &&
				    LastMouseDownPoint.Y != LastMousePoint.Y)
				{
					ZoomWindow(LastMouseDownPoint, LastMousePoint);
					Invalidate();
				}

				IsCameraMoving = false;
			}

			// Polygon actions are handled for any mouse button, while box actions need the left
			// button.
			if ((e.Button == System.Windows.Forms.MouseButtons.Left && IsSelectByBoxAction()) ||
			    IsSelectByPolygonAction())
			{
				var eventArgs = new SelectionChangedEventArgs();

				if (objectManipulator.IsDynamicZooming() == false)
				{
					var invert = IsMultipleSelectionActive();

					if (IsSelectByPolygonAction())
					{
						// Selection happens only once the polygon is closed and valid. Before that
						// the clicks are just adding vertices.
						if (ViewportController.EndAndValidatePolygonSelection(e, this, viewport))
						{
							ClearPreviousSelection(invert, viewport, eventArgs, false);

							switch (currentAction)
							{
								case actionType.SelectByPolygon:
									ProcessSelectionByPolygon(ViewportController.SelectionPolygon, invert, eventArgs);
									OnSelectionChanged(eventArgs);
									break;

								case actionType.SelectByPolygonEnclosed:
									ProcessSelectionByPolygonEnclosed(ViewportController.SelectionPolygon, invert, eventArgs);
									OnSelectionChanged(eventArgs);
									break;

								case actionType.SelectVisibleByPolygon:
									ProcessSelectionByPolygonVisibleOnly(ViewportController.SelectionPolygon, invert, eventArgs);
									OnSelectionChanged(eventArgs);
									break;
							}
						}

						// The camera-moving flag is cleared only while the polygon is still open.
						if (ViewportController.IsPolygonFinished() == false)
							IsCameraMoving = false;
					}
					else
					{
						ClearPreviousSelection(invert, viewport, eventArgs, false);

						if (Entities.Count > 0)
						{
							System.Drawing.Point p1, p2;
							System.Drawing.Size s;

							GetNormalizedSelectionBox(out p1, out p2, out s);

							System.Drawing.Rectangle r;

							switch (currentAction)
							{
								case actionType.SelectVisibleByBox:
									r = CreateScreenRectangle(viewport, p1, s, false);

									if (e.Button == System.Windows.Forms.MouseButtons.Left)
									{
										ProcessSelectionVisibleOnly(r, false, invert, eventArgs, true, false);
										OnSelectionChanged(eventArgs);
									}

									break;

								case actionType.SelectByBox:
									r = CreateScreenRectangle(viewport, p1, s, false);

									if (currentAction == actionType.SelectByBox &&
									    e.Button == System.Windows.Forms.MouseButtons.Left)
									{
										ProcessSelection(r, false, invert, eventArgs, true);
										OnSelectionChanged(eventArgs);
									}

									break;

								case actionType.SelectVisibleByBoxEnclosed:
									r = CreateScreenRectangle(viewport, p1, s, false);

									if (e.Button == System.Windows.Forms.MouseButtons.Left)
									{
										ProcessSelectionEnclosed(r, false, invert, eventArgs);
										OnSelectionChanged(eventArgs);
									}

									break;
							}
						}

						IsCameraMoving = false;
					}
				}
			}
		}

		void GetNormalizedSelectionBox(out System.Drawing.Point start, out System.Drawing.Point end, out System.Drawing.Size size)
		{
			start = new System.Drawing.Point(LastMouseDownPoint.X, LastMouseDownPoint.Y);
			end = new System.Drawing.Point(LastMousePoint.X, LastMousePoint.Y);

			Utility.NormalizeBox(ref start, ref end);

			size = new System.Drawing.Size(end.X - start.X, end.Y - start.Y);

			// Both sides are clamped to at least 1 pixel, so a click with no drag still yields a
			// non-empty rectangle.
			if (size.Width < 1)
			{
				size.Width = 1;
			}

			if (size.Height < 1)
			{
				size.Height = 1;
			}
		}

		/// <summary>
		/// Selects/Unselects entities based on the intersection with a polygon.
		/// </summary>
		/// <param name="selectionPolygon">The list of points representing the polygon.</param>
		/// <param name="invert">true to reverse the selection state.</param>
		/// <param name="added">Output.</param>
		/// <param name="removed">Output.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			// Wraps the event-args overload for older callers. Removed indices are turned into
			// items first, and afterwards the added and removed indices are read back from the
			// args.
			var args = new SelectionChangedEventArgs(null, SelectedItem.ConvertIndicesToItems(removed, GetSelectionEntities()));
			ProcessSelectionByPolygon(selectionPolygon, invert, args);
			GetSelectionIndices(args, out added, removed);
		}

		/// <summary>
		/// Selects/Unselects entities based on the intersection with a polygon.
		/// </summary>
		/// <param name="selectionPolygon">The list of points representing the polygon.</param>
		/// <param name="invert">true to reverse the selection state.</param>
		/// <param name="eventArgs">An instance of <see cref="SelectionChangedEventArgs"/> object containing relevant information.</param>
		/// <remarks>This method cannot be called while dynamic zooming is performed, that is, while the mouse has clicked left
		/// button and not yet released it.</remarks>
		public virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			ViewportController.ConfigureAndProcessPolygonSelection(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygon);
			ViewportController.InvalidateWorkspaceIfNotDynamicZoom();
		}

		/// <summary>
		/// Selects/Unselects entities entirely inside a polygon.
		/// </summary>
		/// <param name="selectionPolygon">The list of points representing the polygon.</param>
		/// <param name="invert">true to reverse the selection state.</param>
		/// <param name="added">Output.</param>
		/// <param name="removed">Output.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			var args = new SelectionChangedEventArgs(null, SelectedItem.ConvertIndicesToItems(removed, GetSelectionEntities()));
			ProcessSelectionByPolygonEnclosed(selectionPolygon, invert, args);
			GetSelectionIndices(args, out added, removed);
		}

		/// <summary>
		/// Selects/Unselects entities entirely inside a polygon.
		/// </summary>
		/// <param name="selectionPolygon">The list of points representing the polygon.</param>
		/// <param name="invert">true to reverse the selection state.</param>
		/// <param name="eventArgs">An instance of <see cref="SelectionChangedEventArgs"/> object containing relevant information.</param>
		/// <remarks>This method cannot be called while dynamic zooming is performed, that is, while the mouse has clicked left
		/// button and not yet released it.</remarks>
		public virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			ViewportController.ConfigureAndProcessPolygonSelection(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygonEnclosed);
			ViewportController.InvalidateWorkspaceIfNotDynamicZoom();
		}

		/// <summary>
		/// Selects/Unselects entities based on the intersection with a polygon considering the visible entities only.
		/// </summary>
		/// <param name="selectionPolygon">The list of points representing the polygon.</param>
		/// <param name="invert">true to reverse the selection state.</param>
		/// <param name="added">Output.</param>
		/// <param name="removed">Output.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			var args = new SelectionChangedEventArgs(null, SelectedItem.ConvertIndicesToItems(removed, GetSelectionEntities()));
			ProcessSelectionByPolygonVisibleOnly(selectionPolygon, invert, args);
			GetSelectionIndices(args, out added, removed);
		}

		/// <summary>
		/// Selects/Unselects entities based on the intersection with a polygon considering the visible entities only.
		/// </summary>
		/// <param name="selectionPolygon">The list of points representing the polygon.</param>
		/// <param name="invert">true to reverse the selection state.</param>
		/// <param name="eventArgs">An instance of <see cref="SelectionChangedEventArgs"/> object containing relevant information.</param>
		/// <remarks>This method cannot be called while dynamic zooming is performed, that is, while the mouse has clicked left
		/// button and not yet released it.</remarks>
		public virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			ViewportController.ConfigureAndProcessPolygonSelection(this, selectionPolygon, invert, eventArgs, actionType.SelectVisibleByPolygon);
			ViewportController.InvalidateWorkspaceIfNotDynamicZoom();
		}

		/// <summary>
		/// Turns a viewport point into screen coordinates. When centered is true the rectangle is
		/// centred on that point; for example, a size of 5 starts 2 pixels up and to the left,
		/// because integer division rounds down.
		/// </summary>
		System.Drawing.Rectangle CreateScreenRectangle(Viewport viewport, System.Drawing.Point location, System.Drawing.Size size, bool centered)
		{
			var screenPoint = viewport.ViewportToScreen(location);

			if (centered)
			{
				return new System.Drawing.Rectangle(screenPoint.X - size.Width / 2, screenPoint.Y - size.Height / 2, size.Width, size.Height);
			}

			return new System.Drawing.Rectangle(screenPoint.X, screenPoint.Y, size.Width, size.Height);
		}
	}
}
