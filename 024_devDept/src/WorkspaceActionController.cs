/*
 * Drives an Eyeshot Workspace from text commands. Execute stores a command string, and RunAction
 * parses it into an Actions value and switches on it to read or change display mode, shadows,
 * silhouettes, selection settings, viewport layout, clipping planes, decorations and selection
 * colors. The one stateText field carries data both ways: it holds the command on entry, and a
 * query action replaces it with a textual result, so callers read GetStateText after Execute. A
 * SelectionChanged handler keeps a running selection count from construction until Dispose, which
 * detaches it. Features that exist only on a Design are skipped, or reported with a default, when
 * the workspace is not one.
 */
using System;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.UIAutomation;

internal sealed class WorkspaceActionController : IDisposable
{
	/// <summary>
	/// Hidden from debugger variable windows, like the other three fields. The constructor sets it
	/// and Dispose clears it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Workspace workspace;

	/// <summary>
	/// Holds the same object as workspace when that object is a Design, and null otherwise. Every
	/// layout, clipping-plane, grid, origin-symbol and coordinate-icon action checks it before use.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly Design design;

	/// <summary>
	/// Running net count of selected items, built only from SelectionChanged events after
	/// construction. It starts at zero whatever was selected before.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int selectionCount;

	/// <summary>
	/// Serves as both input and output of Execute. It holds the command name until a query action
	/// overwrites it with its answer, and it is set to null when the command is rejected.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string stateText;

	/// <summary>
	/// Subscribes to SelectionChanged at once, so the controller must be disposed to detach it from
	/// the workspace.
	/// </summary>
	public WorkspaceActionController(Workspace a)
	{
		workspace = a;
		workspace.SelectionChanged += OnSelectionChanged;
		design = a as Design;
	}

	public int GetSelectionCount()
	{
		return selectionCount;
	}

	private void SetSelectionCount(int a)
	{
		selectionCount = a;
	}

	/// <summary>
	/// Adds the event's net change to the count. Example: a count of 5, with 3 items added and 1
	/// removed, becomes 5 + (3 - 1) = 7.
	/// </summary>
	private void OnSelectionChanged(object a, SelectionChangedEventArgs b)
	{
		SetSelectionCount(GetSelectionCount() + (b.AddedItems.Count - b.RemovedItems.Count));
	}

	public string GetStateText()
	{
		return stateText;
	}

	/// <summary>
	/// Setter actions leave stateText equal to a, so GetStateText returns the command itself after
	/// them. Query actions replace it with the value they read.
	/// </summary>
	public void Execute(string a)
	{
		stateText = a;
		RunAction();
	}

