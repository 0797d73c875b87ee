/*
 * Builds a screen-space polygon from mouse clicks in one viewport, selects entities with it and
 * draws its live preview. polygonPoints and triangleIndices are shared by every method: each click
 * appends a point, and each new point adds a fan triangle from point 0 that the stencil drawing
 * later fills. AddPolygonPoint is called per click until it returns true, and the closed polygon
 * then goes to SelectItemsInPolygon, directly or via SelectAndReset. Between clicks, RenderPreview
 * draws the outline and the shaded interior. RenderStencilMask writes the stored polygon into the
 * stencil buffer, and ResetDepthStencilState afterwards switches to the stencil-clearing state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Windows.Forms;
using System.Linq;
using devDept;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Eyeshot.Control;

internal sealed class WorkspaceUndoStack
{
	/// <summary>
	/// Index of the viewport that was active when the first point was placed; the polygon stays
	/// valid only while that viewport stays active.
	/// </summary>
	int lastWorkspaceIndex;
	internal List<Point2D> polygonPoints = new List<Point2D>();
	/// <summary>
	/// Triples of indices into polygonPoints, each one a triangle fanned from point 0.
	/// </summary>
	internal List<int> triangleIndices = new List<int>();

	public WorkspaceUndoStack()
	{
	}

	public void ClearPolygon()
	{
		polygonPoints.Clear();
		triangleIndices.Clear();
	}

	/// <summary>
	/// A right click discards the polygon. A left click in another viewport than the first point's
	/// clears everything and returns false. Otherwise a left click within 10 units of the first
	/// point appends the first point again to close the polygon and returns true; any other left
	/// click adds the clicked point.
	/// </summary>
	public bool AddPolygonPoint(MouseEventArgs e, Workspace workspace, Viewport vp)
	{
		var pt = vp.ScreenToViewport(e.Location);
		var newPoint = new Point2D(pt.X, pt.Y);

		if (e.Button == System.Windows.Forms.MouseButtons.Right)
		{
			ClearPolygon();
		}
		else if (e.Button == System.Windows.Forms.MouseButtons.Left)
		{
			if (polygonPoints.Count == 0)
			{
				lastWorkspaceIndex = workspace.ActiveViewportIndex;
			}

			if (polygonPoints.Count > 0)
			{
				if (workspace.ActiveViewportIndex != lastWorkspaceIndex)
				{
					ClearPolygon();
					return false;
				}

				if (Point2D.Distance(newPoint, polygonPoints[0]) < 10)
				{
					polygonPoints.Add(polygonPoints[0]);
					return true;
				}
			}

			// The fan triangle is added before the point itself. With points 0 and 1 stored, the
			// third click adds (0, 1, 2) and the fourth adds (0, 2, 3).
			if (polygonPoints.Count >= 2)
			{
				triangleIndices.Add(0);
				triangleIndices.Add(polygonPoints.Count - 1);
				triangleIndices.Add(polygonPoints.Count);
			}

			polygonPoints.Add(newPoint);
		}
		return false;
	}

	public void SelectAndReset(Workspace workspace, IList<Point2D> polygon, bool multipleEntities, SelectionChangedEventArgs e)
	{
		// Fires selection events using the workspace's current action mode, then drops the
		// polygon.
		SelectItemsInPolygon(workspace, polygon, multipleEntities, e, true, false, false, out _, actionType.None);
		ClearPolygon();
	}

	public bool HasPoints()
	{
		return polygonPoints.Count > 0;
	}

	/// <summary>
	/// Items are returned only when fireSelectionChanged is false. When it is true, the selection
	/// is applied to the workspace and null is returned.
	/// </summary>
	internal SelectedItem[] SelectItemsInPolygon(Workspace workspace, IList<Point2D> polygon, bool multipleEntities, SelectionChangedEventArgs e, bool fireSelectionChanged, bool lassoOrWindowIsCrossing, bool directSelectionForWorkspaceAssembly, out int[] triangles, actionType actionType)
	{
		triangles = null;

		if (!fireSelectionChanged)
		{
			// Without event firing, the caller must pass a closed polygon: at least three points,
			// with the last equal to the first.
			if ((polygon.Count < 3) || (polygon.First() != polygon.Last()))
			{
				throw new EyeshotException(ResourceStrings.GetString(-588439));
			}
		}

		// There is no need to go further as no entity is selected or the are the frame only
		if (workspace.Entities.Count == 0 || polygon.Count <= 3 || Math.Abs(Utility.PolygonArea(polygon)) < 1e-6)
		{
			// A closed polygon of three or fewer points repeats its first point, so it encloses no
			// area. Callers that fire events get null here; the others get an empty array.
			return fireSelectionChanged ? null : new SelectedItem[0];
		}

		// Calculate bounding box of the polygon in order to reduce the work the selection algorithm has to do
		var min = Point2D.MaxValue;
		var max = Point2D.MinValue;
		Utility.UpdateMinMax(null, polygon, polygon.Count, min, max);

		var vp = workspace.ActiveViewport();
		var screenViewportRectangle = new System.Drawing.Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));

		var selectionOption = actionType == actionType.None ? workspace.ActionMode : actionType;
		double[] modelViewProjectionMatrix = null;
		int[] viewFrame = null;
		List<Segment2D> polygonSegments = null;

		// Segments and the model-view-projection matrix are needed only by the fence and lasso
		// tests; window selection works from the bounding box alone.
		if (selectionOption != actionType.SelectWindowByScreenPolygon)
		{
			polygonSegments = new List<Segment2D>();
			for (int i = 0; i < (polygon.Count - 1); i++)
			{
				polygonSegments.Add(new Segment2D(polygon[i], polygon[i + 1]));
			}

			modelViewProjectionMatrix = vp.Camera.GetModelViewProjectionMatrix(false);
			viewFrame = new int[] {
				0, 0, vp.Size.Width, vp.Size.Height
			};
		}

		if (selectionOption != actionType.SelectFencesByScreenPolygon)
		{
			// When the polygon comes from the caller rather than from clicks, it is copied and
			// fan-triangulated here so the stencil preview has triangles to draw. Example: four
			// points give (0,1,2) and (0,2,3).
			if (this.polygonPoints.Count == 0)
			{
				this.polygonPoints = new List<Point2D>(polygon);
				if (this.polygonPoints.Count >= 2)
				{
					for (var i = 2; i < this.polygonPoints.Count; i++)
					{
						this.triangleIndices.Add(0);
						this.triangleIndices.Add(i - 1);
						this.triangleIndices.Add(i);
					}
				}
			}
		}

		switch (selectionOption)
		{
			case actionType.SelectWindowByScreenPolygon:
			{
				// min.Y feeds the top corner and max.Y the bottom one, because the viewport and
				// screen y axes run in opposite directions.
				var topLeftOverlay = vp.ViewportToScreen(new System.Drawing.Point((int)min.X, (int)max.Y));
				var bottomRightOverlay = vp.ViewportToScreen(new System.Drawing.Point((int)max.X, (int)min.Y));
				var rect = new System.Drawing.Rectangle(topLeftOverlay.X, topLeftOverlay.Y, bottomRightOverlay.X - topLeftOverlay.X, screenViewportRectangle.Height);

				if (fireSelectionChanged)
				{
					workspace.ProcessSelectionVisibleOnly(rect, false, multipleEntities, e, true, false);
				}
				else
				{
					return workspace.GetItemsInRectangle(workspace.ActiveViewport(), rect, workspace.GetEntitiesForDisplay(), workspace.ToSelectionFilterFlags(workspace.SelectionFilter), lassoOrWindowIsCrossing, directSelectionForWorkspaceAssembly, workspace.AssemblySelectionState == Workspace.assemblySelectionType.Leaf);
				}

				break;
			}
			case actionType.SelectFencesByScreenPolygon:
			case actionType.SelectLassoByScreenPolygon:
			{
				IsInScreenDelegate isInScreenPolygon;
				// Lasso accepts an entity only when all of its vertices lie inside the polygon.
				if (selectionOption == actionType.SelectLassoByScreenPolygon)
				{
					isInScreenPolygon = (entity, param) => ((IEntityInternal)entity).AllVerticesInScreenPolygon((ScreenPolygonParams)param);
				}
				else // WindowPolygon has to select the entities, which are included in the polygon entirely or partially
				{
					isInScreenPolygon = (entity, param) => ((IEntityInternal)entity).IsCrossingScreenPolygon((ScreenPolygonParams)param);
				}
				// The triangle indices go out through triangles, and the hits go into itemArray.
				triangles = workspace.GetPolygonSelectionIndices(polygon, polygonSegments, viewFrame, modelViewProjectionMatrix, min, max, workspace.GetCurrentEntities(), lassoOrWindowIsCrossing, directSelectionForWorkspaceAssembly, workspace.GetBlockStackTransformation(), out SelectedItem[] itemArray, isInScreenPolygon, workspace.BlockStack);

				if (fireSelectionChanged)
				{
					workspace.ApplySelectionItems(multipleEntities, itemArray, e, false);
				}
				else
				{
					return itemArray;
				}

				break;
			}
		}

		return null;
	}

	internal void RenderPreview(RenderContextBase rc, Viewport vp, Point clientMousePosition, Workspace workspace, bool xor, Color polyZoomBoxColor, bool dash)
	{
		// Nothing is drawn before the first point exists, or once another viewport has become
		// active.
		if (!HasPoints() || workspace.ActiveViewportIndex != lastWorkspaceIndex)
		{
			return;
		}

		var viewPortMouseLoc = vp.ScreenToViewport(clientMousePosition); // Mouse position

		var currentMouse = new Point2D(viewPortMouseLoc.X, viewPortMouseLoc.Y);

		if (dash)
		{
			rc.SetLineStipple(1, 0x0F0F, vp.Camera);
			rc.EnableLineStipple(true);
		}

		// Draw dashed polyline while moving the mouse
		DisplayPolyZoomBox(rc, xor, polyZoomBoxColor, currentMouse, workspace.ActiveViewport());

		if (dash)
		{
			rc.EnableLineStipple(false);
		}

		//Display 'X' to allow the user to terminate the polygon by selecting the starting point 
		if (currentMouse.X != -1 && Point2D.Distance(currentMouse, polygonPoints[0]) < 10)
		{
			if (xor)
			{
				rc.EnableXOR(true);
			}
			else
			{
				rc.SetColorWireframe(Color.FromArgb(255, polyZoomBoxColor), false);
			}
			// This 8×8 square around the cursor marks that a click there would close the polygon;
			// it uses the same 10-unit threshold as AddPolygonPoint.
			rc.DrawLineStrip(new Point3D[]
			{
				new Point3D(currentMouse.X - 4, currentMouse.Y - 4, 0),
				new Point3D(currentMouse.X + 4, currentMouse.Y - 4, 0),
				new Point3D(currentMouse.X + 4, currentMouse.Y + 4, 0),
				new Point3D(currentMouse.X - 4, currentMouse.Y + 4, 0),
				new Point3D(currentMouse.X - 4, currentMouse.Y - 4, 0)
			});
			if (xor)
			{
				rc.EnableXOR(false);
			}
		}

	}

	/// <summary>
	/// Draws the outline and the rubber-band segment from the last point to the cursor. With two or
	/// more points, it also builds the interior in the stencil through DrawPoly and fills a
	/// full-viewport quad that the stencil test limits to that interior. Pushed depth-stencil,
	/// blend and shader states are popped in reverse order.
	/// </summary>
	void DisplayPolyZoomBox(RenderContextBase rc, bool xor, Color polyZoomBoxColor, Point2D currentMouse, Viewport vp)
	{
		var frame = vp.GetViewFrame();

		if (xor)
		{
			rc.EnableXOR(true);
		}
		else
		{
			rc.SetColorWireframe(Color.FromArgb(255, polyZoomBoxColor), false);
		}

		rc.DrawLineStrip(this.polygonPoints.ToArray());
		if (currentMouse.X != -1)
		{
			rc.DrawLine(polygonPoints[polygonPoints.Count - 1], currentMouse);
		}

		if (xor)
		{
			rc.EnableXOR(false);
		}
		rc.SetColorWireframe(polyZoomBoxColor, false);

		if (polygonPoints.Count > 1)
		{
			rc.PushDepthStencilState();
			rc.PushBlendState();

			rc.PushShader();
			rc.SetShader(shaderType.PolyZoomBoxStencil, null, false);

			DrawPoly(rc, currentMouse);

			rc.SetState(depthStencilStateType.MaskStencilLessEqual, false);
			rc.SetState(blendStateType.atcStencilCenter, false);

			rc.DrawQuad(new System.Drawing.RectangleF(0, 0, frame[2], frame[3]));

			rc.PopShader();

			rc.PopBlendState();
			rc.PopDepthStencilState();
		}
	}

	/// <summary>
	/// When a cursor point is given, one extra triangle joining point 0, the last point and the
	/// cursor is appended, so the shaded area follows the mouse. RenderStencilMask passes null and
	/// draws only the stored triangles.
	/// </summary>
	void DrawPoly(RenderContextBase rc, Point2D currentMouse)
	{
		if (!rc.HasStencil())
		{
			return;
		}

		// Only the stencil buffer should receive the hits  
		rc.SetColorMask(colorMaskFlags.None);
		rc.ClearDepthStencil(false, true, 0x00); // Clear all stencil bits to 0    
		           			
		// Stencil mode to do the flipping
		rc.SetState(depthStencilStateType.StencilFrontAndBackAlwaysAdd, false);
		rc.PushRasterizerState();

		rc.SetState(rasterizerStateType.DoubleSided, false);

		// The array holds three points per stored triangle, plus three for the cursor triangle.
		var polyToDraw = triangleIndices.Count;
		if (polygonPoints.Count > 1 && currentMouse != null)
		{
			polyToDraw += 3;
		}

		var t = new Point2D[polyToDraw];

		var k = 0;

		for (var j = 0; j < triangleIndices.Count; j += 3)
		{
			t[k] = polygonPoints[triangleIndices[j]];
			t[k + 1] = polygonPoints[triangleIndices[j + 1]];
			t[k + 2] = polygonPoints[triangleIndices[j + 2]];
			k += 3;
		}

		if (polygonPoints.Count > 1 && currentMouse != null)
		{
			t[Math.Max(k, 0)] = polygonPoints[0];
			t[Math.Max(++k, 0)] = polygonPoints[polygonPoints.Count - 1];
			t[Math.Max(++k, 0)] = currentMouse;
		}

		rc.DrawTriangles2D(t);

		rc.PopRasterizerState();

		// Reset configurations
		rc.SetState(depthStencilStateType.MaskStencilEqual, false);

		rc.DrawLineStrip(this.polygonPoints.ToArray());

		rc.SetColorMask(colorMaskFlags.Colors);
		rc.SetState(blendStateType.Default, false);
	}

	public void RenderStencilMask(RenderContextBase rc, System.Drawing.Size size, bool isVisibleMask)
	{
		if (!rc.HasStencil())
		{
			return;
		}

		rc.DisableClipPlanes();

		rc.PushMatrices();
		// An orthographic projection over the given pixel size lets the stored screen-space points
		// be drawn directly.
		rc.SetMatrices(Camera.myOrtho(rc, 0, size.Width, 0, size.Height - 1, -1, 1), null);

		DrawPoly(rc, null);

		rc.PopMatrices();
		// The flag chooses between the visibility and not-visibility stencil states for the
		// drawing that follows.
		rc.SetState(isVisibleMask ? depthStencilStateType.ProcessVisibility : depthStencilStateType.ProcessNotVisibility, false);
	}

	public void ResetDepthStencilState(RenderContextBase rc)
	{
		rc.SetState(depthStencilStateType.ClearStencil, false);
	}
}
