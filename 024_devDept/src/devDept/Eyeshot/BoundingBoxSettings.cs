using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The box drawn around the scene, with labels of its sizes, and the extents that can stand in
	/// for the scene's own: with <see cref="OverrideSceneExtents"/> the workspace takes
	/// <see cref="Min"/> and <see cref="Max"/> as the scene box.
	/// </summary>
	public class BoundingBoxSettings : IBoundingBoxSettings
	{
		public BoundingBoxSettings()
		{
		}

		public BoundingBoxSettings(ushort linePattern, bool visible, bool overrideSceneExtents, Point3D min, Point3D max, string notApplicableText)
		{
			LinePattern = linePattern;
			Visible = visible;
			OverrideSceneExtents = overrideSceneExtents;
			Min = min;
			Max = max;
			NotApplicableText = notApplicableText;
		}

		public BoundingBoxSettings(ushort linePattern, bool visible, bool overrideSceneExtents, Point3D min, Point3D max, string notApplicableText, string labelsFont)
			: this(linePattern, visible, overrideSceneExtents, min, max, notApplicableText)
		{
			LabelsFont = labelsFont;
		}

		/// <summary>
		/// Gets or sets the dash pattern of the box lines, one bit per pixel; all set draws them
		/// solid.
		/// </summary>
		public ushort LinePattern { get; set; } = 0xFFFF;

		/// <summary>
		/// Gets or sets whether the box is drawn.
		/// </summary>
		public bool Visible { get; set; }

		/// <summary>
		/// Gets or sets whether <see cref="Min"/> and <see cref="Max"/> stand for the scene extents.
		/// </summary>
		public bool OverrideSceneExtents { get; set; }

		/// <summary>
		/// Gets or sets the minimum corner of the extents that override the scene's.
		/// </summary>
		public Point3D Min { get; set; }

		/// <summary>
		/// Gets or sets the maximum corner of the extents that override the scene's.
		/// </summary>
		public Point3D Max { get; set; }

		/// <summary>
		/// Gets or sets the text a size label shows when the size does not apply.
		/// </summary>
		public string NotApplicableText { get; set; }

		/// <summary>
		/// Gets or sets the name of the font of the size labels.
		/// </summary>
		public string LabelsFont { get; set; }

		/// <summary>
		/// The workspace the settings belong to.
		/// </summary>
		internal Control.Workspace ParentWorkspace { get; set; }

		/// <summary>
		/// Minimum corner of the scene box the workspace computed last.
		/// </summary>
		internal Point3D SceneBoxMin { get; set; }

		/// <summary>
		/// Maximum corner of the scene box the workspace computed last.
		/// </summary>
		internal Point3D SceneBoxMax { get; set; }

		/// <summary>
		/// The size labels of the box (width, height, depth), made by <see cref="SetXExtents"/>.
		/// </summary>
		internal string[] SizeLabels { get; private set; }

		/// <summary>
		/// Writes the size labels of the scene box: its width, height and depth in
		/// <paramref name="units"/>, or <see cref="NotApplicableText"/> for all three when the
		/// scene has no entities.
		/// </summary>
		internal void SetXExtents(Graphics.RenderContextBase renderContext, double height, double depth, double width, int entityCount, Point3D max, Viewport viewport, linearUnitsType units)
		{
			if (entityCount == 0)
			{
				SizeLabels = new[] { NotApplicableText, NotApplicableText, NotApplicableText };
				return;
			}

			string unit = units == linearUnitsType.Unitless ? "" : " " + units.ToString().ToLowerInvariant();
			SizeLabels = new[] { width.ToString("0.###") + unit, height.ToString("0.###") + unit, depth.ToString("0.###") + unit };
		}

		/// <summary>
		/// Draws the twelve edges of the box from <paramref name="origin"/> to
		/// <paramref name="size"/>, dashed with <see cref="LinePattern"/>.
		/// </summary>
		internal void Draw(Viewport viewport, Graphics.RenderContextBase renderContext, float drawScale, Point3D origin, Point3D size)
		{
			Point3D[] c = new Point3D[8];
			for (int i = 0; i < 8; i++)
				c[i] = new Point3D(origin.X + ((i & 1) == 0 ? 0 : size.X), origin.Y + ((i & 2) == 0 ? 0 : size.Y), origin.Z + ((i & 4) == 0 ? 0 : size.Z));

			bool dashed = LinePattern != 0xFFFF;
			if (dashed)
			{
				renderContext.SetLineStipple((int)System.Math.Max(1, drawScale), LinePattern, viewport.Camera);
				renderContext.EnableLineStipple(true);
			}

			renderContext.SetColorWireframe(viewport.Background != null ? viewport.Background.GetContrastColor() : System.Drawing.Color.Black);
			renderContext.DrawLines(new[]
			{
				c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7],
				c[0], c[2], c[1], c[3], c[4], c[6], c[5], c[7],
				c[0], c[4], c[1], c[5], c[2], c[6], c[3], c[7]
			});

			if (dashed)
				renderContext.EnableLineStipple(false);
		}

		/// <summary>
		/// The label drawing the box and its sizes; null while none is made.
		/// </summary>
		internal Control.Labels.Label Shape { get; set; }

		/// <summary>
		/// Frees the graphics resources of the shape and keeps it, to be compiled again.
		/// </summary>
		internal void ReleaseShape()
		{
			Shape?.Dispose();
		}

		/// <summary>
		/// Frees the shape and lets go of it and of the workspace.
		/// </summary>
		public void Dispose()
		{
			ReleaseShape();
			Shape = null;
			ParentWorkspace = null;
		}

		/// <summary>
		/// Releases the graphics of the box shape, as the environment's ReleaseShape does.
		/// </summary>
		internal void FreeGraphicsResources()
		{
			ReleaseShape();
		}
	
		/// <summary>
		/// Where the size labels go, in pixels of the viewport frame (y up): the middles of the
		/// box edges along X, Y and Z from its min corner; null for a label behind the camera.
		/// </summary>
		private System.Drawing.PointF?[] labelPositions;

		/// <summary>
		/// Projects the middles of the box edges along X, Y and Z (from the min corner of the
		/// scene box, or of <see cref="Min"/>/<see cref="Max"/> when they override it) with the
		/// column-major <paramref name="modelViewProjection"/> on the frame { x, y, width, height }.
		/// </summary>
		internal void ComputeLabelPosition(Graphics.RenderContextBase renderContext, double[] modelViewProjection, int[] viewFrame)
		{
			Point3D min = OverrideSceneExtents ? Min : SceneBoxMin;
			Point3D max = OverrideSceneExtents ? Max : SceneBoxMax;
			labelPositions = new System.Drawing.PointF?[3];
			if (min == null || max == null)
				return;

			Point3D[] middles =
			{
				new Point3D((min.X + max.X) / 2, min.Y, min.Z),
				new Point3D(min.X, (min.Y + max.Y) / 2, min.Z),
				new Point3D(min.X, min.Y, (min.Z + max.Z) / 2)
			};

			double[] m = modelViewProjection;
			for (int i = 0; i < 3; i++)
			{
				Point3D p = middles[i];
				double x = m[0] * p.X + m[4] * p.Y + m[8] * p.Z + m[12];
				double y = m[1] * p.X + m[5] * p.Y + m[9] * p.Z + m[13];
				double w = m[3] * p.X + m[7] * p.Y + m[11] * p.Z + m[15];
				if (w <= 0)
					continue;

				labelPositions[i] = new System.Drawing.PointF((float)((x / w + 1) / 2 * viewFrame[2]), (float)((y / w + 1) / 2 * viewFrame[3]));
			}
		}

		/// <summary>
		/// Draws the size labels made by <see cref="SetXExtents"/> at the positions found by
		/// <see cref="ComputeLabelPosition"/>, in <see cref="LabelsFont"/> (Tahoma when none).
		/// </summary>
		internal void DrawLabel(Control.Workspace.DrawSceneParams data)
		{
			if (SizeLabels == null || labelPositions == null)
				return;

			Viewport viewport = (Viewport)data.Viewport;
			System.Drawing.Color color = viewport.Background != null ? viewport.Background.GetContrastColor() : System.Drawing.Color.Black;
			using (System.Drawing.Font font = new System.Drawing.Font(string.IsNullOrEmpty(LabelsFont) ? "Tahoma" : LabelsFont, 9f))
			{
				for (int i = 0; i < 3; i++)
				{
					if (labelPositions[i] is System.Drawing.PointF p)
						OverlayImage.DrawText(data.RenderContext, SizeLabels[i], font, color, data.DrawScale, p.X, p.Y);
				}
			}
		}
}
}
