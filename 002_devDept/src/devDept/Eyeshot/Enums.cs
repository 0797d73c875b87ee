using System;

namespace devDept.Eyeshot
{
		/// <summary>
		/// Objects that report changes of visibility expose them through this interface.
		/// Subscribers use the VisibleChangedEventHandler delegate declared below.
		/// </summary>
		public interface INotifyVisibleChanged
		{
				event VisibleChangedEventHandler VisibleChanged;
		}

		/// <summary>
		/// Selection is asked per instance: GetSelection takes the stack of enclosing
		/// BlockReference entities, while the last two members act on every instance together.
		/// Selected and Selectable are separate settable properties, and nothing in this contract
		/// ties one to the other.
		/// </summary>
		public interface ISelectableItem
		{
				bool Selected { get; set; }

				bool Selectable { get; set; }
				
				/// <summary>
				/// Obsolete is applied without the error flag, so callers still compile, with a
				/// warning. GetSelection has the same optional parameter, so a call moves over by
				/// changing only the method name.
				/// </summary>
				[Obsolete("use GetSelection(parents) instead.")]
				bool IsSelected(System.Collections.Generic.Stack<Entities.BlockReference> parents = null);

				bool GetSelection(System.Collections.Generic.Stack<Entities.BlockReference> parents = null);
				
				bool IsAnyInstanceSelected();

				void ClearSelectionForAllInstances();
		}

		/// <summary>
		/// Backed by a byte, with Shape as 0, Unifont as 1 and BigFont as 2. If the value is stored
		/// as a byte, reordering the members changes what stored data means.
		/// </summary>
		internal enum ShapeFileType : byte
		{
				Shape,
				Unifont,
				BigFont
		}

		/// <summary>
		/// Follows the sender-plus-arguments shape of the standard .NET event pattern and is used
		/// by VisibleChanged in INotifyVisibleChanged.
		/// </summary>
		public delegate void VisibleChangedEventHandler(object sender, VisibleChangedEventArgs e);

		#region devDept.Eyeshot

		///<summary>Specifies the available actions that the user can perform on Viewports (using mouse buttons, mouse wheel, or keyboard).  </summary>
		public enum actionType
		{
				/// <summary>
				/// Values are implicit, 0 to 15 in declaration order across both lines, with None
				/// as 0 and therefore the default. Adding a member anywhere but at the end
				/// renumbers every later action.
				/// </summary>
				None, Zoom, Pan, Rotate, ZoomWindow, MagnifyingGlass, SelectByPick, SelectByBox, SelectByPolygon, SelectVisibleByPick, SelectVisibleByPickDynamic, SelectVisibleByBox, SelectVisibleByPolygon, SelectByBoxEnclosed,
				SelectByPolygonEnclosed, SelectVisibleByPickLabel,
				SelectByFloodFill,
				Select,
				SelectByPolygonVisibleOnly,
				WindowSelect,
				AnnotationWindow,
				AnnotationWindowPolygon,
				CircleZoom,
				CrossingDeselect,
				CrossingSelect,
				SelectEnclosedByPick,
				SelectNoZoomNoPanNoRotate,
				SelectPlane,
				SelectSingleByPick,
				SelectVisibleByFrustum,
				SelectWindowPolygon,
				WindowDeselect,
				ZoomToFit,
		}

		///<summary>Defines the visibility mode for the attributes of BlockReference entities.  </summary>
		public enum attributeReferenceVisibilityType
		{
				/// <summary>Attributes are hidden.</summary>
				Off,
				/// <summary>Attributes are visible only for BlockReference entities in whose definition is marked as "Enabled" the property 'AttributeDefinition.Constant'.</summary>
				Normal,
				/// <summary>Attributes are always visible.</summary>
				On,
				FirstThenUndefined,
		}

		///<summary> Specifies the outcome of performing a boolean operation on geometry.  </summary>    
		public enum booleanFailureType
		{
				///<summary>The geometry has no intersection, no operations are performed and the Entity is not returned as an out argument.</summary>
				NotIntersecting,

				///<summary>The geometry has intersections and the boolean operation completed unsuccessfully due to poor geometry, abnormal curvature and other possible conditions that can impair the result. The Entity is not returned as an output argument.</summary>
				Failed,

				///<summary>The geometry has intersections and the boolean operation has completed successfully. The Entity is returned as an out argument and can be used by a Mesh.</summary>
				Success
		}

