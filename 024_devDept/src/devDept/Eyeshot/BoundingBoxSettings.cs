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
		/// Releases the graphics of the box shape, as the environment's ReleaseShape does.
		/// </summary>
		internal void FreeGraphicsResources()
		{
			ReleaseShape();
		}
	}
}