	private void RunAction()
	{
		// Holds the packed color value for the two color queries near the end of the switch.
		int num;
		// The return value of TryParse is ignored. A string that is no Actions name leaves result
		// at the enum's zero value, and a numeric string parses to that number even if no member
		// has it. Parsing is case-sensitive, so callers must pass exact member names.
		Enum.TryParse<Actions>(stateText, out Actions result);
		switch (result)
		{
		// Reached for parsed values that no case below handles, such as an undefined number.
		// stateText is cleared before the throw so that no stale command is read back.
		default:
			stateText = null;
			throw new ArgumentOutOfRangeException();
		// Display mode commands read and write the active viewport only.
		case Actions.GetDisplayMode:
			stateText = workspace.GetActiveViewport().DisplayMode.ToString();
			break;
		case Actions.SetDisplayModeRendered:
			workspace.GetActiveViewport().DisplayMode = devDept.Eyeshot.displayType.Rendered;
			break;
		case Actions.SetDisplayModeWireframe:
			workspace.GetActiveViewport().DisplayMode = devDept.Eyeshot.displayType.Wireframe;
			break;
		case Actions.SetDisplayModeFlat:
			workspace.GetActiveViewport().DisplayMode = devDept.Eyeshot.displayType.Flat;
			break;
		case Actions.SetDisplayModeHiddenLines:
			workspace.GetActiveViewport().DisplayMode = devDept.Eyeshot.displayType.HiddenLines;
			break;
		case Actions.SetDisplayModeShaded:
			workspace.GetActiveViewport().DisplayMode = devDept.Eyeshot.displayType.Shaded;
			break;
		// Only Shaded and Rendered have shadow settings here. Every other display mode reports
		// None rather than a stored value.
		case Actions.GetShadowMode:
		{
			switch (workspace.GetActiveViewport().DisplayMode)
			{
			case devDept.Eyeshot.displayType.Shaded:
				stateText = workspace.ShadedDisplaySettings.ShadowMode.ToString();
				break;
			case devDept.Eyeshot.displayType.Rendered:
				stateText = workspace.RenderedDisplaySettings.ShadowMode.ToString();
				break;
			default:
				stateText = devDept.Graphics.shadowType.None.ToString();
				break;
			}
			break;
		}
		// Writes only into the settings of the current display mode, so in Wireframe, Flat or
		// HiddenLines nothing changes. The Planar and None commands below follow the same rule.
		case Actions.SetShadowModeRealistic:
		{
			switch (workspace.GetActiveViewport().DisplayMode)
			{
			case devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.ShadowMode = devDept.Graphics.shadowType.Realistic;
				break;
			case devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.ShadowMode = devDept.Graphics.shadowType.Realistic;
				break;
			}
			break;
		}
		case Actions.SetShadowModePlanar:
		{
			switch (workspace.GetActiveViewport().DisplayMode)
			{
			case devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.ShadowMode = devDept.Graphics.shadowType.Planar;
				break;
			case devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.ShadowMode = devDept.Graphics.shadowType.Planar;
				break;
			}
			break;
		}
		case Actions.SetShadowModeNone:
		{
			switch (workspace.GetActiveViewport().DisplayMode)
			{
			case devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.ShadowMode = devDept.Graphics.shadowType.None;
				break;
			case devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.ShadowMode = devDept.Graphics.shadowType.None;
				break;
			}
			break;
		}
		// Each of the five display modes has its own silhouette setting, so the answer depends on
		// the active viewport's mode. A mode that matches none of these cases leaves stateText as
		// the command name.
		case Actions.GetSilhouettesDrawingMode:
		{
			switch (workspace.GetActiveViewport().DisplayMode)
			{
			case devDept.Eyeshot.displayType.Wireframe:
				stateText = workspace.WireframeDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case devDept.Eyeshot.displayType.Flat:
				stateText = workspace.FlatDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case devDept.Eyeshot.displayType.HiddenLines:
				stateText = workspace.HiddenLines.SilhouettesDrawingMode.ToString();
				break;
			case devDept.Eyeshot.displayType.Shaded:
				stateText = workspace.ShadedDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case devDept.Eyeshot.displayType.Rendered:
				stateText = workspace.RenderedDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			}
			break;
		}
		case Actions.SetSilhouettesAlways:
		case Actions.SetSilhouettesLastFrame:
		case Actions.SetSilhouettesNever:
		case Actions.SetSilhouettesRealtime:
		{
			// Never is only the starting value the compiler needs for definite assignment. The
			// inner switch always replaces it, since the outer cases admit just these four
			// actions.
			devDept.Eyeshot.silhouettesDrawingType silhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.Never;
			switch (result)
			{
			case Actions.SetSilhouettesAlways:
				silhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.Always;
				break;
			case Actions.SetSilhouettesLastFrame:
				silhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.LastFrame;
				break;
			case Actions.SetSilhouettesNever:
				silhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.Never;
				break;
			case Actions.SetSilhouettesRealtime:
				silhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.Realtime;
				break;
			}
			// The chosen value goes only to the settings of the display mode active now. The other
			// display modes keep their own values.
			switch (workspace.GetActiveViewport().DisplayMode)
			{
			case devDept.Eyeshot.displayType.Wireframe:
				workspace.WireframeDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingMode;
				break;
			case devDept.Eyeshot.displayType.Flat:
				workspace.FlatDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingMode;
				break;
			case devDept.Eyeshot.displayType.HiddenLines:
				workspace.HiddenLines.SilhouettesDrawingMode = silhouettesDrawingMode;
				break;
			case devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingMode;
				break;
			case devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingMode;
				break;
			}
			break;
		}
		case Actions.EnableAmbientOcclusion:
			workspace.AmbientOcclusion.Enabled = true;
			break;
		case Actions.DisableAmbientOcclusion:
			workspace.AmbientOcclusion.Enabled = false;
			break;
		case Actions.GetActionMode:
			stateText = workspace.ActionMode.ToString();
			break;
		case Actions.SetActionModeNone:
			workspace.ActionMode = devDept.Eyeshot.actionType.None;
			break;
		case Actions.SetActionModeSelectByPick:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectByPick;
			break;
		case Actions.SetActionModeSelectByBox:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectByBox;
			break;
		case Actions.SetActionModeSelectVisibleByPick:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;
			break;
		case Actions.SetActionModeSelectVisibleByBox:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByBox;
			break;
		case Actions.SetActionModeSelectVisibleByPickDynamic:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPickDynamic;
			break;
		case Actions.SetActionModeSelectVisibleByPickLabel:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPickLabel;
			break;
		case Actions.SetActionModeSelectByPolygon:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectByPolygon;
			break;
		case Actions.SetActionModeSelectVisibleByPolygon:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPolygon;
			break;
		case Actions.SetActionModeSelectByBoxEnclosed:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectByBoxEnclosed;
			break;
		case Actions.SetActionModeSelectVisibleByBoxEnclosed:
			workspace.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByBoxEnclosed;
			break;
		case Actions.SetActionModeZoom:
			workspace.ActionMode = devDept.Eyeshot.actionType.Zoom;
			break;
		case Actions.SetActionModePan:
			workspace.ActionMode = devDept.Eyeshot.actionType.Pan;
			break;
		case Actions.SetActionModeRotate:
			workspace.ActionMode = devDept.Eyeshot.actionType.Rotate;
			break;
		case Actions.SetActionModeZoomWindow:
			workspace.ActionMode = devDept.Eyeshot.actionType.ZoomWindow;
			break;
		case Actions.SetActionModeMagnifyingGlass:
			workspace.ActionMode = devDept.Eyeshot.actionType.MagnifyingGlass;
			break;
		// Filters combine as flags with |, so each combined case below sets several element kinds
		// in one call.
		case Actions.GetSelectionFilter:
			stateText = workspace.GetSelectionFilter().ToString();
			break;
		case Actions.SetSelectionFilterEntity:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Entity);
			break;
		case Actions.SetSelectionFilterFace:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Face);
			break;
		case Actions.SetSelectionFilterEdge:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Edge);
			break;
		case Actions.SetSelectionFilterVertex:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Vertex);
			break;
		case Actions.SetSelectionFilterFaceAndVertex:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Face | devDept.Eyeshot.selectionFilterType.Vertex);
			break;
		case Actions.SetSelectionFilterFaceAndEdge:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Face | devDept.Eyeshot.selectionFilterType.Edge);
			break;
		case Actions.SetSelectionFilterEdgeAndVertex:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Edge | devDept.Eyeshot.selectionFilterType.Vertex);
			break;
		case Actions.SetSelectionFilterFaceEdgeAndVertex:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Face | devDept.Eyeshot.selectionFilterType.Edge | devDept.Eyeshot.selectionFilterType.Vertex);
			break;
		case Actions.SetSelectionFilterLoop:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Loop);
			break;
		case Actions.SetSelectionFilterTriangle:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Triangle);
			break;
		case Actions.SetSelectionFilterAxis:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Axis);
			break;
		case Actions.SetSelectionFilterPlane:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Plane);
			break;
		case Actions.SetSelectionFilterAxisAndPlane:
			workspace.SetSelectionFilter(devDept.Eyeshot.selectionFilterType.Axis | devDept.Eyeshot.selectionFilterType.Plane);
			break;
		case Actions.GetMultipleSelection:
			// Unlike the other queries, this answer carries a fixed prefix before True or False,
			// so callers must match the whole string.
			stateText = "[MultipleSelection(Get)]" + (workspace.MultipleSelection ? "True" : "False");
			break;
		case Actions.EnableMultipleSelection:
			workspace.MultipleSelection = true;
			break;
		case Actions.DisableMultipleSelection:
			workspace.MultipleSelection = false;
			break;
		case Actions.GetAssemblySelectionMode:
			stateText = workspace.GetAssemblySelectionType().ToString();
			break;
		case Actions.SetAssemblySelectionLeaf:
			workspace.SetAssemblySelectionType(Workspace.assemblySelectionType.Leaf);
			break;
		case Actions.SetAssemblySelectionBranch:
			workspace.SetAssemblySelectionType(Workspace.assemblySelectionType.Branch);
			break;
		case Actions.GetLayoutMode:
			// A Workspace that is not a Design has no LayoutMode here, so it is reported as
			// SingleViewport.
			stateText = design?.LayoutMode.ToString() ?? devDept.Eyeshot.viewportLayoutType.SingleViewport.ToString();
			break;
		// Layout changes go through SetLayout, which also adds or removes viewports. When the
		// workspace is not a Design, the command does nothing.
		case Actions.SetLayoutSingleViewport:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.SingleViewport);
			}
			break;
		case Actions.SetLayoutTwoViewportsVertical:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.TwoViewportsVertical);
			}
			break;
		case Actions.SetLayoutTwoViewportsHorizontal:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.TwoViewportsHorizontal);
			}
			break;
		case Actions.SetLayoutThreeViewportsWithOneOnTop:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnTop);
			}
			break;
		case Actions.SetLayoutThreeViewportsWithOneOnBottom:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnBottom);
			}
			break;
		case Actions.SetLayoutThreeViewportsWithOneOnLeft:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnLeft);
			}
			break;
		case Actions.SetLayoutThreeViewportsWithOneOnRight:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnRight);
			}
			break;
		case Actions.SetLayoutFourViewports:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.FourViewports);
			}
			break;
		case Actions.SetLayoutStacked:
			if (design != null)
			{
				SetLayout(design, devDept.Eyeshot.viewportLayoutType.Stacked);
			}
			break;
		// Projection is read and set on the active viewport's camera only, so the other viewports
		// keep theirs.
		case Actions.GetProjectionMode:
			stateText = workspace.GetActiveViewport().Camera.ProjectionMode.ToString();
			break;
		case Actions.SetProjectionPerspective:
			workspace.GetActiveViewport().Camera.ProjectionMode = devDept.Eyeshot.projectionType.Perspective;
			break;
		case Actions.SetProjectionOrthographic:
			workspace.GetActiveViewport().Camera.ProjectionMode = devDept.Eyeshot.projectionType.Orthographic;
			break;
		case Actions.AdjustNearAndFarPlanes:
			workspace.AdjustNearAndFarPlanes();
			break;
		case Actions.ZoomFit:
			workspace.ZoomFit();
			break;
		// Manipulator and clipping-plane commands exist only on Design. The null-conditional calls
		// turn them into silent no-ops otherwise.
		case Actions.ApplyObjectManipulator:
			design?.ObjectManipulator.Apply();
			break;
		case Actions.CancelObjectManipulator:
			design?.ObjectManipulator.Cancel();
			break;
		// Each of the six clipping planes takes the same seven commands: Edit, Apply, Cancel,
		// capping on, capping off, show plane and hide plane.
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
		case Actions.GetEntityCount:
			stateText = workspace.Entities.Count.ToString();
			break;
		// Reports the event-built counter, not a recount of the entities, so it reflects only
		// changes seen since construction.
		case Actions.GetSelectionCount:
			stateText = GetSelectionCount().ToString();
			break;
		case Actions.ClearSelection:
			workspace.Entities.ClearSelection();
			break;
		// View cube and toolbar commands touch only the first viewport. In multi-viewport layouts,
		// the other viewports keep their state.
		case Actions.ShowViewCube:
			workspace.Viewports[0].ViewCubeIcon.Visible = true;
			break;
		case Actions.HideViewCube:
			workspace.Viewports[0].ViewCubeIcon.Visible = false;
			break;
		// Affects only the first toolbar. ShowToolBars and HideToolBars below walk all of them.
		case Actions.ShowToolBar:
			workspace.Viewports[0].ToolBars[0].Visible = true;
			break;
		case Actions.HideToolBar:
			workspace.Viewports[0].ToolBars[0].Visible = false;
			break;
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
		// Grid is the first viewport's single grid property. ShowGrids and HideGrids loop over its
		// Grids array instead.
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
		case Actions.ShowAllDecorations:
		case Actions.HideAllDecorations:
		{
			// Both commands share this block, and the flag decides the direction. The view cube
			// and toolbars are set on any workspace, while the coordinate icon, origin symbol and
			// grids are set only on a Design.
			bool visible = result == Actions.ShowAllDecorations;
			workspace.Viewports[0].ViewCubeIcon.Visible = visible;
			foreach (ToolBar toolBar in workspace.Viewports[0].ToolBars)
			{
				toolBar.Visible = visible;
			}
			if (design != null)
			{
				design.Viewports[0].CoordinateSystemIcon.Visible = visible;
				design.Viewports[0].OriginSymbol.Visible = visible;
				foreach (Grid grid2 in design.Viewports[0].Grids)
				{
					grid2.Visible = visible;
				}
				break;
			}
			break;
		}
		case Actions.Invalidate:
			workspace.Invalidate();
			break;
		case Actions.Refresh:
			workspace.Refresh();
			break;
		case Actions.UpdateViewportsSizeAndLocation:
			design?.UpdateViewportsSizeAndLocation();
			break;
		case Actions.SetDynamicSelectionColorOpaque:
			// FromArgb with a base color keeps the RGB of OrangeRed and replaces only the alpha. A
			// value of 255 is opaque, while 80 is about a third opaque; the Gold setters below
			// work the same way.
			workspace.Selection.ColorDynamic = System.Drawing.Color.FromArgb(255, System.Drawing.Color.OrangeRed);
			break;
		case Actions.SetDynamicSelectionColorTransparent:
			workspace.Selection.ColorDynamic = System.Drawing.Color.FromArgb(80, System.Drawing.Color.OrangeRed);
			break;
		case Actions.GetDynamicSelectionColor:
			// ToArgb packs alpha, red, green and blue into one int, and X8 prints it as eight
			// uppercase hex digits with alpha first. After the transparent setter, the text starts
			// with 50, since 80 is 0x50.
			num = workspace.Selection.ColorDynamic.ToArgb();
			stateText = num.ToString("X8");
			break;
		case Actions.SetSelectionColorOpaque:
			workspace.Selection.Color = System.Drawing.Color.FromArgb(255, System.Drawing.Color.Gold);
			break;
		case Actions.SetSelectionColorTransparent:
			workspace.Selection.Color = System.Drawing.Color.FromArgb(80, System.Drawing.Color.Gold);
			break;
		case Actions.GetSelectionColor:
			num = workspace.Selection.Color.ToArgb();
			stateText = num.ToString("X8");
			break;
		}
	}

	/// <summary>
	/// Resizes the Viewports collection to the count the layout needs, then sets LayoutMode, so the
	/// mode is set only after the count matches.
	/// </summary>
	private void SetLayout(Design target, devDept.Eyeshot.viewportLayoutType layout)
	{
		// Starting from the current count means any layout not listed below, such as Stacked,
		// keeps its viewports unchanged.
		int wanted = target.Viewports.Count;
		switch (layout)
		{
		case devDept.Eyeshot.viewportLayoutType.SingleViewport:
			wanted = 1;
			break;
		case devDept.Eyeshot.viewportLayoutType.TwoViewportsVertical:
		case devDept.Eyeshot.viewportLayoutType.TwoViewportsHorizontal:
			wanted = 2;
			break;
		case devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnTop:
		case devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnBottom:
		case devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnLeft:
		case devDept.Eyeshot.viewportLayoutType.ThreeViewportsWithOneOnRight:
			wanted = 3;
			break;
		case devDept.Eyeshot.viewportLayoutType.FourViewports:
			wanted = 4;
			break;
		}
		// Extra viewports are removed from the end, so Viewports[0] and its settings survive.
		// Example: going from four viewports to TwoViewportsVertical removes index 3, then index
		// 2.
		if (target.Viewports.Count > wanted)
		{
			while (target.Viewports.Count > wanted)
			{
				target.Viewports.RemoveAt(target.Viewports.Count - 1);
			}
		}
		else
		{
			// New viewports copy their decorations from the first viewport, which must exist here.
			// When the count already matches, the loop below does not run.
			Viewport template = target.Viewports[0];
			while (target.Viewports.Count < wanted)
			{
				// Each decoration on a new viewport is a Clone of the template's, not the same
				// reference. Example: going from SingleViewport to FourViewports adds three such
				// viewports.
				Viewport added = new Viewport();
				// The view cube and coordinate icon are copied only when the template has them.
				// The template's four arrays below must be non-null, since their Length is read
				// directly, and each copy is sized to match.
				if (template.ViewCubeIcon != null)
				{
					added.ViewCubeIcon = (ViewCubeIcon)template.ViewCubeIcon.Clone();
				}
				if (template.CoordinateSystemIcon != null)
				{
					added.CoordinateSystemIcon = (CoordinateSystemIcon)template.CoordinateSystemIcon.Clone();
				}
				added.OriginSymbols = new OriginSymbol[template.OriginSymbols.Length];
				for (int k = 0; k < template.OriginSymbols.Length; k++)
				{
					added.OriginSymbols[k] = (OriginSymbol)template.OriginSymbols[k].Clone();
				}
				added.ToolBars = new ToolBar[template.ToolBars.Length];
				for (int k = 0; k < template.ToolBars.Length; k++)
				{
					added.ToolBars[k] = (ToolBar)template.ToolBars[k].Clone();
				}
				added.Grids = new Grid[template.Grids.Length];
				for (int k = 0; k < template.Grids.Length; k++)
				{
					added.Grids[k] = (Grid)template.Grids[k].Clone();
				}
				added.Legends = new Legend[template.Legends.Length];
				for (int k = 0; k < template.Legends.Length; k++)
				{
					added.Legends[k] = (Legend)template.Legends[k].Clone();
				}
				target.Viewports.Add(added);
			}
		}
		// Set last, once the viewport count fits the chosen layout.
		target.LayoutMode = layout;
	}

	/// <summary>
	/// Detaches the handler so the workspace no longer calls into this object. Clearing the field
	/// makes a second Dispose do nothing. Execute must not follow Dispose, since most actions read
	/// workspace.
	/// </summary>
	public void Dispose()
	{
		if (workspace != null)
		{
			workspace.SelectionChanged -= OnSelectionChanged;
			workspace = null;
		}
	}
}