		///<summary>Specifies how <see cref="CollisionDetection"/> tells whether two entities collide.</summary>
		public enum collisionCheckType
		{
				///<summary>The oriented bounding boxes of the entities overlap.</summary>
				OB,

				///<summary>The oriented bounding boxes overlap and then the triangles of the entities intersect.</summary>
				Accurate,

				///<summary>The triangles of the entities intersect, found through their octrees.</summary>
				SubdivisionTree,

				///<summary>The oriented bounding boxes overlap and then the triangles intersect, found through the octrees.</summary>
				OBWithSubdivisionTree
		}

		/// <summary>
		/// Explicit values run from 0 to 6. The first three match displayType by name and number
		/// (Wireframe 0, Shaded 1, Rendered 2), so a numeric cast between the two types keeps those
		/// three. The values 3 and 4 mean Flat and HiddenLines in displayType but colour modes
		/// here.
		/// </summary>
		public enum colorType
		{
				///<summary>Geometry is drawn in wireframe. Lines and edges take color (if set) from the object. Planar mesh's facets are drawn as polygons if the displayMode is set to displayType.Flat.</summary>
				Wireframe = 0,

				///<summary>Geometry is drawn using OpenGL lighting and depthbuffering. Vertices take color (if set) from TriangleMesh or PointCloudDense objects. Lines and edges take color (if set) from the object.</summary>
				Shaded = 1,

				///<summary>Like shaded drawing with the possibility to assign materials making geometry look like actually metallic, wood, rubber and so on.</summary>
				Rendered = 2,

				/// <summary> Geometry is drawn in wireframe and the selected entities are drawn in the color ccSelection. Entities are shaded using (in case of selection) the ffMaterial.Ambient and ffMaterial.Diffuse of the Fin Factory. </summary>
				ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected = 3,

				/// <summary>The aspect is like Shaded, while the shading does not depend on the lights placed in the scene (Viewport.PaintLights). The front facing surfaces are drawn with the ffMaterial.Ambient and ffMaterial.Diffuse of the Fin Factory and the back-facing surfaces are drawn with the bfMaterial.Diffuse of the Back Factory. Selected entities are drawn in the color ccSelection.</summary>
				ColorFrontMaterialAmbientAndDiffuse = 4,

				/// <summary>The aspect is like Shaded, while the shading does not depend on the lights placed in the scene (Viewport.PaintLights). The front facing surfaces are drawn with the ffMaterial.Ambient of the Fin Factory and the back-facing surfaces are drawn with the material bfMaterial.Ambient of the Back Factory. Selected entities are drawn in the color ccSelection.</summary>
				ColorFrontMaterialAmbient = 5,

				/// <summary>Like ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected but mode uses the ffMaterial.Ambient instead of ffMaterial.Ambient and ffMaterial.Diffuse.</summary>
				ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected = 6,
				White,
				Color,
				ColorByColorInsideSelectionColorOutside,
				ColorByMaterialInsideSelectionMaterialOutside,
				UsedColor,
		}

		///<summary>Defines the position of the coordinate system origin symbol in the viewport's window.</summary>
		public enum coordinateSystemPositionType
		{
				/// <summary>At the top-left corner of the window.</summary>
				TopLeft = 0,

				/// <summary>At the top-right corner of the window.</summary>
				TopRight = 1,

				/// <summary>At the bottom-left corner of the window.</summary>
				BottomLeft = 2,

				/// <summary>At the bottom-right corner of the window.</summary>
				BottomRight = 3
		}

		///<summary>Defines all available mouse cursors to be shown when the mouse pointer is over a Viewport. </summary>
		public enum cursorType
		{
				/// <summary>
				/// Values are explicit and not contiguous: 15 to 18 have no member, so a loop over
				/// 0 to 31 meets unnamed values.
				/// </summary>
				Default = 0,

				ZoomWindow = 1,

				Zoom = 2,

				Pan = 3,
				Rotate = 4,
				Pick = 5,
				Cross = 6,
				Arrow = 7,
				Hand = 8,
				Help = 9,
				AppStarting = 10,
				IBeam = 11,
				No = 12,
				UpArrow = 13,
				Wait = 14,
				/// <summary>
				/// Each Pan name shares its value with a Scroll name, for example PanEast and
				/// ScrollE are both 19. ToString on such a value can return either name, and the
				/// two names cannot both be case labels in one switch.
				/// </summary>
				PanEast = 19,
				ScrollE = 19,
				PanNE = 20,
				ScrollNE = 20,
				PanNorth = 21,
				ScrollN = 21,
				PanNW = 22,
				ScrollNW = 22,
				PanSE = 23,
				ScrollSE = 23,
				PanSouth = 24,
				ScrollSouth = 24,
				PanSW = 25,
				ScrollSW = 25,
				PanWest = 26,
				ScrollW = 26,
				/// <summary>
				/// The sizing cursors continue at 27 to 31, after the shared pan and scroll values
				/// end at 26.
				/// </summary>
				SizeAll = 27,
				SizeNESW = 28,
				SizeNS = 29,
				SizeNWSE = 30,
				SizeWE = 31
		}

