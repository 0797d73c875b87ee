/*
 * Nested helper types and members of the Workspace control for printing hidden-line views,
 * tracking cursor, rotation and action state, clipboard access, selection and Mouse3D menus. For
 * printing, PrintPageInfo entries are queued in CpcState2's Pages list. CpcState2 then applies
 * each page's paper and orientation in OnQueryPageSettings and draws that page in OnPrintPage,
 * advancing CurrentPageIndex until the list is exhausted. GetPrintBounds and MarginOffsets turn
 * the print event's margins into the rectangle each view is printed into, and PageSetup edits the
 * same CpcState2 document before printing. Most small classes capture a few fields so that one of
 * their methods can later run as a callback or filter.
 */
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Microsoft.Win32;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static devDept.Eyeshot.Environment;
#pragma warning disable CA1416
namespace devDept.Eyeshot.Control;
using Cursor = System.Windows.Forms.Cursor;
using PaperSize = System.Drawing.Printing.PaperSize;
using LineCap = System.Drawing.Drawing2D.LineCap;

public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
{
	/// <summary>
	/// Callback type run by InvokeGate after it passes the workspace's event.
	/// </summary>
	internal delegate void DeferredAction();

	/// <summary>
	/// PrintDocument that prints the queued PrintPageInfo list one page per PrintPage event, using
	/// CurrentPageIndex as a cursor that ResetPrintState rewinds to zero once the job ends.
	/// </summary>
	internal sealed class CpcState2 : PrintDocument
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool NoMargins;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool KeepPages;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool ShowPrinterDialog = true;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public List<PrintPageInfo> Pages = new List<PrintPageInfo>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int CurrentPageIndex;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsReady = true;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPrintingActive;

		/// <summary>
		/// Indexes Pages directly, so it throws when CurrentPageIndex is past the end; printing
		/// expects at least one queued page.
		/// </summary>
		public PrintPageInfo GetCurrentPage()
		{
			return Pages[CurrentPageIndex];
		}

		/// <summary>
		/// PrintDocument raises this before each page, so the current page's paper and orientation
		/// are written into both the event's settings and DefaultPageSettings. OnPrintPage later
		/// reads PrintableArea and Landscape from DefaultPageSettings and sees the same page's
		/// values.
		/// </summary>
		protected override void OnQueryPageSettings(QueryPageSettingsEventArgs qpseevArgs)
		{
			base.OnQueryPageSettings(qpseevArgs);
			PrintPageInfo page = GetCurrentPage();
			qpseevArgs.PageSettings.PaperSize = (base.DefaultPageSettings.PaperSize = page.Paper);
			qpseevArgs.PageSettings.Landscape = (base.DefaultPageSettings.Landscape = page.Landscape);
		}

		/// <summary>
		/// Chooses the rectangle to draw into, prints the current page's view there, then advances
		/// the index and sets HasMorePages to whether queued pages remain.
		/// </summary>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			if (CurrentPageIndex < Pages.Count)
			{
				PrintPageInfo page = GetCurrentPage();
				Rectangle bounds = Workspace.GetPrintBounds(e, base.PrintController.IsPreview, out var hardMarginX, out var hardMarginY);
				RectangleF rectangleF;
				// A usable printable area is required for the no-margin path; otherwise the margin
				// bounds are used, and when both are empty the page cannot be laid out and an
				// exception is thrown.
				if (base.DefaultPageSettings.PrintableArea.Width > 0f && base.DefaultPageSettings.PrintableArea.Height > 0f)
				{
					if (NoMargins)
					{
						RectangleF printableArea = base.DefaultPageSettings.PrintableArea;
						// Shifts the printable area by the hard margins so it is measured from the
						// origin the page graphics draw from.
						printableArea.Offset(-hardMarginX, -hardMarginY);
						if (base.DefaultPageSettings.Landscape)
						{
							// In landscape the printable area's width and height are swapped so
							// the rectangle follows the page orientation.
							rectangleF = new RectangleF(printableArea.X, printableArea.Y, printableArea.Height, printableArea.Width);
						}
						else
						{
							rectangleF = printableArea;
						}
					}
					else
					{
						rectangleF = bounds;
						if (RegionInfo.CurrentRegion.IsMetric)
						{
							Workspace.AdjustPrintRectangle(e, ref rectangleF);
						}
					}
				}
				else if (e.MarginBounds.Width > 0 && e.MarginBounds.Height > 0)
				{
					rectangleF = bounds;
					if (RegionInfo.CurrentRegion.IsMetric)
					{
						Workspace.AdjustPrintRectangle(e, ref rectangleF);
					}
				}
				else
				{
					throw new EyeshotException(StringTable.lha(873633992));
				}
				page.View.PrintRect = new RectangleF(rectangleF.Left, rectangleF.Top, rectangleF.Width, rectangleF.Height);
				HiddenLinesViewSettingsEx hiddenLinesViewSettingsEx = (HiddenLinesViewSettingsEx)page.View.HdlViewSettings;
				// All six hidden-line pens get round caps before the view is printed.
				hiddenLinesViewSettingsEx.PenEdge.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
				hiddenLinesViewSettingsEx.PenSilhouette.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
				hiddenLinesViewSettingsEx.PenWire.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
				hiddenLinesViewSettingsEx.PenHiddenEdge.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
				hiddenLinesViewSettingsEx.PenHiddenSilhouette.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
				hiddenLinesViewSettingsEx.PenHiddenWire.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
				page.View.Print(e);
				CurrentPageIndex++;
				e.HasMorePages = CurrentPageIndex < Pages.Count;
			}
			else
			{
				e.HasMorePages = false;
			}
			// Once the last page is printed, or if the index was already past the end, the state
			// is reset so a later job starts at page zero with IsReady set.
			if (!e.HasMorePages)
			{
				ResetPrintState();
			}
		}

		public void ResetPrintState()
		{
			// Pages survive the reset only when KeepPages is set.
			if (!KeepPages)
			{
				Pages.Clear();
			}
			CurrentPageIndex = 0;
			IsReady = true;
		}

		protected override void Dispose(bool disposing)
		{
			// KeepPages is cleared first so disposal always empties the page list.
			KeepPages = false;
			ResetPrintState();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Snapshot of the active viewport's rotation mode and center plus the workspace action mode,
	/// taken in the constructor and written back by RestoreState.
	/// </summary>
	private struct RotationState
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public rotationType RotationMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public actionType ActionMode2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public rotationCenterType RotationCenter;

		public RotationState(Workspace workspace)
		{
			RotationMode = workspace.GetActiveViewport().Rotate.RotationMode;
			ActionMode2 = workspace.ActionMode;
			RotationCenter = workspace.GetActiveViewport().Rotate.RotationCenter;
		}

		/// <summary>
		/// Writes to whichever viewport is active at restore time, which may differ from the one
		/// the snapshot was taken from.
		/// </summary>
		internal void RestoreState(Workspace workspace)
		{
			workspace.GetActiveViewport().Rotate.RotationMode = RotationMode;
			workspace.GetActiveViewport().Rotate.RotationCenter = RotationCenter;
			workspace.ActionMode = ActionMode2;
		}
	}

	/// <summary>
	/// Nullable holders, so a missing value can be told apart from a stored default.
	/// </summary>
	private sealed class ActionState
	{
		public actionType? ActionModeState;

		public CursorContainer? CursorContainerState;
	}

	/// <summary>
	/// Both methods add the selected item's Item cast to Entity, so a non-Entity item throws
	/// InvalidCastException; the HashSet ignores an entity that is already present.
	/// </summary>
	private sealed class SelectedEntitySet
	{
		public HashSet<Entity> SelectedEntities;

		internal void AddSelectedEntity(SelectedItem item)
		{
			SelectedEntities.Add((Entity)((SelectedItemBase)item).Item);
		}

		internal void AddSelectedEntityItem(SelectedItem item)
		{
			SelectedEntities.Add((Entity)((SelectedItemBase)item).Item);
		}
	}

	private sealed class AttributeTagFilter
	{
		public KeyValuePair<string, AttributeReference> TagReference;

		/// <summary>
		/// True only for Attribute entities whose Tag equals the key of TagReference, compared as
		/// ordinal strings; the pair's value is not used.
		/// </summary>
		internal bool Matches(Entity entity)
		{
			devDept.Eyeshot.Entities.Attribute attribute = entity as devDept.Eyeshot.Entities.Attribute;
			if (attribute != null)
			{
				return attribute.Tag == TagReference.Key;
			}
			return false;
		}
	}

	/// <summary>
	/// Printer hard-margin offsets and the margin bounds shifted by them, read from the page's
	/// device context.
	/// </summary>
	private sealed class MarginOffsets
	{
		public readonly Rectangle Bounds;

		public readonly int OffsetX;

		public readonly int OffsetY;

		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(nint hdc, int index);

		public MarginOffsets(PrintPageEventArgs printPageEventArgs)
		{
			// The HDC is released before the Graphics object is used again, because GDI+ refuses
			// calls on a Graphics while its HDC is held.
			nint hdc = printPageEventArgs.Graphics.GetHdc();
			OffsetX = GetDeviceCaps(hdc, 112);
			OffsetY = GetDeviceCaps(hdc, 113);
			printPageEventArgs.Graphics.ReleaseHdc(hdc);
			// Scales the raw device values by 100 / DPI into hundredths of an inch, the unit of
			// MarginBounds; a value of 60 at 600 DPI becomes 10.
			OffsetX = (int)((double)OffsetX * 100.0 / (double)printPageEventArgs.Graphics.DpiX);
			OffsetY = (int)((double)OffsetY * 100.0 / (double)printPageEventArgs.Graphics.DpiY);
			Bounds = printPageEventArgs.MarginBounds;
			Bounds.Offset(-OffsetX, -OffsetY);
		}
	}

	/// <summary>
	/// Holds a format and data so SetClipboard can be run later as a callback; the Windows Forms
	/// Clipboard needs an STA thread.
	/// </summary>
	private sealed class ClipboardWriter
	{
		public string Format;

		public object Data;

		internal void SetClipboard()
		{
			Clipboard.SetData(Format, Data);
		}
	}

	private sealed class ScreenSizeSorter
	{
		public Workspace Host;

		public Viewport ActiveViewport;

		/// <summary>
		/// Sort key for entities: transparent ones use their screen size, opaque ones -1 /
		/// (screenSize + 1). For example, opaque screen sizes 0 and 3 give -1 and -0.25, so with
		/// non-negative sizes every opaque entity sorts before every transparent one in ascending
		/// order.
		/// </summary>
		internal double GetScreenSizeKey(Entity entity)
		{
			return this.Host.IsEntityTransparent(entity, this.ActiveViewport) ? entity.screenSize : ((double)(-1) / (entity.screenSize + 1.0));
		}
	}

	private sealed class ArrowRenderer
	{
		public RenderContextBase Context;

		/// <summary>
		/// Draws a chevron with its tip at the origin and arms 6 units back and 3 units to each
		/// side; it draws through the Context field, not the renderContext parameter.
		/// </summary>
		internal void DrawArrow(RenderContextBase renderContext, object data)
		{
			Context.DrawLineStrip(new Point3D[3]
			{
				new Point3D(-6.0, -3.0),
				new Point3D(0.0, 0.0),
				new Point3D(-6.0, 3.0)
			});
		}
	}

	private sealed class InvokeGate
	{
		public Workspace Owner;

		public DeferredAction Callback;

		/// <summary>
		/// Blocks until the owner's auto-reset event is signalled, then signals it again at once so
		/// the next waiter is not blocked, and only then runs the callback.
		/// </summary>
		internal void InvokeAndSignal()
		{
			Owner.autoResetEvent.WaitOne();
			Owner.autoResetEvent.Set();
			Callback();
		}
	}

	private sealed class NavigationTimerState
	{
		public Viewport TargetViewport;

		public Workspace Target;

		public object Sender;

		/// <summary>
		/// Advances keyboard navigation one step with a factor of 1.0, redraws, then raises
		/// NavigationTimerCallback with the stored sender if one is attached.
		/// </summary>
		internal void RefreshViewport()
		{
			TargetViewport.NavigationKeyDown(Target, Target.KeyTracker, Target.InputTracker, 1.0);
			Target.RedrawCurrent();
			if (Target.NavigationTimerCallback != null)
			{
				Target.NavigationTimerCallback(Sender, new EventArgs());
			}
		}
	}

	[Serializable]
	private sealed class DelegateCache
	{
		public static Func<ToolBarButton, bool> PauseButtonFilter;

		public static Func<ToolBarButton, bool> ToolBarButtonFilter;

		public static Func<Entity, double> ScreenSizeSelector;

		public static Func<Entity, bool> SketchEntityFilter;

		public static Func<Entity, bool> EntityFilter;

		public static Func<Block, string> BlockNameSelector;

		public static Func<Layer, bool> DirtyLayerFilter;

		public static Func<Entity, bool> VisibleEntityFilter;

		public static EntityAction ClearCurveSelectionAction;

		public static EntityAction ClearRegionSelectionAction;

		public static EntityAction ClearFaceSelectionAction;

		public static EntityAction ClearEdgesSelectionAction;

		public static EntityAction ClearVerticesSelectionAction;

		public static EntityAction ClearSelectionFacesAction;

		public static EntityAction ClearSelectionAction;

		public static Func<KeyValuePair<int, Delegate>, int> KeyExtractor;

		public static IsInScreenDelegate ScreenCullingCheck;

		public static IsInScreenDelegate ScreenCullingCheckAlt;

		public static IsInScreenDelegate ScreenCullingCheckExact;

		public static readonly DelegateCache Instance = new DelegateCache();

		internal bool IsPauseButton(ToolBarButton button)
		{
			return button is PauseToolBarButton;
		}

		internal bool IsSketchEntityNotDimension(Entity entity)
		{
			return entity.isSketchEntity && !(entity is Dimension);
		}

		internal string GetBlockName(Block block)
		{
			return block.Name;
		}

		internal bool IsLayerDirty(Layer layer)
		{
			return layer.isDirtyForFlattenTree;
		}

		/// <summary>
		/// Each clear method acts only on entities of the matching type and ignores others; every
		/// one clears the Permanent selection status.
		/// </summary>
		internal void ClearCompositeCurveSelection(Entity entity)
		{
			CompositeCurve compositeCurve = entity as CompositeCurve;
			if (compositeCurve != null)
			{
				compositeCurve.ClearSubCurvesSelection(selectionStatusType.Permanent);
			}
		}

		internal void ClearRegionSelection(Entity entity)
		{
			devDept.Eyeshot.Entities.Region region = entity as devDept.Eyeshot.Entities.Region;
			if (region != null)
			{
				region.ClearSubContoursSelection(selectionStatusType.Permanent);
			}
		}

		/// <summary>
		/// Unlike the others, this calls ClearSelectionFaces on every entity, whatever its type.
		/// </summary>
		internal void ClearFaceSelection(Entity entity)
		{
			entity.ClearSelectionFaces(selectionStatusType.Permanent);
		}

		internal void ClearBrepEdgesSelection(Entity entity)
		{
			Brep brep = entity as Brep;
			if (brep != null)
			{
				brep.ClearEdgesSelection(selectionStatusType.Permanent);
			}
		}

		internal void ClearBrepVerticesSelection(Entity entity)
		{
			Brep brep = entity as Brep;
			if (brep != null)
			{
				brep.ClearVerticesSelection(selectionStatusType.Permanent);
			}
		}

		internal int GetKey(KeyValuePair<int, Delegate> pair)
		{
			return pair.Key;
		}

		/// <summary>
		/// The frustum comes in as object and is cast to FrustumParams, so any other type throws
		/// InvalidCastException.
		/// </summary>
		internal bool IsCrossingFrustum(Entity entity, object frustum)
		{
			return entity.IsCrossing((FrustumParams)frustum);
		}

		internal bool AllVerticesInFrustum(Entity entity, object frustum)
		{
			return entity.AllVerticesInFrustum((FrustumParams)frustum);
		}

		internal bool IsCursorProperty(PropertyInfo property)
		{
			return property.PropertyType == typeof(Cursor);
		}
	}

	/// <summary>
	/// Holds a format so LoadFromClipboard can run later as a callback, leaving the result in
	/// ClipboardData.
	/// </summary>
	private sealed class ClipboardReader
	{
		public object ClipboardData;

		public string ClipboardFormat;

		internal void LoadFromClipboard()
		{
			ClipboardData = Clipboard.GetData(ClipboardFormat);
		}
	}

	/// <summary>
	/// One printable page: the view to print plus, for a Drawing, the paper size and orientation
	/// matched to its active sheet. For any other workspace Paper and Settings stay null.
	/// </summary>
	internal sealed class PrintPageInfo
	{
		public HiddenLinesViewOnPaper View;

		public PaperSize Paper;

		public bool Landscape;

		public PrinterSettings Settings;

		public RectangleF PrintRect;

		public PrintPageInfo(HiddenLinesViewOnPaper view, Workspace workspace)
		{
			View = view;
			Drawing drawing = workspace as Drawing;
			if (drawing != null)
			{
				ComputeSheetPaper(drawing.ActiveSheet);
			}
		}

		/// <summary>
		/// Converts the sheet size to inches and searches the installed printer's paper sizes,
		/// which are in hundredths of an inch, for one within 0.01 inch either way round. A 210 x
		/// 297 mm sheet is 8.27 x 11.69 inches and matches a 827 x 1169 paper in portrait; a 297 x
		/// 210 sheet matches the same paper with Landscape set.
		/// </summary>
		private void ComputeSheetPaper(Sheet sheet)
		{
			Settings = new PrinterSettings();
			double widthInches = sheet.Width * devDept.Geometry.Utility.GetLinearUnitsConversionFactor(sheet.Units, linearUnitsType.Inches);
			double heightInches = sheet.Height * devDept.Geometry.Utility.GetLinearUnitsConversionFactor(sheet.Units, linearUnitsType.Inches);
			// Truncated hundredths of an inch, used only when no installed paper matches; then a
			// custom PaperSize named after the sheet is built, and Landscape is set only for a
			// sheet wider than tall.
			int width = (int)(widthInches * 100.0);
			int height = (int)(heightInches * 100.0);
			foreach (PaperSize paperSize in Settings.PaperSizes)
			{
				double paperWidth = paperSize.Width / 100.0;
				double paperHeight = paperSize.Height / 100.0;
				if (Math.Abs(paperWidth - widthInches) < 0.01 && Math.Abs(paperHeight - heightInches) < 0.01)
				{
					Landscape = false;
					Paper = paperSize;
					return;
				}
				if (Math.Abs(paperWidth - heightInches) < 0.01 && Math.Abs(paperHeight - widthInches) < 0.01)
				{
					Landscape = true;
					Paper = paperSize;
					return;
				}
			}
			if (width > height)
			{
				Paper = new PaperSize(sheet.Name, width, height);
				Landscape = true;
				return;
			}
			Paper = new PaperSize(sheet.Name, height, width);
		}
	}

	/// <summary>
	/// Tracks activity flags across calls so cursor changes and state changes happen only on
	/// transitions.
	/// </summary>
	internal sealed class CursorState
	{
		internal bool lastState;

		internal bool cursorReset;

		/// <summary>
		/// On the first call with active true while not moving, the default cursor is set; on the
		/// first call with active false after an active one, the cursor for the current action is
		/// set back if an action is running. For the sequence true, true, false only the first and
		/// third calls change the cursor.
		/// </summary>
		internal void ApplyCursor(Workspace workspace, bool active)
		{
			if (!workspace.Moving && active && !cursorReset)
			{
				workspace.SetCursorForType(cursorType.Default);
			}
			else if (!active && workspace.ActionMode != actionType.None && cursorReset)
			{
				workspace.SetCursorForType(workspace.GetCursorType());
			}
			cursorReset = active;
		}

		internal void DetectChange(Workspace workspace, bool state, out bool changed)
		{
			// XOR against the previous call's state; lastState starts false, so the first call
			// with true reports a change.
			changed = state ^ lastState;
			lastState = state;
		}
	}

	private sealed class ToolBarHitTest
	{
		public MouseEventArgs ToolBarMouseArgs;

		/// <summary>
		/// Tests the stored mouse location against the toolbar, so the same event can be checked
		/// against each toolbar in turn.
		/// </summary>
		internal bool HitTestToolBar(ToolBar toolBar)
		{
			return toolBar.Contains(ToolBarMouseArgs.Location);
		}
	}

	[Serializable]
	internal sealed class CurrentBlockRefData : IDisposable
	{
		public int EntityIndex;

		public ParentBlockReference ParentSceneBlockReference;

		public BlockReference BlockReference;

		public CurrentBlockRefData(int entityIndex, BlockReference blockReference, ParentBlockReference parentSceneBlockReference)
		{
			EntityIndex = entityIndex;
			ParentSceneBlockReference = parentSceneBlockReference;
			BlockReference = blockReference;
		}

		/// <summary>
		/// Marks the reference the scene is drawn through to be compiled again at the next draw.
		/// </summary>
		public void InvalidateFastGeometry()
		{
			if (ParentSceneBlockReference != null)
				ParentSceneBlockReference.RegenMode = regenType.CompileOnly;
		}

		/// <summary>
		/// Disposes only the parent scene reference, not BlockReference.
		/// </summary>
		public void Dispose()
		{
			((Entity)ParentSceneBlockReference).Dispose();
		}
	}

	/// <summary>
	/// Wraps a Windows Forms Cursor so it can be passed as an ICursorContainer.
	/// </summary>
	public struct CursorContainer : ICursorContainer
	{
		public Cursor Cursor;

		public CursorContainer(Cursor cursor)
		{
			Cursor = cursor;
		}
	}

	public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

	public delegate void NavigationTimerHandler(object sender, EventArgs e);

	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

	public delegate void BoundingBoxChangedHandler(object sender);

	public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

	public delegate void DesignTimeFuncHandler();

	/// <summary>
	/// Error report with the message, the stack trace and, when graphics data was given, that
	/// data's Parent exposed as ObjectNotCompiled; otherwise ObjectNotCompiled is null.
	/// </summary>
	public class ErrorOccurredEventArgs : EventArgs
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string message;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string stackTrace;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object graphicsParent;

		public string Message => message;

		public string StackTrace => stackTrace;

		public object ObjectNotCompiled => graphicsParent;

		public ErrorOccurredEventArgs(string message, string stackTrace, EntityGraphicsData graphicsDataWithError)
		{
			this.message = message;
			this.stackTrace = stackTrace;
			if (graphicsDataWithError != null)
			{
				graphicsParent = graphicsDataWithError.Parent;
			}
		}
	}

	/// <summary>
	/// Derives from HandledEventArgs so a handler can set Handled for the view change.
	/// </summary>
	public class ViewChangedEventArgs : HandledEventArgs
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private viewType currentViewType;

		public viewType ViewType => currentViewType;

		public ViewChangedEventArgs(viewType viewType)
		{
			currentViewType = viewType;
		}
	}

	public enum assemblySelectionType
	{
		Branch,
		Leaf
	}

	internal delegate void DrawSceneAction(DrawSceneParams sceneParams);

	private delegate void EntityAction(Entity entity);

	internal delegate void DrawCallback(DrawSceneParams sceneParams);

	/// <summary>
	/// An opened block with its stack of nested block references, innermost on top, and an optional
	/// camera.
	/// </summary>
	[Serializable]
	internal sealed class OpenBlockData : IDisposable
	{
		public Block Block;

		public Stack<CurrentBlockRefData> CurrentBlockReferencesData;

		public Camera Camera;

		public OpenBlockData(Block block)
		{
			Block = block;
			CurrentBlockReferencesData = new Stack<CurrentBlockRefData>();
		}

		/// <summary>
		/// Disposes only the camera; the stacked CurrentBlockRefData entries are not disposed here.
		/// </summary>
		public void Dispose()
		{
			Camera?.Dispose();
		}
	}

	private sealed class WorkspaceHolder
	{
		public int pageIndex;

		public Workspace owner;
	}

	/// <summary>
	/// Static slots for cached drawing delegates, shared by all workspaces.
	/// </summary>
	private static class DrawDelegateCache
	{
		public static BspRenderer.FrontFacingTest CachedHighlightA;

		public static BspRenderer.FrontFacingTest CachedHighlightB;

		public static DrawForSelectionEntityDelegate DrawSelectedEntity;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityAlt;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityBounds;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityOutline;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityFill;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityEdges;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityVertices;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityFaces;

		public static DrawForSelectionEntityDelegate DrawSelectedEntityLabels;
	}

	/// <summary>
	/// Context-menu items for the Mouse3D settings, kept in step by UpdateMouse3DMenus and
	/// RefreshMouse3DMenus.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolStripMenuItem Mouse3DMenuItem;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolStripMenuItem CenterNeverShowMenuItem;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolStripMenuItem CenterAlwaysShowMenuItem;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolStripMenuItem CenterShowWhenActiveMenuItem;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolStripMenuItem LockHorizonMenuItem;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Document attachedDocument;

	/// <summary>
	/// Maps each index to its item in order; a null dictionary gives an empty array, an index
	/// missing from the dictionary throws KeyNotFoundException, and a repeated index gives a
	/// repeated entry.
	/// </summary>
	private SelectedItem[] GetSelectedItems(int[] indices, Dictionary<int, SelectedItem> items)
	{
		if (items == null)
		{
			return Array.Empty<SelectedItem>();
		}
		SelectedItem[] array = new SelectedItem[indices.Length];
		for (int i = 0; i < indices.Length; i++)
		{
			array[i] = items[indices[i]];
		}
		return array;
	}

	/// <summary>
	/// Clips the box to the viewport, moves it into viewport coordinates, and returns no indices
	/// when the result starts at a negative coordinate or has no area, for example a box lying
	/// wholly outside the viewport. Otherwise entity indices are read from the captured pixel
	/// buffer, stopping at the first when firstOnly is set.
	/// </summary>
	protected internal virtual int[] GetVisibleEntitiesFromBackBuffer(Viewport viewport, byte[] rgbValues, int stride, int bpp, Rectangle selectionBox, bool firstOnly)
	{
		ClipSelectionBox(viewport, ref selectionBox);
		selectionBox.Location = viewport.ScreenToViewport(selectionBox.Location);
		if (selectionBox.X < 0 || selectionBox.Y < 0 || selectionBox.Width <= 0 || selectionBox.Height <= 0)
		{
			return new int[0];
		}
		return renderContext.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
	}

	private void ClipSelectionBox(Viewport viewport, ref Rectangle selectionBox)
	{
		// Negative X or Y means the box starts left of or above the screen, so it is cut to the
		// part that remains. For example, X = -3 with Width 9 leaves a width of 6 from X = 0.
		if (selectionBox.X < 0)
		{
			selectionBox.Width = selectionBox.Width + selectionBox.X;
			selectionBox.X = 0;
		}
		else if (selectionBox.Right > viewport.Location.X + viewport.Size.Width - 1)
		{
			// Past the right edge the width is cut so the box ends at the viewport's far edge:
			// with a viewport at X 0 and width 100, a box at X 90 with width 20 has Right 110 and
			// becomes width 10.
			selectionBox.Width = viewport.Location.X + viewport.Size.Width - selectionBox.X;
		}
		if (selectionBox.Y < 0)
		{
			selectionBox.Height = selectionBox.Height + selectionBox.Y;
			selectionBox.Y = 0;
		}
		else if (selectionBox.Bottom > viewport.Location.Y + viewport.Size.Height - 1)
		{
			// Same trimming for the bottom edge. The left and top edges clip at 0 and the right
			// and bottom at the viewport's far edge, and a box lying wholly outside can end with
			// zero or negative size.
			selectionBox.Height = viewport.Location.Y + viewport.Size.Height - selectionBox.Y;
		}
	}

	public Color GetPixel(int x, int y)
	{
		return renderContext.GetPixel(x, y);
	}

	public void CopyTo(Workspace destination, bool replaceRootBlock = true, bool keepTessellation = false)
	{
		// Labels are copied first, then the document contents.
		CopyLabelsTo(destination);
		attachedDocument.CopyTo(destination.attachedDocument, replaceRootBlock, keepTessellation);
	}

	private protected void CopyLabelsTo(Workspace destination)
	{
		// A viewport is added when the destination has none, so GetActiveViewport has one to
		// receive the labels.
		if (destination.Viewports.Count == 0)
		{
			destination.Viewports.Add(new Viewport());
		}
		foreach (devDept.Eyeshot.Control.Labels.Label label in GetActiveViewport().Labels)
		{
			// Labels are cloned and appended, so labels already in the destination stay.
			destination.GetActiveViewport().Labels.Add((devDept.Eyeshot.Control.Labels.Label)label.Clone());
		}
	}

	public void Purge()
	{
		// Open blocks are reset before the document is purged.
		ResetOpenBlocks(true);
		attachedDocument.Purge();
	}

	[Category("Workspace - Printing")]
	[Description("Print document name. It also appears during print preview preparation.")]
	public string PrintDocumentName
	{
		get
		{
			return CpcState.DocumentName;
		}
		set
		{
			CpcState.DocumentName = value;
		}
	}

	/// <summary>
	/// Designer convention: ShouldSerializePrintDocumentName and ResetPrintDocumentName are found
	/// by name and compare against, or restore, the default string from the string table.
	/// </summary>
	private bool ShouldSerializePrintDocumentName()
	{
		return CpcState.DocumentName != StringTable.lha(873631717);
	}

	private void ResetPrintDocumentName()
	{
		CpcState.DocumentName = StringTable.lha(873631717);
	}

	/// <summary>
	/// Returns true only when the settings were accepted; with showDialog false they are taken as
	/// accepted. NoMargins is set to the opposite of allowMargins, which switches OnPrintPage to
	/// the printable-area path.
	/// </summary>
	public bool PageSetup(bool allowMargins = false, bool showDialog = true, int? defaultMargins = null, PaperSize paperSize = null, bool? landscape = null)
	{
		// Paper and orientation are applied before the dialog opens so it shows them.
		if (paperSize != null)
		{
			CpcState.DefaultPageSettings.PaperSize = paperSize;
		}
		if (landscape.HasValue)
		{
			CpcState.DefaultPageSettings.Landscape = landscape.Value;
		}
		PageSetupDialog pageSetupDialog = new PageSetupDialog();
		pageSetupDialog.Document = CpcState;
		pageSetupDialog.AllowMargins = allowMargins;
		CpcState.NoMargins = !allowMargins;
		DialogResult dialogResult = DialogResult.None;
		// The Margins object captured here is assigned back when the dialog is not confirmed.
		Margins margins = pageSetupDialog.Document.DefaultPageSettings.Margins;
		if (defaultMargins.HasValue)
		{
			// A single defaultMargins value is applied to all four sides.
			pageSetupDialog.Document.DefaultPageSettings.Margins.Left = (pageSetupDialog.Document.DefaultPageSettings.Margins.Right = (pageSetupDialog.Document.DefaultPageSettings.Margins.Top = (pageSetupDialog.Document.DefaultPageSettings.Margins.Bottom = defaultMargins.Value)));
		}
		if (showDialog)
		{
			dialogResult = pageSetupDialog.ShowDialog();
		}
		else
		{
			pageSetupDialog.Document.DefaultPageSettings.Margins = pageSetupDialog.Document.DefaultPageSettings.Margins;
			dialogResult = DialogResult.OK;
		}
		if (dialogResult != DialogResult.OK)
		{
			pageSetupDialog.Document.DefaultPageSettings.Margins = margins;
		}
		else
		{
			if (RegionInfo.CurrentRegion.IsMetric)
			{
				// In metric regions the accepted margins are converted from display units,
				// hundredths of an inch, to tenths of a millimetre, so 100 becomes 254.
				pageSetupDialog.Document.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(pageSetupDialog.Document.DefaultPageSettings.Margins, PrinterUnit.Display, PrinterUnit.TenthsOfAMillimeter);
			}
			CpcState = (CpcState2)pageSetupDialog.Document;
		}
		return dialogResult == DialogResult.OK;
	}

	/// <summary>
	/// The stored settings and the dialog flag are used when a print job is started.
	/// </summary>
	public void SetPrinterSettings(PrinterSettings printerSettings, bool showDialog = true)
	{
		CpcState.PrinterSettings = printerSettings;
		CpcState.ShowPrinterDialog = showDialog;
	}

	/// <summary>
	/// Builds hidden-line settings from the active viewport, choosing real hidden lines or exploded
	/// lines, and starts the work as either a paper view or a preview view; pageSize is used only
	/// by the preview. EnsureViewports runs first, before the active viewport is read.
	/// </summary>
	internal virtual void StartHiddenLinesPreview(Size pageSize, bool preview, bool realHiddenView)
	{
		EnsureViewports();
		HiddenLinesView view = ((!preview) ? ((HiddenLinesView)new HiddenLinesViewOnPaper(new HiddenLinesViewSettingsEx(GetActiveViewport(), this, realHiddenView ? hiddenLinesViewType.RealHiddenLines : hiddenLinesViewType.ExplodedLines))) : ((HiddenLinesView)new HiddenLinesViewOnPaperPreview(new HiddenLinesViewSettingsEx(GetActiveViewport(), this, realHiddenView ? hiddenLinesViewType.RealHiddenLines : hiddenLinesViewType.ExplodedLines), pageSize)));
		StartWork(view);
	}

	internal static void AdjustPrintRectangle(PrintPageEventArgs e, ref RectangleF rectangle)
	{
	}

	/// <summary>
	/// In preview no hardware margin applies, so the margin bounds are returned with zero offsets;
	/// on a real printer they are shifted by the device's hard margins.
	/// </summary>
	internal static Rectangle GetPrintBounds(PrintPageEventArgs e, bool isPreview, out int hardMarginX, out int hardMarginY)
	{
		if (isPreview)
		{
			hardMarginX = (hardMarginY = 0);
			return e.MarginBounds;
		}
		MarginOffsets marginOffsets = new MarginOffsets(e);
		hardMarginX = marginOffsets.OffsetX;
		hardMarginY = marginOffsets.OffsetY;
		return marginOffsets.Bounds;
	}

	private void OnRotateMenuClick(object sender, EventArgs e)
	{
		GetActiveViewport().Rotate.Enabled = PanMenuItem.Checked;
		Invalidate();
	}

	/// <summary>
	/// Syncs the check marks with the Mouse3D settings; exactly one of the three center-visibility
	/// items is checked when the mode is one of those three values.
	/// </summary>
	private void UpdateMouse3DMenus(object sender, EventArgs e)
	{
		AutoCenterMenuItem.Checked = Mouse3D.AutoCenterOfRotation;
		centerOfRotationVisibilityType centerOfRotationVisibilityMode = Mouse3D.CenterOfRotationVisibilityMode;
		CenterNeverShowMenuItem.Checked = centerOfRotationVisibilityMode == centerOfRotationVisibilityType.NeverShow;
		CenterAlwaysShowMenuItem.Checked = centerOfRotationVisibilityMode == centerOfRotationVisibilityType.AlwaysShow;
		CenterShowWhenActiveMenuItem.Checked = centerOfRotationVisibilityMode == centerOfRotationVisibilityType.ShowOnlyWhenMouseIsActive;
	}

	/// <summary>
	/// Hides the center of rotation and repaints so any drawn center disappears at once.
	/// </summary>
	private void ResetCenterVisibility(object sender, EventArgs e)
	{
		Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.NeverShow;
		Invalidate();
	}

	private void SetLockHorizon(object sender, EventArgs e)
	{
		Mouse3D.LockHorizon = LockHorizonMenuItem.Checked;
	}

	private void RefreshMouse3DMenus(object sender, CancelEventArgs e)
	{
		PanMenuItem.Checked = GetActiveViewport().Rotate.Enabled;
		Mouse3DMenuItem.Checked = Mouse3D.Enabled;
		LockHorizonMenuItem.Checked = Mouse3D.LockHorizon;
	}

	/// <summary>
	/// True only when the weak reference's target is still alive and is this same instance by
	/// reference; a collected target gives false.
	/// </summary>
	private bool IsSameWorkspace(WeakReference<IWorkspaceInternal> reference)
	{
		if (reference.TryGetTarget(out IWorkspaceInternal result))
		{
			return result == this;
		}
		return false;
	}
}
