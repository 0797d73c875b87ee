/*
 * Draws a triangle mesh in its hidden-line, flat, isocurve, shadow, normal and selection passes,
 * and tracks which of its faces are selected. Each pass picks one of the cached buffers (drawData,
 * drawSelectedData, drawEdgesData) and decides whether color material is switched on around the
 * draw. Face-level selection lives in SubItemSelections, exposed as FacesSelectionInfo, with one
 * record per instance path. ShouldDrawSelectedFaces and DrawSelectedSubItems read those records to
 * redraw only the marked faces in the selection color over a first full-mesh pass. Picking tests
 * either triangles or edges, depending on display mode, and records a hit with
 * AddSelectedItemLeaf; Regen must run after vertices or triangles change, and ConvertToFastMesh
 * flattens a clone into plain streams.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using static devDept.Eyeshot.Environment;
namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A static triangular surface, also known as static mesh
	/// </summary> 
    public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
	{
		#region Methods
		/// <summary>
		/// Draws the hidden lines material.
		/// </summary>
		/// <param name="data">Render parameters.</param>
		protected internal override void DrawHiddenLinesMaterial( RenderParams data )
		{
			// Any nature outside Plain, Smooth, RichPlain and RichSmooth goes through this type's
			// own DrawHiddenLines, so the color material handling there applies to it; the four
			// listed natures use the base material path.
			if ( HasCustomNormals() )
			{
				DrawHiddenLines( data );
			}
			else 
			{
				base.DrawHiddenLinesMaterial( data );
			}
		}

		protected internal override void DrawHiddenLines( DrawParams data )
		{
			// True for every nature except Plain, Smooth, RichPlain and RichSmooth, as decided by
			// HasCustomNormals.
			bool useDrawData = HasCustomNormals();
			IViewportInternal viewportinternal = data.viewportInternal;

			// The shader is set only for a custom-nature mesh that isn't drawn as selected while
			// hidden lines use more than one color. The same flag guards ResetColorDiffuse at the
			// end, so the set and the reset stay paired.
			bool sdb = useDrawData && !data.Selected && ((IWorkspaceInternal)viewportinternal.parent).HiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor;
			if ( sdb )
				SetShader( data );

			// With face-level selection showing, the whole mesh and its highlighted faces are
			// drawn by DrawSelectedSubItems with DrawSelectedGeometry as the callback, and the
			// method ends here.
			if ( ShouldDrawSelectedFaces( data, SelectionMode ) )
			{
				DrawSelectedSubItems( data, this, Faces, FacesSelectionInfo, DrawSelectedGeometry );
				return;
			}
			else if ( useDrawData )
			{
				// A selected mesh, or hidden lines forced to one color, is drawn through
				// DrawMeshData without turning on the mesh's own color material.
				if ( data.Selected || ((IWorkspaceInternal)viewportinternal.parent).HiddenLines.ColorMethod == hiddenLinesColorMethodType.SingleColor )
				{
					DrawMeshData( data );
				}
				else if ( data.BackFaceColorMethod == backfaceColorMethodType.SingleColor )
				{
					// With a single back-face color, only the front-face ambient follows the
					// material colors, so back faces keep the one color. The mode is put back to
					// Disabled right after the draw so later entities don't inherit it.
					data.RenderContext.ColorMaterialMode = colorMaterialType.FrontFaceAmbient;
					data.RenderContext.Draw( drawData );
					data.RenderContext.ColorMaterialMode = colorMaterialType.Disabled;
				}
				else
				{
					// Otherwise EnableColorMaterial and DisableColorMaterial bracket the draw, so
					// the color material is on only for this mesh.
					EnableColorMaterial( data );
					data.RenderContext.Draw( drawData );
					DisableColorMaterial( data );
				}
			}
			else
				data.RenderContext.Draw( drawData );

			// Reset to viewport color for color material mode
			if ( sdb )
				data.RenderContext.ResetColorDiffuse();

		}

		/// <summary>
		/// Draws the mesh in flat mode.
		/// </summary>
		/// <param name="data">Render parameters.</param>
		protected internal override void DrawFlat( DrawParams data )
		{
			bool useDrawData = HasCustomNormals();
			// Here the flag tests the entity's own Selected property, while the hidden-line path
			// tests data.Selected.
			bool sdb = useDrawData && !Selected;
			if ( sdb )
				SetShader( data );

			if ( ShouldDrawSelectedFaces( data, SelectionMode ) )
			{
				DrawSelectedSubItems( data, this, Faces, FacesSelectionInfo, DrawSelectedGeometry );
				return;
			}
			else if ( useDrawData )
			{
				// The back-face color method is read from the viewport parent's BackfaceSettings
				// here, while the hidden-line path reads data.BackFaceColorMethod.
				if ( data.viewportInternal.parent.BackfaceSettings.ColorMethod == backfaceColorMethodType.SingleColor )
				{
					data.RenderContext.ColorMaterialMode = colorMaterialType.FrontFaceAmbient;
					data.RenderContext.Draw( drawData );
					data.RenderContext.ColorMaterialMode = colorMaterialType.Disabled;
				}
				else
				{
					EnableColorMaterial( data );
					data.RenderContext.Draw( drawData );
					DisableColorMaterial( data );
				}
			}
			else
			{
				data.RenderContext.Draw( drawData );
			}

			// Reset to viewport color for color material mode
			if ( sdb )
				data.RenderContext.ResetColorDiffuse();

		}
		
		/// <summary>
		/// True only when the entity is drawn as selected, its selection mode includes Face, the
		/// draw isn't forced gray and no parent is drawn as selected. In any other case the whole
		/// entity is drawn in its normal selected way.
		/// </summary>
		internal static bool ShouldDrawSelectedFaces( DrawParams data, selectionFilterType selectionMode )
		{
			return !data.ForceGray && !data.ParentSelected && data.Selected && selectionMode.IsSet( selectionFilterType.Face );
		}

		protected internal override void DrawSelected( DrawParams data )
		{
			if ( ShouldDrawSelectedFaces( data, SelectionMode ) )
			{
				DrawSelectedSubItems( data, this, Faces, FacesSelectionInfo, DrawSelectedGeometry );
			}
			else
				DrawSelectedGeometry( data );
		}

		/// <summary>
		/// Works in two passes. First the whole mesh is drawn through drawCallback, which is
		/// skipped when drawing for the halo. Then the faces marked in this instance's
		/// SelectionInfoSubItems are drawn again in the selection color. SubItems[i] belongs to
		/// faces[i], so both must keep the same order and count.
		/// </summary>
		internal static void DrawSelectedSubItems( DrawParams data, ISelectableItem item, EyeshotDisposableCollection<FaceElement> faces,
								   List<SelectionInfoSubItems> selectionInfo, FaceDrawCallback drawCallback )
		{
			// Draw mesh that's selected

			if ( !data.IsDrawingForHalo )
			{
				// For a temporary selection, color writes are off, so the callback writes only
				// depth; the depth-equal test below then lets the face pass overlay exactly the
				// visible surface.
				if ( data.SelectionStatus == selectionStatusType.Temporary )
				{
					data.RenderContext.PushBlendState();
					data.RenderContext.SetState( blendStateType.ColorMaskOff );

					drawCallback( data );

					data.RenderContext.PopBlendState();
				}
				else
				{
					// For other statuses the mesh is drawn in its entity color, and the shader
					// push/pop keeps that color change local to this draw.
					data.RenderContext.PushShader();

					SetEntityColorForSelection( data );

					// Draw mesh with entity color and read depth buffer.
					drawCallback( data );

					data.RenderContext.PopShader();
				}
			}

			// Looks up the record for this instance through data.Parents. A null result means no
			// face of this instance is selected, so only the first pass is drawn.
			var selInfoSubItems = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>( data.Parents, item, null, selectionInfo );
			if ( selInfoSubItems != null )
			{
				// The depth state is pushed so that the DepthTestEqual set below is undone by the
				// pop after the face loop.
				data.RenderContext.PushDepthStencilState();

				// Avoid overwriting the silhouettes of the mesh.
				if ( data.RenderContext.CurrentDepthStencilState != depthStencilStateType.DepthMaskFalse_DepthTestLess &&
					 !data.IsDrawingForHalo )
					data.RenderContext.SetState( depthStencilStateType.DepthTestEqual );

				// The lighting flag is saved here and put back with SetLighting after the face
				// loop, apart from the shader push/pop.
				bool lightingEnabled = data.RenderContext.LightingEnabled();
				data.RenderContext.PushShader();

				SetSelectionColorForSelection( data );

				// Draw only faces that need to update attributes.
				for ( int i = 0; i < selInfoSubItems.SubItems.Length; i++ )
				{
					// A face is drawn only when its flags match the current SelectionStatus, so
					// temporary and permanent selections come out in separate calls. The face's
					// graphicsData must already be compiled, for example by CompileSelectedFace.
					if ( selInfoSubItems.SubItems[ i ].IsFlagSet( data.SelectionStatus ) )
						data.RenderContext.Draw( faces[ i ].graphicsData );
				}

				data.RenderContext.PopShader();
				data.RenderContext.SetLighting( lightingEnabled );
				data.RenderContext.PopDepthStencilState();
			}
		}

		/// <summary>
		/// Compiles selected face data
		/// </summary>
		/// <param name="renderContext">Render context.</param>
		/// <param name="faceData">Face data.</param>
		public void CompileSelectedFace( RenderContextBase renderContext, FaceElement faceData )
		{
			// The face's graphics data is created on its first compile and reused afterwards.
			// Compile then fills it by calling DrawFace with the face's list of triangle indices.
			if ( faceData.graphicsData == null )
			{
				faceData.graphicsData = renderContext.CreateEntityGraphicsData( faceData );
			}

			renderContext.Compile( faceData.graphicsData, DrawFace, faceData.Triangles );
		}

		public void DrawFace( RenderContextBase renderContext, object data )
		{
			// The object is the list of triangle indices handed over by CompileSelectedFace. An
			// empty list draws nothing.
			var triangleList = (List<int>)data;
			if ( triangleList.Count == 0 )
				return;

			Point3D[] verticesCoords;
			// Corners are unrolled three per triangle so each one carries its own normal; for
			// example, a face of 2 triangles gives 6 vertices and 6 normals.
			var normals = new Vector3D[ triangleList.Count * 3 ];

			// The type of the first triangle alone decides which branch is used for every triangle
			// of the face.
			var supportsPerVertex = Triangles[ 0 ] is ITriangleSupportsNormals;
			int v = 0;
			if ( supportsPerVertex )
			{
				verticesCoords = new Point3D[ triangleList.Count * 3 ];

				for ( int i = 0; i < triangleList.Count; i++ )
				{
					IndexTriangle triangle = Triangles[ triangleList[ i ] ];


					int ti = triangle.V1;
					verticesCoords[ v ] = Vertices[ ti ];
					ti = triangle.V2;
					verticesCoords[ v + 1 ] = Vertices[ ti ];
					ti = triangle.V3;
					verticesCoords[ v + 2 ] = Vertices[ ti ];

					// N1 to N3 index into Normals per corner, separately from the vertex indices
					// V1 to V3.
					var st = (ITriangleSupportsNormals)triangle;
						
					ti = st.N1;
					normals[ v++ ] = Normals[ ti ];
					ti = st.N2;
					normals[ v++ ] = Normals[ ti ];
					ti = st.N3;
					normals[ v++ ] = Normals[ ti ];
				}
			}
			else
			{
				verticesCoords = new Point3D[ triangleList.Count * 3 ];

				for ( int i = 0; i < triangleList.Count; i++ )
				{
					IndexTriangle triangle = Triangles[ triangleList[ i ] ];
					// Without per-corner normal indices, Normals holds one normal per triangle.
					// The triangle's own index picks it, and it is repeated on all three corners.
					int normali = triangleList[ i ];

					int ti = triangle.V1;
					verticesCoords[ v ] = Vertices[ ti ];
					ti = triangle.V2;
					verticesCoords[ v + 1 ] = Vertices[ ti ];
					ti = triangle.V3;
					verticesCoords[ v + 2 ] = Vertices[ ti ];

					normals[ v++ ] = Normals[ normali ];
					normals[ v++ ] = Normals[ normali ];
					normals[ v++ ] = Normals[ normali ];
				}
			}

			// Only positions and normals are sent; colors and texture coordinates are passed as
			// null.
			renderContext.DrawTriangles( verticesCoords, normals, null, (System.Drawing.PointF[])null );
		}

		#region DrawForSelection

		/// <summary>
		/// Passed as the callback for DrawSelectedSubItems. Direct3D draws through DrawMeshData,
		/// custom natures use drawSelectedData, and the rest use drawData.
		/// </summary>
		private void DrawSelectedGeometry( DrawParams data )
		{
			if ( data.Direct3D )
			{
				DrawMeshData( data );
			}
			else if ( HasCustomNormals() )
			{
				data.RenderContext.Draw( drawSelectedData );
			}
			else
				data.RenderContext.Draw( drawData );
		}

		/// <summary>
		/// Undefined and every nature other than the four listed return true. That sends the mesh
		/// to the color material and drawSelectedData branches above.
		/// </summary>
		private bool HasCustomNormals()
		{
			return MeshNature != natureType.Plain && MeshNature != natureType.Smooth &&
				   MeshNature != natureType.RichPlain && MeshNature != natureType.RichSmooth;
		}

		#endregion

		protected internal override void DrawWireframe( DrawParams data )
		{
			// No need to do anything here
		}

		protected internal override void DrawIsocurves( DrawParams data )
		{
			// ShouldSkipWireframe stops this draw during the halo pass, and for a selected mesh it
			// may change the wireframe color first.
			if ( ShouldSkipWireframe( data, SelectionMode ) )
				return;

			DrawMeshData( data );
		}

		protected internal override void DrawForShadow( RenderParams data )
		{
			DrawMeshData( data );
		}

		/// <summary>
		/// Length the normals are drawn with: a fiftieth of the bounding box diagonal, worked out
		/// once and kept until the geometry or the box changes.
		/// </summary>
		protected internal double GetNormalLength()
		{
			// Worked out once and cached in helperSize; without a bounding box the length is 1.
			// For example, a box from (0,0,0) to (30,40,0) has a diagonal of 50, which gives a
			// normal length of 1.
			if ( helperSize == null )
				helperSize = BoxMin != null && BoxMax != null ? BoxMin.DistanceTo( BoxMax ) / 50 : 1;

			return helperSize.Value;
		}

		/// <summary>
		/// The box was set from outside: the normal length taken from it is worked out again.
		/// </summary>
		internal override void UpdateBoundingBoxSphere()
		{
			// Only the cached length is dropped here; the next GetNormalLength call derives it
			// again from the current box.
			helperSize = null;
		}

		protected internal override void DrawNormals( DrawParams data )
		{
			double normalLength = GetNormalLength();

			DrawNormalsForNature( data, normalLength );
		}

		internal void DrawNormalsWithLength( DrawParams data, double length )
		{
			DrawNormalsForNature( data, length );
		}

		private void DrawNormalsForNature( DrawParams data, double length )
		{
			// Plain-type natures store one normal per triangle and use DrawNormals. Every other
			// nature indexes normals per vertex, and nothing is drawn when Triangles is null.
			switch ( MeshNature )
			{
				case natureType.Plain:
				case natureType.ColorPlain:
				case natureType.MulticolorPlain:
				case natureType.RichPlain:
					data.RenderContext.DrawNormals( Vertices, Triangles, Normals, length );
					break;

				default:

					if ( Triangles == null )
						return;

					data.RenderContext.DrawNormalsPerVertex( Vertices, Triangles, Normals, length );
					break;
			}
		}

		/// <summary>
		/// Each triangle is drawn in its own false color, and FalseColorIndex goes up once per
		/// triangle, so the picked color maps back to triangle i as a SelectedFace. The constant
		/// AxisZ normal is enough because only the id color is read back.
		/// </summary>
		protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams data )
		{
			for ( int i = 0; i < Triangles.Length; i++ )
			{
				IndexTriangle triangle = Triangles[ i ];

				data.viewportInternal.parent.SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedFace>( data, this, i );
				data.RenderContext.DrawTriangles( new[] {
					Vertices[ triangle.V1 ],
					Vertices[ triangle.V2 ],
					Vertices[ triangle.V3 ] }, Vector3D.AxisZ );
				data.FalseColorIndex++;
			}
		}

		protected internal override void DrawForSelection(GfxDrawForSelectionParams data )
		{
			DrawMeshData( data );
		}

		protected internal override void DrawForSelectionWireframe(GfxDrawForSelectionParams data )
		{
			// With isocurves the base selection drawing is used; otherwise the mesh's edges serve
			// as its wireframe for picking.
			if ( data.Isocurves )
			{
				base.DrawForSelectionWireframe( data );
			}
			else
				DrawEdges( data );
		}

		/// <summary>
		/// Returns true only for the halo pass. As a side effect, a selected mesh not in Entity
		/// mode gets InsideColor as its wireframe color, so callers must call this before they
		/// draw.
		/// </summary>
		internal static bool ShouldSkipWireframe( DrawParams data, selectionFilterType selectionMode )
		{
			if ( data.IsDrawingForHalo )
				return true;

			if ( !data.ForceGray && data.Selected && !selectionMode.IsSet( selectionFilterType.Entity ) )
				// Change wireframe color to ensure the "halo" effect
				data.RenderContext.SetColorWireframe( data.InsideColor );

			return false;
		}

		/// <summary>
		/// Sets the line weight feature for silhouettes.
		/// </summary>
		/// <param name="data">Drawing params.</param>
		protected internal override void SetLineWeightForSilhouettes( DrawSilhouettesParams data )
		{
			// For example, a thickness of 2 with a scale factor of 1.5 gives 3 when the mesh is
			// selected at entity level. With face-level selection the thickness stays 2.
			var lw = data.SilhoThickness;
			// Also lines are selectable on face level outside wireframe mode
			if ( data.Selected && !SelectionMode.IsSet( selectionFilterType.Face ) )
			{
				lw *= data.SelectionLineWeightScaleFactor;
			}

			SetLineWeight( data.RenderContext, lw );
		}

		/// <summary>
		/// Sets the line weight feature for edges.
		/// </summary>
		/// <param name="data">Drawing params.</param>
		protected internal override void SetLineWeightForEdges( DrawParams data )
		{
			// Same scaling rule as for silhouettes, applied to the edge thickness.
			var lw = data.EdgeThickness;

			// Also lines are selectable on face level outside wireframe mode
			if ( data.Selected && !SelectionMode.IsSet( selectionFilterType.Face ) )
			{
				lw *= data.SelectionLineWeightScaleFactor;
			}

			SetLineWeight( data.RenderContext, lw );
		}

		protected internal override void DrawEdges( DrawParams data )
		{
			// LightWeight meshes, meshes with the None edge style and meshes without valid edge
			// buffers draw no edges.
			if ( EdgeStyle != edgeStyleType.None && !LightWeight && drawEdgesData.IsValid() )
			{
				if ( ShouldSkipWireframe( data, SelectionMode ) )
					// No edges with wireframe mode
					return;

				data.RenderContext.Draw( drawEdgesData );
			}
		}

		protected internal override void DrawSilhouettes( DrawSilhouettesParams data )
		{
			if ( LightWeight )
				return;

			// The deduplicated edge list is built on the first silhouette draw and reused
			// afterwards, even when this pass then returns early.
			if ( silhouetteEdges == null )
				silhouetteEdges = Utility.GetEdgesWithoutDuplicates( Triangles, Vertices.Length );

			if ( ShouldSkipWireframe( data, SelectionMode ) )
				// No edges with wireframe mode
				return;

			HiddenLinesView.DrawSilhouetteEdges( this, data );
		}

		#region ApplyMaterial - RemoveMaterial

		/// <summary>
		/// Applies material to mesh texture.
		/// </summary>
		/// <param name="matName">Material name.</param>
		/// <param name="mappingMode">Mapping mode.</param>
		/// <param name="scaleX">Texture scale factor along X direction.</param>
		/// <param name="scaleY">Texture scale factor along Y direction.</param>
		public void ApplyMaterial( string matName, textureMappingType mappingMode, double scaleX, double scaleY )
		{
			// The box is refreshed first so that the boxMin and boxMax fields passed on are
			// current.
			UpdateBoundingBox();
			ApplyMaterial( matName, mappingMode, scaleX, scaleY, boxMin, boxMax );
		}

	/// <summary>
	/// Applies material to mesh texture.
	/// </summary>
	/// <param name="matName">Material name.</param>
	/// <param name="mappingMode">Mapping mode.</param>
	/// <param name="scaleX">Texture scale factor along X direction.</param>
	/// <param name="scaleY">Texture scale factor along Y direction.</param>
	/// <param name="boxMin">Minimum point for box mode.</param>
	/// <param name="boxMax">Maximum point for box mode.</param>
	public void ApplyMaterial( string matName, textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax )
		{
			MaterialName = matName;
			ColorMethod = colorMethodType.byEntity;
			ApplyTextureMapping( mappingMode, scaleX, scaleY, boxMin, boxMax );
		}

		/// <summary>
		/// Applies texture coordinates to each mesh vertex.
		/// </summary>
		/// <param name="mappingMode">Mapping mode.</param>
		/// <param name="scaleX">Texture scale factor along X direction.</param>
		/// <param name="scaleY">Texture scale factor along Y direction.</param>
		public void ApplyTextureMapping( textureMappingType mappingMode, double scaleX, double scaleY )
		{
			// Same box refresh as in ApplyMaterial, since box mapping reads boxMin and boxMax.
			UpdateBoundingBox();
			ApplyTextureMapping( mappingMode, scaleX, scaleY, boxMin, boxMax );
		}

		/// <summary>
		/// Removes material from mesh texture.
		/// </summary>
		public void RemoveMaterial()
		{
			// The material name and the texture coordinates are removed together.
			MaterialName = null;
			RemoveTextureMapping();
		}
		#endregion

		#region Octree
		/// <summary>
		/// The octree of the triangles, made by <see cref="BuildOctree"/>; null when none is built.
		/// </summary>
		private Octree octree;

		/// <summary>
		/// Gets the octree of the triangles made by <see cref="BuildOctree"/>; null when none is built.
		/// </summary>
		public Octree Octree => octree;

		/// <summary>
		/// The edges without duplicates the silhouettes are drawn from, made on the first silhouette draw.
		/// </summary>
		internal IndexLine[] silhouetteEdges;

		/// <summary>
		/// Generates data for octree containment.
		/// </summary> 
		/// <param name="maxNumTriangles">Split stops if the number of triangles is lower that this value. Parameter ignored if 0.</param>
		public void BuildOctree( int maxNumTriangles = 0 )
		{
			// The octree is built from the bounding box, so without one it throws instead of
			// building.
			if ( BoxMin == null || BoxMax == null )
			{
				throw new EyeshotException( StringResources.GetString( 923182167 ) );
			}

			// Replaces any previous octree. DoWork fills it, and a maxNumTriangles of 0 leaves
			// splitting unlimited by triangle count.
			octree = new Octree( this, maxNumTriangles );
			octree.DoWork();
		}

		/// <summary>
		/// Clears the octree data.
		/// </summary> 
		public void ClearOctree()
		{
			octree = null;
		}
		#endregion
		#endregion

		#region SubItem selection

		/// <summary>
		/// One SelectionInfoSubItems per instance path; the parents stack tells apart the same mesh
		/// inserted through different block references.
		/// </summary>
		internal List<SelectionInfoSubItems> FacesSelectionInfo
		{
			get { return SubItemSelections; }
		}

		public bool GetFaceSelection( int faceIndex, Stack<BlockReference> parents = null )
		{
			return SelectionInfoItemBase.IsSubItemSelected<FaceElement>( this, Faces, FacesSelectionInfo, faceIndex, parents );
		}

		/// <summary>
		/// A mesh has no shells, so the shell-indexed overloads always throw.
		/// </summary>
		public bool GetFaceSelection( int shellIndex, int faceIndex, Stack<BlockReference> parents = null )
		{
			throw new EyeshotException( StringResources.GetString( 923182085 ) );
		}

		public void SetFaceSelection( int shellIndex, int faceIndex, bool status, Stack<BlockReference> parents = null )
		{
			throw new EyeshotException( StringResources.GetString( 923182085 ) );
		}

		public void SetFaceSelection( int faceIndex, bool status, Stack<BlockReference> parents = null )
		{
			SelectionInfoSubItems.SetSubItemSelected<FaceElement>( selectionFilterType.Face, faceIndex, status, this, Faces, FacesSelectionInfo, parents );
		}

		public void ClearFacesSelection( Stack<BlockReference> parents = null )
		{
			// A temporary record built from parents and this mesh serves as the search key. Only
			// that instance's record is removed, and nothing happens when none exists.
			var index = SelectedItemBase.IndexOfItem<SelectionInfoSubItems>( new SelectionInfoSubItems( parents, this ), FacesSelectionInfo );
			if ( index >= 0 )
				FacesSelectionInfo.RemoveAt( index );
		}

		public void ClearFacesSelectionForAllInstances()
		{
			// Removes the face selection of every instance at once.
			FacesSelectionInfo.Clear();
		}

		#region overrides on entity

		internal override bool IsSelected( Stack<BlockReference> parents, selectionStatusType status )
		{
			// Entity mode defers to the base class. Face mode counts as selected when any face of
			// this instance has a flag matching the status. Any other mode gives false.
			switch ( SelectionMode )
			{
				case selectionFilterType.Entity:
					return base.IsSelected( parents, status );
				case selectionFilterType.Face:
					SelectionInfoSubItems selInfoSubItems;
					// The count check skips the search when no face is selected anywhere.
					if ( FacesSelectionInfo.Count > 0 &&
						 SelectionInfoItem.TryFindItemIn( parents, this, FacesSelectionInfo, out selInfoSubItems ) )
						return SelectionInfoSubItems.IsAnySelected( selInfoSubItems.SubItems, status );
					break;
			}

			return false;
		}

		#endregion

		#region FaceCollection

		/// <summary>
		/// Gets a FaceCollection representing the faces of the mesh.
		/// </summary>
		public FaceCollection Faces
		{
			get { return Faces3; }
			set
			{
				// Every face selection record is cleared because its indices would otherwise point
				// into the replaced collection.
				Faces3 = value;
				FacesSelectionInfo.Clear();
			}
		}

		/// <summary>
		/// Returns a Boolean that indicates if any face and its vertices is selected.
		/// </summary>
		/// <returns>True if any face is selected.</returns>
		public bool IsAnyFaceSelected()
		{
			return SelectionInfoSubItems.IsAnySelected( FacesSelectionInfo );
		}

		internal override List<SelectionInfoSubItems> GetSelectionInfoItems()
		{
			return FacesSelectionInfo;
		}

		#endregion

		internal override int GetSubItemCount()
		{
			// Without faces the base count is used; with faces, each face is one sub-item.
			if ( Faces == null )
				return base.GetSubItemCount();
			else
				return Faces.Count;
		}

		public void ResetSelectionMode()
		{
			// Falls back to Entity mode only when no face is selected in any instance.
			if ( !IsAnyFaceSelected() )
				SelectionMode = selectionFilterType.Entity;
		}

		#endregion

		public override void Dispose()
		{
			base.Dispose();
			// Besides the base cleanup, the edge and selected-draw buffers are released and the
			// face collection is emptied.
			if ( drawEdgesData != null )
				drawEdgesData.Dispose();

			if ( drawSelectedData != null )
				drawSelectedData.Dispose();

			if ( Faces != null )
				Faces.Clear();
		}

		#region Zoom window
		protected internal override bool InsideOrCrossingFrustum( FrustumParams data )
		{
			// In wireframe without internal wires, triangles are not tested, and picking relies on
			// the edges in IntersectEdgeOrIsoline.
			if ( !EvaluateIntersectTriangles( data ) )
				return false;

			if ( UtilityEx.InsideOrCrossingFrustum( data, Vertices, Triangles ) )
			{
				AddSelectedItemLeaf( data );
				return true;
			}

			return false;
		}

		protected internal override bool InsideOrCrossingScreenPolygon( ScreenPolygonParams data )
		{
			if ( !EvaluateIntersectTriangles( data ) )
				return false;

			if ( UtilityEx.AnyTriangleInsideScreenPolygon( Vertices, Triangles, data ) )
			{
				AddSelectedItemLeaf( data );
				return true;
			}
			return false;
		}
		#endregion

		#region ThroughPoint
		protected internal override bool ThroughTriangle( FrustumParams data )
		{
			if ( UtilityEx.InsideOrCrossingFrustum( data, Vertices, Triangles ) )
			{
				AddSelectedItemLeaf( data );
				return true;
			}
			return false;
		}

		protected internal override bool ThroughTriangleScreenPolygon( ScreenPolygonParams data )
		{
			if ( UtilityEx.AnyTriangleInsideScreenPolygon( Vertices, Triangles, data ) )
			{
				AddSelectedItemLeaf( data );
				return true;
			}
			return false;
		}
		#endregion

		#region edges intersection
		protected override bool EvaluateIntersectEdges( FrustumParams data )
		{
			// This is the exact opposite of EvaluateIntersectTriangles, so for any data exactly
			// one of the two tests runs.
			return data.DisplayMode == displayType.Wireframe
				    && !data.workspaceInternal.Wireframe.ShowInternalWires;
		}

		protected override bool EvaluateIntersectTriangles( FrustumParams data )
		{
			return data.DisplayMode != displayType.Wireframe
				   || data.workspaceInternal.Wireframe.ShowInternalWires;
		}

		internal override bool IntersectEdgeOrIsoline( FrustumParams data )
		{
			if ( !EvaluateIntersectEdges( data ) )
				return false;

			// A non-null Transformation is applied to both endpoints before each test; with null,
			// the vertices are tested as stored.
			var tr = data.Transformation;
			if ( tr == null )
				foreach ( IndexLine edge in Edges )
				{
					// The first edge that is inside or crossing records the hit and ends the scan.
					if ( Utility.IsSegmentInsideOrCrossing( data.Frustum, new Segment3D( Vertices[ edge.V1 ], Vertices[ edge.V2 ] ) ) )
					{
						AddSelectedItemLeaf( data );
						return true;
					}
				}
			else
				foreach ( IndexLine edge in Edges )
				{
					if ( Utility.IsSegmentInsideOrCrossing( data.Frustum, new Segment3D(
						( tr * Vertices[ edge.V1 ] ),
						( tr * Vertices[ edge.V2 ] ) ) ) )
					{
						AddSelectedItemLeaf( data );
						return true;
					}
				}
			return false;
		}

		internal override bool IntersectEdgeOrIsolineScreenPolygon( ScreenPolygonParams data )
		{
			if ( !EvaluateIntersectEdges( data ) )
				return false;

			var tr = data.Transformation;
			if ( tr == null )
				foreach ( IndexLine edge in Edges )
				{
					// Same scan as the frustum version, but each segment is tested against the
					// screen polygon.
					if ( UtilityEx.IsSegmentInScreenPolygon( Vertices[ edge.V1 ], Vertices[ edge.V2 ], data ) )
					{
						AddSelectedItemLeaf( data );
						return true;
					}
				}
			else
				foreach ( IndexLine edge in Edges )
				{
					if ( UtilityEx.IsSegmentInScreenPolygon( ( tr * Vertices[ edge.V1 ] ), ( tr * Vertices[ edge.V2 ] ), data ) )
					{
						AddSelectedItemLeaf( data );
						return true;
					}
				}
			return false;
		}
		#endregion

		#region Regeneration

		/// <summary>
		/// This method must be called everytime the triangles or the vertices are modified. This method performs some basic mesh calculations and optimizations
		/// to be able to display the mesh propertly.
		/// </summary>
		/// <param name="data">Regeneration parameters.</param>
		public override void Regen( RegenParams data )
		{
			// Nature is inferred from the current triangles first; an Undefined result throws
			// before anything else is computed.
			InferNature();

			if ( nature == natureType.Undefined )
				throw new EyeshotException( StringResources.GetString( 923182065 ) );

			// Normals and edges are computed only when their caches are null, so repeated Regen
			// calls reuse them.
			if ( cachedNormals == null )
				UpdateNormals();

			if ( edgeLines == null )
				ComputeEdges();

			// Faces are cleared only when none is selected, which keeps the face-selection indices
			// valid.
			if ( Faces != null )
				Faces.ClearIfNotSelected( FacesSelectionInfo );

			base.Regen( data );
		}

		internal void ComputeUniqueEdges( bool force )
		{
			// force overrides the LightWeight skip, so a lightweight mesh can still get its
			// adjacency counts.
			if ( force || !LightWeight )
				AdjacencyCounts = Utility.GetUniqueEdges( Triangles, Vertices.Length );
		}

		#region Convert Mesh to FastMesh
		/// <summary>
		/// Converts the current instance to a FastMesh.
		/// </summary>
		/// <param name="indexed">Will index the triangles when converted into a FastMesh data structure.</param>
		/// <param name="dynamic">The vertex buffer will frequently change.</param>
		public
			FastMesh ConvertToFastMesh( bool indexed = true, bool dynamic = false )
		{
			// An empty mesh returns an empty FastMesh without cloning anything.
			if ( _vertices.Length == 0 )
				return new FastMesh( new Point3D[ 0 ], new IndexTriangle[ 0 ], null, false );

			FastMesh fastMesh;
			// The work is done on a clone, so Compact and UpdateNormals below leave this mesh as
			// it is.
			Mesh meshToBeConverted = (Mesh)Clone();

			Point3D[] newVertices;
			// A positive result adopts the compacted vertices. Normals are then recomputed,
			// averaged for indexed output and per triangle otherwise.
			if ( Utility.Compact( meshToBeConverted.Vertices, meshToBeConverted.Triangles, out newVertices ) > 0 )
			{
				meshToBeConverted.Vertices = newVertices;
				meshToBeConverted.NormalAveragingMode = indexed ? normalAveragingType.Averaged : normalAveragingType.PerTriangle;
				// Recomputes normals based on NormalAveragingMode
				meshToBeConverted.UpdateNormals();
			}

			// The point type of this mesh's first vertex decides the color or UV stream for the
			// whole conversion.
			bool hasColor = _vertices[ 0 ] is PointRGB;
			bool hasNormalsAndUv = _vertices[ 0 ] is PointNormalUv;
			// textureCoords stream used only for storing Uv
			float[] textureCoordinates = null;
			// colors stream used only for storing rgb colors
			byte[] colorsStream = null;

			// Non-indexed output gives each triangle corner its own entries: 9 coordinate floats,
			// 9 color bytes or 6 UV floats per triangle. For example, 2 triangles give 18 floats,
			// 18 bytes or 12 floats.
			if ( !indexed )
			{
				// NOT Indexed

				if ( meshToBeConverted.Normals == null )
					throw new EyeshotException( StringResources.GetString( 923182034 ) );

				if ( hasColor )
					colorsStream = new byte[ meshToBeConverted.Triangles.Length * 9 ];
				else if ( hasNormalsAndUv )
					textureCoordinates = new float[ meshToBeConverted.Triangles.Length * 6 ];

				float[] verticesCoords = new float[ meshToBeConverted.Triangles.Length * 9 ];
				// i walks the coordinate stream 9 per triangle, while j walks the color stream 9
				// or the UV stream 6 per triangle.
				int i = 0;
				int j = 0;

				foreach ( var triangle in meshToBeConverted.Triangles )
				{
					var v = meshToBeConverted.Vertices[ triangle.V1 ];
					verticesCoords[ i++ ] = (float)v.X;
					verticesCoords[ i++ ] = (float)v.Y;
					verticesCoords[ i++ ] = (float)v.Z;
					var w = meshToBeConverted.Vertices[ triangle.V2 ];
					verticesCoords[ i++ ] = (float)w.X;
					verticesCoords[ i++ ] = (float)w.Y;
					verticesCoords[ i++ ] = (float)w.Z;
					var x = meshToBeConverted.Vertices[ triangle.V3 ];
					verticesCoords[ i++ ] = (float)x.X;
					verticesCoords[ i++ ] = (float)x.Y;
					verticesCoords[ i++ ] = (float)x.Z;

					if ( hasColor )
					{
						var vRgb = (PointRGB)v;
						colorsStream[ j++ ] = vRgb.R;
						colorsStream[ j++ ] = vRgb.G;
						colorsStream[ j++ ] = vRgb.B;

						var wRgb = (PointRGB)w;
						colorsStream[ j++ ] = wRgb.R;
						colorsStream[ j++ ] = wRgb.G;
						colorsStream[ j++ ] = wRgb.B;

						var xRgb = (PointRGB)x;
						colorsStream[ j++ ] = xRgb.R;
						colorsStream[ j++ ] = xRgb.G;
						colorsStream[ j++ ] = xRgb.B;
					}
					else if ( hasNormalsAndUv && v is PointNormalUv )
					{
						var vNormalsUv = (PointNormalUv)v;
						textureCoordinates[ j++ ] = (float)vNormalsUv.U;
						textureCoordinates[ j++ ] = (float)vNormalsUv.V;

						var wNormalsUv = (PointNormalUv)w;
						textureCoordinates[ j++ ] = (float)wNormalsUv.U;
						textureCoordinates[ j++ ] = (float)wNormalsUv.V;

						var xNormalsUv = (PointNormalUv)x;
						textureCoordinates[ j++ ] = (float)xNormalsUv.U;
						textureCoordinates[ j++ ] = (float)xNormalsUv.V;
					}
					else if ( hasNormalsAndUv )
					{
						// Rich triangles carry their own texture indices T1 to T3 into
						// TextureCoords, separate from the vertex indices.
						RichTriangle rt = triangle as RichTriangle;
						if ( rt != null )
						{
							var t1 = meshToBeConverted.TextureCoords[ rt.T1 ];
							textureCoordinates[ j++ ] = t1.X;
							textureCoordinates[ j++ ] = t1.Y;
							var t2 = meshToBeConverted.TextureCoords[ rt.T2 ];
							textureCoordinates[ j++ ] = t2.X;
							textureCoordinates[ j++ ] = t2.Y;
							var t3 = meshToBeConverted.TextureCoords[ rt.T3 ];
							textureCoordinates[ j++ ] = t3.X;
							textureCoordinates[ j++ ] = t3.Y;
						}
						else
						{
							RichSmoothTriangle rst = triangle as RichSmoothTriangle;
							if ( rst != null )
							{
								var t1 = meshToBeConverted.TextureCoords[ rst.T1 ];
								textureCoordinates[ j++ ] = t1.X;
								textureCoordinates[ j++ ] = t1.Y;
								var t2 = meshToBeConverted.TextureCoords[ rst.T2 ];
								textureCoordinates[ j++ ] = t2.X;
								textureCoordinates[ j++ ] = t2.Y;
								var t3 = meshToBeConverted.TextureCoords[ rst.T3 ];
								textureCoordinates[ j++ ] = t3.X;
								textureCoordinates[ j++ ] = t3.Y;
							}
						}
					}
				}

				i = 0;
				float[] normals = new float[ meshToBeConverted.Triangles.Length * 9 ];

				// Plain natures repeat one normal per triangle on its three corners, and Smooth
				// natures read the three per-corner normal indices.
				switch ( meshToBeConverted.MeshNature )
				{
					case natureType.Plain:
					case natureType.RichPlain:
						// Normals are associated per triangle even if using method UpdateNormals()
						if ( meshToBeConverted.Triangles.Length != meshToBeConverted.Normals.Length )
							throw new EyeshotException( StringResources.GetString( 923181997 ) );

						for ( int index = 0; index < meshToBeConverted.Normals.Length; index++ )
						{
							var n = meshToBeConverted.Normals[ index ];

							normals[ i ] = (float)n.X;
							normals[ i + 1 ] = (float)n.Y;
							normals[ i + 2 ] = (float)n.Z;
							normals[ i + 3 ] = (float)n.X;
							normals[ i + 4 ] = (float)n.Y;
							normals[ i + 5 ] = (float)n.Z;
							normals[ i + 6 ] = (float)n.X;
							normals[ i + 7 ] = (float)n.Y;
							normals[ i + 8 ] = (float)n.Z;
							i += 9;
						}
						break;
					case natureType.Smooth:
					case natureType.RichSmooth:
						foreach ( SmoothTriangle st in meshToBeConverted.Triangles )
						{
							var n = meshToBeConverted.Normals[ st.N1 ];
							normals[ i ] = (float)n.X;
							normals[ i + 1 ] = (float)n.Y;
							normals[ i + 2 ] = (float)n.Z;
							n = meshToBeConverted.Normals[ st.N2 ];
							normals[ i + 3 ] = (float)n.X;
							normals[ i + 4 ] = (float)n.Y;
							normals[ i + 5 ] = (float)n.Z;
							n = meshToBeConverted.Normals[ st.N3 ];
							normals[ i + 6 ] = (float)n.X;
							normals[ i + 7 ] = (float)n.Y;
							normals[ i + 8 ] = (float)n.Z;
							i += 9;
						}

						break;
				}

				// Texture coordinates and colors never both exist here, because a color vertex
				// skips the UV branches.
				if ( textureCoordinates != null )
					fastMesh = new FastMesh( verticesCoords, (int[])null, normals, textureCoordinates, false );
				else
					fastMesh = new FastMesh( verticesCoords, (int[])null, normals, colorsStream, false );
			}
			else
			{
				// Indexed
				float[] normals = null;
				// Indexed output has one entry per vertex: 3 coordinate floats, 3 color bytes, or
				// 2 UV floats plus 3 normal floats.
				if ( hasColor )
					colorsStream = new byte[ meshToBeConverted.Vertices.Length * 3 ];
				else if ( hasNormalsAndUv || ( meshToBeConverted.TextureCoords != null && meshToBeConverted.TextureCoords.Length == meshToBeConverted.Vertices.Length ) )
				{
					textureCoordinates = new float[ meshToBeConverted.Vertices.Length * 2 ];
					normals = new float[ meshToBeConverted.Vertices.Length * 3 ];
				}

				int i = 0;
				int j = 0;
				var vertices = new float[ meshToBeConverted.Vertices.Length * 3 ];
				foreach ( var vertex in meshToBeConverted.Vertices )
				{
					vertices[ i ] = (float)vertex.X;
					vertices[ i + 1 ] = (float)vertex.Y;
					vertices[ i + 2 ] = (float)vertex.Z;

					if ( hasColor )
					{
						var vertexRgb = (PointRGB)vertex;
						colorsStream[ i ] = vertexRgb.R;
						colorsStream[ i + 1 ] = vertexRgb.G;
						colorsStream[ i + 2 ] = vertexRgb.B;
					}
					else if ( hasNormalsAndUv )
					{
						var vertexNormalsUv = (PointNormalUv)vertex;
						normals[ i ] = (float)vertexNormalsUv.Nx;
						normals[ i + 1 ] = (float)vertexNormalsUv.Ny;
						normals[ i + 2 ] = (float)vertexNormalsUv.Nz;

						// j moves 2 per vertex while i moves 3, so the two streams stay aligned
						// per vertex.
						textureCoordinates[ j++ ] = (float)vertexNormalsUv.U;
						textureCoordinates[ j++ ] = (float)vertexNormalsUv.V;
					}
					else
					if ( meshToBeConverted.TextureCoords != null && meshToBeConverted.TextureCoords.Length == meshToBeConverted.Vertices.Length )
					{
						// Looses UV per triangle vertex fidelity but can texture with imported textures
						textureCoordinates[ j++ ] = meshToBeConverted.TextureCoords[ i / 3 ].X;
						// i / 3 is the current vertex index. This branch runs only when there are
						// exactly as many texture coordinates as vertices.
						textureCoordinates[ j++ ] = meshToBeConverted.TextureCoords[ i / 3 ].Y;
					}

					i += 3;
				}

				i = 0;
				// Triangles are flattened to three vertex indices each, in V1, V2, V3 order.
				int[] triangles = new int[ meshToBeConverted.Triangles.Length * 3 ];
				foreach ( var triangle in meshToBeConverted.Triangles )
				{
					triangles[ i ] = triangle.V1;
					triangles[ i + 1 ] = triangle.V2;
					triangles[ i + 2 ] = triangle.V3;
					i += 3;
				}

				// Unless the points carry their own normals, per-vertex averaged normals are
				// computed from the compacted clone and overwrite any normals array made above.
				if ( !hasNormalsAndUv )
				{
					// computed with PER_VERTEX method (indexed) => original mesh converted might have faceted normals 
					// (AveragingMode = PerTriangle) or normals computed with PER_VERTEX_DUPLICATED method (with new vertices duplicated for angle)
					var tempNormals = ComputeAveragedNormals( meshToBeConverted.Vertices, meshToBeConverted.Triangles, false );

					i = 0;
					normals = new float[ tempNormals.Length * 3 ];
					foreach ( var n in tempNormals )
					{
						normals[ i ] = (float)n.X;
						normals[ i + 1 ] = (float)n.Y;
						normals[ i + 2 ] = (float)n.Z;
						i += 3;
					}
				}

				if ( textureCoordinates != null )
					fastMesh = new FastMesh( vertices, triangles, normals, textureCoordinates, dynamic );
				else if ( colorsStream != null )
					fastMesh = new FastMesh( vertices, triangles, normals, colorsStream, dynamic );
				else
					fastMesh = new FastMesh( vertices, triangles, normals, dynamic );
			}

			// Attributes come from the clone, which carries this mesh's attributes.
			fastMesh.CopyAttributes( meshToBeConverted );

			// FastMesh has an existing coordinates precalculated, so let's not waste time calculating that all over
			if ( boxMin != null && boxMax != null )
			{
				// The box is taken from this mesh, so the new FastMesh starts with bounds and a
				// bounding sphere without recomputing them.
				fastMesh.boxMin = (Point3D)boxMin.Clone();
				fastMesh.boxMax = (Point3D)boxMax.Clone();
				fastMesh.UpdateBoundingBoxSphere();

				// Avoid regeneration, only compile
				fastMesh.RegenMode = regenType.CompileOnly;
			}

			return fastMesh;
		}
		#endregion

		#endregion

		#region BIM	

		internal override void CollectIgesEntities( System.Collections.Generic.IList<Entity2> items, BlockKeyedCollection blocks, ref int counter )
		{
			// The counter is passed by ref, so the numbering continues across items and across
			// entities. Each item is prepared with this mesh's layer name before it is numbered.
			foreach ( Entity2 ifcRepresentationItem in CreateExportItems() )
			{
				ifcRepresentationItem.Prepare( ref counter, LayerName );
				ifcRepresentationItem.AssignNumber( ref counter );

				ifcRepresentationItem.CollectInto( items );
			}
		}

		internal override Entity2[] CreateExportItems()
		{
			// Each mesh triangle becomes one Triangle entity with this mesh's attributes, and the
			// first item of its own export is kept.
			int totTriangles = Triangles.Length;
			Entity2[] faces = new Entity2[ totTriangles ];

			for ( int i = 0; i < totTriangles; i++ )
			{
				var triangle = Triangles[ i ];
				var face = new Triangle( Vertices[ triangle.V1 ], Vertices[ triangle.V2 ], Vertices[ triangle.V3 ] );
				face.CopyAttributes( this );

				faces[ i ] = face.CreateExportItems()[ 0 ];
			}

			return faces;
		}
		#endregion
	}
}
