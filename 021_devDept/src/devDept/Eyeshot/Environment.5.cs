/*
 * Extends the Environment control with license activation, deactivation and file handling,
 * assembly and registry lookups, and the upkeep that keeps its blocks, layers, materials, line
 * types and text styles parented to it. License work goes through ContextRegistry or through an
 * interpreter run over an embedded resource stream; arguments travel in object arrays, and later
 * slots carry results back. Each collection setter detaches the old collection with
 * SetParent(null) before attaching the new one with SetParent(this). CreateBlockFromEntities moves
 * entities into blocks recentred on their bounding-box midpoints, then adds matching translations
 * so the scene looks unchanged. UI change handlers refresh viewports and call Invalidate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

using Microsoft.Win32;

namespace devDept.Eyeshot
{
	#region Environment

	public abstract partial class Environment : EnvironmentBase
	{
		#region Licensing related

		#region Public Properties

		/// <summary>
		/// Gets the Username linked to the license.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Username { get { return licenseKey; } }

		/// <summary>
		/// Gets the Organization linked to the license.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Organization { get { return licenseeName; } }

		/// <summary>
		/// Gets the number of days remaining for the license.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DaysRemaining { get { return viewportWidth; } }

		/// <summary>
		/// Gets the total number of days for the license.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DaysTotal { get { return viewportHeight; } }

		#endregion

		#region Public Methods

		/// <summary>
		/// Allows you to download and store locally the license file from the license server.
		/// </summary>
		public void Activate(object sender, EventArgs e)
		{
			// The parameterless overload runs the license service once, with no credentials,
			// online false and firstPass false.
			ContextRegistry.Reset();
			InvokeLicenseService(null, null, null, false, false);
		}

		#region Net Framework online only overload method

		/// <summary>
		/// Allows you to download and store locally the license file from the license server.
		/// </summary>
		/// <param name="name">User name. It can be an end user user name or it can be set to identify the instance</param>
		/// <param name="serialNumber">Product serial number</param>
		/// <param name="organization">Organization (it can be the end user organization or it can be set to identify the instance)</param>
		public void Activate(object sender, EventArgs e, string name, string serialNumber, string organization = null)
		{
			// The current override cursor is saved so it can be restored once the wait cursor has
			// covered the first online pass and the pause.
			var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

			ContextRegistry.Reset();

			// The first online pass runs with firstPass true; the second call below repeats it
			// with firstPass false.
			InvokeLicenseService(name, serialNumber, organization, true, true);

			// The registry is reset again so the second pass does not start from the state the
			// first pass left.
			ContextRegistry.Reset();

			// This blocks the calling thread for three seconds between the two passes; when called
			// from a UI event, the UI freezes for that time.
			System.Threading.Thread.Sleep(3000);

			// The cursor comes back before the second pass, so only the first pass and the pause
			// show the wait cursor.
			System.Windows.Input.Mouse.OverrideCursor = oldCursor;
			InvokeLicenseService(name, serialNumber, organization, true, false);
		}

		#endregion

		/// <summary>
		/// Allows you to delete the local license files from the local machine
		/// </summary>
		public void Deactivate(object sender, EventArgs e)
		{
			// Without a loaded license in projectionCache, nothing happens and no message is
			// shown.
			if (projectionCache != null)
			{
				// The request carries the instance id and product key, plus the machine and
				// licensee details that AddMachineInfo adds.
				var da = new ContextOptions(InstanceId, GetProductKey());
				AddMachineInfo(da, extendedSettings.GetPlatform(), Username, Organization);

				// The confirmation box appears only when ContextRegistry.Deactivate returns true;
				// a false result is silent.
				if (ContextRegistry.Deactivate(projectionCache, null, typeof(Environment), da))
				{
					GetAssembly(out _, out string title, out _, out _, out _);
					System.Windows.Forms.MessageBox.Show(StringResolver.Lookup(965883320), title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Gets the Eyeshot edition.
		/// </summary>
		public static Assembly GetAssembly(out string product, out string title, out string company, out Version version, out string edition)
		{
			// Product, title and company come from assembly attributes that the direct casts
			// expect to be present; edition is not an attribute but the product key.
			Assembly assembly = Assembly.GetAssembly(typeof(Environment));
			AssemblyName assemblyName = assembly.GetName();

			version = assemblyName.Version;
			product = ((AssemblyProductAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
			title = ((AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))).Title;
			// A fixed substring is removed from the title before it is returned.
			title = title.Replace(StringResolver.Lookup(965883255), string.Empty);
			company = ((AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))).Company;
			edition = GetProductKey();

			return assembly;
		}

		#region Installation folder and samples folder related 

		/// <summary>
		/// Opens the product registry key under root. In creation mode the first subkey is created
		/// or opened. In read mode a second subkey is tried when the first is missing. Any
		/// exception yields null, and the caller owns and disposes the returned key.
		/// </summary>
		static RegistryKey OpenRegistryKey(RegistryKey root, bool keyCreation)
		{
			try
			{
				RegistryKey keyParent;
				if (keyCreation)
					keyParent = root.CreateSubKey(StringResolver.Lookup(965883206));
				else
				{
					keyParent = root.OpenSubKey(StringResolver.Lookup(965883206));
					if (keyParent == null)
						keyParent = root.OpenSubKey(StringResolver.Lookup(965883175));
				}

				return keyParent;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The value name is formatted from the suffix and the assembly's major version, so each
		/// major version reads its own entry. A missing key or a non-string value ends in an
		/// exception inside the try, so the method returns null.
		/// </summary>
		static string ReadRegistryValue(string suffix)
		{
			GetAssembly(out _, out _, out _, out Version assemblyVersion, out _);

			using (var keyParent = OpenRegistryKey(Registry.LocalMachine, false))
			{
				try
				{
					return (string)keyParent.GetValue(string.Format(StringResolver.Lookup(966134241), suffix, assemblyVersion.Major));
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// The result is cached in the static DefaultTitle; a null or empty cache, including one
		/// left by a failed read, makes the next call read the registry again.
		/// </summary>
		public static string GetInstallFolder()
		{
			if (string.IsNullOrEmpty(DefaultTitle))
				DefaultTitle = ReadRegistryValue(StringResolver.Lookup(965883156));

			return DefaultTitle;
		}

		/// <summary>
		/// Same caching as GetInstallFolder, but the samples path is stored in DefaultDescription.
		/// </summary>
		public static string GetSamplesFolder()
		{
			if (string.IsNullOrEmpty(DefaultDescription))
				DefaultDescription = ReadRegistryValue(StringResolver.Lookup(965883129));

			return DefaultDescription;
		}

		#endregion

		/// <summary>
		/// Joins product, edition and major version with the same separator, so version 12.3.1
		/// contributes only "12"; the company comes back through the out parameter.
		/// </summary>
		internal static string GetVersionInfo(out string company)
		{
			GetAssembly(out string product, out _, out company, out Version version, out string edition);
			int v = version.Major;
			string s = v.ToString();
			return product + StringResolver.Lookup(966152686) + edition + StringResolver.Lookup(966152686) + s;
		}

		/// <summary>
		/// Starts from the title with a fixed substring removed and the full Version. The company
		/// is appended only for production builds with a non-empty company, and the trial suffix is
		/// always added last.
		/// </summary>
		internal static string GetDisplayVersion(bool isProduction, bool isTrial)
		{
			GetAssembly(out string _, out string title, out string company, out Version version, out string _);
			title = title.Replace(StringResolver.Lookup(965883086), string.Empty);
			string productName = string.Format(StringResolver.Lookup(966134241), title, version);

			if (isProduction && !string.IsNullOrEmpty(company))
				productName = string.Format(StringResolver.Lookup(965883101), productName, company);

			if (isTrial)
				productName = string.Concat(productName, StringResolver.Lookup(965883040));

			return productName;
		}

		/// <summary>
		/// Displays the license file location in a message box.
		/// </summary>
		public string LicenseFileLocation(object sender, EventArgs e)
		{
			return LicenseFileLocation(sender, e, true);
		}

		/// <summary>
		/// Displays the license file location in a message box if showMessage is true.
		/// </summary>
		public string LicenseFileLocation(object sender, EventArgs e, bool showMessage)
		{
			// The result stays empty when no license is loaded, and no message box is shown in
			// that case.
			var result = string.Empty;
			GetAssembly(out _, out string title, out _, out _, out _);

			if (projectionCache != null)
			{
				result = projectionCache.GetToken().GetFileName();
				if (showMessage)
				{
					System.Windows.MessageBox.Show(result, title, MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}

			return result;
		}

		/// <summary>
		/// Delete the locally stored license file
		/// </summary>
		public void DeleteLicenseFile(object sender, EventArgs e)
		{
			// Deletes through the token of projectionCache, so a license must be loaded; Delete is
			// called with false and true.
			projectionCache.GetToken().Delete(false, true);
		}

		#endregion

		/// <summary>
		/// Occurs when the scene bounding box has changed.
		/// </summary>
		[DescriptionAttribute("Occurs when the scene bounding box has changed."),
		CategoryAttribute("Environment")]
		public event BoundingBoxChangedHandler BoundingBoxChanged;
		/// <summary>
		/// The null check lets the event be raised safely when nobody has subscribed.
		/// </summary>
		internal void OnBoundingBoxChanged()
		{
			if (BoundingBoxChanged != null)
				BoundingBoxChanged(this);
		}

		#region Render context data

		/// <summary>
		/// Returns True when used RenderContext is in immediate mode.
		/// </summary>
		public bool IsImmediateMode { get { return (Renderer == rendererType.OpenGL || Renderer == rendererType.Direct3D); } }

		/// <summary>
		/// Gets whether hardware acceleration is enabled or not.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public bool IsHardwareAccelerated { get { return ControlData.isHardwareAccelerated; } }

		/// <summary>
		/// True if anti-aliasing is available.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public bool IsAntiAliasingAvailable { get { return ControlData.isFsaaAvailable; } }

		/// <summary>
		/// Forces the use of hardware acceleration (if available). If default value is true and no hardware acceleration is available then an exception is thrown (no software render is possible).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public bool ForceHardwareAcceleration { get { return ControlData.ForceHardwareAcceleration; } set { ControlData.ForceHardwareAcceleration = value; } }

		#endregion

		#region Entities

		/// <summary>
		/// List of entities of the root block.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public EntityList Entities { get { return CurrentBlock.Entities; } }

		/// <summary>
		/// List of temporary helper entities (mostly used for temporary visualization during Actions). Use of dedicated collections suggested for non temporary entities.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public TempEntityList TempEntities
		{
			// The getter returns the stored list as is; the setter manages the old and new lists.
			get { return temporaryEntities; }
			set
			{
				// The old list is emptied before it is replaced, so its entities are dropped
				// rather than carried over.
				if (temporaryEntities != null)
					temporaryEntities.Clear();

				temporaryEntities = value;

				if (temporaryEntities != null)
				{
					// The new list is parented to this environment first, then attached to itself
					// with AttachMode.None.
					temporaryEntities.SetParent(this);
					temporaryEntities.AttachEntities(temporaryEntities, null, AttachMode.None, 0);
				}
			}
		}
		#endregion

		#region Blocks

		/// <summary>
		/// Gets the blocks collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public BlockKeyedCollection Blocks
		{
			// The getter returns the active collection; the setter swaps it.
			get { return activeBlocks; }
			set
			{
				// Each incoming block gets its parent and attributes set before the swap, so the
				// blocks are wired to this environment by the time the collection becomes active.
				if (value != null)
				{
					foreach (Block b in value)
						value.SetItemParentAndAttributes(b, this, false);
				}

				// The outgoing collection is detached so it no longer refers back to this
				// environment.
				activeBlocks?.SetParent(null);

				activeBlocks = value;

				activeBlocks?.SetParent(this);

				// RootBlock reads through Blocks, so this reattaches the root entities of the new
				// collection.
				RootBlock.Entities.AttachEntities(RootBlock.Entities, null, AttachMode.None, 0);
			}
		}

		/// <summary>
		/// Gets the collection of Entities belonging to the root block (temporary entities excluded).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public Block RootBlock { get { return Blocks[Blocks.RootBlockName]; } }

		/// <summary>
		/// Builds a new collection seeded with Blocks, then appends the library, external and
		/// current blocks in that order, skipping any source that is null.
		/// </summary>
		internal BlockKeyedCollection GetAllBlocks()
		{
			var retVal = new BlockKeyedCollection(Blocks);

			if (GetBlockLibrary() != null)
				retVal.AddRange(GetBlockLibrary());

			if (ExternalBlocks != null)
				retVal.AddRange(ExternalBlocks);

			if (GetCurrentBlocks() != null)
				retVal.AddRange(GetCurrentBlocks());

			return retVal;
		}

		/// <summary>
		/// Gathers the stored block and material keys of three collections; unlike GetAllBlocks it
		/// checks none for null, so the library and external blocks must be set.
		/// </summary>
		List<string> GetAllBlockNames()
		{
			var retVal = new List<string>();

			retVal.AddRange(Blocks.GetStoredBlocksAndMaterials().Keys);
			retVal.AddRange(GetBlockLibrary().GetStoredBlocksAndMaterials().Keys);
			retVal.AddRange(ExternalBlocks.GetStoredBlocksAndMaterials().Keys);

			return retVal;
		}

		/// <summary>
		/// The block library is held in blockCache; ExternalBlocks below uses blockBackup.
		/// </summary>
		internal BlockKeyedCollection GetBlockLibrary() { return blockCache; }

		internal void SetBlockLibrary(BlockKeyedCollection value) { blockCache = value; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal BlockKeyedCollection ExternalBlocks { get { return blockBackup; } set { blockBackup = value; } }

		#region GetBlockFromInstance

		/// <summary>
		/// Remove jittering due to large coordinates by moving Block Entities in a BlockReference near the coordinate system origin.
		/// Do not use for constantly animated object in a 3D render context.
		/// </summary>
		public devDept.Eyeshot.Entities.BlockReference RemoveJittering(string blockName = null)
		{
			// Without a reference, a new block is built from the selected root entities; null if
			// nothing qualifies.
			return CreateBlockFromEntities(blockName, null);
		}

		/// <summary>
		/// Remove jittering due to large coordinates by moving Block Entities in a BlockReference near the coordinate system origin.
		/// Do not use for constantly animated object in a 3D render context.
		/// </summary>
		public void RemoveJittering(devDept.Eyeshot.Entities.BlockReference blockReference)
		{
			// With an existing reference, its block and the nested blocks it uses are recentred in
			// place.
			CreateBlockFromEntities(blockReference.BlockName, blockReference);
		}

		/// <summary>
		/// Returns the reference whose block was recentred, or null when the new-block path has no
		/// entities or nothing selected.
		/// </summary>
		internal devDept.Eyeshot.Entities.BlockReference CreateBlockFromEntities(string blockName, devDept.Eyeshot.Entities.BlockReference blockReference)
		{
			var toReturn = blockReference;
			var mustRemove = false;

			if (blockReference != null)
			{
				blockName = blockReference.BlockName;

				// A reference not yet in the scene is added only for the Regen at the end, and
				// mustRemove takes it out again.
				if (!Entities.Contains(blockReference))
				{
					Entities.Add(blockReference);
					mustRemove = true;
				}
			}
			else
			{
				// An empty scene returns null before any name is generated.
				if (Entities.Count == 0)
					return null;

				// A missing name is replaced by an unused generated one; a supplied name that
				// already exists raises an EyeshotException.
				if (string.IsNullOrEmpty(blockName))
					blockName = UtilityEx.GetUnusedBlockName<Block>(StringResolver.Lookup(965883017), Blocks, false);
				else
				{
					if (Blocks.Contains(blockName))
						throw new EyeshotException(StringResolver.Lookup(965883039));
				}
			}

			var blockNames = new List<string>();

			if (blockReference != null)
			{
				// The reference's own block goes first, followed by names that its nested
				// BlockReferences add through GetBlockNames.
				var block = Blocks[blockName];
				blockNames.Add(blockName);

				foreach (var instance in block.Entities)
				{
					if (instance is devDept.Eyeshot.Entities.BlockReference br)
						br.GetBlockNames(Blocks, blockNames, true);
				}
			}
			else
			{
				//find selected items
				var positions = new List<int>();
				// Selected entities are recorded by index and deselected, and nested references
				// add their block names.
				for (int i = 0; i < this.Entities.Count; ++i)
				{
					var entity = this.Entities[i];

					if (entity.Selected)
					{
						positions.Add(i);
						entity.Selected = false;

						//handle nested BlockReferences
						if (entity is devDept.Eyeshot.Entities.BlockReference br)
							br.GetBlockNames(Blocks, blockNames, true);
					}
				}

				// With no selection, the method returns before any block is created.
				if (positions.Count == 0)
					return null;

				//create block
				var block = new Block(blockName, 0, 0, 0);
				// The new block has its base point at the origin, so the reference created below
				// places it without offset.
				Blocks.Add(block);

				//create new block reference
				for (int i = positions.Count - 1; i >= 0; --i)
				{
					// Indices are consumed from last to first so RemoveAt never shifts a pending
					// one: with positions 1 and 3, index 3 goes first, and 1 remains valid. The
					// block therefore receives the entities in reverse order.
					var position = positions[i];
					block.Entities.Add(this.Entities[position]);
					this.Entities.RemoveAt(position);
				}

				blockNames.Add(blockName);
				// The new reference starts at the origin; the final translation below moves it to
				// the content's centre.
				toReturn = new devDept.Eyeshot.Entities.BlockReference(0, 0, 0, blockName, 0);
				this.Entities.Add(toReturn);
			}

			//maop block names as keys and midPoint as values
			var blockMidPoints = new Dictionary<string, Point3D>();
			// Defaults to the origin so the final translation is defined even when the main block
			// has no entities.
			var blockMidPoint = Point3D.Origin;  //so it's never null

			//translate entities in block for each block
			foreach (var bName in blockNames)
			{
				var block = Blocks[bName];
				// The max starts at the smallest point and the min at the largest, so the first
				// collected point sets both through UpdateMinMax.
				Point3D ptMax = Point3D.MinValue, ptMin = Point3D.MaxValue;
				var pts = new List<Point3D>();

				if (block.Entities.Count != 0)
				{
					foreach (var entity in block.Entities)
					{
						// Only visible entities on visible layers that have a bounding box add
						// their two corners.
						if (entity.Visible && Layers[entity.LayerName].Visible)
						{
							if (entity.BoxMin != null)
							{
								pts.Add(entity.BoxMin);
								pts.Add(entity.BoxMax);
							}
						}
					}

					devDept.Geometry.Utility.UpdateMinMax((Transformation)null, pts, pts.Count, ptMin, ptMax);
					// For a box from (100,200,0) to (110,210,10) the midpoint is (105,205,5);
					// every entity moves by (-105,-205,-5), centring the block content on the
					// origin.
					Point3D midPoint = Point3D.MidPoint(ptMax, ptMin);

					if (bName == blockName)
						blockMidPoint = midPoint;

					// Blocks without entities get no entry, so the steps below leave their
					// references untouched.
					blockMidPoints.Add(bName, midPoint);

					foreach (var entity in block.Entities)
						entity.Translate(-midPoint.X, -midPoint.Y, -midPoint.Z);
				}
			}

			// Attribute insertion points of nested references are shifted by the midpoint of the
			// block they reference, keeping them with the recentred content.
			foreach (var bName in blockNames)
			{
				var block = Blocks[bName];

				foreach (var entity in block.Entities)
				{
					if (entity is devDept.Eyeshot.Entities.BlockReference br)
					{
						if (br.Attributes.Count > 0 && blockMidPoints.ContainsKey(br.BlockName))
						{
							var subMidPoint = blockMidPoints[br.BlockName];

							foreach (var att in br.Attributes)
								att.Value.InsertionPoint -= subMidPoint;
						}
					}
				}
			}

			//move nested BlockReferences in/out if necessary
			foreach (var bName in blockNames)
			{
				var block = Blocks[bName];

				// Only recentred blocks are scanned; each nested reference is post-multiplied by
				// its sub-block's midpoint translation.
				if (blockMidPoints.ContainsKey(bName))
				{
					foreach (var entity in block.Entities)
					{
						if (entity is devDept.Eyeshot.Entities.BlockReference br)
						{
							if (blockMidPoints.ContainsKey(br.BlockName))
							{
								var subMidPoint = blockMidPoints[br.BlockName];
								// The sub-block moved by -m when it was recentred, so translating
								// by +m restores its placement: with m = (105,205,5), content
								// drawn at (5,5,5) shows again at (110,210,10).
								br.Transformation = br.Transformation * new Translation(subMidPoint.X, subMidPoint.Y, subMidPoint.Z);
							}
						}
					}
				}
			}

			// The returned reference absorbs the main block's midpoint in its transformation, so
			// the large offset leaves the vertex coordinates and the scene appears unchanged.
			Translation t = new Translation(blockMidPoint.X, blockMidPoint.Y, blockMidPoint.Z);
			toReturn.Transformation = toReturn.Transformation * t;

			//move BlockReference back
			toReturn.RegenMode = devDept.Eyeshot.Entities.regenType.RegenAndCompile;
			// The reference is flagged to regenerate and compile before all root entities are
			// regenerated.
			this.Entities.Regen(null);

			// A reference added only for the Regen is removed again, leaving the scene's entity
			// list as the caller had it.
			if (mustRemove)
				this.Entities.Remove(toReturn);

			return toReturn;
		}

		#endregion

		#endregion

		#region Materials

		/// <summary>
		/// Collection of the materials.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal MaterialKeyedCollection Materials2
		{
			// The getter returns Materials; the setter detaches the old collection before
			// attaching the new one.
			get { return Materials; }
			set
			{
				Materials?.SetParent(null);

				Materials = value;

				Materials.SetParent(this);
			}
		}

		#endregion

		#region Layers

		/// <summary>
		/// Collection of the layers.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LayerKeyedCollection Layers
		{
			// The getter returns LayerTable; the setter follows the same swap as the other
			// collections.
			get { return LayerTable; }
			set
			{
				LayerTable?.SetParent(null);

				LayerTable = value;
				LayerTable.SetParent(this);

				// When the current layer name is missing from the new table, the first layer
				// becomes current, so the table must not be empty.
				if (!LayerTable.Contains(currentFileName))
					SetCurrentLayer(LayerTable[0].Name);
			}
		}

		/// <summary>
		/// Does nothing when the name is unchanged. Otherwise it moves the helper entities to the
		/// named layer: manipulator, the six clipping-plane meshes, each viewport's cube, origin
		/// and coordinate-system icons, the simplified entities and the snapshot.
		/// </summary>
		internal void SetCurrentLayer(string layerName)
		{
			if (layerName == currentFileName)
				return;

			currentFileName = layerName;

			LayerKeyedCollection.UpdateEntityLayerTo(Manipulator.Entities, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(GetClippingPlane1().clippingPlaneMesh, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(GetClippingPlane2().clippingPlaneMesh, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(GetClippingPlane3().clippingPlaneMesh, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(GetClippingPlane4().clippingPlaneMesh, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(GetClippingPlane5().clippingPlaneMesh, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(GetClippingPlane6().clippingPlaneMesh, currentFileName, null);

			// Viewport icons that are null are skipped.
			foreach (Viewport vp in Viewports2)
			{
				var cube = vp.ViewCubeIcon;
				if (cube != null)
				{
					LayerKeyedCollection.UpdateEntityLayerTo(cube.Entities, currentFileName, null);
					LayerKeyedCollection.UpdateEntityLayerTo(cube.GetClickableEntities(), currentFileName, null);
				}

				var opt = vp.OriginSymbol;
				if (opt != null)
					LayerKeyedCollection.UpdateEntityLayerTo(opt.Entities, currentFileName, null);

				var csi = vp.CoordinateSystemIcon;
				if (csi != null)
					LayerKeyedCollection.UpdateEntityLayerTo(csi.Entities, currentFileName, null);
			}

			LayerKeyedCollection.UpdateEntityLayerTo(SimplifiedEntities, currentFileName, null);
			LayerKeyedCollection.UpdateEntityLayerTo(entitySnapshot, currentFileName, null);
		}

		#endregion

		#region Line Types

		/// <summary>
		/// Collection of the line types.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public LineTypeKeyedCollection LineTypes
		{
			// Same detach-then-attach swap as the other keyed collections.
			get { return lineTypeCollection; }
			set
			{
				lineTypeCollection?.SetParent(null);

				lineTypeCollection = value;

				lineTypeCollection.SetParent(this);
			}
		}
		#endregion

		#region Text styles

		/// <summary>
		/// Collection of the text styles.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public TextStyleKeyedCollection TextStyles
		{
			// Same detach-then-attach swap as the other keyed collections.
			get { return textStyleCollection; }
			set
			{
				textStyleCollection?.SetParent(null);

				textStyleCollection = value;

				textStyleCollection.SetParent(this);
			}
		}
		#endregion

		#endregion

		#region Progress bar

		/// <summary>
		/// Occurs when the read/write progress has changed.
		/// </summary>
		[DescriptionAttribute("Occurs when the read/write progress has changed."),
		CategoryAttribute("Environment")]
		public event ProgressChangedEventHandler ProgressChanged;

		#endregion

		#region IsDesignMode

		/// <summary>
		/// Returns true State of Visual C# and Visual Studio .NET software objects.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool IsDesignMode() { return isLoaded; }

		#endregion

		#region InstanceId

		/// <summary>
		/// Gets the string identifying the instance in the instantion.
		/// The view target can be named (i.e. viewName.InstanceId) depending on name of the Control (useful for multi-view instantiation).
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InstanceId { get { return viewName; } private set { viewName = value; } }

		#endregion

		#region DaysAndDates

		/// <summary>
		/// InstanceId is copied from ControlData first, so the log entry carries it with the
		/// production, non-trial display version.
		/// </summary>
		void LogEnvironmentInfo()
		{
			InstanceId = ControlData.InstanceId;
			devDept.Diagnostic.Logger.Instance.WriteHeader();
			devDept.Diagnostic.Logger.Instance.Info(InstanceId, GetDisplayVersion(true, false), new object[0]);
		}

		#endregion

		#region Methods

		internal virtual void AttachToParent()
		{
			// The entity graphics are parented to this environment; derived classes can extend
			// this.
			entityGraphics.SetParent(this);
		}

		/// <summary>
		/// Matches a timer-callback signature. The frame timer is disposed and the field cleared so
		/// a later call does not dispose it twice, then a repaint is requested.
		/// </summary>
		private void ResetCachedRender(object state)
		{
			if (frameTimer != null)
			{
				frameTimer.Dispose();
				frameTimer = null;
			}

			Invalidate();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the automatic refresh
		/// </summary>
		public bool AutoRefresh
		{
			// Backed by a dependency property; SetCurrentValue changes the value without replacing
			// a binding.
			get { return (bool)GetValue(AutoRefreshProperty); }
			set { SetCurrentValue(AutoRefreshProperty, value); }
		}

		/// <summary>
		/// called when value of AutoRefreshProperty changes
		/// </summary>
		static private void OnAutoRefreshChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// The new value is passed to the static SetStaticRaiseEvents, not to the instance d.
			SetStaticRaiseEvents((bool)e.NewValue);
		}

		internal void OnRefreshRequested(object sender, UIRoutedEventArgs e)
		{
			// An explicit refresh forces viewport recompilation before invalidating.
			RefreshViewports(true);
			Invalidate();
		}

		internal void OnUserInterfaceChanged(object sender, UIRoutedEventArgs e)
		{
			// Background changes refresh viewports without forced recompilation; camera changes
			// also adjust the near and far planes after the UI elements compile.
			if (sender is devDept.Graphics.BackgroundSettings)
			{
				RefreshViewports(false);
			}

			CompileUserInterfaceElements();

			if (sender is Camera)
				AdjustNearAndFarPlanes();

			Invalidate();
		}

		internal bool RefreshViewports(bool forceRecompilation)
		{
			// The return value reflects only the last viewport in the loop; it is false when there
			// are no viewports.
			bool toReturn = false;

			if (Viewports2 != null)
			{
				foreach (Viewport vp in Viewports2)
					toReturn = vp.SetCameraAndLightingTargetsForBackground(forceRecompilation);
			}

			return toReturn;
		}

		#endregion

		#region Licensing

		/// <summary>
		/// The slot order is fixed: environment, name, serial number, organization, online flag and
		/// pass flag, run from the embedded stream with an empty entry string.
		/// </summary>
		private void InvokeLicenseService(string name, string serialNumber, string organization, bool online, bool firstPass)
		{
			object[] args = new object[6];
			args[0] = this;
			args[1] = name;
			args[2] = serialNumber;
			args[3] = organization;
			args[4] = online;
			args[5] = firstPass;

			EmbeddedResources.GetSharedSource().ExecuteStreamWithArgs(EmbeddedResources.GetResourceStream(), "", args);
		}

		#region Utilities

		private static void AddMachineInfo(ContextOptions da, string platform, string userName, string organization)
		{
			// A set MachineInfo user name is stored with a false flag; otherwise the Windows
			// identity name is used with a true flag.
			if (!string.IsNullOrEmpty(devDept.Diagnostic.MachineInfo.UserName))
			{
				da.GetProperties().Add(StringResolver.Lookup(965882896), devDept.Diagnostic.MachineInfo.UserName);
				da.GetProperties().Add(StringResolver.Lookup(965883887), bool.FalseString);
			}
			else
			{
				da.GetProperties().Add(StringResolver.Lookup(965882896), devDept.Diagnostic.MachineInfo.WindowsIdentityName);
				da.GetProperties().Add(StringResolver.Lookup(965883887), bool.TrueString);
			}

			da.GetProperties().Add(StringResolver.Lookup(965883903), devDept.Diagnostic.MachineInfo.MachineName);
			da.GetProperties().Add(StringResolver.Lookup(965883841), devDept.Diagnostic.MachineInfo.IsVirtualMachine.ToString());
			da.GetProperties().Add(StringResolver.Lookup(965883816), devDept.Diagnostic.MachineInfo.OsName + StringResolver.Lookup(966152686) + devDept.Diagnostic.MachineInfo.OsArchitecture);
			da.GetProperties().Add(StringResolver.Lookup(965883838), devDept.Diagnostic.MachineInfo.Manufacturer);
			da.GetProperties().Add(StringResolver.Lookup(965883777), devDept.Diagnostic.MachineInfo.Model);
			da.GetProperties().Add(StringResolver.Lookup(965883805), devDept.Diagnostic.MachineInfo.ProcessorName);
			da.GetProperties().Add(StringResolver.Lookup(965883745), devDept.Diagnostic.MachineInfo.PhysicalMemory);

			// When video names are known, the count is added, then three entries per adapter keyed
			// by index; the video lists are read as parallel lists of at least that length.
			var vc = devDept.Diagnostic.MachineInfo.VideoName;

			if (vc != null)
			{
				da.GetProperties().Add(StringResolver.Lookup(965883766), vc.Count.ToString());

				for (int i = 0; i < vc.Count; ++i)
				{
					_ = vc[i];
					da.GetProperties().Add(string.Format(StringResolver.Lookup(965883738), i), devDept.Diagnostic.MachineInfo.VideoManufacturer[i]);
					da.GetProperties().Add(string.Format(StringResolver.Lookup(965883687), i), devDept.Diagnostic.MachineInfo.VideoChipType[i]);
					da.GetProperties().Add(string.Format(StringResolver.Lookup(965883648), i), devDept.Diagnostic.MachineInfo.VideoMemory[i]);
				}
			}

			// The user name, organization and platform are added only when non-empty.
			if (!string.IsNullOrEmpty(userName))
				da.GetProperties().Add(StringResolver.Lookup(966147899), userName);

			if (!string.IsNullOrEmpty(organization))
				da.GetProperties().Add(StringResolver.Lookup(966162549), organization);

			if (!string.IsNullOrEmpty(platform))
				da.GetProperties().Add(StringResolver.Lookup(966150657), platform);
		}

		internal static void LogTrace(string message, TraceLevel level, Exception exception, object[] args)
		{
			// Nothing is logged unless logging is enabled; Info and Verbose drop the exception,
			// and other levels are ignored.
			if (LicenseValidator2.IsLoggingEnabled())
			{
				switch (level)
				{
					case TraceLevel.Error:
						devDept.Diagnostic.Logger.Instance.Error(message, exception, args);
						break;
					case TraceLevel.Warning:
						devDept.Diagnostic.Logger.Instance.Warn(message, exception, args);
						break;
					case TraceLevel.Info:
						devDept.Diagnostic.Logger.Instance.Info(message, args);
						break;
					case TraceLevel.Verbose:
						devDept.Diagnostic.Logger.Instance.Trace(message, args);
						break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Unlock Eyeshot.
		/// </summary>
		public void Unlock(string serialNumber)
		{
			// Unlock must run before the render context has a device context; otherwise it throws.
			if (renderContext != null && renderContext.HasDeviceContext())
				throw new EyeshotException(StringResolver.Lookup(965882322));

			string url;
			// The validation result is kept in isProjectionDirty; on failure the design error is
			// shown with the URL the service returned.
			isProjectionDirty = ValidateSerialNumber(serialNumber, out url);

			if (!isProjectionDirty)
			{
				ShowDesignError(url);
				return;
			}

			// The first unlock activates a license; later calls only update state for cloud-trial
			// or valid licenses.
			if (projectionCache == null)
			{
				var eyeshotDa = new ContextOptions(InstanceId, GetProductKey());
				eyeshotDa.SetActivationRequest(true);
				eyeshotDa.SetSerialNumbers(new string[] { serialNumber });

				projectionCache = ContextRegistry.Activate(null, typeof(Environment), eyeshotDa);

				LogInstance();

				SetDesignErrorState(false);
				isEntitiesDirty = true;
				// The four outputs are filled in order total, remaining, expiry and limit.
				GetLicenseLimits(projectionCache, out viewCenterX, out viewCenterY, out viewWidth, out viewHeight);
			}
			else if (HasLicenseModuleA(projectionCache))
			{
				SetDesignErrorState(false);
				isEntitiesDirty = true;
			}
			else if (projectionCache.IsValid())
			{
				isEntitiesDirty = true;
			}
		}

		/// <summary>
		/// True as soon as any license item is a cloud trial; false for an empty list.
		/// </summary>
		private bool HasLicenseModuleA(DocumentItem license)
		{
			foreach (LicenseItem li in license.GetLicenses())
			{
				if (li is LicenseListItemCloudTrial)
					return true;
			}

			return false;
		}

		/// <summary>
		/// True as soon as any license item is a cloud service; false for an empty list.
		/// </summary>
		private bool HasLicenseModuleB(DocumentItem license)
		{
			foreach (LicenseItem li in license.GetLicenses())
			{
				if (li is LicenseListItemCloudService)
					return true;
			}
			return false;
		}

		private static bool ValidateSerialNumber(string serialNumber, out string url)
		{
			object[] args = new object[2];
			args[0] = serialNumber;
			args[1] = null;
			ILInterpreter interpreter = EmbeddedResources.GetSharedSource();
			Stream st = EmbeddedResources.GetResourceStream();

			try
			{
				// The interpreter's result must be a bool, and the finally block reads the URL
				// from slot 1 even if execution throws.
				return (bool)interpreter.ExecuteMethod(st, "", args);
			}
			finally
			{
				url = (string)args[1];
			}
		}

		internal static void GetLicenseLimits(DocumentItem licenseData, out double total, out double rem, out double exp, out double limit)
		{
			object[] args = new object[5];
			args[0] = licenseData;
			// The result slots start at 0d so the casts in the finally block succeed when the
			// interpreter leaves a slot untouched or throws.
			args[1] = 0d;
			args[2] = 0d;
			args[3] = 0d;
			args[4] = 0d;

			ILInterpreter interpreter = EmbeddedResources.GetSharedSource();
			Stream st = EmbeddedResources.GetResourceStream();

			try
			{
				interpreter.ExecuteStreamWithArgs(st, "", args);
			}
			finally
			{
				total = (double)args[1];
				rem = (double)args[2];
				exp = (double)args[3];
				limit = (double)args[4];
			}
		}

		private static string GetProductKey()
		{
			// This key also serves as the edition reported by GetAssembly.
			return StringResolver.Lookup(965882005);
		}

		private void InitializeObjectManipulator()
		{
			// Each call replaces the manipulator with a new instance.
			Manipulator = new ObjectManipulator();
		}

		#endregion
	}

	#endregion Environment
}
