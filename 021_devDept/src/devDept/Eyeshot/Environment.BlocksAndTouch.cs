/*
 * Draws the triangles of entities that are not fully opaque, and of block references, through
 * callbacks, and flattens nested block references into visible block instances for drawing. The
 * same class also turns touch input into synthetic left-button mouse events and exposes touch
 * events. The drawing path starts in DrawEntities, which recurses into block references and hands
 * meshes to DrawMesh and its plain and smooth helpers. CollectVisibleEntities walks the block
 * hierarchy with a shared stack of block references and a composed transformation. It builds
 * BlockInstance entries, creating generated blocks through AddBlockInstance when only part of a
 * block survives filtering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MouseEventHandler = System.Windows.Forms.MouseEventHandler;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Abstract class representing an Eyeshot Environment viewport.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		
		/// <summary>
		/// Walks the first b entries of a. d is the enclosing block reference, null at top level,
		/// and g holds per-entity attributes parallel to a when d is set. Only visible entities on
		/// visible layers that are neither points nor wires are considered. Every callback receives
		/// d ?? h, so triangles inside a block report the block reference as their owner.
		/// </summary>
		private void DrawEntities(IList<Entity> a, int b, BlockKeyedCollection c, Entity d, Stack<BlockReference> e, MaterialGfxAttributes f, MaterialGfxAttributes[] g)
		{
			Entity h;

			bool i;
			
			// Snapshot of the incoming attributes: at top level f is reset to it before each
			// entity, so attributes applied for one entity do not carry over to the next.
			MaterialGfxAttributes z = (MaterialGfxAttributes)f.Clone();
			
			for(int n = 0; n < b; n++)
			{
				h = a[n];
				
				if(Layers[h.LayerName].Visible &&
				   h.entityNature != entityNatureType.Point &&
				   h.entityNature != entityNatureType.Wire &&
				   h.Visible)
				{
					// Selection permission is evaluated against an empty parent stack.
					i = h.IsSelectionAllowed(new Stack<BlockReference>(), selectionStatusType.Permanent);
					
					if(d == null)
					{
						f.AssignMaterial(z);
						f.ApplyEntityAttributes(h, LayerTable[h.LayerName], Materials);
					}
					else
					{
						// Inside a block the attributes come from g, computed per child when the
						// block was expanded, so g must have at least b entries.
						f = g[n];
					}
					
					// Only entities whose color or wire color has alpha below 255, whose material
					// is transparent, or which are block references reach the callbacks. A fully
					// opaque triangle is skipped entirely.
					if(f.GetColor().A != 255 || f.MaterialWireColor.A != 255 || f.HasTransparentMaterial() || h is BlockReference)
					{

						if(h is Triangle)
						{
							Triangle k = (Triangle)h;
							// Normals are regenerated lazily before the callback reads them.
							if(k.Normal == null)
							{
								k.Regen(0);
							}
							
							Callbacks.eub(k.opa[0], k.opa[1], k.opa[2], k.Normal,
							             f, d ?? h, i);
						}
						else if(h is Quad)
						{
							Quad j = (Quad)h;
							if(j.Normal == null)
							{
								j.Regen(0);
							}
							
							Callbacks.euc(j.opa[0], j.opa[1], j.opa[2], j.opa[3], j.Normal, f, d ?? h, i);
						}
						else if(h is BlockReference)
						{
							BlockReference r = (BlockReference)h;
							var o = new Stack<BlockReference>();
							// Expands the reference into its child entities, with per-child
							// attributes returned in br, using a fresh stack o.
							Entity[] u = r.okz(true, LayerTable, new TraversalParams(r, c, this),
							                (MaterialGfxAttributes)f.Clone(),
							                Materials,
							                out var br, o, true, true, false);
						
							// Recursing with r as d makes the children use br for their attributes
							// and report r as owner.
							DrawEntities(u, u.Length, c, r, o, f, br);
						}
						else if(h is Mesh)
						{
							DrawMesh(d, f, h, i);
						}
						else if(h is Bar)
						{
							Bar l = (Bar)h;
							
							for(int o = 0; o < l.Slices; o++)
							{
								// Each slice yields eight values that form two triangles, so a bar
								// with 8 slices emits 16 triangles.
								devDept.Geometry.Utility.GetSliceVerticesAndNormals(o, l.Radius, l.Slices, l.StartPoint, l.EndPoint, l.Vertices, out var  by, out  var ab, out  var ap, out  var ca, out  var cb, out  var ar, out  var @as, out  var cg);
								Callbacks.eub(by, ab, ap, cb, ar, @as,
								             f, d ?? h, i);
								Callbacks.eub(ab, ca, ap, ar, cg, @as,
								             f, d ?? h, i);
							}
						}
						else if(h is Joint)
						{
							Joint v = (Joint)h;

							// The three vectors are allocated once and reused for every triangle,
							// passed through orz and on to eub.
							Vector3D w = new Vector3D(), x = new Vector3D(), y = new Vector3D();

							for(int p = 0; p < v.Triangles.Length; p++)
							{
								v.orz(p, out var  co, out  var cp, out  var cr, w, x, y);
								Callbacks.eub(co, cp, cr, w, x, y,
								             f, d ?? h, i);
							}
						}
						else if(h is Region)
						{
							Region m = (Region)h;
							for(int q = 0; q < m.Triangles.Length; q++)
							{
								IndexTriangle s = m.Triangles[q];
								// Every triangle of a region uses the plane's Z axis as its single
								// flat normal.
								Callbacks.eub(m.opa[s.V1], m.opa[s.V2], m.opa[s.V3], m.Plane.AxisZ,
								             f, d ?? h, i);
							}
						}
						else
						{
							// Any other entity type that passes the transparency test throws here,
							// so each new surface type needs its own branch above.
							throw new EyeshotException(h.GetType() + " not yet implemented.");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// a is the enclosing block reference, possibly null, c the mesh itself, and d the
		/// selection flag. The rich natures use texture coordinates only when the material has a
		/// texture and otherwise fall back to the plain or smooth drawing.
		/// </summary>
		private void DrawMesh(Entity a, MaterialGfxAttributes b, Entity c, bool d)
		{
			Mesh m = (Mesh)c;
			RichSmoothTriangle t;
			IndexTriangle[] tris = m.Triangles;
			
			if(m.Normals == null)
			{
				m.Regen(0);
			}

			switch(m._meshNature)
			{
				case Mesh.natureType.Plain:
					
					DrawPlainMesh(a, b, c, d, tris, m);
					break;
					
				case Mesh.natureType.Smooth:
					
					DrawSmoothMesh(a, b, c, d, tris, m);
					break;
					
				case Mesh.natureType.RichPlain:
					
					if(b.Material != null && b.Material.Texture != null)
					{
						for(int t1 = 0; t1 < tris.Length; t1++)
						{
							RichTriangle rt = (RichTriangle)tris[t1];
							
							// Rich plain meshes take one normal per face, indexed by the triangle
							// position t1, and texture coordinates through T1 to T3.
							Callbacks.eub(m.opa[rt.V1], m.opa[rt.V2], m.opa[rt.V3],
							             m.Normals[t1], m.TextureCoords[rt.T1], m.TextureCoords[rt.T2], m.TextureCoords[rt.T3],
							             b, a ?? c, d);
						}
					}
					else
					{
						DrawPlainMesh(a, b, c, d, tris, m);
					}
					break;
					
				case Mesh.natureType.RichSmooth:
					
					if(b.Material != null && b.Material.Texture != null)
					{
						for(int t1 = 0; t1 < tris.Length; t1++)
						{
							t = (RichSmoothTriangle)tris[t1];
							
							// Rich smooth meshes take per-vertex normals through N1 to N3 as well
							// as per-vertex texture coordinates.
							Callbacks.eub(m.opa[t.V1], m.opa[t.V2], m.opa[t.V3],
							         m.Normals[t.N1], m.Normals[t.N2], m.Normals[t.N3],
							         m.TextureCoords[t.T1], m.TextureCoords[t.T2], m.TextureCoords[t.T3],
							         b, a ?? c, d);
						}
					}
					else
					{
						// Smooth
						DrawSmoothMesh(a, b, c, d, tris, m);
					}
					break;

				default:
					
					// An unrecognised mesh nature throws instead of drawing nothing.
					throw new EyeshotException(c.GetType() + " with nature " + m._meshNature + " not yet implemented.");
			}
		}

		/// <summary>
		/// One normal per triangle: f.Normals must have at least as many entries as e.
		/// </summary>
		private void DrawPlainMesh(Entity a, MaterialGfxAttributes b, Entity c, bool d, IndexTriangle[] e, Mesh f)
		{
			for(int t = 0; t < e.Length; t++)
			{
				IndexTriangle h = e[t];
				Callbacks.eub(f.opa[h.V1], f.opa[h.V2], f.opa[h.V3], f.Normals[t],
				             b, a ?? c, d);
			}
		}
		
		private void DrawSmoothMesh(Entity a, MaterialGfxAttributes b, Entity c, bool d, IndexTriangle[] e, Mesh f)
		{
			for(int t = 0; t < e.Length; t++)
			{
				// A mesh of Smooth nature must hold SmoothTriangle items, otherwise this cast
				// throws InvalidCastException.
				SmoothTriangle h = (SmoothTriangle)e[t];
				Callbacks.eub(f.opa[h.V1], f.opa[h.V2], f.opa[h.V3],
				             f.Normals[h.N1], f.Normals[h.N2], f.Normals[h.N3],
				             b, a ?? c, d);
			}
		}
		
		private BlockKeyedCollection GetCurrentBlocks()
		{
			return blockCollection;
		}

		private void SetCurrentBlocks(BlockKeyedCollection a)
		{
			blockCollection = a;
		}

		/// <summary>
		/// Does nothing when there is no entity cache. Otherwise it drops the cache, empties the
		/// current block collection and gives each entity a fresh opi array sized to the viewport
		/// count.
		/// </summary>
		internal void ClearBlockCache() 
		{
			if(EntityCache == null) return;
			
			EntityCache.Clear(); EntityCache = null;
			GetCurrentBlocks().Clear();
			int count = Viewports2.Count;
			foreach(var a in Entities) a.opi = new bool[count];
		}
		
		/// <summary>
		/// Returns a stack with Parents at the bottom and a on top, both keeping their order. For
		/// example, Parents P2 over P1 and a A2 over A1 give A2, A1, P2, P1 from the top. The
		/// arrays are reversed because CopyTo writes top-first while the Stack constructor pushes
		/// in enumeration order.
		/// </summary>
		private Stack<BlockReference> BuildParentStack(Stack<BlockReference> a)
		{
			var b = new BlockReference[Parents.Count];
			Parents.CopyTo(b, 0);
			Array.Reverse(b);
			
			var c = new Stack<BlockReference>(b);

			b = new BlockReference[a.Count];
			a.CopyTo(b, 0);
			Array.Reverse(b);
			foreach(var d in b)
			{
				c.Push(d);
			}
			
			return c;
		}

		/// <summary>
		/// b is a shared stack of enclosing block references, pushed and popped so it is unchanged
		/// on return. c is the composed transformation, d the inherited attributes and e the
		/// nesting depth. f forces selection permission from a parent, and g, when given, enables
		/// the small-size test. It returns the flattened drawable list.
		/// </summary>
		private List<Entity> CollectVisibleEntities(IList<Entity> a, Stack<BlockReference> b, Transformation c, GfxAttributes d, int e, bool f, IsSmallParams g)
		{
			BlockReference i;
			List<Entity> j = new List<Entity>();
			IList<Entity> k;
			GfxAttributes l;
			foreach(var h in a)
			{
				// Attributes are cloned per entity so one sibling's layer and material do not leak
				// into the next.
				l = d.Clone() as GfxAttributes;

				var r = Layers.rdz(h.LayerName);
				l.ApplyEntityAttributes(h, r, Materials2);
				
				if(g != null)
					g.Transformation = c;
				
				// While a block is being edited, visibility is judged against the outer parents
				// plus the local stack.
				var p = CurrentBlockReference != null ? BuildParentStack(b) : b;
				if(h.GetVisibility(p) && r.Visible)
				{
					// Entities are skipped unless they will be regenerated and compiled or already
					// have valid draw data.
					if(h.RegenMode == regenType.RegenAndCompile || h.drawData.IsValid())
					{
						// The non-short-circuit or lets a permitted parent make every descendant
						// selectable.
						bool n = h.IsSelectionAllowed(b, selectionStatusType.Permanent) | f;

						i = h as BlockReference;
						// A block reference whose name starts with an underscore is not expanded;
						// it falls through to the plain-entity branches below.
						if(i != null && !i.BlockName.StartsWith("_"))
						{
							if(g == null ||
							   !i.IsSmall(g))
							{
								// Pushed before descending and popped at the end of this branch,
								// whichever inner path runs.
								b.Push(i);
								k = i.GetEntities(Blocks);
								if(HasNoBlockReferences(k))
								{
									if(k != null && k.Count > 0)
									{
										var q = c * i.Transformation;
										p = CurrentBlockReference != null ? BuildParentStack(b) : b;
										if(g != null) g.Transformation = c * i.GetFullTransformation(Blocks);
										List<Entity> s;
										// If every child is visible, one instance refers to the
										// original block. If some were filtered out, the survivors
										// go into a generated block. If none survive, nothing is
										// added.
										if(!FilterVisibleEntities(k, p, out s, g))
										{
											var instance = new BlockInstance(b, q, i.BlockName, k[0], Viewports2.Count);
											instance.foo(l, h, n);
											instance.LayerName = i.LayerName; //Gets the Parent BlockReference LayerName (which was explicitly inherited from the parent BlockReference), not the Block Entity or its children LayerNames (which should be left as they are).
											j.Add(instance);
											instance.fon(i, c);
										}
										else if (s.Count > 0)
										{
											AddBlockInstance(b, c * i.GetFullTransformation(Blocks), c, i, l, n, j, s);
										}
									}
								}
								else
								{
									// Nested blocks recurse with the full transformation composed
									// in and the depth increased by one.
									var q = c * i.GetFullTransformation(Blocks);
									j.AddRange(CollectVisibleEntities(k, b, q, l, e + 1, n, g));
								}
								b.Pop();
							}
						}
						else if(e > 0)
						{
							// Inside one block
							if(g == null ||
							   !h.IsSmall(g))
							{
								// A plain entity inside a block is wrapped alone in a generated
								// block, with c used for both transformations.
								AddBlockInstance(b, c, c, h, l, n, j, new List<Entity>{h});
							}
						}
						else
						{
							// First item not in block
							if(g == null)
								j.Add(h);
							else if(!h.IsSmall(g))
								j.Add(h);
						}
					}
				}
			}
			
			return j;
		}

		/// <summary>
		/// Creates a block with an unused "_FO_"-prefixed name, registers it in the current block
		/// collection and fills it with h. a must not be empty, since its top supplies the layer
		/// name.
		/// </summary>
		private void AddBlockInstance(Stack<BlockReference> a, Transformation b, Transformation c, Entity d, GfxAttributes e, bool f, List<Entity> g, IList<Entity> h)
		{
			var i = new Block(devDept.Geometry.UtilityEx.GetUnusedBlockName<Block>("_FO_", Blocks)); //_F_ull_O_ptimization
			GetCurrentBlocks().Add(i);

			var instance = new BlockInstance(a, b, i.Name, d, Viewports2.Count);
			i.Entities.baseList.AddRange(h);
			instance.foo(e, d, f);
			instance.LayerName = a.Peek().LayerName; //Gets the Parent BlockReference LayerName (which was explicitly inherited from the parent BlockReference), not the BlockReference Entities or their children LayerNames (which should be left as they are).
			g.Add(instance);
			instance.fon(d, c);
		}

		internal BlockKeyedCollection GetActiveBlocks()
		{
			// Outside block editing this returns Blocks itself. While editing it returns a new
			// collection of Blocks plus every library block.
			if(CurrentBlockReference == null) return Blocks;

			var s = new BlockKeyedCollection(Blocks);
			if(GetBlockLibrary() != null)
				foreach(var block in GetBlockLibrary()) s.rea(block);
			return s;
		}

		private static bool HasNoBlockReferences(IList<Entity> a)
		{
			// Also true for an empty list.
			return a.Count(b => b is BlockReference) == 0;
		}

		/// <summary>
		/// Returns true when at least one entity is rejected as invisible, on a hidden layer or too
		/// small, and collects the rest in c. For example, three entities with one on a hidden
		/// layer give true and two survivors.
		/// </summary>
		private bool FilterVisibleEntities(IList<Entity> a, Stack<BlockReference> b, out List<Entity> c, IsSmallParams d)
		{
			c = new List<Entity>();

			var ret = false;
			foreach(var a1 in a)
				if(!a1.GetVisibility(b) || !Layers.rdz(a1.LayerName).Visible || (d != null && a1.IsSmall(d)))
				{
					ret = true;
				}
				else
					c.Add(a1);
			return ret;
		}
		
		#region MultiTouch

		/// <summary>
		/// Multitouch settings.
		/// </summary>
		[Description("Multitouch settings.")]
		[Category("Environment - Input Devices")]
		public MultiTouchSettings MultiTouch
		{
			get { return multiTouchOptions; }
			set
			{
				multiTouchOptions = value;
				// The setter attaches this environment as Parent, so assigning null throws
				// NullReferenceException here.
				multiTouchOptions.Parent = this;
			}
		}
		
		private bool IsMultiTouchDefault()
		{
			return MultiTouch.smm(CreateDefaultMultiTouchSettings());
		}
		
		private void ResetMultiTouch()
		{
			MultiTouch = CreateDefaultMultiTouchSettings();
		}

		private static MultiTouchSettings CreateDefaultMultiTouchSettings()
		{
			return new MultiTouchSettings(true);
		}
		
		internal bool ShouldHandleTouch()
		{
			// Touch is handled unless the native renderer is in use without Windows messages.
			return !UsesNativeRenderer() || MultiTouch.UseWindowsMessages;
		}
		
		/// <summary/>
		protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
		{
			// Makes this control the reference for manipulation coordinates and stops the event
			// from bubbling further.
			e.ManipulationContainer = this;
			e.Handled = true;
		}

		/// <summary/>
		protected override void OnTouchDown(TouchEventArgs e)
		{
			base.OnTouchDown(e);

			if(!hasFocus) Focus();
			overlayRenderer.ktj(e);
			var p = overlayRenderer.kto(e);
			// The touch point, mapped through the overlay renderer, becomes a single left-button
			// click.
			var me = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
			if(overlayRenderer.kth(e))
			{
				// When an action is active or the touch lands on a UI element, a button-less move
				// at the touch point is processed before the press.
				if(ActionMode != actionType.None || IsOverUiElement(GetActiveViewport(), me))
				{
					OnMouseMove2(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
				}
				ProcessMouseDown(me);
			}
		}
		
		/// <summary/>
		protected override void OnTouchUp(TouchEventArgs e)
		{
			base.OnTouchUp(e);
			overlayRenderer.ktp(e);

			var p = overlayRenderer.kto(e);
			var me = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
			HandleMouseUp(me);
		}

		/// <summary/>
		protected override void OnTouchMove(TouchEventArgs e)
		{
			base.OnTouchMove(e);
			overlayRenderer.ktl(e);

			if(overlayRenderer.kth(e))
			{
				var p = overlayRenderer.kto(e);
				OnMouseMove2(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			}
		}

		/// <summary/>
		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			base.OnManipulationDelta(e);
			overlayRenderer.ktr(e);
		}

		/// <summary/>
		protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
		{
			base.OnStylusSystemGesture(e);
			
			// Both raise calls are made, but their guards are opposite, so at most one of the two
			// events fires.
			if(e.SystemGesture == SystemGesture.Tap && devDept.Eyeshot.MultiTouch.StylusSystemGestureExt.IsDoubleTap(e, this))
			{
				RaiseMultiTouchDoubleClick(this, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				RaiseTouchDoubleClick(e);
			}
		}
		
		/// <summary>
		/// Occurs when the touch surface is double-clicked.
		/// </summary>
		[Description("Occurs when the touch surface is double-clicked.")]
		[Category("Environment")]
		public event EventHandler<StylusSystemGestureEventArgs> TouchDoubleClick
		{
			// The events are stored in private delegate fields that the Raise methods below
			// invoke.
			add { stylusGestureHandler += value; }
			remove { stylusGestureHandler -= value; }
		}
		
		internal void RaiseTouchDoubleClick(StylusSystemGestureEventArgs a)
		{
			// Fires only when neither immediate mode nor Windows messages are in use.
			if (!IsImmediateMode && !MultiTouch.UseWindowsMessages) stylusGestureHandler?.Invoke(this, a);
		}

		/// <summary>
		/// Occurs when a finger touches and holds a the touch surface.
		/// </summary>
		[Description("Occurs when a finger touches and holds a the touch surface.")]
		[Category("Environment")]
		public event EventHandler<MouseButtonEventArgs> TouchClick
		{
			add { mouseButtonHandler += value; }
			remove { mouseButtonHandler -= value; }
		}
		
		internal void RaiseTouchClick(MouseButtonEventArgs a)
		{
			if(!IsImmediateMode && !MultiTouch.UseWindowsMessages) mouseButtonHandler?.Invoke(this, a);
		}
		
		/// <summary>
		/// Occurs when a multitouch surface is pressed.
		/// </summary>
		[Description("Occurs when a multitouch surface is pressed.")]
		[Category("Environment")]
		public event MultiTouch.MultiTouchEventHandler MultiTouchDown
		{
			add { multiTouchStartedHandler += value; }
			remove { multiTouchStartedHandler -= value; }
		}

		/// <summary>
		/// Occurs when a multitouch surface is released.
		/// </summary>
		[Description("Occurs when a multitouch surface is released.")]
		[Category("Environment")]
		public event MultiTouch.MultiTouchEventHandler MultiTouchUp
		{
			add { multiTouchMovedHandler += value; }
			remove { multiTouchMovedHandler -= value; }
		}

		/// <summary>
		/// Occurs when a multitouch movement is performed.
		/// </summary>
		[Description("Occurs when a multitouch movement is performed.")]
		[Category("Environment")]
		public event MultiTouch.MultiTouchEventHandler MultiTouchMove
		{
			add { multiTouchEndedHandler += value; }
			remove { multiTouchEndedHandler -= value; }
		}

		/// <summary>
		/// Occurs when a multitouch surface is double-clicked.
		/// </summary>
		[Description("Occurs when a multitouch surface is double-clicked.")]
		[Category("Environment")]
		public event MouseEventHandler MultiTouchDoubleClick
		{
			add { mouseDownHandler += value; }
			remove { mouseDownHandler -= value; }
		}

		/// <summary>
		/// Occurs when a finger touches and holds a multitouch surface.
		/// </summary>
		[Description("Occurs when a finger touches and holds a multitouch surface.")]
		[Category("Environment")]
		public event MouseEventHandler MultiTouchClick
		{
			add { mouseUpHandler += value; }
			remove { mouseUpHandler -= value; }
		}

		/// <summary>
		/// These three raise methods invoke their handlers without any mode check.
		/// </summary>
		internal void RaiseMultiTouchDown(MultiTouch.TouchEventArgs a)
		{
			multiTouchStartedHandler?.Invoke(this, a);
		}

		
		internal void RaiseMultiTouchUp(MultiTouch.TouchEventArgs a)
		{
			multiTouchMovedHandler?.Invoke(this, a);
		}

		
		internal void RaiseMultiTouchMove(MultiTouch.TouchEventArgs a)
		{
			multiTouchEndedHandler?.Invoke(this, a);
		}
		
		
		internal void RaiseMultiTouchDoubleClick(MouseEventArgs a)
		{
			if (IsImmediateMode || MultiTouch.UseWindowsMessages) mouseDownHandler?.Invoke(this, a);
		}

		#endregion
	}
}
