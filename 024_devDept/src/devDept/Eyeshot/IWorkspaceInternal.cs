using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The members of a workspace control that only this assembly uses: drawing state, selection,
	/// block nesting, thumbnails and clipboard.
	/// </summary>
	internal interface IWorkspaceInternal : IWorkspace
	{
		LayerKeyedCollection Layers { get; }
		LineTypeKeyedCollection LineTypes { get; }
		TextStyleKeyedCollection TextStyles { get; }
		MaterialKeyedCollection Materials { get; }
		Material DefaultMaterial { get; }
		bool UseShaders { get; }
		bool IsHardwareAccelerated { get; }
		bool IsOpenRootLevel { get; }
		SelectedItem GetItemUnderMouseCursor(System.Drawing.Point mousePos, bool selectableOnly = true);

		BackfaceSettings Backface { get; }
		BlockKeyedCollection HiddenBlocks { get; }
		BlockKeyedCollection ParentBlocks { get; }
		BlockKeyedCollection GetAllBlocks();
		BlockReference BlockReferenceForObjectManipulator { get; }
		BlockReference BuildRootEntity();
		BlockReference CurrentBlockReference { get; }
		Stack<Block> OpenParents { get; }
		Stack<BlockReference> Parents { get; }
		Stack<BlockReference> selectionScope { get; }
		int OpenBlocksDataCount { get; }
		void InitializeRootBlock();
		IList<Entity> GetAllEntities();
		Transformation CurrentTransformationInverse { get; }

		bool DrawTrianglesForShadowMap(Control.Workspace.DrawEntitiesParams drawParams);
		bool IsAnimationRunning { get; }
		bool IsCloserVertex(Point3D pickP, double curMin, double newMin);
		bool IsIsolated(IIsolateParams isolateParams, Entity entity);
		bool IsSelectableForIsolation(IIsolateParams isolateParams, Entity entity);
		bool IsRenderingContextValid();
		bool IsRenderingContextValid(RenderContextBase renderContext);
		bool IsRightToLeft();
		bool IsSelected<T>(bool fromMask, T entityOrBlock, Entity parent) where T : DrawParams;
		bool ShouldDrawAsSelected<T>(bool fromMask, T entityOrBlock) where T : DrawParams;
		bool ShouldDrawDynamicWithHalo(IViewportInternal viewport);
		bool ShouldDrawStaticWithHalo(IViewportInternal viewport);
		bool skipMoveTo { get; }
		bool SuspendSetColorForSelection { get; set; }
		void SuspendUpdate(bool suspend);
		void UpdateWorkspace();

		ClippingPlane ClippingPlane1 { get; set; }
		ClippingPlaneBase[] clippingPlanes { get; }
		Color ambientLight { get; }
		LightSettings[] lights { get; }
		IEnvironment EnvironmentMap { get; }
		IBoundingBoxSettings BoundingBox { get; }
		IDisplayModeSettings Flat { get; }
		IDisplayModeSettings Shaded { get; }
		IDisplayModeSettings Wireframe { get; }
		IDisplayModeSettingsRendered Rendered { get; }
		IHiddenLinesSettings HiddenLines { get; }
		IDisplayModeSettings GetDisplayModeSettings(displayType displayMode);
		IObjectManipulator ObjectManipulator { get; }
		ISketchManager SketchManager { get; }
		zoomFitType ZoomFitMode { get; }
		int MyWidth { get; }
		int MyHeight { get; }
		SizeF GetScalingLevel();

		Color ComputeNonCurrentEntityColor(Entity entity, Color entityColor, bool fromMask, bool forceDarker);
		Color MakeDarkerColor(Color color, double factor);
		void ClearFrozenEntitiesTurboRepresentation();
		void DestroyFlattenedTree(bool forceDestroy);
		void ResetAllConvexHulls(IReadOnlyList<Block> blocks, bool forceRendering);
		void ResetNeededConvexHull();
		void UpdateLayerNameForInternalElements(string layerName);

		void FireSelectionChanged(Control.SelectionChangedEventArgs e);
		void RaiseCameraMoveBegin(int viewportLayoutIndex);
		void RaiseOnViewChanged(IViewport viewport, viewType view);

		void AddToken(string token, RenderContextBase renderContext, string characterSet, fontStyle style, FontData fontData);
		void PrepareCharactersData(string text, RenderContextBase renderContext, TextStyle lastTextStyle, FontDataDictionary usedFonts, bool eraseRectangleEnabled, out string[] characters);
		byte[] GetMachiningLabelImage(string label, Color mcBkColor, Color backColor, IntPtr hDC, out Size size);

		ICursorContainer SetWaitCursor();
		void RestoreCursor(ICursorContainer cursorContainer);
		object GetClipboardData(string format);
		void SetClipboardData(string format, object data);

		byte[] GetThumbnailBytes(int size, Color backgroundColor);
		void PreSaveOpenFile(bool clear);
		void PostSaveOpenFile();
		void UpdateThumbnails(WriteMultiFile writeMultiFile, FileSerializer fileSerializer, List<string> files, IViewport activeViewport, bool updateThumbnails, Color backgroundColor, StringBuilder log, BackgroundWorker worker, DoWorkEventArgs e);
	}
}
