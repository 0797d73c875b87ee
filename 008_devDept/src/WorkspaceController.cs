/// <summary>
/// Drives a 3D workspace control through text commands and reports values back as text.
/// ExecuteAction stores the command string in actionResult and runs RunAction, which parses it into
/// the Actions enum. RunAction then either changes a workspace setting or replaces the stored
/// string with a readout, and GetActionResult returns that readout. Features reached through the
/// Design field (layouts, clipping planes, object manipulator, coordinate icon, origin symbol,
/// grids) are skipped when the workspace is not a Design. The selection count is kept from
/// SelectionChanged events subscribed in the constructor, and Dispose removes that subscription.
/// </summary>
internal sealed class WorkspaceController : global::System.IDisposable {
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private global::devDept.Eyeshot.Control.Workspace workspace;
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly global::devDept.Eyeshot.Control.Design design;
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private int selectionCount;
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private string actionResult;

	/// <summary>
	/// Subscribes to SelectionChanged before anything else, so selection counting starts from this
	/// point; a null workspace throws here when the event is accessed.
	/// </summary>
	public WorkspaceController(global::devDept.Eyeshot.Control.Workspace workspace) {
		this.workspace = workspace;
		this.workspace.SelectionChanged += new global::devDept.Eyeshot.Control.Workspace.SelectionChangedEventHandler(OnSelectionChanged);
		// The as cast gives null rather than throwing when the workspace is not a Design.
		design = workspace as global::devDept.Eyeshot.Control.Design;
	}

	/// <summary>
	/// Returns the event-tracked counter; it does not query the workspace.
	/// </summary>
	public int GetSelectionCount() {
		return selectionCount;
	}

	private void SetSelectionCount(int count) {
		selectionCount = count;
	}

	private void OnSelectionChanged(object sender, global::devDept.Eyeshot.Control.SelectionChangedEventArgs e) {
		// Adds the difference between added and removed items, for example a count of 3 with 2
		// added and 1 removed becomes 3 + (2 - 1) = 4.
		SetSelectionCount(GetSelectionCount() + (e.AddedItems.Count - e.RemovedItems.Count));
	}

	/// <summary>
	/// Call after ExecuteAction: for Get actions this is the readout, for Set actions it is the
	/// command name that was passed in, and after an exception from the default case it is null.
	/// </summary>
	public string GetActionResult() {
		return actionResult;
	}

	/// <summary>
	/// The command must be stored before RunAction because RunAction reads and parses actionResult
	/// rather than taking a parameter; exceptions from RunAction reach the caller.
	/// </summary>
	public void ExecuteAction(string action) {
		actionResult = action;
		RunAction();
	}