		///<summary>Specifies how geometry is drawn.  </summary>    
		public enum displayType : byte
		{
				///<summary>Geometry is drawn in wireframe. Lines and edges take color (if set) from the object. Planar mesh's facets are drawn as polygons if the displayMode is set to displayType.Flat.</summary>
				Wireframe = 0,

				///<summary>Geometry is drawn using OpenGL lighting and depthbuffering. Vertices take color (if set) from TriangleMesh or PointCloudDense objects. Lines and edges take color (if set) from the object.</summary>
				Shaded = 1,

				///<summary>Like shaded drawing with the possibility to assign materials making geometry look like actually metallic, wood, rubber and so on.</summary>
				Rendered = 2,

				///<summary>Like shaded drawing but shading does not depend on the lights placed in the scene (Viewport.PaintLights). The front facing surfaces are drawn with their color (ffMaterial.Diffuse) and the shading result is the flat color. The back-facing surfaces are drawn with their back faces colors (bfMaterial.Diffuse).</summary>
				Flat = 3,

				///<summary>Only front facing surfaces are drawn using OpenGL lighting and depthbuffering. Back-facing surfaces are not drawn. Vertices take color (if set) from TriangleMesh or PointCloudDense objects. Lines and edges take color (if set) from the object.</summary>
				HiddenLines = 4
		}

		/// <summary> Specifies the color to be used to draw lines or edges in a colorType.Shaded viewport. </summary>
		public enum edgeColorMethodType
		{
				/// <summary>Colors the edges (if any) with the color ccEdge. The lines are colored with their Entity.Color.</summary>
				SingleColor = 0,

				///<summary>Colors the surface pass(es), edges (if any) and lines with their Entity.Color.</summary>
				EntityColor,
				UseEntityColor,
				ByEntity,
				EdgeColor,
		}

		/// <summary> Specifies the color to be used to draw front faces of planar meshes in a colorType.Shaded viewport. </summary>
		public enum flatColorMethodType
		{
				///<summary>Colors the front faces with their Entity.Color.</summary>
				EntityColor,

				///<summary>Colors the front faces with the corresponding ffMaterial.Diffuse.</summary>
				EntityMaterial,
				TransparentMaterial,
		}

		/// <summary> Specifies the color to be used to draw visible lines in displayType.HiddenLines. </summary>
		public enum hiddenLinesColorMethodType
		{
				///<summary>Colors the visible lines edges (if any) with the color ccEdge. The lines are colored with their Entity.Color.</summary>
				SingleColor,

				///<summary>Colors the surface pass(es), visible edges (if any) and visible lines with their Entity.Color.</summary>
				EntityColor,

				///<summary>Colors the surface pass(es) with their ffMaterial.Diffuse, visible edges (if any) and visible lines with their Entity.Color.</summary>				
				EntityMaterial,
				ObjectColorForEdges,
				ObjectMaterial,
				UseMaterial,
				ByEntity,
		}

		/// <summary> Specifies the drawing mode. </summary>
		public enum operatingType
		{
				///<summary> All geometry is drawn. Since lines and edges are as well a part of the geometry, they get drawn taking into account the displayOverlappingEdges and displayOverlappingLines properties and are clipped. </summary>
				Geometry,

				///<summary> Only surfaces are drawn, edges and lines are disregarded. </summary>
				GeometryAndEdges,

				///<summary> Only edges and lines are drawn, surfaces are disregarded. </summary>
				Edges,

				///<summary> Only boundign boxes are drawn, geometry and surfaces are disregarded. Useful for large models to acquire speed. </summary>
				Boxes
		}

		///<summary>Defines the style of origin symbol. </summary>
		public enum originSymbolStyleType
		{
				///<summary> A little ball is showed where the lines of the three axes meet. The ball actually contracts or expands itself to stay always at the same distance from the viewer. </summary>
				Ball = 0,

