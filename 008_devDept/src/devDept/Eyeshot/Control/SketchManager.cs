/*
 * Holds the state of one sketch-editing session inside a Design: the edited sketch entity, the
 * drawing plane, two-way maps between solver curves or constraints and their displayed items, and
 * the grid and camera settings it overrides. A new sketch starts from a plane or from a planar or
 * line-swept Brep face. It adds a SketchEntity to the design, begins editing it, fixes a point at
 * the sketch origin and takes a snapshot. AlignGridToSketch and ApplyCameraView save the current
 * grid and camera before changing them, and RestoreGrid writes those saved values back. So the
 * align step must run before the restore, and both need SketchEntity to be set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Control
{
	public sealed partial class SketchManager : ISketchManager
	{
		/// <summary>
		/// Null whenever no sketch is being edited; Editing, DOF and the plane accessors all read
		/// it through SketchEntity.
		/// </summary>
		SketchEntity currentSketchEntity;
		LinePattern constructionLineType;
		Viewport viewport;
		readonly Design design;
		SketchSerializer interactionState;
		System.Threading.Timer animationTimer;
		bool creatingSketch;
		bool creatingFromFace;
		/// <summary>
		/// The saved* fields below hold the grid and camera settings in force before editing; they
		/// are filled by AlignGridToSketch and ApplyCameraView.
		/// </summary>
		Camera savedCamera;
		Plane savedGridPlane;
		Point2D savedGridMax;
		System.Drawing.Color savedAxisXBrush;
		System.Drawing.Color savedAxisYBrush;
		bool savedGridLighting;
		int fitMargin;
		zoomFitType zoomFitMode;
		projectionType savedProjection;
		int counter;
		Block sketchBlock;
		List<int> selectedEntityIndexes;
		devDept.Geometry.ConstraintSolver.Sketch constraintSketch;
		bool internalFlag;
		bool solvedWithoutRedundancy;
		List<Point3D[]> cachedPolylines;
		List<IndexTriangle[]> cachedTriangles;
		internal int editedEntityIndex;
		AnimationController animationState;
		bool isDragging;
		Entity trackedEntity;
		SolveEventHandler solveHandler;
		SketchCurveLinkedEventHandler sketchCurveLinkedHandler;
		SketchCurveDeletedEventHandler sketchCurveDeletedHandler;
		/// <summary>
		/// -1 means the sketch was not started from a Brep face.
		/// </summary>
		int selectedFaceIndex = -1;
		bool animateCamera = true;
		bool rotateToPlaneEnabled = true;
		bool fitEnabled = true;
		int lastDof = -1;
		bool enabledFlag = true;
		BufferedStreamPool<System.IO.Stream> streamPool = new BufferedStreamPool<System.IO.Stream>(100);
		Point2D defaultTextOffset = new Point2D(20, 10);

		internal SketchManager(Design design)
		{
			this.design = design;
		}

		#region Constraint Images

		/// <summary>
		/// The constraint images are static, so one setter call changes the image for every
		/// SketchManager in the process.
		/// </summary>
		static Bitmap equalConstraintBitmap = ConstraintImageLoader.GetEqualImage();
		public static Bitmap EqualConstraintImage { get { return SketchManager.equalConstraintBitmap; } set { SketchManager.equalConstraintBitmap = value; } }

		static Bitmap mirrorConstraintBitmap = ConstraintImageLoader.GetMirrorImage();
		public static Bitmap MirrorConstraintImage { get { return SketchManager.mirrorConstraintBitmap; } set { SketchManager.mirrorConstraintBitmap = value; } }

		static Bitmap equalRadiusConstraintBitmap = ConstraintImageLoader.GetEqualRadiusImage();
		public static Bitmap EqualRadiusConstraintImage { get { return SketchManager.equalRadiusConstraintBitmap; } set { SketchManager.equalRadiusConstraintBitmap = value; } }

		static Bitmap pointOnConstraintBitmap = ConstraintImageLoader.GetPointOnImage();
		public static Bitmap PointOnConstraintImage { get { return SketchManager.pointOnConstraintBitmap; } set { SketchManager.pointOnConstraintBitmap = value; } }

		static Bitmap pointAtConstraintBitmap = ConstraintImageLoader.GetPointAtImage();
		public static Bitmap PointAtConstraintImage { get { return SketchManager.pointAtConstraintBitmap; } set { SketchManager.pointAtConstraintBitmap = value; } }

		static Bitmap joinConstraintBitmap = ConstraintImageLoader.GetJoinImage();
		public static Bitmap JoinConstraintImage { get { return SketchManager.joinConstraintBitmap; } set { SketchManager.joinConstraintBitmap = value; } }

		static Bitmap horizontalConstraintBitmap = ConstraintImageLoader.GetHorizontalImage();
		public static Bitmap HorizontalConstraintImage { get { return SketchManager.horizontalConstraintBitmap; } set { SketchManager.horizontalConstraintBitmap = value; } }

		static Bitmap verticalConstraintBitmap = ConstraintImageLoader.GetVerticalImage();
		public static Bitmap VerticalConstraintImage { get { return SketchManager.verticalConstraintBitmap; } set { SketchManager.verticalConstraintBitmap = value; } }

		static Bitmap perpendicularConstraintBitmap = ConstraintImageLoader.GetPerpendicularImage();
		public static Bitmap PerpendicularConstraintImage { get { return SketchManager.perpendicularConstraintBitmap; } set { SketchManager.perpendicularConstraintBitmap = value; } }

		static Bitmap fixConstraintBitmap = ConstraintImageLoader.GetFixImage();
		public static Bitmap FixConstraintImage { get { return SketchManager.fixConstraintBitmap; } set { SketchManager.fixConstraintBitmap = value; } }

		static Bitmap polygonConstraintBitmap = ConstraintImageLoader.GetPolygonImage();
		public static Bitmap PolygonConstraintImage { get { return SketchManager.polygonConstraintBitmap; } set { SketchManager.polygonConstraintBitmap = value; } }

		static Bitmap parallelConstraintBitmap = ConstraintImageLoader.GetParallelImage();
		public static Bitmap ParallelConstraintImage { get { return parallelConstraintBitmap; } set { parallelConstraintBitmap = value; } }

		static Bitmap tangentConstraintBitmap = ConstraintImageLoader.GetTangentImage();
		public static Bitmap TangentConstraintImage { get { return tangentConstraintBitmap; } set { tangentConstraintBitmap = value; } }

		static Bitmap collinearConstraintBitmap = ConstraintImageLoader.GetCollinearImage();
		public static Bitmap CollinearConstraintImage { get { return collinearConstraintBitmap; } set { collinearConstraintBitmap = value; } }

		static Bitmap midPointConstraintBitmap = ConstraintImageLoader.GetPointAtImage();
		public static Bitmap MidPointConstraintImage { get { return midPointConstraintBitmap; } set { midPointConstraintBitmap = value; } }

		#endregion

		#region ISketchManager

		/// <summary>
		/// The ISketchManager members are explicit implementations that only forward to this
		/// class's own methods.
		/// </summary>
		SketchEntity ISketchManager.SketchEntity
		{
			get { return SketchEntity; }
		}

		bool ISketchManager.TrimInternal(System.Drawing.Point mousePosition, bool firstFlag, bool secondFlag, List<Entity> firstList, List<Entity> secondList)
		{
			return TrimAtMousePoint(mousePosition, firstFlag, secondFlag, firstList, secondList);
		}

		/// <summary>
		/// Sketches and dimensions are left out when the design copies and pastes entities.
		/// </summary>
		bool ISketchManager.ShouldSkipEntityForCopyAndPaste(Entity entity)
		{
			return IsSketchOrDimension(entity);
		}

		void ISketchManager.CopySelection(EntityList.DataForCopyAndPaste data, HashSet<string> firstSet, HashSet<string> secondSet, HashSet<string> thirdSet, HashSet<string> fourthSet, HashSet<string> fifthSet, bool flag)
		{
			FillCopyData(data, firstSet, secondSet, thirdSet, fourthSet, fifthSet, flag);
		}

		void ISketchManager.Paste(EntityList.DataForCopyAndPaste data)
		{
			PasteEntities(data);
		}

		#endregion

		#region Colors & Thickness

		/// <summary>
		/// These static properties read and write SketchEntity's static fields, so a change affects
		/// every sketch entity drawn afterwards, not only the one being edited.
		/// </summary>
		public static float CurvesThickness { get { return SketchEntity.curvesThickness; } set { SketchEntity.curvesThickness = value; } }

		public static float PointsThickness { get { return SketchEntity.pointsThickness; } set { SketchEntity.pointsThickness = value; } }

		public static System.Drawing.Color PointsColor { get { return SketchEntity.pointsColor; } set { SketchEntity.pointsColor = value; } }

		public static float DimensionsThickness { get { return SketchEntity.dimensionsThickness; } set { SketchEntity.dimensionsThickness = value; } }

		public static System.Drawing.Color DimensionsColor { get { return SketchEntity.dimensionsColor; } set { SketchEntity.dimensionsColor = value; } }

		public static System.Drawing.Color DimensionsReferenceColor { get { return SketchEntity.dimensionsReferenceColor; } set { SketchEntity.dimensionsReferenceColor = value; } }

		public static float ConstructionCurvesThickness { get { return SketchEntity.constructionCurvesThickness; } set { SketchEntity.constructionCurvesThickness = value; } }

		public static System.Drawing.Color ConstructionCurvesColor { get { return SketchEntity.constructionCurvesColor; } set { SketchEntity.constructionCurvesColor = value; } }

		public static System.Drawing.Color HoveringColor { get { return SketchEntity.hoveringColor; } set { SketchEntity.hoveringColor = value; } }

		/// <summary>
		/// Exposed read-only through ISketchManager.
		/// </summary>
		internal double screenToWorldInvariantFactor = 20.0;

		double ISketchManager.screenToWorldInvariantFactor
		{
			get { return this.screenToWorldInvariantFactor; }
		}

		/// <summary>
		/// The getter dereferences SketchEntity, so it needs an active sketch.
		/// </summary>
		public Plane SketchPlane
		{
			get { return SketchEntity.Plane; }
			set
			{
				// Assigning a plane equal to the current one does nothing, which avoids a
				// redundant refresh.
				if(SketchEntity.Plane != value)
				{
					SketchEntity.Plane = value;
					// The drawing plane is a clone, so transforming it by the design's current
					// transformation leaves the sketch's own plane untouched.
					SetDrawingPlane((SketchEntity.Plane.Clone()) as Plane);

					if(design.CurrentTransformation != null)
					{
						DrawingPlane.TransformBy(design.CurrentTransformation);
					}

					RefreshView(false);
					// Passing false realigns the grid but leaves the camera where it is.
					UpdateView(false);
				}
			}
		}

		Plane drawingPlane = Plane.XY;

		public Plane DrawingPlane
		{
			get { return drawingPlane; }
		}

		internal void SetDrawingPlane(Plane p)
		{
			this.drawingPlane = p;
		}

		/// <summary>
		/// Returns 0 when no sketch is being edited; otherwise it asks the constraint solver's
		/// sketch for its remaining degrees of freedom.
		/// </summary>
		public int DOF
		{
			get
			{
				if(SketchEntity == null)
				{
					return 0;
				}

				return SketchEntity.Sketch.DOF();
			}
		}

		public SketchEntity SketchEntity
		{
			get { return currentSketchEntity; }
		}

		private void SetSketchEntity(SketchEntity sketchEntity)
		{
			this.currentSketchEntity = sketchEntity;
		}

		// FilledRegionColor
		System.Drawing.Color filledRegionTint = System.Drawing.Color.FromArgb(32, System.Drawing.Color.DodgerBlue);
		public System.Drawing.Color FilledRegionColor
		{
			get { return filledRegionTint; }
			set { filledRegionTint = value; }
		}

		// DimensionsWidthFactor
		double dimensionsScale = 0.9;
		public double DimensionsWidthFactor
		{
			get { return dimensionsScale; }
			set { dimensionsScale = value; }
		}

		public bool Editing
		{
			get
			{
				return SketchEntity != null;
			}
		}

		#endregion

		#region Text

		double textHeightValue = 10;

		[System.Obsolete("Use SketchManager.TextScaleFactor instead.")]
		public double TextHeight { get { return this.textHeightValue; } set { this.textHeightValue = value; } }

		bool autoTextHeightEnabled = true;

		[System.Obsolete("The text height of the dimensions is now zoom-invariant. See also SketchManager.TextScaleFactor.")]
		public bool AutomaticTextHeight { get { return this.autoTextHeightEnabled; } set { this.autoTextHeightEnabled = value; } }

		double textScale = 1.0;

		public double TextScaleFactor { get { return this.textScale; } set { this.textScale = value; } }
		#endregion

		#region ChangeZoomFitCamera

		bool needsUpdate = false;

		/// <summary>
		/// The object parameter gives it the shape of a System.Threading.TimerCallback; it only
		/// raises a flag and does no other work.
		/// </summary>
		private void MarkRegenRequested(object state)
		{
			needsUpdate = true;
		}


		#endregion

		/// <summary>
		/// Returns a new array each call, so changing the array does not change the constraint map.
		/// </summary>
		public VisualConstraint[] Constraints
		{
			get
			{
				return constraintVisualMap.SecondValues.ToArray();
			}
		}

		public Entity[] Entities
		{
			get
			{
				return sketch_curve_dictionary.SecondValues.ToArray();
			}
		}

		/// <summary>
		/// Two-way map between solver curves and the entities that display them; Entities returns
		/// the entity side.
		/// </summary>
		readonly BiDictionary<devDept.Geometry.ConstraintSolver.SketchCurve, Entity> sketch_curve_dictionary = new BiDictionary<devDept.Geometry.ConstraintSolver.SketchCurve, Entity>();

		readonly BiDictionary<devDept.Geometry.ConstraintSolver.Constraint, VisualConstraint> constraintVisualMap = new BiDictionary<devDept.Geometry.ConstraintSolver.Constraint, VisualConstraint>();
		bool convertRegions = true;
		/// <summary>
		/// Only setting true triggers a region rebuild; setting false just stores the flag.
		/// </summary>
		public bool ShowFilledRegion
		{
			get { return convertRegions; }
			set 
			{ 
				convertRegions = value;
				if(convertRegions)
				{
					TryRebuildRegions();
				}
			}
		}

		/// <summary>
		/// Returns false for anything that is not a sketch entity or has no solver curve.
		/// </summary>
		public bool IsFixed(Entity entity)
		{
			if(!IsSketchEntity(entity))
				return false;

			var curve = GetSketchCurve(entity);
			return curve != null ? curve.Fixed : false;
		}

		#region New sketch

		public void New(Plane sketchPlane)
		{
			BeginSketch(sketchPlane);
		}

		/// <summary>
		/// Returns false for a negative index, for surfaces that are neither tabulated nor exactly
		/// PlanarSurf, and for tabulated surfaces whose directrix is not a Line. A PlanarSurf
		/// subclass fails the exact type test.
		/// </summary>
		public bool New(int faceIndex, Brep brep)
		{
			if(faceIndex < 0)
				return false;

			Brep.Face face = brep.Faces[faceIndex];

			TabulatedSurf tabulated = face.Surface as TabulatedSurf;

			if(tabulated != null)
			{
				devDept.Eyeshot.Entities.Line directrix = tabulated.Directrix as devDept.Eyeshot.Entities.Line;

				if(directrix != null)
				{
					// For a surface swept from a straight line, the plane is spanned by the line's
					// start tangent and the generatrix, with its origin at the line's start point.
					Plane plane = new Plane(directrix.StartPoint, directrix.StartTangent, tabulated.Generatrix);

					// A face whose Sense is false is reversed, so flipping keeps the sketch normal
					// pointing the same way as the face.
					if(!face.Sense)
						plane.Flip();

					NewFromFaceOrigin(brep, plane, faceIndex);
					return true;
				}
			}
			else if(face.Surface.GetType() == typeof(PlanarSurf))
			{
				Plane plane = (Plane)((PlanarSurf)face.Surface).Plane.Clone();

				if(!face.Sense)
					plane.Flip();

				NewFromFaceOrigin(brep, plane, faceIndex);
				return true;
			}

			return false;
		}

		private void NewFromFaceOrigin(Brep brep, Plane plane, int faceIndex)
		{
			// Moves the origin to the projection of the world origin onto the plane. For example,
			// a plane parallel to XY at z = 5 gets origin (0, 0, 5), wherever the face itself
			// lies.
			plane.Origin = plane.PointAt(plane.Project(Point3D.Origin));
			BeginFaceSketch(plane, brep, faceIndex);
		}

		internal void BeginSketch(Plane plane)
		{
			// Unlike BeginFaceSketch, this sets creatingSketch and leaves selectedFaceIndex
			// unchanged.
			creatingSketch = true;
			creatingFromFace = true;

			SketchEntity sketchEntity = new SketchEntity(new devDept.Geometry.ConstraintSolver.Sketch(plane));
			// The entity is added to the design before BeginEdit, so editing starts on an entity
			// the design already holds.
			design.Entities.Add(sketchEntity);

			BeginEdit(sketchEntity, true);

			// The sketch origin becomes a fixed point before the snapshot is taken, so the
			// snapshot already includes it.
			CreatePointFixedConstraint(AddPoint(Point2D.Origin));

			SaveSnapshot();
			RefreshConstraintDimensions(design.CurrentTransformation);
		}

		internal void BeginFaceSketch(Plane plane, Brep brep, int faceIndex)
		{
			creatingFromFace = true;
			selectedFaceIndex = faceIndex;

			SketchEntity sketchEntity = new SketchEntity(new devDept.Geometry.ConstraintSolver.Sketch(plane));
			// Parenting the sketch to the Brep is what makes AlignGridToSketch and RestoreGrid
			// also resize the grid.
			sketchEntity.Parent = brep;
			design.Entities.Add(sketchEntity);

			BeginEdit(sketchEntity, true);

			CreatePointFixedConstraint(AddPoint(Point2D.Origin));

			SaveSnapshot();
			RefreshConstraintDimensions(design.CurrentTransformation);
		}

		#endregion

		#region Grid

		/// <summary>
		/// Does nothing when the active viewport has no grid. Otherwise it saves the grid's plane,
		/// axis colors and lighting, then points the grid at the sketch plane with red and green
		/// axes.
		/// </summary>
		private void AlignGridToSketch()
		{
			if(design.ActiveViewport.Grid == null)
				return;

			savedGridPlane = design.ActiveViewport.Grid.Plane;
			savedAxisXBrush = design.ActiveViewport.Grid.ColorAxisX;
			savedAxisYBrush = design.ActiveViewport.Grid.ColorAxisY;
			savedGridLighting = design.ActiveViewport.Grid.Lighting;

			// The clone is transformed, not the sketch's own plane.
			design.ActiveViewport.Grid.Plane = SketchEntity.Plane.Clone() as Plane;
			design.ActiveViewport.Grid.ColorAxisX = System.Drawing.Color.Red;
			design.ActiveViewport.Grid.ColorAxisY = System.Drawing.Color.Green;
			design.ActiveViewport.Grid.Lighting = true;

			if(design.CurrentTransformation != null)
			{
				design.ActiveViewport.Grid.Plane.TransformBy(design.CurrentTransformation);
			}

			if(SketchEntity.Parent != null)
			{
				savedGridMax = design.ActiveViewport.Grid.Max;

				// A missing bounding box means the parent has not been regenerated yet, and
				// BoxSize would not be usable.
				if(SketchEntity.Parent.BoxMin == null)
				{
					SketchEntity.Parent.Regen(design.GetVisualRefinement());
				}

				// BoxSize.Max is used for both X and Y, so the grid is square and sized from the
				// parent's bounding box.
				design.ActiveViewport.Grid.Max = new Point2D(SketchEntity.Parent.BoxSize.Max, SketchEntity.Parent.BoxSize.Max);
			}
		}

		/// <summary>
		/// Writes back whatever AlignGridToSketch last saved, so calling it without an earlier
		/// align restores default field values. Max is restored only for parented sketches, the
		/// only case in which it was saved.
		/// </summary>
		private void RestoreGrid()
		{
			if(design.ActiveViewport.Grid == null)
				return;

			design.ActiveViewport.Grid.Plane = savedGridPlane;
			design.ActiveViewport.Grid.ColorAxisX = savedAxisXBrush;
			design.ActiveViewport.Grid.ColorAxisY = savedAxisYBrush;
			design.ActiveViewport.Grid.Lighting = savedGridLighting;

			if(SketchEntity.Parent != null)
			{
				design.ActiveViewport.Grid.Max = savedGridMax;
			}
		}

		#endregion

		#region Camera

		public bool AnimateCamera
		{
			get { return animateCamera; }
			set { animateCamera = value; }
		}

		public bool RotateToPlane
		{
			get { return rotateToPlaneEnabled; }
			set { rotateToPlaneEnabled = value; }
		}

		public bool Fit
		{
			get { return fitEnabled; }
			set { fitEnabled = value; }
		}

		public int Margin
		{
			get { return fitMargin; }
			set { fitMargin = value; }
		}

		public zoomFitType ZoomFitMode
		{
			get { return zoomFitMode; }
			set { zoomFitMode = value; }
		}

		/// <summary>
		/// Aligns the grid first, then works out the view and applies it only when applyCamera is
		/// true.
		/// </summary>
		private void UpdateView(bool applyCamera)
		{
			AlignGridToSketch();
			PrepareCameraView(applyCamera);
		}

		internal void RefreshCameraIfEditing()
		{
			if(Editing)
			{
				PrepareCameraView(true);
			}
		}

		/// <summary>
		/// The view direction is the sketch normal after the design's current transformation, or
		/// unchanged when that transformation is null.
		/// </summary>
		private void PrepareCameraView(bool applyCamera)
		{
			Vector3D viewDirection = SketchPlane.AxisZ.Clone() as Vector3D;
			viewDirection.TransformBy(design.CurrentTransformation ?? new Identity());

			Vector3D upVector;

			// When the view looks along world Z, Z cannot serve as the up vector, so the
			// transformed sketch Y axis is used instead. Any other direction keeps world Z up.
			if(Vector3D.AreParallel(Vector3D.AxisZ, viewDirection))
			{
				upVector = SketchPlane.AxisY.Clone() as Vector3D;
				upVector.TransformBy(design.CurrentTransformation ?? new Identity());
			}
			else
			{
				upVector = Vector3D.AxisZ;
			}

			// With applyCamera false the vectors are computed and then dropped.
			if(applyCamera)
			{
				ApplyCameraView(viewDirection, upVector);
			}
		}

		/// <summary>
		/// Refreshes the sketch block's bounding box before choosing which entities to fit.
		/// </summary>
		private void ApplyCameraView(Vector3D viewDirection, Vector3D upVector)
		{
			sketchBlock.Entities.UpdateBoundingBox();

			IList<Entity> fitEntities = GetZoomFitEntities();
			int margin = 0;

			// Only entities that are neither sketch entities nor Points count, so a sketch holding
			// just its origin point is not zoomed to.
			bool hasEntities = (fitEntities == null ? 0 : fitEntities.Count(e => !IsSketchEntity(e) && !(e is devDept.Eyeshot.Entities.Point))) > 0;

			if(Fit && hasEntities)
			{
				// A Margin of 0 means an automatic margin of one sixth of the viewport's smaller
				// side. For a 900×600 viewport that gives 600 / 6 = 100 pixels.
				if(Margin == 0)
					margin = Math.Min(design.ActiveViewport.Size.Height, design.ActiveViewport.Size.Width) / 6;
				else
					margin = Margin;
			}

			bool zoomFit = Fit && hasEntities;

			if(RotateToPlane)
			{
				// The camera and projection mode are saved before switching to orthographic, so
				// they can be restored after editing.
				design.SaveView(out savedCamera);
				savedProjection = design.ActiveViewport.Camera.ProjectionMode;
				design.ActiveViewport.Camera.ProjectionMode = projectionType.Orthographic;

				// SetView does the rotation, the optional zoom fit and the optional animation in
				// one call, so the method returns here.
				design.ActiveViewport.SetView(viewDirection, upVector, zoomFit, AnimateCamera, margin, false, fitEntities);
				return;
			}

			// Without RotateToPlane the view direction is ignored, and the camera only zooms when
			// fitting applies.
			if(zoomFit)
			{
				design.ZoomFit(fitEntities, false, margin);
			}
		}

		#endregion
	}
}
