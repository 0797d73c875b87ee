/*
 * Turns text commands into operations on an Eyeshot environment: ExecuteAction stores the command
 * string in myActionParameter, and ProcessAction parses it into an Actions value and switches on
 * it. The same field then serves as the reply. Get* commands overwrite it with their result, so a
 * caller sends a command and then reads GetStatus. Commands that need a Model do nothing when the
 * environment is some other Environment, and layout commands go through ApplyLayout, which adds or
 * removes viewports. A running selection count is kept from SelectionChanged events until Dispose
 * detaches the handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.UIAutomation;
using devDept.Geometry;
using devDept.Graphics;
using Environment = devDept.Eyeshot.Environment;

/// <summary>
/// Disposable because the constructor subscribes to an environment event that only Dispose removes.
/// </summary>
internal sealed class ViewportAutomationBridge : IDisposable
{
	///<summary>
	/// Initializes the bridge for the given environment.
	///</summary>
	public ViewportAutomationBridge(Environment environment)
	{
		this.myEnvironment = environment;

		// The subscription lets the environment reach this bridge and update its selection count
		// until Dispose unsubscribes.
		this.myEnvironment.SelectionChanged += this.OnSelectionChanged;

		// The as cast leaves myModel null for any Environment that is not a Model; every
		// Model-only case below checks for null or uses ?. before touching it.
		this.myModel = environment as Model;
	}

	/// <summary>
	/// The count starts at zero and reflects only changes seen after construction, so a selection
	/// made before the bridge existed is not included.
	/// </summary>
	public int GetSelectionCount() => this.myItemsSelectedCount;

	private void SetSelectionCount(int value) => this.myItemsSelectedCount = value;

	/// <summary>
	/// Adds the net change per event; for example 3 added and 1 removed moves the count from 5 to
	/// 7. Nothing clamps the value, so a removal of items that were never counted can push it below
	/// zero.
	/// </summary>
	private void OnSelectionChanged(object sender, Environment.SelectionChangedEventArgs e) => this.SetSelectionCount(this.GetSelectionCount() + (e.AddedItems.Count - e.RemovedItems.Count));

	/// <summary>
	/// Returns the last command text unless a Get* case replaced it with a result, or null after a
	/// command that reached the default case.
	/// </summary>
	public string GetStatus() => this.myActionParameter;

	/// <summary>
	/// The command is stored before ProcessAction runs, so a failing action still leaves the field
	/// set to its own text or to null.
	/// </summary>
	public void ExecuteAction(string value)
	{
		this.myActionParameter = value;
		this.ProcessAction();
	}

	private void ProcessAction()
	{
		Actions action;
		// TryParse matches member names case-sensitively and also accepts numeric strings; its
		// bool result is ignored, so on failure action keeps the enum's zero value and the switch
		// runs whichever case has that value.
		Enum.TryParse(this.myActionParameter, out action);

		switch (action)
		{
			case Actions.GetDisplayMode:

				// Overwrites the command text with the result, which is how every Get* case hands
				// its answer to GetStatus.
				this.myActionParameter = this.myEnvironment.GetDisplayMode().ToString();

				break;

			case Actions.SetDisplayModeRendered:

				this.myEnvironment.SetDisplayMode(displayType.Rendered);

				break;

			case Actions.SetDisplayModeWireframe:

				this.myEnvironment.SetDisplayMode(displayType.Wireframe);

				break;

			case Actions.SetDisplayModeFlat:

				this.myEnvironment.SetDisplayMode(displayType.Flat);

				break;

			case Actions.SetDisplayModeHiddenLines:

				this.myEnvironment.SetDisplayMode(displayType.HiddenLines);

				break;

			case Actions.SetDisplayModeShaded:

				this.myEnvironment.SetDisplayMode(displayType.Shaded);

				break;

			case Actions.GetActionMode:

				this.myActionParameter = this.myEnvironment.ActionMode.ToString();

				break;

			case Actions.SetActionModeNone:

				this.myEnvironment.ActionMode = actionType.None;

				break;

			case Actions.SetActionModeZoom:

				this.myEnvironment.ActionMode = actionType.Zoom;

				break;

			case Actions.SetActionModePan:

				this.myEnvironment.ActionMode = actionType.Pan;

				break;

			case Actions.SetActionModeRotate:

				this.myEnvironment.ActionMode = actionType.Rotate;

				break;

			case Actions.SetActionModeZoomWindow:

				this.myEnvironment.ActionMode = actionType.ZoomWindow;

				break;

			case Actions.SetActionModeMagnifyingGlass:

				this.myEnvironment.ActionMode = actionType.MagnifyingGlass;

				break;

			case Actions.SetActionModeSelectByPick:

				this.myEnvironment.ActionMode = actionType.SelectByPick;

				break;

			case Actions.SetActionModeSelectByBox:

				this.myEnvironment.ActionMode = actionType.SelectByBox;

				break;

			case Actions.SetActionModeSelectByPolygon:

				this.myEnvironment.ActionMode = actionType.SelectByPolygon;

				break;

			case Actions.SetActionModeSelectVisibleByPick:

				this.myEnvironment.ActionMode = actionType.SelectVisibleByPick;

				break;

			case Actions.SetActionModeSelectVisibleByPickDynamic:

				this.myEnvironment.ActionMode = actionType.SelectVisibleByPickDynamic;

				break;

			case Actions.SetActionModeSelectVisibleByBox:

				this.myEnvironment.ActionMode = actionType.SelectVisibleByBox;

				break;

			case Actions.SetActionModeSelectVisibleByPolygon:

				this.myEnvironment.ActionMode = actionType.SelectVisibleByPolygon;

				break;

			case Actions.SetActionModeSelectByBoxEnclosed:

				this.myEnvironment.ActionMode = actionType.SelectByBoxEnclosed;

				break;

			case Actions.SetActionModeSelectByPolygonEnclosed:

				this.myEnvironment.ActionMode = actionType.SelectByPolygonEnclosed;

				break;

			case Actions.SetActionModeSelectVisibleByPickLabel:

				this.myEnvironment.ActionMode = actionType.SelectVisibleByPickLabel;

				break;

			case Actions.GetSelectionFilterMode:

				this.myActionParameter = this.myEnvironment.GetSelectionFilterType().ToString();

				break;

			case Actions.SetSelectionFilterTypeEntity:

				this.myEnvironment.SetSelectionFilterType(selectionFilterType.Entity);

				break;

			case Actions.SetSelectionFilterTypeVertex:

				this.myEnvironment.SetSelectionFilterType(selectionFilterType.Vertex);

				break;

			case Actions.SetSelectionFilterTypeEdge:

				this.myEnvironment.SetSelectionFilterType(selectionFilterType.Edge);

				break;

			case Actions.SetSelectionFilterTypeFace:

				this.myEnvironment.SetSelectionFilterType(selectionFilterType.Face);

				break;

			case Actions.GetLayoutMode:

				// Without a Model there is no layout, so the single-viewport name is reported
				// instead of null.
				this.myActionParameter = this.myModel?.LayoutMode.ToString() ?? viewportLayoutType.SingleViewport.ToString();

				break;

			case Actions.SetLayoutModeSingleViewport:

				// Layout changes need Model.Viewports, so they are skipped when the environment is
				// not a Model.
				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.SingleViewport);

				break;

			case Actions.SetLayoutModeTwoViewportsVertical:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.TwoViewportsVertical);

				break;

			case Actions.SetLayoutModeTwoViewportsHorizontal:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.TwoViewportsHorizontal);

				break;

			case Actions.SetLayoutModeThreeViewportsWithOneOnLeft:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.ThreeViewportsWithOneOnLeft);

				break;

			case Actions.SetLayoutModeThreeViewportsWithOneOnTop:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.ThreeViewportsWithOneOnTop);

				break;

			case Actions.SetLayoutModeThreeViewportsWithOneOnRight:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.ThreeViewportsWithOneOnRight);

				break;

			case Actions.SetLayoutModeThreeViewportsWithOneOnBottom:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.ThreeViewportsWithOneOnBottom);

				break;

			case Actions.SetLayoutModeFourViewports:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.FourViewports);

				break;

			case Actions.SetLayoutModeStacked:

				if (this.myModel is not null)
					this.ApplyLayout(this.myModel, viewportLayoutType.Stacked);

				break;

			case Actions.GetCameraProjectionMode:

				// GetCamera is called again in each camera case rather than cached, so the reply
				// reflects the current camera.
				this.myActionParameter = this.myEnvironment.GetCamera().ProjectionMode.ToString();

				break;

			case Actions.SetCameraProjectionModeOrthographic:

				this.myEnvironment.GetCamera().ProjectionMode = projectionType.Orthographic;

				break;

			case Actions.SetCameraProjectionModePerspective:

				this.myEnvironment.GetCamera().ProjectionMode = projectionType.Perspective;

				break;

			case Actions.AdjustNearAndFarPlanes:

				this.myEnvironment.AdjustNearAndFarPlanes();

				break;

			case Actions.ZoomFit:

				this.myEnvironment.ZoomFit();

				break;

			case Actions.ObjectManipulatorApply:

				// The ?. operator makes this a no-op for a non-Model environment; the same holds
				// for every ClippingPlane Edit, Apply and Cancel case.
				this.myModel?.ObjectManipulator.Apply();

				break;

			case Actions.ObjectManipulatorCancel:

				this.myModel?.ObjectManipulator.Cancel();

				break;

			case Actions.ClippingPlane1Edit:

				this.myModel?.ClippingPlane1.Edit();

				break;

			case Actions.ClippingPlane1Apply:

				this.myModel?.ClippingPlane1.Apply();

				break;

			case Actions.ClippingPlane1Cancel:

				this.myModel?.ClippingPlane1.Cancel();

				break;

			case Actions.ClippingPlane1CappingTrue:

				// Property assignments cannot use ?., so the Capping and ShowPlane cases test
				// myModel explicitly instead.
				if (this.myModel is not null)
					this.myModel.ClippingPlane1.Capping = true;

				break;

			case Actions.ClippingPlane1CappingFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane1.Capping = false;

				break;

			case Actions.ClippingPlane1ShowPlaneTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane1.ShowPlane = true;

				break;

			case Actions.ClippingPlane1ShowPlaneFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane1.ShowPlane = false;

				break;

			case Actions.ClippingPlane2Edit:

				this.myModel?.ClippingPlane2.Edit();

				break;

			case Actions.ClippingPlane2Apply:

				this.myModel?.ClippingPlane2.Apply();

				break;

			case Actions.ClippingPlane2Cancel:

				this.myModel?.ClippingPlane2.Cancel();

				break;

			case Actions.ClippingPlane2CappingTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane2.Capping = true;

				break;

			case Actions.ClippingPlane2CappingFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane2.Capping = false;

				break;

			case Actions.ClippingPlane2ShowPlaneTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane2.ShowPlane = true;

				break;

			case Actions.ClippingPlane2ShowPlaneFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane2.ShowPlane = false;

				break;

			case Actions.ClippingPlane3Edit:

				this.myModel?.ClippingPlane3.Edit();

				break;

			case Actions.ClippingPlane3Apply:

				this.myModel?.ClippingPlane3.Apply();

				break;

			case Actions.ClippingPlane3Cancel:

				this.myModel?.ClippingPlane3.Cancel();

				break;

			case Actions.ClippingPlane3CappingTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane3.Capping = true;

				break;

			case Actions.ClippingPlane3CappingFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane3.Capping = false;

				break;

			case Actions.ClippingPlane3ShowPlaneTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane3.ShowPlane = true;

				break;

			case Actions.ClippingPlane3ShowPlaneFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane3.ShowPlane = false;

				break;

			case Actions.ClippingPlane4Edit:

				this.myModel?.ClippingPlane4.Edit();

				break;

			case Actions.ClippingPlane4Apply:

				this.myModel?.ClippingPlane4.Apply();

				break;

			case Actions.ClippingPlane4Cancel:

				this.myModel?.ClippingPlane4.Cancel();

				break;

			case Actions.ClippingPlane4CappingTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane4.Capping = true;

				break;

			case Actions.ClippingPlane4CappingFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane4.Capping = false;

				break;

			case Actions.ClippingPlane4ShowPlaneTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane4.ShowPlane = true;

				break;

			case Actions.ClippingPlane4ShowPlaneFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane4.ShowPlane = false;

				break;

			case Actions.ClippingPlane5Edit:

				this.myModel?.ClippingPlane5.Edit();

				break;

			case Actions.ClippingPlane5Apply:

				this.myModel?.ClippingPlane5.Apply();

				break;

			case Actions.ClippingPlane5Cancel:

				this.myModel?.ClippingPlane5.Cancel();

				break;

			case Actions.ClippingPlane5CappingTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane5.Capping = true;

				break;

			case Actions.ClippingPlane5CappingFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane5.Capping = false;

				break;

			case Actions.ClippingPlane5ShowPlaneTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane5.ShowPlane = true;

				break;

			case Actions.ClippingPlane5ShowPlaneFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane5.ShowPlane = false;

				break;

			case Actions.ClippingPlane6Edit:

				this.myModel?.ClippingPlane6.Edit();

				break;

			case Actions.ClippingPlane6Apply:

				this.myModel?.ClippingPlane6.Apply();

				break;

			case Actions.ClippingPlane6Cancel:

				this.myModel?.ClippingPlane6.Cancel();

				break;

			case Actions.ClippingPlane6CappingTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane6.Capping = true;

				break;

			case Actions.ClippingPlane6CappingFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane6.Capping = false;

				break;

			case Actions.ClippingPlane6ShowPlaneTrue:

				if (this.myModel is not null)
					this.myModel.ClippingPlane6.ShowPlane = true;

				break;

			case Actions.ClippingPlane6ShowPlaneFalse:

				if (this.myModel is not null)
					this.myModel.ClippingPlane6.ShowPlane = false;

				break;

			case Actions.GetEntitiesCount:

				this.myActionParameter = this.myEnvironment.Entities.Count.ToString();

				break;

			case Actions.GetSelectedEntitiesCount:

				// Reports the event-driven counter, not a count read from the environment.
				this.myActionParameter = this.GetSelectionCount().ToString();

				break;

			case Actions.SetViewCubeIconVisibleTrue:

				// Only the first viewport is affected, and indexing [0] throws if Viewports2 is
				// empty.
				this.myEnvironment.Viewports2[0].ViewCubeIcon.Visible = true;

				break;

			case Actions.SetViewCubeIconVisibleFalse:

				this.myEnvironment.Viewports2[0].ViewCubeIcon.Visible = false;

				break;

			case Actions.SetToolBarVisibleTrue:

				// Only the first toolbar is touched; SetToolBarsVisibleTrue and
				// SetToolBarsVisibleFalse below iterate over all of them.
				this.myEnvironment.Viewports2[0].ToolBars[0].Visible = true;

				break;

			case Actions.SetToolBarVisibleFalse:

				this.myEnvironment.Viewports2[0].ToolBars[0].Visible = false;

				break;

			case Actions.SetToolBarsVisibleTrue:

				foreach (var toolBar in this.myEnvironment.Viewports2[0].ToolBars)
					toolBar.Visible = true;

				break;

			case Actions.SetToolBarsVisibleFalse:

				foreach (var toolBar in this.myEnvironment.Viewports2[0].ToolBars)
					toolBar.Visible = false;

				break;

			case Actions.SetCoordinateSystemIconVisibleTrue:

				// Uses Model.Viewports rather than Viewports2, so these icon cases again need
				// myModel to be non-null.
				if (this.myModel is not null)
					this.myModel.Viewports[0].CoordinateSystemIcon.Visible = true;

				break;

			case Actions.SetCoordinateSystemIconVisibleFalse:

				if (this.myModel is not null)
					this.myModel.Viewports[0].CoordinateSystemIcon.Visible = false;

				break;

			case Actions.SetOriginSymbolVisibleTrue:

				if (this.myModel is not null)
					this.myModel.Viewports[0].OriginSymbol.Visible = true;

				break;

			case Actions.SetOriginSymbolVisibleFalse:

				if (this.myModel is not null)
					this.myModel.Viewports[0].OriginSymbol.Visible = false;

				break;

			case Actions.SetGridVisibleTrue:

				if (this.myModel is not null)
					this.myModel.Viewports[0].Grid.Visible = true;

				break;

			case Actions.SetGridVisibleFalse:

				if (this.myModel is not null)
					this.myModel.Viewports[0].Grid.Visible = false;

				break;

			case Actions.SetGridsVisibleTrue:

				if (this.myModel is not null)
				{
					foreach (var grid in this.myModel.Viewports[0].Grids)
						grid.Visible = true;
				}

				break;

			case Actions.SetGridsVisibleFalse:

				if (this.myModel is not null)
				{
					foreach (var grid in this.myModel.Viewports[0].Grids)
						grid.Visible = false;
				}

				break;

			case Actions.ShowAllUIElements:
			case Actions.HideAllUIElements:

				// The two commands share one body; visible is true only for ShowAllUIElements, so
				// one block both shows and hides.
				var visible = action == Actions.ShowAllUIElements;

				this.myEnvironment.Viewports2[0].ViewCubeIcon.Visible = visible;

				foreach (var toolBar in this.myEnvironment.Viewports2[0].ToolBars)
					toolBar.Visible = visible;

				// The view cube and toolbars come from Viewports2 and are always changed, while
				// the Model-only elements are changed only when myModel is set.
				if (this.myModel is not null)
				{
					this.myModel.Viewports[0].CoordinateSystemIcon.Visible = visible;
					this.myModel.Viewports[0].OriginSymbol.Visible = visible;

					foreach (var grid in this.myModel.Viewports[0].Grids)
						grid.Visible = visible;
				}

				break;

			case Actions.Invalidate:

				this.myEnvironment.Invalidate();

				break;

			case Actions.Refresh:

				this.myEnvironment.Refresh();

				break;

			case Actions.UpdateViewportsSizeAndLocation:

				this.myModel?.UpdateViewportsSizeAndLocation();

				break;

			case Actions.SetSmallSizeRatioPerc5:

				// Sets the active viewport's ratio to 0.05.
				this.myEnvironment.GetActiveViewport().SmallSizeRatio = 0.05;

				break;

			case Actions.EnableTurbo:

				// MaxComplexity 0 and Int32.MaxValue are the two values these commands switch
				// between, and UpdateBoundingBox is called after each change.
				this.myEnvironment.Turbo.MaxComplexity = 0;
				this.myEnvironment.UpdateBoundingBox();

				break;

			case Actions.DisableTurbo:

				this.myEnvironment.Turbo.MaxComplexity = Int32.MaxValue;
				this.myEnvironment.UpdateBoundingBox();

				break;

			default:

				// Clearing the field before throwing means GetStatus returns null after a command
				// that reaches this case.
				this.myActionParameter = null;
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Resizes model.Viewports to the count the layout needs, then records the layout; surplus
	/// viewports are dropped and missing ones are built from copies of viewport 0.
	/// </summary>
	private void ApplyLayout(Model model, viewportLayoutType layout)
	{
		// Starting from the current count means Stacked, which sets no count, neither adds nor
		// removes viewports.
		var newViewportsCount = model.Viewports.Count;

		// Defines the newViewportsCount.
		switch (layout)
		{
			case viewportLayoutType.SingleViewport:
				{
					newViewportsCount = 1;
					break;
				}

			case viewportLayoutType.TwoViewportsVertical:
			case viewportLayoutType.TwoViewportsHorizontal:
				{
					newViewportsCount = 2;
					break;
				}

			case viewportLayoutType.ThreeViewportsWithOneOnLeft:
			case viewportLayoutType.ThreeViewportsWithOneOnTop:
			case viewportLayoutType.ThreeViewportsWithOneOnRight:
			case viewportLayoutType.ThreeViewportsWithOneOnBottom:
				{
					newViewportsCount = 3;
					break;
				}

			case viewportLayoutType.FourViewports:
				{
					newViewportsCount = 4;
					break;
				}

			case viewportLayoutType.Stacked:
				break;
		}

		// Removes from the end, so viewport 0 and the lower indexes survive; for example going
		// from 4 to SingleViewport removes indexes 3, 2 and 1.
		if (model.Viewports.Count > newViewportsCount)
		{
			while (model.Viewports.Count > newViewportsCount)
				model.Viewports.RemoveAt(model.Viewports.Count - 1);
		}
		else
		{
			// New viewports copy their decorations from viewport 0, so this needs at least one
			// viewport to exist; going from 1 to FourViewports builds three viewports, each cloned
			// from it.
			var sourceViewport = model.Viewports[0];

			while (model.Viewports.Count < newViewportsCount)
			{
				var newViewport = new Viewport();

				// The icons are cloned only when the source has them, so a missing icon stays null
				// instead of causing a null dereference.
				if (sourceViewport.ViewCubeIcon is not null)
					newViewport.ViewCubeIcon = (ViewCubeIcon)sourceViewport.ViewCubeIcon.Clone();

				if (sourceViewport.CoordinateSystemIcon is not null)
					newViewport.CoordinateSystemIcon = (CoordinateSystemIcon)sourceViewport.CoordinateSystemIcon.Clone();

				// Each new viewport gets its own collections filled with clones, so changing its
				// toolbars or grids later does not alter viewport 0.
				newViewport.OriginSymbols = new ObservableCollection<OriginSymbol>();
				for (var i = 0; i < sourceViewport.OriginSymbols.Count; i++)
					newViewport.OriginSymbols.Add((OriginSymbol)sourceViewport.OriginSymbols[i].Clone());

				newViewport.ToolBars = new ObservableCollection<ToolBar>();
				for (var i = 0; i < sourceViewport.ToolBars.Count; i++)
					newViewport.ToolBars.Add((ToolBar)sourceViewport.ToolBars[i].Clone());

				newViewport.Grids = new ObservableCollection<Grid>();
				for (var i = 0; i < sourceViewport.Grids.Count; i++)
					newViewport.Grids.Add((Grid)sourceViewport.Grids[i].Clone());

				newViewport.Legends = new ObservableCollection<Legend>();
				for (var i = 0; i < sourceViewport.Legends.Count; i++)
					newViewport.Legends.Add((Legend)sourceViewport.Legends[i].Clone());

				model.Viewports.Add(newViewport);
			}
		}

		// The layout is recorded only after the viewport count has been adjusted.
		model.LayoutMode = layout;
	}

	/// <summary>
	/// Repeated calls do nothing once myEnvironment is null; myModel is readonly and keeps its
	/// reference after disposal.
	/// </summary>
	public void Dispose()
	{
		if (this.myEnvironment is not null)
		{
			this.myEnvironment.SelectionChanged -= this.OnSelectionChanged;
			this.myEnvironment = null;
		}
	}

	/// <summary>
	/// Set to null by Dispose, after which any command that reads it throws.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Environment myEnvironment;

	/// <summary>
	/// Null when the environment is not a Model; fixed for the bridge's lifetime.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Model myModel;

	/// <summary>
	/// Changed only by OnSelectionChanged.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Int32 myItemsSelectedCount;

	/// <summary>
	/// Holds the incoming command and is then overwritten with its reply, or with null on an
	/// unknown action.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private String myActionParameter;
}