				///<summary> A little coordinate system is showed where the lines of the three axes meet. The color of the X, Y and Z axes lines is red, green and blue respectively embedding a number 0, 1 or 2 in their middle. These numbers refer to X, Y and Z ordinal number for each of the axis. The coordinate system actually contracts or expands itself to stay always at the same distance from the viewer. </summary>
				CoordinateSystem,
		}

		///<summary>Defines which renderer to use. Chose between OpenGL or Direct3D.</summary>
		public enum rendererType
		{
				///<summary>The Open Graphics Library technology is used.</summary>
				OpenGL,

				///<summary>The Direct3D technology is used.</summary>
				Direct3D
		}

		///<summary>Specifies the type of the rotation's center.</summary>
		public enum rotationCenterType
		{
				///<summary>Rotation's center is the geometric center of the viewport.</summary>
				ViewportCenter,

				///<summary>Rotation's center is the point where the mouse left button is pressed. If no entity is there or if orthographic projection is being used the viewport center is taken instead. </summary>
				CursorLocation,

				///<summary>Rotation's center is a point whose coordinates are specified by the programmer. See also propertyName rotationCenter.</summary>
				Point
		}

		///<summary>Specifies the type of the rotation of a Viewport. </summary>
		public enum rotationType
		{
				///<summary>Axis of rotation changes during the motion. Motion is not restrained to any axis. </summary>
				Trackball,

				///<summary>Axis of rotation is vertical. Only the first transformation is applied to the camera's position and the remaining ones to the camera's target. </summary>
				Turntable
		}

		/// <summary>
		/// Values are single bits (1, 2, 4, 8), so Vertex | Face gives 10. Without the Flags
		/// attribute, ToString prints such a combination as "10". No member is 0, so a
		/// default-initialised field matches no name.
		/// </summary>
		public enum selectionFilterType
		{
				Entity = 1,
				Vertex = 2,
				Edge = 4,
				Face = 8,
				Curve = 16,
				CompositeCurveSubCurves = 32,
				SubCurve = 64,
				Region = 128,
				RegionContours = 256,
				RegionCurves = 512,
				RegionSubContours = 1024,
				Contour = 2048,
				SubContour = 4096,
				Sketch = 8192,
				SketchCurve = 16384,
				SketchProfile = 32768,
				SketchPoint = 65536,
				SelectByEntity = 131072,
				SelectByNames = 262144,
				SelectByBlock = 524288,
				SelectByCurve = 1048576,
				SelectByEverything = 2097152,
				SelectByFace = 4194304,
				SelectByMesh = 8388608,
				SelectBySegment = 16777216,
				SelectByVertex = 33554432,
				Default = Entity,
		}

		///<summary>Defines the selection state of an entity instance.</summary>    
		[Flags]
		public enum selectionStatusType
		{
				/// <summary>
				/// Because of Flags, a status can be Permanent | Temporary (3). Test a bit with a
				/// mask or HasFlag, since a check for == Permanent is false for 3.
				/// </summary>
				None = 0,

				Permanent = 1,

				Temporary = 2,
				Unselected = None,
				NotSelected = None,
				Static = Permanent,
				Selected = Permanent,
				Dynamic = Temporary,
				Highlighted = Temporary,
				DynamicSelected = Temporary,
				TemporarySelected = Temporary,
				BlockContainer = 4,
				FirstLevelOnly = 8,
				Full = 16,
				Unknown = 32,
		}

		///<summary> Method used to draw silhouettes in Viewport.Rendered rendering mode. </summary>
		public enum silhoDataType
		{
				///<summary> Each silhouette is rendered as a series of one or more connected glLines, of any length. </summary>
				LineStrip,

				///<summary> Each silhouette is rendered as a pair of vertices determining a single glLines. </summary>
				LineList,

				///<summary> The silhouette is rendered as a single polygon with a stencil buffer. Requires a stencil buffer and the StencilTest to be enabled. </summary>
				TriangleList
		}

		/// <summary> Specifies when silhouettes must be drawn in Viewport.Rendered rendering mode. </summary>
		public enum silhouettesDrawingType
		{
				/// <summary> If set, silhouettes are never drawn. </summary>
				Never,

				/// <summary> If set, silhouettes are always drawn. </summary>
				Always,

				/// <summary> If set, silhouettes are drawn just after orbit rotations. </summary>
				LastFrame,
				None,
				Image,
				DrawHidden,
				NoSilhouettes,
				ObjectSpace,
		}

