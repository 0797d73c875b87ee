/*
 * Drives an Eyeshot workspace through action names passed in as strings. ExecuteAction stores the
 * name in a single string slot. RunAction parses that name into the Actions enum and then either
 * changes a workspace setting or overwrites the slot with the setting's current value, which
 * GetActionResult reads back. Settings that only a Design offers, such as the object manipulator,
 * clipping planes, layouts, grids and origin and coordinate icons, are skipped when the workspace
 * is not a Design. A running count of selected items is kept from the workspace's SelectionChanged
 * event, which is subscribed in the constructor and dropped in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Camera;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.UIAutomation;
using devDept.Geometry;
using devDept.Graphics;
using Grid = devDept.Eyeshot.Grid;

/// <summary>
/// Owns one event subscription on the workspace it wraps, so each instance should be disposed when
/// that workspace no longer needs it.
/// </summary>
internal sealed class WorkspaceController : IDisposable
{
	/// <summary>
	/// The wrapped workspace. It is set to null by Dispose, and every workspace action dereferences
	/// it, so no action may run after disposal.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Workspace workspace;

	/// <summary>
	/// The same object as the workspace when it is a Design, otherwise null. Every Design-only
	/// action checks it and does nothing when it is null.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Design design;

	/// <summary>
	/// Net number of selected items, built only from SelectionChanged deltas and starting at zero.
	/// Selections made before the controller was created are not counted.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int selectedItemsCount;

	/// <summary>
	/// Shared slot holding both the input and the output. It holds the action name after
	/// ExecuteAction, and a getter action replaces that name with its result.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string value;

	/// <summary>
	/// Subscribes to selection changes at once, so the counter only sees changes made after
	/// construction.
	/// </summary>
	public WorkspaceController(Workspace owner)
	{
		workspace = owner;
		workspace.SelectionChanged += Workspace_SelectionChanged;
		// The "as" cast yields null instead of throwing for a plain Workspace, and that null marks
		// every Design-only feature as unavailable.
		design = owner as Design;
	}

	public int GetSelectionCount()
	{
		return selectedItemsCount;
	}

	private void SetSelectionCount(int count)
	{
		selectedItemsCount = count;
	}

	/// <summary>
	/// Adds the items added and subtracts the items removed. For example, a count of 3 with 2 added
	/// and 1 removed becomes 3 + (2 - 1) = 4.
	/// </summary>
	private void Workspace_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		SetSelectionCount(GetSelectionCount() + (e.AddedItems.Count - e.RemovedItems.Count));
	}

	/// <summary>
	/// Returns the action name itself after a setter action, the queried value as a string after a
	/// getter action, or null after an unknown action that threw.
	/// </summary>
	public string GetActionResult()
	{
		return value;
	}

	/// <summary>
	/// Runs synchronously. Read GetActionResult only after this call returns, because the next
	/// ExecuteAction overwrites the same slot.
	/// </summary>
	public void ExecuteAction(string action)
	{
		value = action;
		RunAction();
	}

	/// <summary>
	/// Dispatches on the name held in value. Getter cases write their result back into value, while
	/// setter cases leave the action name in place.
	/// </summary>
	private void RunAction()
	{
		// The Boolean result of TryParse is not checked. When the name does not parse, the out
		// variable holds the default value of Actions, and the switch runs on that.
		Enum.TryParse(value, out Actions action);
		switch (action)
		{
			case Actions.GetDisplayMode:
				value = workspace.ActiveViewport().DisplayMode.ToString();
				break;
			case Actions.SetDisplayModeRendered:
				workspace.ActiveViewport().DisplayMode = displayType.Rendered;
				break;
			case Actions.SetDisplayModeWireframe:
				workspace.ActiveViewport().DisplayMode = displayType.Wireframe;
				break;
			case Actions.SetDisplayModeFlat:
				workspace.ActiveViewport().DisplayMode = displayType.Flat;
				break;
			case Actions.SetDisplayModeHiddenLines:
				workspace.ActiveViewport().DisplayMode = displayType.HiddenLines;
				break;
			case Actions.SetDisplayModeShaded:
				workspace.ActiveViewport().DisplayMode = displayType.Shaded;
				break;

			// Shadows exist only for the Shaded and Rendered settings. Every other display mode
			// reports None.
			case Actions.GetShadowMode:
				switch (workspace.ActiveViewport().DisplayMode)
				{
					case displayType.Shaded:
						value = workspace.ShadedSettings.ShadowMode.ToString();
						break;
					case displayType.Rendered:
						value = workspace.RenderedSettings.ShadowMode.ToString();
						break;
					default:
						value = shadowType.None.ToString();
						break;
				}
				break;
			// SetShadowMode writes to the settings of the active display mode only. In any other
			// display mode the request has no effect.
			case Actions.SetShadowModeRealistic:
				SetShadowMode(shadowType.Realistic);
				break;
			case Actions.SetShadowModePlanar:
				SetShadowMode(shadowType.Planar);
				break;
			case Actions.SetShadowModeNone:
				SetShadowMode(shadowType.None);
				break;

			// Reads the silhouette mode from the settings object that matches the active
			// viewport's display mode. HiddenLines reads it from HiddenLines2.
			case Actions.GetSilhouettesDrawingMode:
				switch (workspace.ActiveViewport().DisplayMode)
				{
					case displayType.Wireframe:
						value = workspace.WireframeSettings.SilhouettesDrawingMode.ToString();
						break;
					case displayType.Flat:
						value = workspace.FlatSettings.SilhouettesDrawingMode.ToString();
						break;
					case displayType.HiddenLines:
						value = workspace.HiddenLines2.SilhouettesDrawingMode.ToString();
						break;
					case displayType.Shaded:
						value = workspace.ShadedSettings.SilhouettesDrawingMode.ToString();
						break;
					case displayType.Rendered:
						value = workspace.RenderedSettings.SilhouettesDrawingMode.ToString();
						break;
				}
				break;
			case Actions.SetSilhouettesDrawingModeNone:
			case Actions.SetSilhouettesDrawingModeAll:
			case Actions.SetSilhouettesDrawingModeLeavingHiddenLines:
			case Actions.SetSilhouettesDrawingModeRemovingHiddenLines:
				// The initial value only makes the local definitely assigned. The outer case
				// labels admit just these four actions, and the inner switch overwrites the value
				// for each of them.
				silhouettesDrawingType silhouettesDrawingType = silhouettesDrawingType.wire_AfterShadedLeavingHiddenLines;
				switch (action)
				{
					case Actions.SetSilhouettesDrawingModeNone:
						silhouettesDrawingType = silhouettesDrawingType.none;
						break;
					case Actions.SetSilhouettesDrawingModeAll:
						silhouettesDrawingType = silhouettesDrawingType.wire_Alltype;
						break;
					case Actions.SetSilhouettesDrawingModeLeavingHiddenLines:
						silhouettesDrawingType = silhouettesDrawingType.wire_AfterShadedLeavingHiddenLines;
						break;
					case Actions.SetSilhouettesDrawingModeRemovingHiddenLines:
						silhouettesDrawingType = silhouettesDrawingType.wire_AfterShadedRemovingHiddenLines;
						break;
				}
				// Writes to the active display mode's settings only, so each display mode keeps
				// its own silhouette setting.
				switch (workspace.ActiveViewport().DisplayMode)
				{
					case displayType.Wireframe:
						workspace.WireframeSettings.SilhouettesDrawingMode = silhouettesDrawingType;
						break;
					case displayType.Flat:
						workspace.FlatSettings.SilhouettesDrawingMode = silhouettesDrawingType;
						break;
					case displayType.HiddenLines:
						workspace.HiddenLines2.SilhouettesDrawingMode = silhouettesDrawingType;
						break;
					case displayType.Shaded:
						workspace.ShadedSettings.SilhouettesDrawingMode = silhouettesDrawingType;
						break;
					case displayType.Rendered:
						workspace.RenderedSettings.SilhouettesDrawingMode = silhouettesDrawingType;
						break;
				}
				break;

			case Actions.EnableAmbientOcclusion:
				workspace.AmbientOcclusion.Enabled = true;
				break;
			case Actions.DisableAmbientOcclusion:
				workspace.AmbientOcclusion.Enabled = false;
				break;

			// Reports the workspace-wide mouse action mode as the enum member's name.
			case Actions.GetActionMode:
				value = workspace.ActionMode.ToString();
				break;
			case Actions.SetActionModeNone:
				workspace.ActionMode = actionType.None;
				break;
			case Actions.SetActionModeRotate:
				workspace.ActionMode = actionType.Rotate;
				break;
			case Actions.SetActionModeZoom:
				workspace.ActionMode = actionType.Zoom;
				break;
			case Actions.SetActionModePan:
				workspace.ActionMode = actionType.Pan;
				break;
			case Actions.SetActionModeZoomWindow:
				workspace.ActionMode = actionType.ZoomWindow;
				break;
			case Actions.SetActionModeSelectByPick:
				workspace.ActionMode = actionType.SelectByPick;
				break;
			case Actions.SetActionModeSelectByBox:
				workspace.ActionMode = actionType.SelectByBox;
				break;
			case Actions.SetActionModeSelectVisibleByPick:
				workspace.ActionMode = actionType.SelectVisibleByPick;
				break;
			case Actions.SetActionModeSelectVisibleByBox:
				workspace.ActionMode = actionType.SelectVisibleByBox;
				break;
			case Actions.SetActionModeSelectByPolygon:
				workspace.ActionMode = actionType.SelectByPolygon;
				break;
			case Actions.SetActionModeSelectVisibleByPolygon:
				workspace.ActionMode = actionType.SelectVisibleByPolygon;
				break;
			case Actions.SetActionModeSelectVisibleByPickDynamic:
				workspace.ActionMode = actionType.SelectVisibleByPickDynamic;
				break;
			case Actions.SetActionModeSelectVisibleByPickLabel:
				workspace.ActionMode = actionType.SelectVisibleByPickLabel;
				break;
			case Actions.SetActionModeSelectByBoxEnclosed:
				workspace.ActionMode = actionType.SelectByBoxEnclosed;
				break;
			case Actions.SetActionModeSelectVisibleByBoxEnclosed:
				workspace.ActionMode = actionType.SelectVisibleByBoxEnclosed;
				break;
			case Actions.SetActionModeSelectByPolygonEnclosed:
				workspace.ActionMode = actionType.SelectByPolygonEnclosed;
				break;

			case Actions.GetSelectionFilterMode:
				value = workspace.SelectionFilterMode.ToString();
				break;
			// Single-bit filters assign one flag. The combined cases below OR the flags together,
			// so several kinds of element can be picked at once.
			case Actions.SetSelectionFilterEntity:
				workspace.SelectionFilterMode = selectionFilterType.Entity;
				break;
			case Actions.SetSelectionFilterFace:
				workspace.SelectionFilterMode = selectionFilterType.Face;
				break;
			case Actions.SetSelectionFilterEdge:
				workspace.SelectionFilterMode = selectionFilterType.Edge;
				break;
			case Actions.SetSelectionFilterVertex:
				workspace.SelectionFilterMode = selectionFilterType.Vertex;
				break;
			case Actions.SetSelectionFilterFaceAndEdge:
				workspace.SelectionFilterMode = selectionFilterType.Face | selectionFilterType.Edge;
				break;
			case Actions.SetSelectionFilterFaceAndVertex:
				workspace.SelectionFilterMode = selectionFilterType.Face | selectionFilterType.Vertex;
				break;
			case Actions.SetSelectionFilterEdgeAndVertex:
				workspace.SelectionFilterMode = selectionFilterType.Edge | selectionFilterType.Vertex;
				break;
			case Actions.SetSelectionFilterFaceEdgeAndVertex:
				workspace.SelectionFilterMode = selectionFilterType.Face | selectionFilterType.Edge | selectionFilterType.Vertex;
				break;
			case Actions.SetSelectionFilterLabel:
				workspace.SelectionFilterMode = selectionFilterType.Label;
				break;
			case Actions.SetSelectionFilterBlockReference:
				workspace.SelectionFilterMode = selectionFilterType.BlockReference;
				break;
			case Actions.SetSelectionFilterPdfPage:
				workspace.SelectionFilterMode = selectionFilterType.PdfPage;
				break;
			case Actions.SetSelectionFilterPdfEntity:
				workspace.SelectionFilterMode = selectionFilterType.PdfEntity;
				break;
			case Actions.SetSelectionFilterPdfPageAndEntity:
				workspace.SelectionFilterMode = selectionFilterType.PdfPage | selectionFilterType.PdfEntity;
				break;

			case Actions.GetMultipleSelection:
				// Builds the result from a prefix resource string plus one of two resource strings
				// chosen by the MultipleSelection flag. It does not use the enum or the bool's own
				// text.
				value = ResourceStrings.GetString(-557095) + (workspace.MultipleSelection ? ResourceStrings.GetString(-557060) : ResourceStrings.GetString(-557114));
				break;
			case Actions.EnableMultipleSelection:
				workspace.MultipleSelection = true;
				break;
			case Actions.DisableMultipleSelection:
				workspace.MultipleSelection = false;
				break;

			case Actions.GetAssemblySelectionMode:
				value = workspace.AssemblySelectionMode.ToString();
				break;
			case Actions.SetAssemblySelectionModeLeaf:
				workspace.AssemblySelectionMode = Workspace.assemblySelectionType.Leaf;
				break;
			case Actions.SetAssemblySelectionModeBranch:
				workspace.AssemblySelectionMode = Workspace.assemblySelectionType.Branch;
				break;

			case Actions.GetLayoutMode:
				// A plain Workspace has no LayoutMode, so it is reported as SingleViewport.
				value = design?.LayoutMode.ToString() ?? viewportLayoutType.SingleViewport.ToString();
				break;
			// All layout setters pass through SetLayoutMode, which ignores the request unless the
			// workspace is a Design.
			case Actions.SetLayoutModeSingleViewport:
				SetLayoutMode(viewportLayoutType.SingleViewport);
				break;
			case Actions.SetLayoutModeTwoViewportsVertical:
				SetLayoutMode(viewportLayoutType.TwoViewportsVertical);
				break;
			case Actions.SetLayoutModeTwoViewportsHorizontal:
				SetLayoutMode(viewportLayoutType.TwoViewportsHorizontal);
				break;
			case Actions.SetLayoutModeThreeViewportsWithOneOnLeft:
				SetLayoutMode(viewportLayoutType.ThreeViewportsWithOneOnLeft);
				break;
			case Actions.SetLayoutModeThreeViewportsWithOneOnRight:
				SetLayoutMode(viewportLayoutType.ThreeViewportsWithOneOnRight);
				break;
			case Actions.SetLayoutModeThreeViewportsWithOneOnTop:
				SetLayoutMode(viewportLayoutType.ThreeViewportsWithOneOnTop);
				break;
			case Actions.SetLayoutModeThreeViewportsWithOneOnBottom:
				SetLayoutMode(viewportLayoutType.ThreeViewportsWithOneOnBottom);
				break;
			case Actions.SetLayoutModeFourViewports:
				SetLayoutMode(viewportLayoutType.FourViewports);
				break;
			case Actions.SetLayoutModeStacked:
				SetLayoutMode(viewportLayoutType.Stacked);
				break;

			// Projection mode lives on the camera of the active viewport only, so other viewports
			// keep their own projection.
			case Actions.GetProjectionMode:
				value = workspace.ActiveViewport().Camera.ProjectionMode.ToString();
				break;
			case Actions.SetProjectionModePerspective:
				workspace.ActiveViewport().Camera.ProjectionMode = projectionType.Perspective;
				break;
			case Actions.SetProjectionModeOrthographic:
				workspace.ActiveViewport().Camera.ProjectionMode = projectionType.Orthographic;
				break;
			case Actions.AdjustNearAndFarPlanes:
				workspace.AdjustNearAndFarPlanes();
				break;
			case Actions.ZoomFit:
				workspace.ZoomFit();
				break;

			case Actions.EnableObjectManipulator:
				// Starts manipulation with an identity transform, so the selection is not moved
				// until the user drags. Apply or Cancel then ends the edit.
				design?.ObjectManipulator.Enable(new Identity());
				break;
			case Actions.ApplyObjectManipulator:
				design?.ObjectManipulator.Apply();
				break;
			case Actions.CancelObjectManipulator:
				design?.ObjectManipulator.Cancel();
				break;
			// The manipulator options below only set properties on the Design's manipulator and do
			// not enable or apply it.
			case Actions.ShowTransformationLabel:
				if (design != null)
				{
					design.ObjectManipulator.ShowTransformationLabel = true;
				}
				break;
			case Actions.HideTransformationLabel:
				if (design != null)
				{
					design.ObjectManipulator.ShowTransformationLabel = false;
				}
				break;
			case Actions.EnableShowDraggedItemOnly:
				if (design != null)
				{
					design.ObjectManipulator.ShowDraggedItemOnly = true;
				}
				break;
			case Actions.DisableShowDraggedItemOnly:
				if (design != null)
				{
					design.ObjectManipulator.ShowDraggedItemOnly = false;
				}
				break;
			case Actions.EnableShowOriginalWhileEditing:
				if (design != null)
				{
					design.ObjectManipulator.ShowOriginalWhileEditing = true;
				}
				break;
			case Actions.DisableShowOriginalWhileEditing:
				if (design != null)
				{
					design.ObjectManipulator.ShowOriginalWhileEditing = false;
				}
				break;
			case Actions.SetBallActionModeTranslate:
				if (design != null)
				{
					design.ObjectManipulator.BallActionMode = ObjectManipulator.ballActionType.Translate;
				}
				break;
			case Actions.SetBallActionModeRotate:
				if (design != null)
				{
					design.ObjectManipulator.BallActionMode = ObjectManipulator.ballActionType.Rotate;
				}
				break;
			case Actions.SetBallActionModeScale:
				if (design != null)
				{
					design.ObjectManipulator.BallActionMode = ObjectManipulator.ballActionType.Scale;
				}
				break;
			// Each handle group toggles the X, Y and Z handles together, so the three axes stay
			// consistent.
			case Actions.ShowTranslateHandles:
				if (design != null)
				{
					design.ObjectManipulator.TranslateX.Visible = true;
					design.ObjectManipulator.TranslateY.Visible = true;
					design.ObjectManipulator.TranslateZ.Visible = true;
				}
				break;
			case Actions.HideTranslateHandles:
				if (design != null)
				{
					design.ObjectManipulator.TranslateX.Visible = false;
					design.ObjectManipulator.TranslateY.Visible = false;
					design.ObjectManipulator.TranslateZ.Visible = false;
				}
				break;
			case Actions.ShowRotateHandles:
				if (design != null)
				{
					design.ObjectManipulator.RotateX.Visible = true;
					design.ObjectManipulator.RotateY.Visible = true;
					design.ObjectManipulator.RotateZ.Visible = true;
				}
				break;
			case Actions.HideRotateHandles:
				if (design != null)
				{
					design.ObjectManipulator.RotateX.Visible = false;
					design.ObjectManipulator.RotateY.Visible = false;
					design.ObjectManipulator.RotateZ.Visible = false;
				}
				break;
			case Actions.ShowScaleHandles:
				if (design != null)
				{
					design.ObjectManipulator.ScaleX.Visible = true;
					design.ObjectManipulator.ScaleY.Visible = true;
					design.ObjectManipulator.ScaleZ.Visible = true;
				}
				break;
			case Actions.HideScaleHandles:
				if (design != null)
				{
					design.ObjectManipulator.ScaleX.Visible = false;
					design.ObjectManipulator.ScaleY.Visible = false;
					design.ObjectManipulator.ScaleZ.Visible = false;
				}
				break;
			// Sets how the manipulator is drawn. It works without the manipulator being enabled,
			// because only the property is assigned.
			case Actions.SetStyleModeStandard:
				if (design != null)
				{
					design.ObjectManipulator.StyleMode = ObjectManipulator.styleType.Standard;
				}
				break;
			case Actions.SetStyleModeRings:
				if (design != null)
				{
					design.ObjectManipulator.StyleMode = ObjectManipulator.styleType.Rings;
				}
				break;
			case Actions.SetStyleModeLarge:
				if (design != null)
				{
					design.ObjectManipulator.StyleMode = ObjectManipulator.styleType.Large;
				}
				break;

			// Each of the six clipping planes has the same Edit, Apply and Cancel sequence plus
			// capping and plane-visibility switches, addressed by its own numbered property.
			case Actions.EditClippingPlane1:
				design?.ClippingPlane1.Edit();
				break;
			case Actions.ApplyClippingPlane1:
				design?.ClippingPlane1.Apply();
				break;
			case Actions.CancelClippingPlane1:
				design?.ClippingPlane1.Cancel();
				break;
			case Actions.EnableClippingPlane1Capping:
				if (design != null)
				{
					design.ClippingPlane1.Capping = true;
				}
				break;
			case Actions.DisableClippingPlane1Capping:
				if (design != null)
				{
					design.ClippingPlane1.Capping = false;
				}
				break;
			case Actions.ShowClippingPlane1:
				if (design != null)
				{
					design.ClippingPlane1.ShowPlane = true;
				}
				break;
			case Actions.HideClippingPlane1:
				if (design != null)
				{
					design.ClippingPlane1.ShowPlane = false;
				}
				break;

			case Actions.EditClippingPlane2:
				design?.ClippingPlane2.Edit();
				break;
			case Actions.ApplyClippingPlane2:
				design?.ClippingPlane2.Apply();
				break;
			case Actions.CancelClippingPlane2:
				design?.ClippingPlane2.Cancel();
				break;
			case Actions.EnableClippingPlane2Capping:
				if (design != null)
				{
					design.ClippingPlane2.Capping = true;
				}
				break;
			case Actions.DisableClippingPlane2Capping:
				if (design != null)
				{
					design.ClippingPlane2.Capping = false;
				}
				break;
			case Actions.ShowClippingPlane2:
				if (design != null)
				{
					design.ClippingPlane2.ShowPlane = true;
				}
				break;
			case Actions.HideClippingPlane2:
				if (design != null)
				{
					design.ClippingPlane2.ShowPlane = false;
				}
				break;

			case Actions.EditClippingPlane3:
				design?.ClippingPlane3.Edit();
				break;
			case Actions.ApplyClippingPlane3:
				design?.ClippingPlane3.Apply();
				break;
			case Actions.CancelClippingPlane3:
				design?.ClippingPlane3.Cancel();
				break;
			case Actions.EnableClippingPlane3Capping:
				if (design != null)
				{
					design.ClippingPlane3.Capping = true;
				}
				break;
			case Actions.DisableClippingPlane3Capping:
				if (design != null)
				{
					design.ClippingPlane3.Capping = false;
				}
				break;
			case Actions.ShowClippingPlane3:
				if (design != null)
				{
					design.ClippingPlane3.ShowPlane = true;
				}
				break;
			case Actions.HideClippingPlane3:
				if (design != null)
				{
					design.ClippingPlane3.ShowPlane = false;
				}
				break;

			case Actions.EditClippingPlane4:
				design?.ClippingPlane4.Edit();
				break;
			case Actions.ApplyClippingPlane4:
				design?.ClippingPlane4.Apply();
				break;
			case Actions.CancelClippingPlane4:
				design?.ClippingPlane4.Cancel();
				break;
			case Actions.EnableClippingPlane4Capping:
				if (design != null)
				{
					design.ClippingPlane4.Capping = true;
				}
				break;
			case Actions.DisableClippingPlane4Capping:
				if (design != null)
				{
					design.ClippingPlane4.Capping = false;
				}
				break;
			case Actions.ShowClippingPlane4:
				if (design != null)
				{
					design.ClippingPlane4.ShowPlane = true;
				}
				break;
			case Actions.HideClippingPlane4:
				if (design != null)
				{
					design.ClippingPlane4.ShowPlane = false;
				}
				break;

			case Actions.EditClippingPlane5:
				design?.ClippingPlane5.Edit();
				break;
			case Actions.ApplyClippingPlane5:
				design?.ClippingPlane5.Apply();
				break;
			case Actions.CancelClippingPlane5:
				design?.ClippingPlane5.Cancel();
				break;
			case Actions.EnableClippingPlane5Capping:
				if (design != null)
				{
					design.ClippingPlane5.Capping = true;
				}
				break;
			case Actions.DisableClippingPlane5Capping:
				if (design != null)
				{
					design.ClippingPlane5.Capping = false;
				}
				break;
			case Actions.ShowClippingPlane5:
				if (design != null)
				{
					design.ClippingPlane5.ShowPlane = true;
				}
				break;
			case Actions.HideClippingPlane5:
				if (design != null)
				{
					design.ClippingPlane5.ShowPlane = false;
				}
				break;

			case Actions.EditClippingPlane6:
				design?.ClippingPlane6.Edit();
				break;
			case Actions.ApplyClippingPlane6:
				design?.ClippingPlane6.Apply();
				break;
			case Actions.CancelClippingPlane6:
				design?.ClippingPlane6.Cancel();
				break;
			case Actions.EnableClippingPlane6Capping:
				if (design != null)
				{
					design.ClippingPlane6.Capping = true;
				}
				break;
			case Actions.DisableClippingPlane6Capping:
				if (design != null)
				{
					design.ClippingPlane6.Capping = false;
				}
				break;
			case Actions.ShowClippingPlane6:
				if (design != null)
				{
					design.ClippingPlane6.ShowPlane = true;
				}
				break;
			case Actions.HideClippingPlane6:
				if (design != null)
				{
					design.ClippingPlane6.ShowPlane = false;
				}
				break;

			// Counts all entities in the workspace, selected or not.
			case Actions.GetEntitiesCount:
				value = workspace.Entities.Count.ToString();
				break;
			// Returns the event-tracked counter rather than scanning the entities.
			case Actions.GetSelectedEntitiesCount:
				value = GetSelectionCount().ToString();
				break;
			case Actions.ClearSelection:
				workspace.Entities.ClearSelection();
				break;

			// The UI-element actions from here on act on Viewports[0] only, not on the active
			// viewport, so they assume at least one viewport exists.
			case Actions.ShowViewCubeIcon:
				workspace.Viewports[0].ViewCubeIcon.Visible = true;
				break;
			case Actions.HideViewCubeIcon:
				workspace.Viewports[0].ViewCubeIcon.Visible = false;
				break;
			// Touches only the first toolbar, ToolBars[0], of the first viewport.
			case Actions.ShowFirstToolBar:
				workspace.Viewports[0].ToolBars[0].Visible = true;
				break;
			case Actions.HideFirstToolBar:
				workspace.Viewports[0].ToolBars[0].Visible = false;
				break;
			// Unlike ShowFirstToolBar, this sets every toolbar of the first viewport.
			case Actions.ShowToolBars:
				foreach (ToolBar toolBar in workspace.Viewports[0].ToolBars)
				{
					toolBar.Visible = true;
				}
				break;
			case Actions.HideToolBars:
				foreach (ToolBar toolBar in workspace.Viewports[0].ToolBars)
				{
					toolBar.Visible = false;
				}
				break;
			// Coordinate icon, origin symbol and grids are reached through the Design's viewport,
			// so these cases are skipped for a plain Workspace.
			case Actions.ShowCoordinateSystemIcon:
				if (design != null)
				{
					design.Viewports[0].CoordinateSystemIcon.Visible = true;
				}
				break;
			case Actions.HideCoordinateSystemIcon:
				if (design != null)
				{
					design.Viewports[0].CoordinateSystemIcon.Visible = false;
				}
				break;
			case Actions.ShowOriginSymbol:
				if (design != null)
				{
					design.Viewports[0].OriginSymbol.Visible = true;
				}
				break;
			case Actions.HideOriginSymbol:
				if (design != null)
				{
					design.Viewports[0].OriginSymbol.Visible = false;
				}
				break;
			// Sets the visibility of the single Grid of the first viewport. ShowGrids and
			// HideGrids below loop over its whole Grids collection.
			case Actions.ShowGrid:
				if (design != null)
				{
					design.Viewports[0].Grid.Visible = true;
				}
				break;
			case Actions.HideGrid:
				if (design != null)
				{
					design.Viewports[0].Grid.Visible = false;
				}
				break;
			case Actions.ShowGrids:
				if (design != null)
				{
					foreach (Grid grid in design.Viewports[0].Grids)
					{
						grid.Visible = true;
					}
				}
				break;
			case Actions.HideGrids:
				if (design != null)
				{
					foreach (Grid grid in design.Viewports[0].Grids)
					{
						grid.Visible = false;
					}
				}
				break;
			// Both actions share one body. The flag is true only for Show, so a single pass sets
			// every listed element of the first viewport to the same visibility.
			case Actions.ShowUserInterfaceElements:
			case Actions.HideUserInterfaceElements:
				bool flag = action == Actions.ShowUserInterfaceElements;
				workspace.Viewports[0].ViewCubeIcon.Visible = flag;
				foreach (ToolBar toolBar in workspace.Viewports[0].ToolBars)
				{
					toolBar.Visible = flag;
				}
				// Workspace-level elements are switched above for any workspace. The Design-only
				// ones follow only when the cast succeeded.
				if (design != null)
				{
					design.Viewports[0].CoordinateSystemIcon.Visible = flag;
					design.Viewports[0].OriginSymbol.Visible = flag;
					foreach (Grid grid in design.Viewports[0].Grids)
					{
						grid.Visible = flag;
					}
				}
				break;

			// Invalidate, Refresh, Regen and Compile are passed straight to the workspace and
			// return nothing, so value keeps the action name.
			case Actions.Invalidate:
				workspace.Invalidate();
				break;
			case Actions.Refresh:
				workspace.Refresh();
				break;
			case Actions.RegenEntities:
				workspace.Entities.Regen();
				break;
			case Actions.CompileUserInterfaceElements:
				workspace.CompileUserInterfaceElements();
				break;
			// Only Design has this method, so the call is skipped through the null-conditional
			// operator for a plain Workspace.
			case Actions.UpdateViewportsSizeAndLocation:
				design?.UpdateViewportsSizeAndLocation();
				break;

			// Alpha 255 makes the color fully opaque. The transparent variant below uses alpha 80
			// out of 255, about 31 percent opacity, with the same base color.
			case Actions.SetOpaqueDynamicSelectionColor:
				workspace.Selection.ColorDynamic = Color.FromArgb(255, Color.OrangeRed);
				break;
			case Actions.SetTransparentDynamicSelectionColor:
				workspace.Selection.ColorDynamic = Color.FromArgb(80, Color.OrangeRed);
				break;
			case Actions.GetDynamicSelectionColor:
				// Packs the color into a 32-bit ARGB integer and formats it with a format string
				// taken from ResourceStrings. The same format string is used for the static
				// selection color.
				value = workspace.Selection.ColorDynamic.ToArgb().ToString(ResourceStrings.GetString(-560925));
				break;
			// Opaque and transparent selection colors follow the same pattern as the dynamic ones,
			// alpha 255 and 80 on Gold, for the static selection highlight.
			case Actions.SetOpaqueSelectionColor:
				workspace.Selection.Color = Color.FromArgb(255, Color.Gold);
				break;
			case Actions.SetTransparentSelectionColor:
				workspace.Selection.Color = Color.FromArgb(80, Color.Gold);
				break;
			case Actions.GetSelectionColor:
				value = workspace.Selection.Color.ToArgb().ToString(ResourceStrings.GetString(-560925));
				break;

			case Actions.GetCurrentBlockName:
				// Yields null when no current block is set, so GetActionResult can return null for
				// this action too.
				value = workspace.CurrentBlock?.Name;
				break;
			// The block actions are passed straight to the workspace, which decides what happens
			// when nothing is selected or no block is open.
			case Actions.SetSelectionAsCurrent:
				workspace.SetSelectionAsCurrent();
				break;
			case Actions.OpenCurrentBlock:
				workspace.OpenCurrentBlock();
				break;
			case Actions.ResetOpenBlocks:
				workspace.ResetOpenBlocks();
				break;
			case Actions.CloseOpenBlock:
				workspace.CloseOpenBlock();
				break;

			// Navigation mode is set on the active viewport only, so each viewport can have its
			// own mode.
			case Actions.SetNavigationModeExamine:
				workspace.ActiveViewport().Navigation.Mode = navigationType.Examine;
				break;
			case Actions.SetNavigationModeWalk:
				workspace.ActiveViewport().Navigation.Mode = navigationType.Walk;
				break;
			case Actions.SetNavigationModeFly:
				workspace.ActiveViewport().Navigation.Mode = navigationType.Fly;
				break;
			case Actions.GetNavigationMode:
				value = workspace.ActiveViewport().Navigation.Mode.ToString();
				break;

			// Clears the slot before throwing, so GetActionResult returns null and not the action
			// name after an action with no case.
			default:
				value = null;
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Chooses the Shaded or Rendered settings according to the active viewport's display mode.
	/// Every other display mode falls through with no change.
	/// </summary>
	private void SetShadowMode(shadowType shadowMode)
	{
		switch (workspace.ActiveViewport().DisplayMode)
		{
			case displayType.Shaded:
				workspace.ShadedSettings.ShadowMode = shadowMode;
				break;
			case displayType.Rendered:
				workspace.RenderedSettings.ShadowMode = shadowMode;
				break;
		}
	}

	/// <summary>
	/// Guards the Design-only layout path, so a plain Workspace ignores layout changes.
	/// </summary>
	private void SetLayoutMode(viewportLayoutType layoutMode)
	{
		if (design != null)
		{
			ApplyLayoutMode(design, layoutMode);
		}
	}

	/// <summary>
	/// Resizes the viewport collection to the count the layout needs, then sets LayoutMode. For
	/// example, 4 viewports with TwoViewportsHorizontal removes the last two, and 1 viewport with
	/// FourViewports adds three copies.
	/// </summary>
	private void ApplyLayoutMode(Design target, viewportLayoutType layoutMode)
	{
		// Starts from the current count, so a layout with no case here, such as Stacked, keeps the
		// viewports as they are.
		int num = target.Viewports.Count;
		switch (layoutMode)
		{
			case viewportLayoutType.SingleViewport:
				num = 1;
				break;
			case viewportLayoutType.TwoViewportsVertical:
			case viewportLayoutType.TwoViewportsHorizontal:
				num = 2;
				break;
			case viewportLayoutType.ThreeViewportsWithOneOnLeft:
			case viewportLayoutType.ThreeViewportsWithOneOnRight:
			case viewportLayoutType.ThreeViewportsWithOneOnTop:
			case viewportLayoutType.ThreeViewportsWithOneOnBottom:
				num = 3;
				break;
			case viewportLayoutType.FourViewports:
				num = 4;
				break;
		}
		// Removes from the end, so Viewports[0] and its settings always survive a shrink.
		if (target.Viewports.Count > num)
		{
			while (target.Viewports.Count > num)
			{
				target.Viewports.RemoveAt(target.Viewports.Count - 1);
			}
		}
		else
		{
			// The first viewport is the template for every viewport that is added. Reading index 0
			// here means the Design must already have at least one viewport, even when no viewport
			// is added.
			Viewport viewport = target.Viewports[0];
			while (target.Viewports.Count < num)
			{
				// Each new viewport copies the template's display mode and gets clones of its cube
				// icon and coordinate icon, when these exist, and of its origin symbols, toolbars,
				// grids and legends.
				Viewport viewport2 = new Viewport();
				viewport2.DisplayMode = viewport.DisplayMode;
				if (viewport.ViewCubeIcon != null)
				{
					viewport2.ViewCubeIcon = (ViewCubeIcon)viewport.ViewCubeIcon.Clone();
				}
				if (viewport.CoordinateSystemIcon != null)
				{
					viewport2.CoordinateSystemIcon = (CoordinateSystemIcon)viewport.CoordinateSystemIcon.Clone();
				}
				// Fresh collections filled with clones mean that later visibility changes on one
				// viewport do not affect the items of another.
				viewport2.OriginSymbols = new ObservableCollection<OriginSymbol>();
				for (int i = 0; i < viewport.OriginSymbols.Count; i++)
				{
					viewport2.OriginSymbols.Add((OriginSymbol)viewport.OriginSymbols[i].Clone());
				}
				viewport2.ToolBars = new ObservableCollection<ToolBar>();
				for (int j = 0; j < viewport.ToolBars.Count; j++)
				{
					viewport2.ToolBars.Add((ToolBar)viewport.ToolBars[j].Clone());
				}
				viewport2.Grids = new ObservableCollection<Grid>();
				for (int k = 0; k < viewport.Grids.Count; k++)
				{
					viewport2.Grids.Add((Grid)viewport.Grids[k].Clone());
				}
				viewport2.Legends = new ObservableCollection<Legend>();
				for (int l = 0; l < viewport.Legends.Count; l++)
				{
					viewport2.Legends.Add((Legend)viewport.Legends[l].Clone());
				}
				target.Viewports.Add(viewport2);
			}
		}
		// Set after the viewport count matches, so the layout is applied to a collection of the
		// right size.
		target.LayoutMode = layoutMode;
	}

	/// <summary>
	/// Unsubscribes and clears the workspace field. A second call finds null and does nothing.
	/// </summary>
	public void Dispose()
	{
		if (workspace != null)
		{
			workspace.SelectionChanged -= Workspace_SelectionChanged;
			// Dropping the reference stops the controller from acting on the workspace after
			// disposal. The design field still refers to the same object.
			workspace = null;
		}
	}
}
