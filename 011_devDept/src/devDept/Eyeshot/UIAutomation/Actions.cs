namespace devDept.Eyeshot.UIAutomation
{
	/// <summary>
	/// 
	/// </summary>
	/// <exclude />
	public enum Actions
	{
		/// <exclude />
		GetDisplayMode,
		/// <exclude />
		SetDisplayModeRendered,
		/// <exclude />
		SetDisplayModeWireframe,
		/// <exclude />
		SetDisplayModeFlat,
		/// <exclude />
		SetDisplayModeHiddenLines,
		/// <exclude />
		SetDisplayModeShaded,
		/// <exclude />
		GetShadowMode,
		/// <exclude />
		SetShadowModeRealistic,
		/// <exclude />
		SetShadowModePlanar,
		/// <exclude />
		SetShadowModeNone,
		/// <exclude />
		GetSilhouettesDrawingMode,
		/// <exclude />
		SetSilhouettesDrawingModeNever,
		/// <exclude />
		SetSilhouettesDrawingModeAlways,
		/// <exclude />
		SetSilhouettesDrawingModeLastFrame,
		/// <exclude />
		SetSilhouettesDrawingModeImageBased,
		/// <exclude />
		EnableAmbientOcclusion,
		/// <exclude />
		DisableAmbientOcclusion,
		/// <exclude />
		GetActionMode,
		/// <exclude />
		SetActionModeNone,
		/// <exclude />
		SetActionModeZoom,
		/// <exclude />
		SetActionModePan,
		/// <exclude />
		SetActionModeRotate,
		/// <exclude />
		SetActionModeZoomWindow,
		/// <exclude />
		SetActionModeMagnifyingGlass,
		/// <exclude />
		SetActionModeSelectByPick,
		/// <exclude />
		SetActionModeSelectByBox,
		/// <exclude />
		SetActionModeSelectByPolygon,
		/// <exclude />
		SetActionModeSelectVisibleByPick,
		/// <exclude />
		SetActionModeSelectVisibleByPickDynamic,
		/// <exclude />
		SetActionModeSelectVisibleByBox,
		/// <exclude />
		SetActionModeSelectVisibleByPolygon,
		/// <exclude />
		SetActionModeSelectByBoxEnclosed,
		/// <exclude />
		SetActionModeSelectByPolygonEnclosed,
		/// <exclude />
		SetActionModeSelectVisibleByPickLabel,
		/// <exclude />
		GetSelectionFilterMode,
		/// <exclude />
		SetSelectionFilterTypeEntity,
		/// <exclude />
		SetSelectionFilterTypeVertex,
		/// <exclude />
		SetSelectionFilterTypeEdge,
		/// <exclude />
		SetSelectionFilterTypeFace,
		/// <exclude />
		SetSelectionFilterTypeVertexEdge,
		/// <exclude />
		SetSelectionFilterTypeVertexFace,
		/// <exclude />
		SetSelectionFilterTypeEdgeFace,
		/// <exclude />
		SetSelectionFilterTypeVertexEdgeFace,
		/// <exclude />
		SetSelectionFilterSubCurve,
		/// <exclude />
		SetSelectionFilterContour,
		/// <exclude />
		SetSelectionFilterSketchPoint,
		/// <exclude />
		SetSelectionFilterSketchCurves,
		/// <exclude />
		SetSelectionFilterSketchPointAndCurves,
		/// <exclude />
		GetMultipleSelection,
		/// <exclude />
		SetMultipleSelectionOn,
		/// <exclude />
		SetMultipleSelectionOff,
		/// <exclude />
		GetAssemblySelectionMode,
		/// <exclude />
		SetAssemblySelectionModeLeaf,
		/// <exclude />
		SetAssemblySelectionModeBranch,
		/// <exclude />
		GetLayoutMode,
		/// <exclude />
		SetLayoutModeSingleViewport,
		/// <exclude />
		SetLayoutModeTwoViewportsVertical,
		/// <exclude />
		SetLayoutModeTwoViewportsHorizontal,
		/// <exclude />
		SetLayoutModeThreeViewportsWithOneOnLeft,
		/// <exclude />
		SetLayoutModeThreeViewportsWithOneOnTop,
		/// <exclude />
		SetLayoutModeThreeViewportsWithOneOnRight,
		/// <exclude />
		SetLayoutModeThreeViewportsWithOneOnBottom,
		/// <exclude />
		SetLayoutModeFourViewports,
		/// <exclude />
		SetLayoutModeStacked,
		/// <exclude />
		GetCameraProjectionMode,
		/// <exclude />
		SetCameraProjectionModeOrthographic,
		/// <exclude />
		SetCameraProjectionModePerspective,
		/// <exclude />
		AdjustNearAndFarPlanes,
		/// <exclude />
		ZoomFit,
		/// <exclude />
		ObjectManipulatorEnable,
		/// <exclude />
		ObjectManipulatorApply,
		/// <exclude />
		ObjectManipulatorCancel,
		/// <exclude />
		ObjectManipulatorShowTransformationLabelTrue,
		/// <exclude />
		ObjectManipulatorShowTransformationLabelFalse,
		/// <exclude />
		ObjectManipulatorShowDraggedItemOnlyTrue,
		/// <exclude />
		ObjectManipulatorShowDraggedItemOnlyFalse,
		/// <exclude />
		ObjectManipulatorShowOriginalWhileEditingTrue,
		/// <exclude />
		ObjectManipulatorShowOriginalWhileEditingFalse,
		/// <exclude />
		ObjectManipulatorBallActionModeTranslate,
		/// <exclude />
		ObjectManipulatorBallActionModeRotate,
		/// <exclude />
		ObjectManipulatorBallActionModeScale,
		/// <exclude />
		ObjectManipulatorTranslateVisibleTrue,
		/// <exclude />
		ObjectManipulatorTranslateVisibleFalse,
		/// <exclude />
		ObjectManipulatorRotateVisibleTrue,
		/// <exclude />
		ObjectManipulatorRotateVisibleFalse,
		/// <exclude />
		ObjectManipulatorScaleVisibleTrue,
		/// <exclude />
		ObjectManipulatorScaleVisibleFalse,
		/// <exclude />
		ObjectManipulatorSetStyleModeStandard,
		/// <exclude />
		ObjectManipulatorSetStyleModeRings,
		/// <exclude />
		ObjectManipulatorSetStyleModeLarge,
		/// <exclude />
		ClippingPlane1Edit,
		/// <exclude />
		ClippingPlane1Apply,
		/// <exclude />
		ClippingPlane1Cancel,
		/// <exclude />
		ClippingPlane1CappingTrue,
		/// <exclude />
		ClippingPlane1CappingFalse,
		/// <exclude />
		ClippingPlane1ShowPlaneTrue,
		/// <exclude />
		ClippingPlane1ShowPlaneFalse,
		/// <exclude />
		ClippingPlane2Edit,
		/// <exclude />
		ClippingPlane2Apply,
		/// <exclude />
		ClippingPlane2Cancel,
		/// <exclude />
		ClippingPlane2CappingTrue,
		/// <exclude />
		ClippingPlane2CappingFalse,
		/// <exclude />
		ClippingPlane2ShowPlaneTrue,
		/// <exclude />
		ClippingPlane2ShowPlaneFalse,
		/// <exclude />
		ClippingPlane3Edit,
		/// <exclude />
		ClippingPlane3Apply,
		/// <exclude />
		ClippingPlane3Cancel,
		/// <exclude />
		ClippingPlane3CappingTrue,
		/// <exclude />
		ClippingPlane3CappingFalse,
		/// <exclude />
		ClippingPlane3ShowPlaneTrue,
		/// <exclude />
		ClippingPlane3ShowPlaneFalse,
		/// <exclude />
		ClippingPlane4Edit,
		/// <exclude />
		ClippingPlane4Apply,
		/// <exclude />
		ClippingPlane4Cancel,
		/// <exclude />
		ClippingPlane4CappingTrue,
		/// <exclude />
		ClippingPlane4CappingFalse,
		/// <exclude />
		ClippingPlane4ShowPlaneTrue,
		/// <exclude />
		ClippingPlane4ShowPlaneFalse,
		/// <exclude />
		ClippingPlane5Edit,
		/// <exclude />
		ClippingPlane5Apply,
		/// <exclude />
		ClippingPlane5Cancel,
		/// <exclude />
		ClippingPlane5CappingTrue,
		/// <exclude />
		ClippingPlane5CappingFalse,
		/// <exclude />
		ClippingPlane5ShowPlaneTrue,
		/// <exclude />
		ClippingPlane5ShowPlaneFalse,
		/// <exclude />
		ClippingPlane6Edit,
		/// <exclude />
		ClippingPlane6Apply,
		/// <exclude />
		ClippingPlane6Cancel,
		/// <exclude />
		ClippingPlane6CappingTrue,
		/// <exclude />
		ClippingPlane6CappingFalse,
		/// <exclude />
		ClippingPlane6ShowPlaneTrue,
		/// <exclude />
		ClippingPlane6ShowPlaneFalse,
		/// <exclude />
		GetEntitiesCount,
		/// <exclude />
		GetSelectedEntitiesCount,
		/// <exclude />
		ClearSelectedEntities,
		/// <exclude />
		SetViewCubeIconVisibleTrue,
		/// <exclude />
		SetViewCubeIconVisibleFalse,
		/// <exclude />
		SetToolBarVisibleTrue,
		/// <exclude />
		SetToolBarVisibleFalse,
		/// <exclude />
		SetToolBarsVisibleTrue,
		/// <exclude />
		SetToolBarsVisibleFalse,
		/// <exclude />
		SetCoordinateSystemIconVisibleTrue,
		/// <exclude />
		SetCoordinateSystemIconVisibleFalse,
		/// <exclude />
		SetOriginSymbolVisibleTrue,
		/// <exclude />
		SetOriginSymbolVisibleFalse,
		/// <exclude />
		SetGridVisibleTrue,
		/// <exclude />
		SetGridVisibleFalse,
		/// <exclude />
		SetGridsVisibleTrue,
		/// <exclude />
		SetGridsVisibleFalse,
		/// <exclude />
		ShowAllUIElements,
		/// <exclude />
		HideAllUIElements,
		/// <exclude />
		Invalidate,
		/// <exclude />
		Refresh,
		/// <exclude />
		Regen,
		/// <exclude />
		CompileUserInterfaceElements,
		/// <exclude />
		UpdateViewportsSizeAndLocation,
		/// <exclude />
		SetSelectionColorDynamic0xFFFF4500,
		/// <exclude />
		SetSelectionColorDynamic0x50FF4500,
		/// <exclude />
		GetSelectionColorDynamic,
		/// <exclude />
		SetSelectionColor0xFFFFD700,
		/// <exclude />
		SetSelectionColor0x50FFD700,
		/// <exclude />
		GetSelectionColor,
		/// <exclude />
		GetCurrentBlockName,
		/// <exclude />
		SetSelectionAsCurrent,
		/// <exclude />
		OpenCurrentBlock,
		/// <exclude />
		ResetOpenBlocks,
		/// <exclude />
		CloseOpenBlock,
		/// <exclude />
		SetNavigationModeExamine,
		/// <exclude />
		SetNavigationModeWalk,
		/// <exclude />
		SetNavigationModeFly,
		/// <exclude />
		GetNavigationMode
	}
}