		///<summary>Defines various mappings for texture planning. </summary>
		public enum textureMappingType : byte
		{
				///<summary>Plate map.</summary>
				Plate,

				///<summary>Cubic map. </summary>
				Cubic,

				///<summary>Cylindrical map.</summary>
				Cylindrical,

				///<summary>Spherical map.</summary>
				Spherical
		}

		///<summary>Defines all the standard views. </summary>
		public enum viewType : byte
		{
				///<summary>Front view (looking at the X-Y plane).</summary>
				Front,

				///<summary>Right view (looking at the Y-Z plane).</summary>
				Right,

				///<summary>Rear view (looking at the -X-Y plane).</summary>
				Rear,

				///<summary>Left view (looking at the -Y-Z plane).</summary>
				Left,

				///<summary>Top view (looking at the X-Y plane).</summary>
				Top,

				///<summary>Bottom view (looking at the -X-Y plane).</summary>
				Bottom,

				///<summary>Homonymous view. Direction of view is defined by the eye and target properties of the active layout.</summary>
				Isometric,

				///<summary>Homonymous view. Direction of view is defined by the eye and target properties of the active layout.</summary>
				Dimetric,

				///<summary>Homonymous view. Direction of view is defined by the eye and target properties of the active layout.</summary>
				Trimetric,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceBottom,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceRight,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceTop,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceLeft,

				///<summary>Virtual view. Like right but slightly rotated about the origin lines.</summary>
				vcRightFaceBottom,

				///<summary>Virtual view. Like right but slightly rotated about the origin lines.</summary>
				vcRightFaceRight,

				///<summary>Virtual view. Like right but slightly rotated about the origin lines.</summary>
				vcRightFaceTop,

				///<summary>Virtual view. Like right but slightly rotated about the origin lines.</summary>
				vcRightFaceLeft,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceBottom,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceRight,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceTop,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceLeft,

				///<summary>Virtual view. Like left but slightly rotated about the origin lines.</summary>
				vcLeftFaceBottom,

				///<summary>Virtual view. Like left but slightly rotated about the origin lines.</summary>
				vcLeftFaceRight,

				///<summary>Virtual view. Like left but slightly rotated about the origin lines.</summary>
				vcLeftFaceTop,

				///<summary>Virtual view. Like left but slightly rotated about the origin lines.</summary>
				vcLeftFaceLeft,

				///<summary>Virtual view. Like bottom but slightly rotated about the origin lines.</summary>
				vcBottomFaceBottom,

				///<summary>Virtual view. Like bottom but slightly rotated about the origin lines.</summary>
				vcBottomFaceRight,

				///<summary>Virtual view. Like bottom but slightly rotated about the origin lines.</summary>
				vcBottomFaceTop,

				///<summary>Virtual view. Like bottom but slightly rotated about the origin lines.</summary>
				vcBottomFaceLeft,

				///<summary>Virtual view. Like top but slightly rotated about the origin lines.</summary>
				vcTopFaceBottom,

				///<summary>Virtual view. Like top but slightly rotated about the origin lines.</summary>
				vcTopFaceRight,

				///<summary>Virtual view. Like top but slightly rotated about the origin lines.</summary>
				vcTopFaceTop,

				///<summary>Virtual view. Like top but slightly rotated about the origin lines.</summary>
				vcTopFaceLeft,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceBottomLeft,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceBottomRight,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceTopLeft,

				///<summary>Virtual view. Like front but slightly rotated about the origin lines.</summary>
				vcFrontFaceTopRight,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceBottomLeft,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceBottomRight,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceTopLeft,

				///<summary>Virtual view. Like rear but slightly rotated about the origin lines.</summary>
				vcBackFaceTopRight,

				///<summary>Other view. Actual direction of camera is defined with camera properties at run-time and current view become a previously defined view.</summary>
				Other,
				Back = Rear,
				IsoTopRight = Isometric,
		}


		///<summary>Defines all available layouts for viewports. </summary>
		public enum viewportLayoutType
		{
				///<summary> Layout without predefined viewport positioning. </summary>
				None,

				///<summary> Only one viewport is shown and takes the whole size of Workspace. </summary>
				SingleViewport,

				///<summary> Two viewports are shown with the same width and half the height of Workspace and are vertically positioned one on top of the other. </summary>
				TwoViewportsVertical,