	/// <summary>
	/// Dispatches on the parsed action; Get cases write their answer into actionResult, Set cases
	/// change the workspace and leave actionResult unchanged.
	/// </summary>
	private void RunAction() {
		// Declared at method scope and filled only inside the silhouette Set cases.
		global::devDept.Eyeshot.silhouettesDrawingType silhouettesDrawingType;
		// Enum.TryParse here is case-sensitive and also accepts numeric strings; its Boolean
		// result is not checked, and when parsing fails result2 holds default(Actions), which is
		// switched on like any parsed value.
		global::System.Enum.TryParse<global::devDept.Eyeshot.UIAutomation.Actions>(actionResult, out var result2);
		switch (result2) {
		case global::devDept.Eyeshot.UIAutomation.Actions.GetDisplayMode:
			// Reads the active viewport only, so with several viewports the answer can differ per
			// viewport.
			actionResult = workspace.GetActiveViewport().DisplayMode.ToString();
			break;
		// The mapping from action names to display types is not one-to-one by name: Simple sets
		// Rendered, FlatShadedWireframe sets HiddenLines, and ShadedEdges sets Shaded; each change
		// applies to the active viewport only.
		case global::devDept.Eyeshot.UIAutomation.Actions.SetDisplayModeSimple:
			workspace.GetActiveViewport().DisplayMode = global::devDept.Eyeshot.displayType.Rendered;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetDisplayModeWireframe:
			workspace.GetActiveViewport().DisplayMode = global::devDept.Eyeshot.displayType.Wireframe;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetDisplayModeFlatShaded:
			workspace.GetActiveViewport().DisplayMode = global::devDept.Eyeshot.displayType.Flat;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetDisplayModeFlatShadedWireframe:
			workspace.GetActiveViewport().DisplayMode = global::devDept.Eyeshot.displayType.HiddenLines;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetDisplayModeShadedEdges:
			workspace.GetActiveViewport().DisplayMode = global::devDept.Eyeshot.displayType.Shaded;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetShadowMode:
			// Shadow settings are read only from the Shaded and Rendered settings objects; in any
			// other display mode the readout is the text of shadowType.None, whatever those
			// objects hold.
			switch (workspace.GetActiveViewport().DisplayMode) {
			case global::devDept.Eyeshot.displayType.Shaded:
				actionResult = workspace.ShadedDisplaySettings.ShadowMode.ToString();
				break;
			case global::devDept.Eyeshot.displayType.Rendered:
				actionResult = workspace.RenderedDisplaySettings.ShadowMode.ToString();
				break;
			default:
				actionResult = global::devDept.Graphics.shadowType.None.ToString();
				break;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetShadowModeNone:
			// Only Shaded and Rendered have a shadow setting here; in other display modes this and
			// the two following shadow actions change nothing and raise no error.
			switch (workspace.GetActiveViewport().DisplayMode) {
			case global::devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.ShadowMode = global::devDept.Graphics.shadowType.None;
				break;
			case global::devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.ShadowMode = global::devDept.Graphics.shadowType.None;
				break;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetShadowModeProjectedGround:
			switch (workspace.GetActiveViewport().DisplayMode) {
			case global::devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.ShadowMode = global::devDept.Graphics.shadowType.ProjectedOnGround;
				break;
			case global::devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.ShadowMode = global::devDept.Graphics.shadowType.ProjectedOnGround;
				break;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetShadowModeAllObjects:
			switch (workspace.GetActiveViewport().DisplayMode) {
			case global::devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.ShadowMode = global::devDept.Graphics.shadowType.AllObjects;
				break;
			case global::devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.ShadowMode = global::devDept.Graphics.shadowType.AllObjects;
				break;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetSilhouettesDrawingMode:
			// Each display mode has its own settings object; a display mode not listed leaves
			// actionResult as the command name instead of a readout.
			switch (workspace.GetActiveViewport().DisplayMode) {
			case global::devDept.Eyeshot.displayType.Wireframe:
				actionResult = workspace.WireframeDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case global::devDept.Eyeshot.displayType.Shaded:
				actionResult = workspace.ShadedDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case global::devDept.Eyeshot.displayType.Rendered:
				actionResult = workspace.RenderedDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case global::devDept.Eyeshot.displayType.Flat:
				actionResult = workspace.FlatDisplaySettings.SilhouettesDrawingMode.ToString();
				break;
			case global::devDept.Eyeshot.displayType.HiddenLines:
				actionResult = workspace.HiddenLines.SilhouettesDrawingMode.ToString();
				break;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingNone:
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingInViewport:
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingToFitSheet:
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingOnlyOnViewEdges:
		{
			// Initial value only satisfies definite assignment; the four outer case labels
			// guarantee the inner switch below always overwrites it.
			silhouettesDrawingType = global::devDept.Eyeshot.silhouettesDrawingType.ToFitSheet;
			switch (result2) {
			case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingNone:
				silhouettesDrawingType = global::devDept.Eyeshot.silhouettesDrawingType.None;
				break;
			case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingInViewport:
				silhouettesDrawingType = global::devDept.Eyeshot.silhouettesDrawingType.InViewport;
				break;
			case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingToFitSheet:
				silhouettesDrawingType = global::devDept.Eyeshot.silhouettesDrawingType.ToFitSheet;
				break;
			case global::devDept.Eyeshot.UIAutomation.Actions.SetSilhouettesDrawingOnlyOnViewEdges:
				silhouettesDrawingType = global::devDept.Eyeshot.silhouettesDrawingType.OnlyOnViewEdges;
				break;
			}
			// The chosen silhouette type goes only into the settings object of the active
			// viewport's current display mode, so switching display mode afterwards shows that
			// mode's own, unchanged setting.
			switch (workspace.GetActiveViewport().DisplayMode) {
			case global::devDept.Eyeshot.displayType.Wireframe:
				workspace.WireframeDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType;
				break;
			case global::devDept.Eyeshot.displayType.Shaded:
				workspace.ShadedDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType;
				break;
			case global::devDept.Eyeshot.displayType.Rendered:
				workspace.RenderedDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType;
				break;
			case global::devDept.Eyeshot.displayType.Flat:
				workspace.FlatDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType;
				break;
			case global::devDept.Eyeshot.displayType.HiddenLines:
				workspace.HiddenLines.SilhouettesDrawingMode = silhouettesDrawingType;
				break;
			}
			break;
		}
		case global::devDept.Eyeshot.UIAutomation.Actions.SetAmbientOcclusionEnabled:
			// Set on the workspace, not per viewport or per display mode.
			workspace.AmbientOcclusion.Enabled = true;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetAmbientOcclusionDisabled:
			workspace.AmbientOcclusion.Enabled = false;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetActionMode:
			// Readout is the enum member name, for example the text Select after
			// SetActionModeSelect.
			actionResult = workspace.ActionMode.ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeNone:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.None;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeSelect:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.Select;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeZoomWindow:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.ZoomWindow;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeZoom:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.Zoom;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeZoomInCursorPlace:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.ZoomInCursorPlace;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModePan:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.Pan;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeOrbit:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.Orbit;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeOrbitFreeHand:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.OrbitFreeHand;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeOrbitCenterScreen:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.OrbitCenterScreen;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeOrbitFreeHandCenterScreen:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.OrbitFreeHandCenterScreen;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeRollClockwise:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.RollClockwise;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeRollCounterclockwise:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.RollCounterclockwise;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetActionModeLookAt:
			workspace.ActionMode = global::devDept.Eyeshot.actionType.LookAt;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetSelectionFilterMode:
			// Readout is the enum text returned by GetSelectionFilter.
			actionResult = workspace.GetSelectionFilter().ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModePoint:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Point);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeEntity:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Entity);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeBlock:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Block);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeSolid:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Solid);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeFaceOrSelectionSet:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.FaceOrSelectionSet);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeFace:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Face);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeMesh:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Mesh);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeMeshFace:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.MeshFace);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModePointCloud:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.PointCloud);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeVertex:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Vertex);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeEdge:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.Edge);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeVertexOrEdge:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.VertexOrEdge);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionFilterModeAll:
			workspace.SetSelectionFilter(global::devDept.Eyeshot.selectionFilterType.All);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetMultipleSelectionEnabled:
			// Readout is built from resource strings looked up by id: a fixed prefix followed by
			// one of two suffixes chosen by MultipleSelection.
			actionResult = ResourceStrings.GetString(984768080) + (workspace.MultipleSelection ? ResourceStrings.GetString(984670895) : ResourceStrings.GetString(984670851));
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetMultipleSelectionEnabled:
			workspace.MultipleSelection = true;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetMultipleSelectionDisabled:
			workspace.MultipleSelection = false;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetAssemblySelectionMode:
			// Readout is the enum text of the current assembly selection type.
			actionResult = workspace.GetAssemblySelection().ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetAssemblySelectionModeLeaf:
			workspace.SetAssemblySelection(global::devDept.Eyeshot.Control.Workspace.assemblySelectionType.Leaf);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetAssemblySelectionModeBranch:
			workspace.SetAssemblySelection(global::devDept.Eyeshot.Control.Workspace.assemblySelectionType.Branch);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetLayout:
			// A workspace that is not a Design has no layout property, so it always reports
			// Single.
			actionResult = ((design == null) ? global::devDept.Eyeshot.viewportLayoutType.Single : design.LayoutMode).ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutSingle:
			// Layout changes go through SetLayout so the viewport count is adjusted before
			// LayoutMode is set; without a Design every layout action does nothing.
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.Single);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutHorizontal2Viewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.Horizontal2Viewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutVertical2Viewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.Vertical2Viewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutHorizontal4Viewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.Horizontal4Viewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutVertical4Viewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.Vertical4Viewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutOnePlusTwoViewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.OnePlusTwoViewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutOnePlusThreeViewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.OnePlusThreeViewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutTwoPlusOneViewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.TwoPlusOneViewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetLayoutThreePlusOneViewports:
			if (design != null) {
				SetLayout(design, global::devDept.Eyeshot.viewportLayoutType.ThreePlusOneViewports);
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetProjectionMode:
			// Reads the camera of the active viewport only.
			actionResult = workspace.GetActiveViewport().Camera.ProjectionMode.ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetProjectionModePerspective:
			workspace.GetActiveViewport().Camera.ProjectionMode = global::devDept.Eyeshot.projectionType.Perspective;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetProjectionModeOrthographic:
			workspace.GetActiveViewport().Camera.ProjectionMode = global::devDept.Eyeshot.projectionType.Orthographic;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.AdjustNearAndFarPlanes:
			// Runs on the workspace with no arguments.
			workspace.AdjustNearAndFarPlanes();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ZoomFit:
			workspace.ZoomFit();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.DraggerControlApply:
			// The null-conditional operator makes this and the other manipulator and
			// clipping-plane calls no-ops when the workspace is not a Design.
			design?.ObjectManipulator.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.DraggerControlCancel:
			design?.ObjectManipulator.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_Edit:
			// Each of the six clipping planes has the same seven actions (Edit, Apply, Cancel,
			// capping on and off, show on and off), and each action touches only its own plane.
			design?.ClippingPlane1.Edit(null, true);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_Apply:
			design?.ClippingPlane1.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_Cancel:
			design?.ClippingPlane1.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_CappingEnable:
			// Capping and ShowPlane are plain property writes on the plane and need the explicit
			// null check instead of the null-conditional call form.
			if (design != null) {
				design.ClippingPlane1.Capping = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_CappingDisable:
			if (design != null) {
				design.ClippingPlane1.Capping = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_ShowEnable:
			if (design != null) {
				design.ClippingPlane1.ShowPlane = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes1_ShowDisable:
			if (design != null) {
				design.ClippingPlane1.ShowPlane = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_Edit:
			design?.ClippingPlane2.Edit(null, true);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_Apply:
			design?.ClippingPlane2.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_Cancel:
			design?.ClippingPlane2.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_CappingEnable:
			if (design != null) {
				design.ClippingPlane2.Capping = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_CappingDisable:
			if (design != null) {
				design.ClippingPlane2.Capping = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_ShowEnable:
			if (design != null) {
				design.ClippingPlane2.ShowPlane = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes2_ShowDisable:
			if (design != null) {
				design.ClippingPlane2.ShowPlane = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_Edit:
			design?.ClippingPlane3.Edit(null, true);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_Apply:
			design?.ClippingPlane3.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_Cancel:
			design?.ClippingPlane3.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_CappingEnable:
			if (design != null) {
				design.ClippingPlane3.Capping = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_CappingDisable:
			if (design != null) {
				design.ClippingPlane3.Capping = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_ShowEnable:
			if (design != null) {
				design.ClippingPlane3.ShowPlane = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes3_ShowDisable:
			if (design != null) {
				design.ClippingPlane3.ShowPlane = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_Edit:
			design?.ClippingPlane4.Edit(null, true);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_Apply:
			design?.ClippingPlane4.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_Cancel:
			design?.ClippingPlane4.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_CappingEnable:
			if (design != null) {
				design.ClippingPlane4.Capping = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_CappingDisable:
			if (design != null) {
				design.ClippingPlane4.Capping = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_ShowEnable:
			if (design != null) {
				design.ClippingPlane4.ShowPlane = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes4_ShowDisable:
			if (design != null) {
				design.ClippingPlane4.ShowPlane = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_Edit:
			design?.ClippingPlane5.Edit(null, true);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_Apply:
			design?.ClippingPlane5.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_Cancel:
			design?.ClippingPlane5.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_CappingEnable:
			if (design != null) {
				design.ClippingPlane5.Capping = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_CappingDisable:
			if (design != null) {
				design.ClippingPlane5.Capping = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_ShowEnable:
			if (design != null) {
				design.ClippingPlane5.ShowPlane = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes5_ShowDisable:
			if (design != null) {
				design.ClippingPlane5.ShowPlane = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_Edit:
			design?.ClippingPlane6.Edit(null, true);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_Apply:
			design?.ClippingPlane6.Apply();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_Cancel:
			design?.ClippingPlane6.Cancel();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_CappingEnable:
			if (design != null) {
				design.ClippingPlane6.Capping = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_CappingDisable:
			if (design != null) {
				design.ClippingPlane6.Capping = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_ShowEnable:
			if (design != null) {
				design.ClippingPlane6.ShowPlane = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ClippingPlanes6_ShowDisable:
			if (design != null) {
				design.ClippingPlane6.ShowPlane = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetEntitiesCount:
			// Counts all entities in the workspace collection, not only selected ones.
			actionResult = workspace.Entities.Count.ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetSelectedEntitiesCount:
			// Comes from the event-driven counter, not from scanning entities, so it reflects only
			// SelectionChanged events seen since construction.
			actionResult = GetSelectionCount().ToString();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.EntitiesClearSelection:
			// The counter field is not reset here; it changes only through SelectionChanged
			// events.
			workspace.Entities.ClearSelection();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportViewCubeIconEnable:
			// Always the first entry of Viewports2, not the active viewport; other viewports keep
			// their view cube setting.
			workspace.Viewports2[0].ViewCubeIcon.Visible = true;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportViewCubeIconDisable:
			workspace.Viewports2[0].ViewCubeIcon.Visible = false;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportToolBarEnable:
			// Only the first toolbar of the first viewport; the ToolBars actions below change
			// every toolbar of that viewport.
			workspace.Viewports2[0].ToolBars[0].Visible = true;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportToolBarDisable:
			workspace.Viewports2[0].ToolBars[0].Visible = false;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportToolBarsEnable:
			foreach (global::devDept.Eyeshot.Control.ToolBar toolBar3 in workspace.Viewports2[0].ToolBars) {
				toolBar3.Visible = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportToolBarsDisable:
			foreach (global::devDept.Eyeshot.Control.ToolBar toolBar2 in workspace.Viewports2[0].ToolBars) {
				toolBar2.Visible = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportCoordinateSystemIconEnable:
			if (design != null) {
				// Coordinate icon, origin symbol and grid actions go through design.Viewports, so
				// they do nothing on a workspace that is not a Design.
				design.Viewports[0].CoordinateSystemIcon.Visible = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportCoordinateSystemIconDisable:
			if (design != null) {
				design.Viewports[0].CoordinateSystemIcon.Visible = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportOriginSymbolEnable:
			if (design != null) {
				design.Viewports[0].OriginSymbol.Visible = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportOriginSymbolDisable:
			if (design != null) {
				design.Viewports[0].OriginSymbol.Visible = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportGridEnable:
			if (design != null) {
				design.Viewports[0].Grid.Visible = true;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportGridDisable:
			if (design != null) {
				design.Viewports[0].Grid.Visible = false;
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportGridsEnable:
			if (design != null) {
				// Every grid in the first viewport's Grids collection, while the single-grid
				// actions above go through the Grid property.
				foreach (global::devDept.Eyeshot.Control.Grid grid2 in design.Viewports[0].Grids) {
					grid2.Visible = true;
				}
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportGridsDisable:
			if (design != null) {
				foreach (global::devDept.Eyeshot.Control.Grid grid3 in design.Viewports[0].Grids) {
					grid3.Visible = false;
				}
			}
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportAllElementsEnable:
		case global::devDept.Eyeshot.UIAutomation.Actions.ViewportAllElementsDisable:
			{
				// One block serves both actions: visible is true only for
				// ViewportAllElementsEnable, so ViewportAllElementsDisable sets every element
				// below to false.
				bool visible = result2 == global::devDept.Eyeshot.UIAutomation.Actions.ViewportAllElementsEnable;
				// View cube and toolbars are changed for any workspace, while the Design-only
				// elements below are skipped when design is null.
				workspace.Viewports2[0].ViewCubeIcon.Visible = visible;
				foreach (global::devDept.Eyeshot.Control.ToolBar toolBar in workspace.Viewports2[0].ToolBars) {
					toolBar.Visible = visible;
				}
				if (design != null) {
					design.Viewports[0].CoordinateSystemIcon.Visible = visible;
					design.Viewports[0].OriginSymbol.Visible = visible;
					foreach (global::devDept.Eyeshot.Control.Grid grid in design.Viewports[0].Grids) {
						grid.Visible = visible;
					}
				}
				break;
			}
		case global::devDept.Eyeshot.UIAutomation.Actions.Invalidate:
			// Invalidate and Refresh are passed straight to the workspace with no other state
			// change.
			workspace.Invalidate();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.Refresh:
			workspace.Refresh();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.UpdateViewportsSizeAndLocation:
			// Skipped when the workspace is not a Design.
			design?.UpdateViewportsSizeAndLocation();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.ChangeSmallSizeRatioMoving:
			// Fixed value of 0.05 written to the active viewport only.
			workspace.GetActiveViewport().SmallSizeRatioMoving = 0.05;
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionOpaqueColor:
			// FromArgb(alpha, color) keeps the red, green and blue of OrangeRed and replaces only
			// alpha: 255 is fully opaque, while 80 in the next case is about 31 percent opacity
			// (80 / 255).
			workspace.Selection.ColorDynamic = global::System.Drawing.Color.FromArgb(255, global::System.Drawing.Color.OrangeRed);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetSelectionTransparentColor:
			workspace.Selection.ColorDynamic = global::System.Drawing.Color.FromArgb(80, global::System.Drawing.Color.OrangeRed);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetSelectionTransparentColor:
			// ToArgb packs alpha, red, green and blue into one int and the result is formatted
			// with a format string from resources; with alpha 80 the top byte is 0x50, and an
			// opaque color with alpha 255 gives a negative int.
			actionResult = workspace.Selection.ColorDynamic.ToArgb().ToString(ResourceStrings.GetString(984692263));
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetAppearanceOpaqueColor:
			// Same alpha scheme as the dynamic selection color, but with Gold and written to
			// Selection.Color.
			workspace.Selection.Color = global::System.Drawing.Color.FromArgb(255, global::System.Drawing.Color.Gold);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.SetAppearanceTransparentColor:
			workspace.Selection.Color = global::System.Drawing.Color.FromArgb(80, global::System.Drawing.Color.Gold);
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.GetAppearanceTransparentColor:
			actionResult = workspace.Selection.Color.ToArgb().ToString(ResourceStrings.GetString(984692263));
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.TurboModeEnable:
			// Enable and disable write the two ends of the int range, 0 and int.MaxValue, to
			// MaxComplexity, and each change is followed by a bounding box update on the
			// workspace.
			workspace.Turbo.MaxComplexity = 0;
			workspace.UpdateBoundingBox();
			break;
		case global::devDept.Eyeshot.UIAutomation.Actions.TurboModeDisable:
			workspace.Turbo.MaxComplexity = int.MaxValue;
			workspace.UpdateBoundingBox();
			break;
		default:
			// actionResult is cleared before throwing so a later GetActionResult returns null
			// rather than the rejected command; the exception carries no parameter name or
			// message.
			actionResult = null;
			throw new global::System.ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Brings the Design's viewport count to the count the layout needs, trimming from the end or
	/// adding copies built from viewport 0, and only then sets LayoutMode.
	/// </summary>
	private void SetLayout(global::devDept.Eyeshot.Control.Design target, global::devDept.Eyeshot.viewportLayoutType layout) {
		// Starts at the current count so a layout not listed below adds and removes nothing and
		// only sets LayoutMode.
		var num = target.Viewports.Count;
		switch (layout) {
		case global::devDept.Eyeshot.viewportLayoutType.Single:
			num = 1;
			break;
		case global::devDept.Eyeshot.viewportLayoutType.Horizontal2Viewports:
		case global::devDept.Eyeshot.viewportLayoutType.Vertical2Viewports:
			num = 2;
			break;
		case global::devDept.Eyeshot.viewportLayoutType.OnePlusTwoViewports:
		case global::devDept.Eyeshot.viewportLayoutType.TwoPlusOneViewports:
			num = 3;
			break;
		case global::devDept.Eyeshot.viewportLayoutType.Horizontal4Viewports:
		case global::devDept.Eyeshot.viewportLayoutType.Vertical4Viewports:
		case global::devDept.Eyeshot.viewportLayoutType.OnePlusThreeViewports:
		case global::devDept.Eyeshot.viewportLayoutType.ThreePlusOneViewports:
			num = 4;
			break;
		}
		// Removes from the end so viewport 0 is always kept, for example going from 4 viewports to
		// Single removes indices 3, 2 and 1 in that order.
		if (target.Viewports.Count > num) {
			while (target.Viewports.Count > num) {
				target.Viewports.RemoveAt(target.Viewports.Count - 1);
			}
		} else {
			// Viewport 0 is the template for every added viewport, so at least one viewport must
			// already exist when growing.
			var viewport = target.Viewports[0];
			while (target.Viewports.Count < num) {
				// Only the decorations are copied from the template (view cube, coordinate icon,
				// origin symbols, toolbars, grids, legends); nothing else from viewport 0 is set
				// on the new viewport here.
				global::devDept.Eyeshot.Viewport viewport2 = new global::devDept.Eyeshot.Viewport();
				// View cube and coordinate icon are cloned only when present, so a template
				// without them gives a new viewport without them.
				if (viewport.ViewCubeIcon != null) {
					viewport2.ViewCubeIcon = (global::devDept.Eyeshot.Control.ViewCubeIcon)viewport.ViewCubeIcon.Clone();
				}
				if (viewport.CoordinateSystemIcon != null) {
					viewport2.CoordinateSystemIcon = (global::devDept.Eyeshot.Control.CoordinateSystemIcon)viewport.CoordinateSystemIcon.Clone();
				}
				// Each new viewport gets fresh collections holding clones, so it shares no list or
				// element with the template; a template with 2 grids yields a new viewport with 2
				// cloned grids.
				viewport2.OriginSymbols = new global::System.Collections.ObjectModel.ObservableCollection<global::devDept.Eyeshot.Control.OriginSymbol>();
				for (int num2 = 0; num2 < viewport.OriginSymbols.Count; num2++) {
					viewport2.OriginSymbols.Add((global::devDept.Eyeshot.Control.OriginSymbol)viewport.OriginSymbols[num2].Clone());
				}
				viewport2.ToolBars = new global::System.Collections.ObjectModel.ObservableCollection<global::devDept.Eyeshot.Control.ToolBar>();
				for (int num3 = 0; num3 < viewport.ToolBars.Count; num3++) {
					viewport2.ToolBars.Add((global::devDept.Eyeshot.Control.ToolBar)viewport.ToolBars[num3].Clone());
				}
				viewport2.Grids = new global::System.Collections.ObjectModel.ObservableCollection<global::devDept.Eyeshot.Control.Grid>();
				for (int num4 = 0; num4 < viewport.Grids.Count; num4++) {
					viewport2.Grids.Add((global::devDept.Eyeshot.Control.Grid)viewport.Grids[num4].Clone());
				}
				viewport2.Legends = new global::System.Collections.ObjectModel.ObservableCollection<global::devDept.Eyeshot.Control.Legend>();
				for (int num5 = 0; num5 < viewport.Legends.Count; num5++) {
					viewport2.Legends.Add((global::devDept.Eyeshot.Control.Legend)viewport.Legends[num5].Clone());
				}
				// Adding inside the loop raises Viewports.Count each time, for example going from
				// 1 to OnePlusTwoViewports adds two viewports.
				target.Viewports.Add(viewport2);
			}
		}
		// Set last so the layout is applied when the viewport count already matches it.
		target.LayoutMode = layout;
	}

	/// <summary>
	/// Guarded by the null check, so a second call does nothing.
	/// </summary>
	public void Dispose() {
		if (workspace != null) {
			// Removing with a new delegate instance works because delegates compare equal by
			// target and method, so this removes the handler added in the constructor.
			workspace.SelectionChanged -= new global::devDept.Eyeshot.Control.Workspace.SelectionChangedEventHandler(OnSelectionChanged);
			workspace = null;
		}
	}
}
