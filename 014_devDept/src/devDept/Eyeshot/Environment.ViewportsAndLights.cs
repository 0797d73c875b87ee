/*
 * Builds the per-viewport and scene-wide settings the environment draws with: viewports, cameras,
 * lights, clipping planes, display modes, selection colours, units and startup options. Most
 * per-viewport accessors first call CheckViewports, which throws on an empty list, and then read
 * or write the viewport at the active index. Most setters only store a value and then call
 * UpdateEnvironment. UpdateEnvironment does nothing while SuspendUpdate(true) is in effect.
 * Otherwise it acts only in design mode once a render context exists: it runs the registered
 * design-time handler chain, adjusts near and far planes, runs the restore chain and then
 * invalidates. Several dependency-property callbacks copy the new value into a plain field, which
 * drawing code reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Merges the bounding boxes of EntityList and tempEntityStore into one box and returns the
		/// corners that Utility.GetBoundingBoxCorners yields for it. A box whose bBoxMin.X still
		/// equals double.MaxValue is treated as empty and skipped. If both are empty the returned
		/// list is empty. In some display modes a depth value is passed to ClampOrientationDepth
		/// before the corners are taken.
		/// </summary>
		internal System.Collections.Generic.List<Point3D> ComputeViewportCorners( Viewport vp )
		{
			List<Point3D> corners = new List<Point3D>( 13 );

			List<Point3D> extremes = new List<Point3D>( 2 );

			// One populated box puts 2 points into extremes and both put 4. The min/max over them
			// is the union: (0,0,0)-(1,1,1) with (-2,0,0)-(0,3,0) gives (-2,0,0)-(1,3,1).
			if( EntityList.bBoxMin.X != double.MaxValue )
			{
				extremes.Add( EntityList.bBoxMin );
				extremes.Add( EntityList.bBoxMax );
			}

			if( tempEntityStore.bBoxMin.X != double.MaxValue )
			{
				extremes.Add( tempEntityStore.bBoxMin );
				extremes.Add( tempEntityStore.bBoxMax );
			}

			if( extremes.Count > 0 )
			{
				Utility.ComputeBoundingBox( extremes, out Point3D bBoxMin, out Point3D bBoxMax );

				// The planar-reflection branch takes precedence over the hardware-accelerated one,
				// so a rendered viewport with reflections never reaches GetExtremum.
				if( vp.displayMode == displayType.Rendered && GetRenderedDisplayModeSettings().PlanarReflections )
				{
					Plane p = ComputeReflectionPlane();

					// Mirrors the box maximum across the reflection plane. The depth passed on is
					// the normal coordinate of the point that lies the mirrored point's plane
					// distance along AxisZ from the plane origin.
					Point3D temp = p.Reflect( bBoxMax );

					ClampOrientationDepth( vp, bBoxMin, Vector3D.Dot( p.AxisZ, p.Origin + p.DistanceTo( temp ) * p.AxisZ ) );
				}
				else if( controlData.isHardwareAccelerated && vp.displayMode != displayType.Wireframe )
				{
					// In hardware-accelerated modes other than wireframe, the depth comes from
					// RenderSettings.GetExtremum, using the current orientation, the merged box
					// and the value returned by GetDepthOffset.
					ClampOrientationDepth( vp, bBoxMin, RenderSettings.GetExtremum( GetOrientation(), null, bBoxMin, bBoxMax, GetDepthOffset() ) );
				}

				// Adding BBox corners
				corners.AddRange( Utility.GetBoundingBoxCorners( bBoxMin, bBoxMax ) );
			}

			return corners;
		}

		/// <summary>
		/// Lowers one coordinate of bBoxMin to maxVal when maxVal is smaller: Y for the XY
		/// orientation, Z for XZ. Any other orientation leaves it alone. Example: with XY,
		/// bBoxMin.Y = 5 and maxVal = 2, Y becomes 2; with maxVal = 7 it stays 5.
		/// </summary>
		private void ClampOrientationDepth( Viewport vp, Point3D bBoxMin, double maxVal )
		{
			switch( Orientation )
			{
				case orientationType.XY:
				{
					if( maxVal < bBoxMin.Y )
					{
						bBoxMin.Y = maxVal;
					}

					break;
				}

				case orientationType.XZ:
				{
					if( maxVal < bBoxMin.Z )
					{
						bBoxMin.Z = maxVal;
					}

					break;
				}
			}
		}

        /// <summary>
        /// Recomputes the entity bounding box only when EntityList.needsUpdate is set. The wait
        /// cursor is shown only for the RegenAndBoundingBox and OnBoundingBoxUpdate modes. The
        /// cursor state is saved before the update so the same cursor can be put back afterwards.
        /// </summary>
        internal void UpdateWithWaitCursor()
        {
	        if( EntityList.needsUpdate )
	        {
		        CursorContainer targetCursor = SaveCursorState();
		        
		        if( WaitCursorMode2 == waitCursorType.RegenAndBoundingBox || WaitCursorMode2 == waitCursorType.OnBoundingBoxUpdate )
		        {
			        ApplyCursorType( cursorType.Wait );
		        }

		        EntityList.UpdateBoundingBox();

		        if( WaitCursorMode2 == waitCursorType.RegenAndBoundingBox || WaitCursorMode2 == waitCursorType.OnBoundingBoxUpdate )
		        {
			        RestoreCursor2( targetCursor );
		        }
	        }
        }
		internal ViewportList GetViewports()
		{
			return viewports;
		}

		/// <summary>
		/// Replaces the viewport list and moves the logical-child link from the old list to the new
		/// one. The equality and reinit flags are computed before the field is overwritten, because
		/// both compare against the old list.
		/// </summary>
		internal void SetViewports( ViewportList value )
		{
			if( viewports != null )
				RemoveLogicalChild( viewports );

			AddLogicalChild( value );

			bool equal = ( viewports == value );
			// True only when a non-null, empty old list is replaced by a non-empty one, for
			// example 0 viewports replaced by 2. Initialization then runs on the new list once it
			// has been assigned.
			bool recvInit = ( ( viewports != null ) && ( value != null ) && viewports.Count == 0 && value.Count > 0 );

			viewports = value;

			if( recvInit )
				InitializeViewports();

			viewports.SetParentEnvironment( this );

			// The handler is attached only when a different list instance arrives, so assigning
			// the same list again does not subscribe twice.
			if( !equal )
				viewports.CollectionChanged += ( s, e ) =>
				{
					// Keeps every added or removed viewport in sync as a logical child of the
					// environment. Replace, Move and Reset actions are not mirrored here.
					switch( e.Action )
					{
						case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
							foreach( System.Windows.Media.Visual item in e.NewItems )
								AddLogicalChild( item );
							break;
						case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
							foreach( System.Windows.Media.Visual item in e.OldItems )
								RemoveLogicalChild( item );
							break;
					}

					// While selection is locked, list changes update logical children only. In
					// design mode without a render context, a change also triggers OnLoaded to
					// create one.
					if( !SelectionLocked )
					{
						if( IsDesignMode() && renderContext == null )
							OnLoaded( this, null );

						if( e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove )
							RawViewportsListChanged();
					}
				};
		}
		private bool IsAlwaysEnabled()
		{
			return true;
		}

		/// <summary>
		/// Clears the list before InitializeViewports refills it, then refreshes. Running them in
		/// the other order would refresh against the old viewports.
		/// </summary>
		private void ResetViewports()
		{
			GetViewports().Clear();
			InitializeViewports();
			UpdateEnvironment();
		}

		internal int GetActiveViewportIndex()
		{
			return activeViewportIndex;
		}

		/// <summary>
		/// The range check runs only when a list exists and selection is not locked; otherwise any
		/// integer, including a negative one, is stored. With 3 viewports, 3 throws and 2 is
		/// accepted.
		/// </summary>
		internal void SetActiveViewportIndex( int value )
		{
			if( viewports != null && !SelectionLocked )
			{
				if( value >= GetViewports().Count || value < 0 )
					throw new EyeshotException( ResourceStrings.ActiveViewIndexBetweenCountAndZero );
			}

			activeViewportIndex = value;
		}

		/// <summary>
		/// Returns null instead of throwing when the stored index is at or past the end of the
		/// list, for example after viewports were removed.
		/// </summary>
		private Viewport GetActiveViewport()
		{
			if( GetActiveViewportIndex() < GetViewports().Count )
				return GetViewports()[ GetActiveViewportIndex() ];
			else
				return null;
		}

		/// <summary>
		/// Sets viewports for design time
		/// </summary>
		/// <param name="func">Code executed at design time to set all viewports properties</param>
		public void SetViewportsForDesignTime( DesignTimeFuncHandler func )
		{
			// Only the first registration takes effect; once designTimeFuncHandler holds a
			// delegate, later calls are ignored.
			if( designTimeFuncHandler == null )
				AddDesignTimeViewportHandler( func );
		}

		/// <summary>
		/// Restores the view saved with SetViewportsForDesignTime. Useful to restore model's initial state for further designer modifications.
		/// </summary>
		/// <param name="func">Code executed at design time to restore viewports state</param>
		public void RestoreViewportsForDesignTime( DesignTimeFuncHandler func )
		{
			if( designTimeRefreshHandler == null )
				AddRestoreViewportHandler( func );
		}

		/// <summary>
		/// Lock-free add: builds the combined delegate from a snapshot and stores it only if the
		/// field still holds that snapshot. If another thread changed the field in between,
		/// CompareExchange returns the newer value and the loop retries with it.
		/// </summary>
		private void AddDesignTimeViewportHandler( DesignTimeFuncHandler value )
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler current = designTimeFuncHandler;
			do
			{
				old = current;
				DesignTimeFuncHandler loc = ( DesignTimeFuncHandler )Delegate.Combine( old, value );
				current = System.Threading.Interlocked.CompareExchange<DesignTimeFuncHandler>( ref designTimeFuncHandler, loc, old );
			} while( current != old );
		}

		/// <summary>
		/// Same retry loop as the add, using Delegate.Remove. Removing a delegate that is not in
		/// the chain leaves the field unchanged.
		/// </summary>
		private void RemoveDesignTimeViewportHandler( DesignTimeFuncHandler value )
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler current = designTimeFuncHandler;
			do
			{
				old = current;
				DesignTimeFuncHandler loc = ( DesignTimeFuncHandler )Delegate.Remove( old, value );
				current = System.Threading.Interlocked.CompareExchange<DesignTimeFuncHandler>( ref designTimeFuncHandler, loc, old );
			} while( current != old );
		}		
		
		/// <summary>
		/// Same lock-free pattern as AddDesignTimeViewportHandler, but for the restore chain stored
		/// in designTimeRefreshHandler.
		/// </summary>
		private void AddRestoreViewportHandler( DesignTimeFuncHandler value )
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler current = designTimeRefreshHandler;
			do
			{
				old = current;
				DesignTimeFuncHandler loc = ( DesignTimeFuncHandler )Delegate.Combine( old, value );
				current = System.Threading.Interlocked.CompareExchange<DesignTimeFuncHandler>( ref designTimeRefreshHandler, loc, old );
			} while( current != old );
		}

		private void RemoveRestoreViewportHandler( DesignTimeFuncHandler value )
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler current = designTimeRefreshHandler;
			do
			{
				old = current;
				DesignTimeFuncHandler loc = ( DesignTimeFuncHandler )Delegate.Remove( old, value );
				current = System.Threading.Interlocked.CompareExchange<DesignTimeFuncHandler>( ref designTimeRefreshHandler, loc, old );
			} while( current != old );
		}

		/// <summary>
		/// Suspends UpdateEnvironment call.
		/// The control can be suspended in order to perform a number of setup operations without being updated.
		/// When not needed anymore the control can be resumed with SuspendUpdate(false) call.
		/// </summary>
		/// <param name="suspend">If true, suspends set operation.</param>
		public void SuspendUpdate( bool suspend )
		{
			// designTimeEnabled set to true means suspended: UpdateEnvironment returns at once
			// until SuspendUpdate(false) clears it.
			Logger.Instance.Warn( InstanceId, $"Update {(suspend ? "suspend" : "resume")}", ( Exception )null );
			designTimeEnabled = suspend;
		}

		/// <summary>
		/// Forces the environment to update itself. Use it when you need to set a small number of properties directly from compiled code.
		/// The environment is refreshed automatically if you modify one of the design time visible properties.
		/// Do not use this method excessively because it causes geometry regeneration.
		/// </summary>
		public void UpdateEnvironment()
		{
			if( designTimeEnabled )
				return;

			// Outside design mode, or before a render context exists, the call has no effect
			// beyond the suspend check.
			if( renderContext != null && IsDesignMode() )
			{
				// Order matters: the design-time handler sets viewport state first, then planes
				// are adjusted against the resulting camera, and only then does the restore
				// handler run, before the final invalidate.
				if( designTimeFuncHandler != null )
					designTimeFuncHandler.Invoke();

				// Plane adjustment is skipped when the active index is out of range, so a stale
				// index cannot fault here.
				if( GetActiveViewportIndex() >= 0 && GetActiveViewportIndex() < GetViewports().Count )
					AdjustNearAndFarPlanes( ); // Adjust Near and Far Planes for orthographic projections when camera is changed

				if( designTimeRefreshHandler != null )
					designTimeRefreshHandler.Invoke();

				Invalidate();
			}
		}

		/// <summary>
		/// Regenerates the renderer mesh for all regenerable entities with the current entity box.
		/// This happens only when a render context exists and at least one viewport's display mode
		/// casts shadows.
		/// </summary>
		internal void RefreshRenderer()
		{
			if( renderContext != null && HasShadows())
				RenderSettings.updateMesh( RendererVersion, Entities.GetListForRegeneration(), EntityList.bBoxMin, EntityList.bBoxMax, this );
		}

		/// <summary>
		/// Rebuilds the renderer mesh only when there are entities, shadows, enough depth and a
		/// rendered viewport. It is skipped entirely with no viewports or no render context.
		/// </summary>
		internal void RenderEntities()
		{
			if( GetViewports().Count == 0 || renderContext == null )
				return;

			IList<Entity> entList = Entities.GetListForRegeneration();

			if( entList.Count > 0 && HasShadows() && IsDepthAboveThreshold() && HasRenderedViewport() )
			{
				try
				{
					RenderSettings.updateMesh( RendererVersion, entList, EntityList.bBoxMin, EntityList.bBoxMax, this );
					// The pending regen list is cleared only after updateMesh succeeds, so a
					// failed update leaves the entities pending for the next attempt.
					ClearPendingRegenList();
				}
				catch( Exception ex )
				{
					// Failures are logged and, when a handler is registered, forwarded with the
					// message, stack trace and the render context's failing graphics data; the
					// exception is not rethrown.
					LogError( ex.ToString() );

					if( errorHandler != null )
						errorHandler( this, new ErrorOccurredEventArgs( ex.ToString(), ex.StackTrace, renderContext.GraphicsDataWithError ) );
				}
			}
		}

		/// <summary>
		/// Gets the current view display mode.
		/// </summary>
		internal displayType GetActiveDisplayMode()
		{
			// CheckViewports guards only against an empty list; the active index itself is not
			// range-checked by these accessors.
			CheckViewports();

			return GetViewports()[ GetActiveViewportIndex() ].DisplayMode;
		}

		/// <summary>
		/// Sets the display mode of the currently active view.
		/// </summary>
		/// <param name="value">Display mode</param>
		internal void SetActiveDisplayMode( displayType value )
		{
			CheckViewports();

			GetViewports()[ GetActiveViewportIndex() ].DisplayMode = value;
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public viewType InitialView
		{
			get
			{
				CheckViewports();

				return GetViewports()[ GetActiveViewportIndex() ].InitialView;
			}
			set
			{
				CheckViewports();

				GetViewports()[ GetActiveViewportIndex() ].InitialView = value;
			}
		}

		/// <summary>
		/// Shared guard for the active-viewport accessors: throws EyeshotException when the
		/// viewport list is empty.
		/// </summary>
		protected void CheckViewports()
		{
			if( GetViewports().Count == 0 )
				throw new EyeshotException( ResourceStrings.NoViewPresent );
		}

		/// <summary>
		/// Get the currently active camera.
		/// </summary>
		internal Camera GetActiveCamera()
		{
			CheckViewports();

			return GetViewports()[ GetActiveViewportIndex() ].Camera;
		}

		/// <summary>
		/// Resets the active camera to a new one.
		/// </summary>
		/// <param name="value">New camera</param>
		internal void SetActiveCamera( Camera value )
		{
			CheckViewports();

			GetViewports()[ GetActiveViewportIndex() ].Camera = value;

			// During construction EntityList can still be null. Plane adjustment is then skipped,
			// but UpdateEnvironment still runs.
			if( EntityList != null ) // To handle calls from constructor
				AdjustNearAndFarPlanes( ); // Adjust Near and Far Planes for orthographic projections

			UpdateEnvironment();
		}

		/// <summary>
		/// Sets the active background settings (gradient or solid color).
		/// </summary>
		/// <returns>The background settings.</returns>
		public BackgroundSettings GetBackground()
		{
			CheckViewports();

			return GetViewports()[ GetActiveViewportIndex() ].Background;
		}

		/// <summary>
		/// Gets or sets a value indicating if vertices are highlighted.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool ShowVertices
		{
			get
			{
				CheckViewports();

				return GetViewports()[ GetActiveViewportIndex() ].ShowVertices;
			}
			set
			{
				CheckViewports();

				GetViewports()[ GetActiveViewportIndex() ].ShowVertices = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating if vertex indices are visible.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual bool ShowVertexIndices
		{
			get
			{
				CheckViewports();

				return GetViewports()[ GetActiveViewportIndex() ].ShowVertexIndices;
			}
			set
			{
				CheckViewports();

				GetViewports()[ GetActiveViewportIndex() ].ShowVertexIndices = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertex size.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int VertexSize
		{
			get
			{
				CheckViewports();

				return GetViewports()[ GetActiveViewportIndex() ].VertexSize;
			}
			set
			{
				CheckViewports();

				GetViewports()[ GetActiveViewportIndex() ].VertexSize = value;
			}
		}

		/// <summary>
		/// Gets the bounding box relevant to this Environment.
		/// </summary>
		internal BoundingBox GetBoundingBox()
		{
			return SceneBounds;
		}
		/// <summary>
		/// Unhooks the previous box as a logical child and disposes it before the new one is
		/// stored. The new box is then given this environment as its parent, then the environment
		/// is refreshed.
		/// </summary>
		internal void SetBoundingBox( BoundingBox value )
		{
			if( SceneBounds != null )
				RemoveLogicalChild( SceneBounds );

			AddLogicalChild( value );

			if( SceneBounds != null )
				SceneBounds.Dispose();

			SceneBounds = value;
			SceneBounds.ParentEnvironment = this;
			UpdateEnvironment();
		}

		internal static BoundingBox CreateBoundingBox()
		{
			return new BoundingBox();
		}

		/// <summary>
		/// Gets or sets a value indicating if labels visibility is adjusted when zooming out to avoid text overlapping.
		/// Automatic adjustment is performed ignoring the Z coordinate. This is enough for most cases.
		/// </summary>
		internal bool GetAutoHideLabels()
		{
			CheckViewports();

			return GetViewports()[ GetActiveViewportIndex() ].AutoHideLabels;
		}

		internal void SetAutoHideLabels( bool value )
		{
			CheckViewports();

			GetViewports()[ GetActiveViewportIndex() ].AutoHideLabels = value;
		}

		/// <summary>
		/// Get/set list of labels to add to every new entity created.
		/// </summary>
		internal LabelList GetLabels()
		{
			CheckViewports();

			return GetViewports()[ GetActiveViewportIndex() ].Labels;
		}
		internal void SetLabels( LabelList value )
		{
			CheckViewports();

			GetViewports()[ GetActiveViewportIndex() ].Labels = value;
		}

		/// <summary>
		/// Gets or sets the labels visibility.
		/// </summary>
		internal bool GetShowLabels()
		{
			CheckViewports();

			return GetViewports()[ GetActiveViewportIndex() ].ShowLabels;
		}
		internal void SetShowLabels( bool value )
		{
			CheckViewports();

			GetViewports()[ GetActiveViewportIndex() ].ShowLabels = value;
		}

		#region Buttons and ToolBars

		public ObservableCollection<Legend> GetLegends()
		{
			CheckViewports();
			return GetViewports()[ GetActiveViewportIndex() ].Legends;
		}

		/// <summary>
		/// Unlike GetLegends, this and GetToolBars skip CheckViewports and index the list directly.
		/// </summary>
		public ToolBar GetToolBar()
		{
			return GetViewports()[ GetActiveViewportIndex() ].GetToolBar();
		}

		public ObservableCollection<ToolBar> GetToolBars()
		{
			return GetViewports()[ GetActiveViewportIndex() ].ToolBars;
		}

		public ButtonSettings ButtonStyle
		{
			get
			{
				return buttonSettings;
			}

			set
			{
				buttonSettings = value;

				// Doing this on the RenderControl delegate onInit() causes an odd behavior: the button needs to be pressed two times in order to work.
				// Doing it here, as a workaround setting the button settings at runtime will recreate the buttons.
				if( renderContext != null )
					UpdateToolBarsForViewport( null );

				UpdateEnvironment();
			}
		}

		/// <summary>
		/// Reports whether buttonSettings holds anything beyond an empty ButtonSettings, as decided
		/// by HasContent.
		/// </summary>
		internal bool HasCustomButtonStyle()
		{
			return buttonSettings.HasContent();
		}

		/// <summary>
		/// Replaces the button settings with a fresh instance, then rebuilds toolbars and refreshes
		/// the same way the ButtonStyle setter does.
		/// </summary>
		internal void ResetButtonStyle() // needed by design-time
		{
			buttonSettings = new ButtonSettings();

			// Doing this on the RenderControl delegate onInit() causes an odd behavior: the button needs to be pressed two times in order to work.
			// Doing it here, as a workaround setting the button settings at runtime will recreate the buttons.
			if( renderContext != null )
				UpdateToolBarsForViewport( null );

			UpdateEnvironment();
		}

		#endregion

		/// <summary>
		/// If true, curve direction is displayed.
		/// </summary>
		[Category( "Environment" )]
		[Description( "If true, curve direction is displayed." )]
		public bool ShowCurveDirection
		{
			// ShowCurveDirection is stored in UseColorWireframe. IsShowCurveDirection and
			// DisableCurveDirection read and clear that same field.
			get { return UseColorWireframe; }
			set { UseColorWireframe = value; UpdateEnvironment(); }
		}
		private bool IsShowCurveDirection()
		{
			return UseColorWireframe;
		}
		private void DisableCurveDirection()
		{
			UseColorWireframe = false;
			UpdateEnvironment();
		}

		#region LightA

		/// <summary>
		/// Lights is indexed 0 to 7 by GetLight0 through GetLight7. Each matching setter replaces
		/// one slot and then calls ApplyLightSettings.
		/// </summary>
		internal LightSettings GetLight0()
		{
			return Lights[ 0 ];
		}

		internal void SetLight0( LightSettings value )
		{
			Lights[ 0 ] = value;

			// Setting For GLSL
			ApplyLightSettings();
		}

		private void ApplyLightSettings()
		{
			// Without a render context the new lights are only stored; the context reads them when
			// it processes light attributes later.
			if( renderContext != null )
			renderContext.ProcessLightAttributes(false, false);

			UpdateEnvironment();
		}

		/// <summary>
		/// The Create*Light factories differ in direction, in the two colours and in the last flag.
		/// The key light uses (1,1,-1), grey 204 and grey 63, with all flags true. Fill, rim and
		/// top lights use dimmer first colours, black as the second colour, and false as the last
		/// flag.
		/// </summary>
		internal static LightSettings CreateKeyLight()
		{
			return new LightSettings( new Vector3D( 1, 1, -1 ), Color.FromArgb( 204, 204, 204 ), Color.FromArgb( 63, 63, 63 ), true, true, true );
		}

		#endregion

		#region LightB

		internal static LightSettings CreateFillLight()
		{
			return new LightSettings( new Vector3D( -1, 0.5, -1 ), Color.FromArgb( 63, 63, 63 ), Color.Black, true, true, false );
		}

		#endregion

		#region LightC

		internal static LightSettings CreateRimLight()
		{
			return new LightSettings( new Vector3D( -1, 0.5, 1 ), Color.FromArgb( 63, 63, 63 ), Color.Black, true, true, false );
		}

		#endregion

		#region LightD

		internal static LightSettings CreateTopLight()
		{
			return new LightSettings( new Vector3D( 1, 1, 1 ), Color.FromArgb( 79, 79, 79 ), Color.Black, true, true, false );
		}

		#endregion

		internal LightSettings GetLight1()
		{
			return Lights[ 1 ];
		}

		internal void SetLight1( LightSettings value )
		{
			Lights[ 1 ] = value;

			ApplyLightSettings();
		}

		/// <summary>
		/// CreateWhiteLightA to CreateWhiteLightD build identical settings: AxisY, white and white,
		/// with flags true, false, false. Each call returns a new instance.
		/// </summary>
		internal static LightSettings CreateWhiteLightA()
		{
			return new LightSettings( Vector3D.AxisY, Color.White, Color.White, true, false, false );
		}

		internal LightSettings GetLight2()
		{
			return Lights[ 2 ];
		}

		internal void SetLight2( LightSettings value )
		{
			Lights[ 2 ] = value;

			ApplyLightSettings();
		}

		internal static LightSettings CreateWhiteLightB()
		{
			return new LightSettings( Vector3D.AxisY, Color.White, Color.White, true, false, false );
		}

		internal LightSettings GetLight3()
		{
			return Lights[ 3 ];
		}

		internal void SetLight3( LightSettings value )
		{
			Lights[ 3 ] = value;

			ApplyLightSettings();
		}

		internal static LightSettings CreateWhiteLightC()
		{
			return new LightSettings( Vector3D.AxisY, Color.White, Color.White, true, false, false );
		}

		internal LightSettings GetLight4()
		{
			return Lights[ 4 ];
		}

		internal void SetLight4( LightSettings value )
		{
			Lights[ 4 ] = value;

			ApplyLightSettings();
		}

		internal static LightSettings CreateWhiteLightD()
		{
			return new LightSettings( Vector3D.AxisY, Color.White, Color.White, true, false, false );
		}

		internal LightSettings GetLight5()
		{
			return Lights[ 5 ];
		}

		internal void SetLight5( LightSettings value )
		{
			Lights[ 5 ] = value;

			ApplyLightSettings();
		}

		internal LightSettings GetLight6()
		{
			return Lights[ 6 ];
		}

		internal void SetLight6( LightSettings value )
		{
			Lights[ 6 ] = value;

			ApplyLightSettings();
		}

		internal LightSettings GetLight7()
		{
			return Lights[ 7 ];
		}

		internal void SetLight7( LightSettings value )
		{
			Lights[ 7 ] = value;

			ApplyLightSettings();
		}

		#region AmbientLight

		/// <summary>
		/// Get or set the ambient light component. Ambient light is the general, equally applied light on all 3d models in the same viewport.
		/// </summary>
		internal Color GetAmbientLightColor()
		{
			return AmbientColor;
		}

		internal void SetAmbientLightColor( Color value )
		{
			AmbientColor = value;

			UpdateEnvironment();
		}

		#endregion

		#region Material

		internal Material GetDefaultMaterial()
		{
			return controlData.DefaultMaterial;
		}

		/// <summary>
		/// Stores the material in controlData, then asks an existing render context to reprocess
		/// materials so the change shows without a context rebuild.
		/// </summary>
		internal void SetDefaultMaterial( Material value )
		{
			controlData.DefaultMaterial = value;
			renderContext?.ProcessMaterial();

			UpdateEnvironment();
		}

		#endregion

		internal static double GetDefaultZeroValue()
		{
			return 0;
		}

		/// <summary>
		/// GetDepthOffset and SetDepthOffset use the field defaultScale, while GetDepthScale and
		/// SetDepthScale use depthOffset. ComputeViewportCorners passes GetDepthOffset to
		/// GetExtremum.
		/// </summary>
		internal double GetDepthOffset()
		{
			return defaultScale;
		}

		internal void SetDepthOffset( double offset)
		{
			this.defaultScale = offset;
		}

		internal double GetDepthScale()
		{
			return depthOffset;
		}

		internal void SetDepthScale( double offset)
		{
			this.depthOffset = offset;
		}

		internal static double GetDefaultDepthScale()
		{
			return 0.2;
		}

		/// <summary>
		/// Returns the ViewCube associated with the currently active viewport.
		/// </summary>
		internal ViewCubeIcon GetViewCubeIcon()
		{
			return GetViewports()[ GetActiveViewportIndex() ].viewCubeIcon;
		}


		#region ClippingPlaneA

		/// <summary>
		/// Refreshes first, then casts to ClippingPlane, which throws for any other
		/// ClippingPlaneBase subtype. It then links the plane back to this environment and resets
		/// its invert arrow.
		/// </summary>
		private void AttachClippingPlane( ClippingPlaneBase value )
		{
			UpdateEnvironment();

			ClippingPlane cp = ( ClippingPlane )value;
			cp.environment = this;
			cp.ResetInvertArrow();
		}

		internal ClippingPlane GetClippingPlane0()
		{
			return ( ClippingPlane )clippingPlanes[ 0 ];
		}

		/// <summary>
		/// The slot is written before AttachClippingPlane, so the plane is already in
		/// clippingPlanes when the refresh inside the attach runs. SetClippingPlane1 to
		/// SetClippingPlane5 follow the same order.
		/// </summary>
		internal void SetClippingPlane0( ClippingPlane value )
		{
			clippingPlanes[ 0 ] = value;
			AttachClippingPlane( clippingPlanes[ 0 ] );
		}

		#endregion

		#region ClippingPlaneB

		internal ClippingPlane GetClippingPlane1()
		{
			return ( ClippingPlane )clippingPlanes[ 1 ];
		}

		internal void SetClippingPlane1( ClippingPlane value )
		{
			clippingPlanes[ 1 ] = value;
			AttachClippingPlane( clippingPlanes[ 1 ] );
		}

		#endregion

		#region ClippingPlaneC

		internal ClippingPlane GetClippingPlane2()
		{
			return ( ClippingPlane )clippingPlanes[ 2 ];
		}

		internal void SetClippingPlane2( ClippingPlane value )
		{
			clippingPlanes[ 2 ] = value;
			AttachClippingPlane( clippingPlanes[ 2 ] );
		}

		#endregion

		#region ClippingPlaneD

		internal ClippingPlane GetClippingPlane3()
		{
			return ( ClippingPlane )clippingPlanes[ 3 ];
		}

		internal void SetClippingPlane3( ClippingPlane value )
		{
			clippingPlanes[ 3 ] = value;
			AttachClippingPlane( clippingPlanes[ 3 ] );
		}

		#endregion

		#region ClippingPlaneE

		internal ClippingPlane GetClippingPlane4()
		{
			return ( ClippingPlane )clippingPlanes[ 4 ];
		}

		internal void SetClippingPlane4( ClippingPlane value )
		{
			clippingPlanes[ 4 ] = value;
			AttachClippingPlane( clippingPlanes[ 4 ] );
		}

		#endregion

		#region ClippingPlaneF

		internal ClippingPlane GetClippingPlane5()
		{
			return ( ClippingPlane )clippingPlanes[ 5 ];
		}

		internal void SetClippingPlane5( ClippingPlane value )
		{
			clippingPlanes[ 5 ] = value;
			AttachClippingPlane( clippingPlanes[ 5 ] );
		}

		#endregion

		/// <summary>
		/// Returns true at the first viewport whose display-mode settings have a shadow mode other
		/// than None. An empty viewport list gives false.
		/// </summary>
		internal bool HasShadows()
		{
			for( int i = 0; i < GetViewports().Count; i++ )
			{
				if( GetDisplaySettings( GetViewports()[ i ].displayMode ).ShadowMode != shadowType.None )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Scene-wide pass: semi-transparent processing when some viewport needs accurate
		/// transparency, and silhouette pre-processing over Entities.baseList when some viewport
		/// shows hidden lines.
		/// </summary>
		internal void ProcessTransparencyAndSilhouettes()
		{
			if( UsesAccurateTransparency() )
				Entities.ProcessSemiTransparent();

			if( HasHiddenLinesViewport() )
				HiddenLinesView.PreProcessSilhouettes( Entities.baseList, new PreProcessSilhouettesParams{ Parents = null, Blocks = BlockStore });
		}

		/// <summary>
		/// Per-mode pass for a single display mode. It repeats a step only when the scene-wide pass
		/// would have skipped it, so the same work is not done twice.
		/// </summary>
		internal void ProcessDisplayModeEffects( displayType displayMode )
		{
			if( EntityList == null )
				return;

			if( ( AccurateTransparency && RequiresTransparencyPass( displayMode ) && !UsesAccurateTransparency() ) )
				Entities.ProcessSemiTransparent();

			if( displayMode == displayType.HiddenLines && !HasHiddenLinesViewport() )
				HiddenLinesView.PreProcessSilhouettes( Entities, new PreProcessSilhouettesParams{ Parents = null, Blocks = BlockStore });
		}

		/// <summary>
		/// False for Wireframe, and false for HiddenLines when the hidden-lines colour method is
		/// SingleColor. Every other combination needs the transparency pass.
		/// </summary>
		private bool RequiresTransparencyPass( displayType displayMode )
		{
			return displayMode != displayType.Wireframe && 
			       ( displayMode != displayType.HiddenLines || HiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor );
		}

		private bool HasHiddenLinesViewport()
		{
			foreach( var vp in GetViewports() )
			{
				if( vp.displayMode == displayType.HiddenLines ) return true;
			}

			return false;
		}

		/// <summary>
		/// True only when AccurateTransparency is on and at least one viewport's display mode needs
		/// the transparency pass.
		/// </summary>
		private bool UsesAccurateTransparency()
		{
			if( AccurateTransparency )
			{
				foreach( var vp in GetViewports() )
				{
					if( RequiresTransparencyPass( vp.DisplayMode ) ) return true;
				}
			}

			return false;
		}

		internal BorderSettings GetViewportBorder()
		{
			return (BorderSettings)GetValue( ViewportBorderProperty );
		}

		internal void SetViewportBorder( BorderSettings value )
		{
			SetCurrentValue( ViewportBorderProperty, value );
		}

		/// <summary>
		/// Copies the new border into borderSettings and moves the logical-child link from the old
		/// value to the new one. For a non-null value it subscribes a BorderChangeContext to
		/// PropertyChanged, then shows the border and refreshes.
		/// </summary>
		private static void OnViewportBorderChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			Environment env = ( Environment )sender;
			var value       = ( BorderSettings )e.NewValue;
			env.borderSettings = value;

			if( e.OldValue != null )
				env.RemoveLogicalChild( e.OldValue );

			env.AddLogicalChild( e.NewValue );

			if( value != null )
			{
				BorderChangeContext context = new BorderChangeContext { owner = env, changeArgs = e };
				value.PropertyChanged += context.OnBorderChanged;

				env.RetainAndShowViewportBorder();
				env.UpdateEnvironment();

				if( env.AutoRefresh )
					env.Invalidate();
			}
		}

		/// <summary>
		/// Handles a routed event; it acts only when the event source is an Environment and
		/// forwards it to OnRenderRequested.
		/// </summary>
		private static void OnBorderSettingsChanged( object sender, UIRoutedEventArgs value )
		{
			var env = value.Source as Environment;

			if( env != null ) 
				env.OnRenderRequested( sender, value );
		}

		internal BackfaceSettings GetBackfaceSettings()
		{
			return BackfaceSettings;
		}

		internal void SetBackfaceSettings( BackfaceSettings value )
		{
			BackfaceSettings = value;

			UpdateEnvironment();
		}

		[Description( "Color of selected entities, shared by all viewports." )]
		[Category( "Environment - Selection" )]
		public Color SelectionColor
		{
			get
			{
				return ( Color )GetValue( SelectionColorProperty );
			}

			set
			{
				SetCurrentValue( SelectionColorProperty, value );
			}
		}

		/// <summary>
		/// Copies the colour into HighlightColor, then rejects any alpha below 255:
		/// ARGB(128,255,0,0) throws, while an opaque colour passes and redraws when AutoRefresh is
		/// on.
		/// </summary>
		private static void OnSelectionColorChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			Environment obj = ( Environment )sender;
			var value       = ( Color )e.NewValue;
			obj.HighlightColor = value;

			if( obj.HighlightColor.A < 255 )
				throw new EyeshotException( ResourceStrings.SelectionColorNotTransparent );

			if( obj.AutoRefresh )
				obj.Invalidate();
		}

		/// <summary>
		/// Gold is the default colour that ResetSelectionColor writes directly into HighlightColor.
		/// </summary>
		private bool IsSelectionColorModified()
		{
			return HighlightColor != Color.Gold;
		}

		internal void ResetSelectionColor()
		{
			HighlightColor = Color.Gold;
		}

		private static Color GetDefaultDynamicSelectionColor()
		{
			return Color.OrangeRed;
		}
		
		[Category( "Environment - Selection" )]
		[Description( "Color of dynamic selection, shared by all viewports." )]
		public Color SelectionColorDynamic
		{
			get
			{
				return ( Color )GetValue( SelectionColorDynamicProperty );
			}

			set
			{
				SetCurrentValue( SelectionColorDynamicProperty, value );
			}
		}

		/// <summary>
		/// Same flow as OnSelectionColorChanged, for dynamic selection: the colour must be fully
		/// opaque, and OrangeRed is the default.
		/// </summary>
		private static void OnSelectionColorDynamicChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			Environment obj = ( Environment )sender;
			var value       = ( Color )e.NewValue;
			obj.dynamicSelectionColor = value;

			if( obj.dynamicSelectionColor.A < 255 )
				throw new EyeshotException( ResourceStrings.DynamicSelectionColorNotTransparent );

			if( obj.AutoRefresh )
				obj.Invalidate();
		}

		private bool IsSelectionColorDynamicModified()
		{
			return dynamicSelectionColor != GetDefaultDynamicSelectionColor();
		}

		internal void ResetSelectionColorDynamic()
		{
			dynamicSelectionColor = GetDefaultDynamicSelectionColor();
		}
		
		[Description( "Line weight scale factor for selected entities, shared by all viewports." )]
		[Category( "Environment - Selection" )]
		public float SelectionLineWeightScaleFactor
		{
			get
			{
				return ( float )GetValue( SelectionLineWeightScaleFactorProperty );
			}

			set
			{
				SetCurrentValue( SelectionLineWeightScaleFactorProperty, value );
			}
		}

		/// <summary>
		/// Copies the factor into lineWeightScale, then rejects zero or negative values: 0.5 is
		/// accepted and 0 throws.
		/// </summary>
		private static void OnSelectionLineWeightChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			Environment env = ( Environment )sender;
			var value       = ( float )e.NewValue;
			env.lineWeightScale = value;

			if( value <= 0.0f )
				throw new EyeshotException( ResourceStrings.ScaleFactorPositive );

			if( env.AutoRefresh )
				env.Invalidate();
		}

		private bool IsSelectionLineWeightModified()
		{
			return !( SelectionLineWeightScaleFactor == 1.0f );
		}

		/// <summary>
		/// Goes through the property setter, so the value-changed callback runs and a redraw
		/// follows when AutoRefresh is on.
		/// </summary>
		internal void ResetSelectionLineWeight()
		{
			SelectionLineWeightScaleFactor = 1.0f;
		}

		#region DisplayModeSettings

		internal DisplayModeSettings GetDisplayModeSettings()
		{
			return WireframeSettings;
		}

		internal void SetDisplayModeSettings( DisplayModeSettings value )
		{
			WireframeSettings = value;

			UpdateEnvironment();
		}

		internal static DisplayModeSettings CreateDisplayModeSettings()
		{
			return new DisplayModeSettings();
		}

		internal static DisplayModeSettingsShaded CreateShadedDisplayModeSettings()
		{
			return new DisplayModeSettingsShaded();
		}

		internal static DisplayModeSettingsFlat CreateFlatDisplayModeSettings()
		{
			return new DisplayModeSettingsFlat();
		}

		internal DisplayModeSettingsShaded GetShadedDisplayModeSettings()
		{
			return ShadedSettings;
		}

		internal void SetShadedDisplayModeSettings( DisplayModeSettingsShaded value )
		{
			ShadedSettings = value;

			UpdateEnvironment();
		}

		internal DisplayModeSettingsFlat GetFlatDisplayModeSettings()
		{
			return FlatSettings;
		}

		internal void SetFlatDisplayModeSettings( DisplayModeSettingsFlat value )
		{
			FlatSettings = value;

			UpdateEnvironment();
		}

		internal static DisplayModeSettingsRendered CreateRenderedDisplayModeSettings()
		{
			return new DisplayModeSettingsRendered();
		}
		
		internal DisplayModeSettingsRendered GetRenderedDisplayModeSettings()
		{
			return RenderedSettings;
		}

		internal void SetRenderedDisplayModeSettings( DisplayModeSettingsRendered value )
		{
			RenderedSettings = value;

			UpdateEnvironment();
		}

		#endregion

		internal orientationType GetOrientation()
		{
			return Orientation;
		}

		/// <summary>
		/// The orientation is stored even when no viewports exist, so that early return skips only
		/// the refresh work below.
		/// </summary>
		internal void SetOrientation( orientationType value )
		{
			bool orientationChanged = Orientation != value;
			Orientation = value;

			if( GetViewports().Count == 0 ) return;

			if( renderContext != null && renderContext.ShadersSupported )
				RefreshAllViewportShaders();

			if( IsDesignMode() && orientationChanged )
			{
				Quaternion q;

				// A design-time change pre-multiplies every camera rotation by 90 degrees about X
				// when switching to XY, and by -90 degrees otherwise.
				switch( Orientation )
				{
					case orientationType.XY:
						q = new Quaternion( Vector3D.AxisX, 90 );
						break;

					default:
						q = new Quaternion( Vector3D.AxisX, -90 );
						break;
				}

				foreach( Viewport vp in GetViewports() )
					vp.Camera.Rotation = q * vp.Camera.Rotation;
			}

			RefreshRenderer();

			// View cubes are reprocessed only when the orientation actually changed and a render
			// context exists.
			foreach( Viewport vp in GetViewports() )
			{
				if( vp.viewCubeIcon != null && orientationChanged && renderContext != null )
					vp.viewCubeIcon.ProcessCube( vp, new CompileParams( this ), new RegenParams( EntityList ), GetOrientation() );
			}

			if( IsDesignMode() )
				UpdateEnvironment();
		}

		/// <summary>
		/// Frame per second rate text visibility status.
		/// </summary>
		[Category( "Environment" )]
		[Description( "Frame per second rate text visibility status." )]
		public bool ShowFps
		{
			// The FPS visibility flag is stored in OrientationLocked; IsShowFps and ResetShowFps
			// use the same field.
			get { return OrientationLocked; }
			set { OrientationLocked = value; UpdateEnvironment(); }
		}
		private bool IsShowFps()
		{
			return OrientationLocked;
		}
		internal void ResetShowFps()
		{
			OrientationLocked = false;
			UpdateEnvironment();
		}

		#region Units

		internal linearUnitsType GetUnits()
		{
			return (linearUnitsType)GetValue( UnitsProperty );
		}

		internal void SetUnits( linearUnitsType value )
		{
			SetCurrentValue( UnitsProperty, value );
		}

		private static object CoerceUnits( DependencyObject sender, object value )
		{
			// Coercion runs before OnUnitsChanged, so the linearUnits field never receives
			// Undefined either.
			var val = ( linearUnitsType )value;

			// Undefined is coerced to Unitless, so GetUnits never returns Undefined.
			if( val == linearUnitsType.Undefined )
				return linearUnitsType.Unitless; // DWG/DXF default

			return val;
		}

		private static void OnUnitsChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			((Environment)sender).linearUnits = (linearUnitsType)e.NewValue;
		}
		#endregion

		/// <summary>
		/// The default line-weight scale is stored in zoomScale.
		/// </summary>
		internal float GetDefaultLineWeightScale()
		{
			return zoomScale;
		}

		internal void SetDefaultLineWeightScale( float value )
		{
			zoomScale = value;
		}

		/// <summary>
		/// Wraps WaitCursorMode2, which UpdateWithWaitCursor reads; RegenAndBoundingBox is the
		/// default that the reset restores.
		/// </summary>
		[Category( "Environment" )]
		[Description( "Wait cursor mode. Controls if and when the wait cursor is displayed." )]
		public waitCursorType WaitCursorMode
		{
			get
			{
				return WaitCursorMode2;
			}

			set
			{
				WaitCursorMode2 = value;
			}
		}

		private bool IsWaitCursorModeModified()
		{
			return WaitCursorMode2 != waitCursorType.RegenAndBoundingBox;
		}

		internal void ResetWaitCursorMode()
		{
			WaitCursorMode2 = waitCursorType.RegenAndBoundingBox;
		}

		[Category( "Environment - Initialization" )]
		[Description( "If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems." )]
		public bool AskForHardwareAcceleration
		{
			get
			{
				return controlData.askForHwAcc;
			}

			set
			{
				controlData.askForHwAcc = value;
			}
		}

		private bool IsAskForHardwareAccelerationModified()
		{
			return !( controlData.askForHwAcc == GetDefaultAskForHardwareAcceleration() );
		}

		internal void ResetAskForHardwareAcceleration()
		{
			controlData.askForHwAcc = GetDefaultAskForHardwareAcceleration();
		}

		/// <summary>
		/// Hardware acceleration is requested by default except when ControlData.IsVirtualMachine
		/// reports a virtual machine.
		/// </summary>
		private static bool GetDefaultAskForHardwareAcceleration()
		{
			return !ControlData.IsVirtualMachine();
		}
		

		[Category( "Environment - Initialization" )]
		[Description( "Asks for the Direct3D feature level 9_3." )]
		public bool AskForDirect3DLevel9_3
		{
			get
			{
				return controlData.askForLevel9_3;
			}

			set
			{
				controlData.askForLevel9_3 = value;
			}
		}

		/// <summary>
		/// The default is false, so the stored flag itself says whether it was modified.
		/// IsAskForAntiAliasingModified and IsAntiAliasingModified work the same way.
		/// </summary>
		private bool IsAskForLevel9_3Modified()
		{
			return controlData.askForLevel9_3;
		}

		internal void ResetAskForDirect3DLevel9_3()
		{
			controlData.askForLevel9_3 = false;
		}

		[Category( "Environment - Initialization" )]
		[Description( "If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property." )]
		public bool AskForAntiAliasing
		{
			get
			{
				return controlData.askForAntiAliasing;
			}

			set
			{
				controlData.askForAntiAliasing = value;
			}
		}

		private bool IsAskForAntiAliasingModified()
		{
			return controlData.askForAntiAliasing;
		}

		internal void ResetAskForAntiAliasing()
		{
			controlData.askForAntiAliasing = false;
		}

		[Description( "Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor." )]
		[Category( "Environment" )]
		public bool AntiAliasing
		{
			get
			{
				return controlData.AntiAliasing;
			}

			set
			{
				controlData.AntiAliasing = value;

				// With a live render context, anti-aliasing is updated and viewport meshes rebuilt
				// immediately. Before that the value is only stored in controlData.
				if( renderContext != null )
				{
					renderContext.UpdateAntialiasing();
					UpdateViewportsMesh();
				}

				UpdateEnvironment();
			}
		}

		private bool IsAntiAliasingModified()
		{
			return AntiAliasing;
		}

		/// <summary>
		/// Goes through the AntiAliasing setter, so a live render context is updated as well as the
		/// stored flag.
		/// </summary>
		internal void ResetAntiAliasing()
		{
			AntiAliasing = false;
			UpdateEnvironment();
		}
	}
}