				///<summary> Two viewports are shown with the same height and half the width of Workspace and are horizontally positioned one near the other. </summary>
				TwoViewportsHorizontal,

				///<summary> Three viewports are shown: one with all the height and the left half of width and the others with half the height and the right half of width (vertically placed one on the other). </summary>
				ThreeViewportsWithOneOnLeft,

				///<summary> Three viewports are shown: one with all the width and the top half of height and the others with half the width and the bottom half of  height (horizontally placed one near the other). </summary>
				ThreeViewportsWithOneOnTop,

				///<summary> Three viewports are shown: two with half the height and the left half of width (vertically placed one on the other) and one with all the height and the right half of width. </summary>
				ThreeViewportsWithOneOnRight,

				///<summary> Three viewports are shown: two with half the width and the top half of height (horizontally placed one near the other) and one with all the width and the bottom half of  height. </summary>
				ThreeViewportsWithOneOnBottom,

				///<summary> Four viewports are shown: one quarter of width left (without padding) and one another with the same size located on its right (with half padding) and the others with half the width right (with half padding) and vertically placed one on the other. </summary>
				FourViewports,

				///<summary> Cascade viewports layout.</summary>
				Stacked,
				NoActive,
		}

		/// <summary>
		/// RegenAndBoundingBox equals RegenOnly | BoundingBoxOnly (0x01 | 0x02 = 0x03), so a mask
		/// test for RegenOnly is true for both 0x01 and 0x03. Never is 0x00 and is the default.
		/// </summary>
		public enum waitCursorType
		{
				///<summary>Time-consuming process is never executed asynchronously (not even when the process time is expected to exceed BaseControl.ShortTimeProcess seconds).</summary>
				Never = 0x00,

				///<summary>Show wait cursor only when Regen is running. ShowRegenAsPartialRegen is not affected by this property.</summary>
				RegenOnly = 0x01,

				///<summary>Show wait cursor only when BoundingBox is running.</summary>
				BoundingBoxOnly = 0x02,

				///<summary>Show wait cursor on both Regen and BoundingBox.</summary>
				RegenAndBoundingBox = 0x03
		}

		///<summary>Describes the various statuses of a worker thread executing a time-consuming process asynchronously.</summary>
		public enum workUnitStatus
		{
				/// <summary>The process has been initialized but not started yet.</summary>
				Idle,
				/// <summary>The process is running.</summary>
				InProgress,
				/// <summary>The process got cancelled by the user.</summary>
				Cancelled,
				/// <summary>The process got interrupted during its normal development by an unhandled exception. Error description can be found in the underlying exception's message and stack trace properties that can be retrieved by simply invoking the method getException on the corresponding work unit.</summary>
				Failed,
				/// <summary>The process has been successfully completed.</summary>
				Completed
		}

		///<summary>Defines the available zoom fit methods.</summary>
		public enum zoomFitType
		{
				///<summary>Standard algotithm using the bounding box of the scene.</summary>
				Standard,

				///<summary>The algorithm uses the convex hull of the scene in its whole.</summary>
				ConvexHull,

				///<summary>The algorithm uses the convex hull of the projection of the scene onto the 2D plane perpendicular to the camera (in eye-space).</summary>
				ConvexHull2D,

				///<summary>No automatic zoom fit.</summary>
				None
		}

		///<summary>Defines the zoom style to apply when using the mouse wheel or the Zoom action. </summary>
		public enum zoomStyleType
		{
				///<summary>When zooming, the viewport zoom in or zoom out the geometry while keeping the geometry in the middle of the viewport.</summary>				
				Centered,

				///<summary>When zooming, the viewport zoom in or zoom out the geometry while keeping the same geometric point where the mouse is.</summary>				
				AtCursorLocation,
				NoPivotPoint,
				PivotPointUnderCursor,
		}

		#endregion
}

namespace devDept.Eyeshot.Dicom
{
		/// <summary>
		/// NotDicom is 0, so a DicomVersion that was never assigned reads as NotDicom rather than
		/// as a recognised version.
		/// </summary>
		public enum DicomVersion
		{
				///<summary>Not a DICOM file.</summary>
				NotDicom,
				///<summary>DICOM file, version 3.0.</summary>
				Dicom3, 
				///<summary>Old-type DICOM file, which has no Media Storage SOP Class UID or Media Storage SOP instance UID.</summary>
				DicomOldType,
				///<summary>DICOM file, but the tranfer syntax cannot be recognized</summary>
				DicomUnknownTransferSyntax
				
		}
}
