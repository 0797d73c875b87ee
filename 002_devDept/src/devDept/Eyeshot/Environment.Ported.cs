using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		#region Handle steps

		/// <summary>
		/// Makes the redraw timer once; later calls keep the existing one and its handler. Its
		/// default interval is 300 ms, a refresh counter other than the default sets its own.
		/// </summary>
		private void CheckQppSubscription()
		{
			if (redrawTimer != null)
				return;

			redrawTimer = new System.Windows.Forms.Timer();
			redrawTimer.Interval = 300;
			redrawTimer.Tick += RedrawTimer_Tick;
		}

		/// <summary>
		/// Registers the control's window for raw input from 3D mouse devices and looks for the
		/// connected ones. Without a window nothing is done; when the registration fails the
		/// error is logged and no device is kept.
		/// </summary>
		private void GetQppResolution()
		{
			if (GetWindowHandle() == IntPtr.Zero)
				return;

			try
			{
				RenderState = new RawInputDevice(GetWindowHandle());
			}
			catch (Exception e)
			{
				RenderState = null;
				Logger.Instance.Trace(InstanceId, e.Message);
			}

			if (RenderState == null)
				return;

			RenderState.EnumerateDevices();
		}

		/// <summary>
		/// Lets go of the 3D mouse input registered by <see cref="GetQppResolution"/>.
		/// </summary>
		private void releaseKernelObjectsPool()
		{
			RenderState = null;
		}

		/// <summary>
		/// Ties the toolbars and the progress bar to the viewports they are shown in: all the
		/// viewports when <paramref name="viewport"/> is null, else that one only.
		/// </summary>
		private void CompileWorldMappingMatrix(Viewport viewport)
		{
			if (viewports.Count == 0)
				return;

			if (viewport == null)
			{
				for (int i = 0; i < viewports.Count; i++)
					AttachToolBars(viewports[i]);
			}
			else
				AttachToolBars(viewport);
		}

		/// <summary>
		/// The progress bar lives in one viewport only, chosen by its ViewportIndex; that index
		/// must be valid for the viewports.
		/// </summary>
		private void AttachToolBars(Viewport viewport)
		{
			for (int i = 0; i < viewport.ToolBars.Length; i++)
				viewport.ToolBars[i].AttachTo(null, viewport);

			if (viewports[progressBar.ViewportIndex] == viewport)
				progressBar.ParentEnvironment = this;
		}

		#endregion

		#region Face selection

		/// <summary>
		/// Turns the entity selection change into a face selection change. The faces of removed
		/// items that hold the selection status are reported as removed and the items go back to
		/// their default selection mode; each added face selectable item is picked again alone,
		/// its picked triangles are grouped into faces and their selection is set (or inverted).
		/// The event lists are replaced by the face lists.
		/// </summary>
		private void UpdateSelectionBuffersForFaces(Viewport vp, System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection, selectionStatusType selectionStatus, List<SelectedItem> addedItems, List<SelectedItem> removedItems, List<SelectedItem> partitionedSelected)
		{
			var addedFaces = new List<SelectedItem>();
			var removedFaces = new List<SelectedItem>();

			for (int i = 0; i < removedItems.Count; i++)
			{
				SelectedItem removedItem = removedItems[i];

				if (removedItem.Item is IFaceSelectable)
				{
					removedFaces.AddRange(((Entity)removedItem.Item).ClearSelectionFaces(removedItem.Parents, selectionStatus));
					((ISelectableSubItems)removedItem.Item).ResetSelectionMode();
				}
			}

			for (int j = 0; j < addedItems.Count; j++)
			{
				SelectedItem addedItem = addedItems[j];

				if (addedItem.Item is IFaceSelectable)
				{
					// Only this entity, wrapped when nested, is picked again, so the triangle
					// indices returned belong to it alone.
					var toPick = new List<Entity>();
					if (addedItem.HasParents())
						toPick.Add(new GroupMarker(addedItem, Layers, Blocks, Materials));
					else
						toPick.Add((Entity)addedItem.Item);

					Dictionary<int, SelectedItem> pickedItems;
					int[] triangles = GetVisibleIndicesFromBuffer(viewports[GetActiveViewportIndex()], selectionBox, firstOnly, toPick, SelectionPass.Face, false, false, false, out pickedItems);

					SelectedItem[] faces = BuildFaceSubItems(selectionStatus, triangles, addedItem).ToArray();

					var mesh = (Mesh)addedItem.Item;
					SelectionInfoSubItems subItemsInfo = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(addedItem.Parents, addedItem.Item, null, mesh.FacesSelectionInfo, mesh.Faces.Count, null);

					UpdateFaceSelectionMode(invert, temporarySelection, selectionStatus, partitionedSelected, addedItem, faces, subItemsInfo, null, addedFaces, removedFaces);

					vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
				}
			}

			eventArgs.AddedItems = addedFaces;
			eventArgs.RemovedItems = removedFaces;
		}

		#endregion

		#region Turbo

		/// <summary>
		/// The turbo delay handler (021's OnTurboTimerTick): with turbo on, the redraw timer waits the detailed
		/// drawing delay, 300 ms when that is zero.
		/// </summary>
		private void ReleaseTurboResources(object sender, EventArgs e)
		{
			if (Turbo.Enabled)
				redrawTimer.Interval = Turbo.DetailedDrawingDelay == 0 ? 300 : Turbo.DetailedDrawingDelay;
		}

		#endregion

		#region Translators

		/// <summary>
		/// The linear units of the drawing: those of the current block (014's GetUnits).
		/// </summary>
		internal devDept.Geometry.linearUnitsType GetUnits()
		{
			return CurrentBlock.Units;
		}

		/// <summary>
		/// The materials of the environment (014's GetMaterials).
		/// </summary>
		internal MaterialKeyedCollection GetMaterials()
		{
			return Materials;
		}

		/// <summary>
		/// The material of the entities without one of their own (014's GetDefaultMaterial).
		/// </summary>
		internal Material GetDefaultMaterial()
		{
			return controlData.DefaultMaterial;
		}

		/// <summary>
		/// Gets the Eyeshot edition (021's GetAssembly).
		/// </summary>
		public static System.Reflection.Assembly GetAssembly(out string product, out string title, out string company, out Version version, out string edition)
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(Environment));
			System.Reflection.AssemblyName assemblyName = assembly.GetName();

			version = assemblyName.Version;
			product = ((System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyProductAttribute))).Product;
			title = ((System.Reflection.AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyTitleAttribute))).Title;
			title = title.Replace(StringResolver.Lookup(965883255), string.Empty);
			company = ((System.Reflection.AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyCompanyAttribute))).Company;
			edition = GetProductKey();

			return assembly;
		}

		/// <summary>
		/// The product title and version, with the company and the suffix when asked (014's
		/// GetAboutText); the WebGL writer puts it in the scene it writes.
		/// </summary>
		internal static string BuildVersionText(bool withCompany, bool withSuffix)
		{
			string title;
			string company;
			string edition;
			System.Version version;
			string product;
			GetAssembly(out product, out title, out company, out version, out edition);

			title = title.Replace(StringTable.cyu(1541965619), string.Empty);
			string text = string.Format(StringTable.cyu(1542152343), title, version);
			if (withCompany && !string.IsNullOrEmpty(company))
			{
				text = string.Format(StringTable.cyu(1541965602), text, company);
			}
			if (withSuffix)
			{
				text += StringTable.cyu(1541965777);
			}
			return text;
		}

		private static string GetProductKey()
		{
			return StringResolver.Lookup(965882005);
		}

		#endregion
	}
}
