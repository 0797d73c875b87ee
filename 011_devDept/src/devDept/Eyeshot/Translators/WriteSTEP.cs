using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Writes STEP files (ISO 10303-21)
	/// </summary>
	public class WriteSTEP : WriteFileAsyncWithUnits
	{
		#region Constructors

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(IWorkspace workspace, string filePath, bool selectedOnly = false) :
			this(workspace.Document, filePath, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="document">Document to export.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(Document document, string filePath, bool selectedOnly = false) :
			this(new WriteParamsWithUnits(document, selectedOnly, false), filePath)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(IWorkspace workspace, Stream stream, bool selectedOnly = false) :
			this(workspace.Document, stream, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="document">Document to export.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(Document document, Stream stream, bool selectedOnly = false) :
			this(new WriteParamsWithUnits(document, selectedOnly, false), stream)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="workspace">An IWorkspace or a class derived from it that holds a reference to an input Document.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="author">The name of the person</param>
		/// <param name="organization">The name of the organization</param>
		/// <param name="originatingSystem">The name of the preprocessor</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(IWorkspace workspace, string filePath, string author, string organization, string originatingSystem, bool selectedOnly = false) :
			this(workspace.Document, filePath, author, organization, originatingSystem, selectedOnly)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="document">Document to export.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="author">The name of the person</param>
		/// <param name="organization">The name of the organization</param>
		/// <param name="originatingSystem">The name of the preprocessor</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(Document document, string filePath, string author, string organization, string originatingSystem, bool selectedOnly = false) :
			this(new WriteParamsWithUnits(document, selectedOnly, false) { Author = author, Organization = organization, OriginatingSystem = originatingSystem }, filePath)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="document">Document to export.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="author">The name of the person</param>
		/// <param name="organization">The name of the organization</param>
		/// <param name="originatingSystem">The name of the preprocessor</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		public WriteSTEP(Document document, Stream stream, string author, string organization, string originatingSystem, bool selectedOnly = false) :
			this(new WriteParamsWithUnits(document, selectedOnly, false) { Author = author, Organization = organization, OriginatingSystem = originatingSystem }, stream)
		{ }

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="writeParams">Parameters such units type and block/layer/entity list.</param>
		/// <param name="filePath">The full path of the output file.</param>
		public WriteSTEP(WriteParamsWithUnits writeParams, string filePath) : 
			base(writeParams, filePath)
		{ 
			// Shared setup for the WriteParams-based constructors; the obsolete constructors below
			// do not call it and assign their fields directly instead.
			Initialize();
		}

		/// <summary>
		/// Creates an instance of the WriteSTEP class.
		/// </summary>
		/// <param name="writeParams">Parameters such units type and block/layer/entity list.</param>
		/// <param name="stream">The output stream.</param>
		public WriteSTEP(WriteParamsWithUnits writeParams, Stream stream) :
			base(writeParams, stream)
		{
			// Same setup as the file-path constructor, so stream and file output start from the
			// same state.
			Initialize();
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the WriteParams instead.
		/// </summary>
		/// <param name="entList">The list of entities.</param>
		/// <param name="layerList">The list of layers.</param>
		/// <param name="blockDict">The dictionary of blocks.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="units">The length units to use.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, linearUnitsType units, bool selectedOnly = false) :
			base(entList, layerList, blockDict, filePath, units)
		{
			// The obsolete constructors take the selection flag separately because the entity,
			// layer and block lists do not carry it.
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the WriteParams instead.
		/// </summary>
		/// <param name="entList">The list of entities.</param>
		/// <param name="layerList">The list of layers.</param>
		/// <param name="blockDict">The dictionary of blocks.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="units">The length units to use.</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units, bool selectedOnly = false) :
			base(entList, layerList, blockDict, stream, units)
		{
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the document and header as parameters instead.
		/// </summary>
		/// <param name="entList">The list of entities.</param>
		/// <param name="layerList">The list of layers.</param>
		/// <param name="blockDict">The dictionary of blocks.</param>
		/// <param name="filePath">The full path of the output file.</param>
		/// <param name="units">The length units to use.</param>
		/// <param name="author">The name of the person</param>
		/// <param name="organization">The name of the organization</param>
		/// <param name="originatingSystem">The name of the preprocessor</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, linearUnitsType units,
						 string author, string organization, string originatingSystem, bool selectedOnly = false) :
			base(entList, layerList, blockDict, filePath, units)
		{
			// Header fields are stored as given; no default is substituted here when they are null
			// or empty, so the exporter receives exactly these values.
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		/// <summary>
		/// [Obsolete] Use the constructor that accepts the document and header as parameters instead.
		/// </summary>
		/// <param name="entList">The list of entities.</param>
		/// <param name="layerList">The list of layers.</param>
		/// <param name="blockDict">The dictionary of blocks.</param>
		/// <param name="stream">The output stream.</param>
		/// <param name="units">The length units to use.</param>
		/// <param name="author">The name of the person</param>
		/// <param name="organization">The name of the organization</param>
		/// <param name="originatingSystem">The name of the preprocessor</param>
		/// <param name="selectedOnly">True to write selected objects only, False to write all objects.</param>
		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units,
						 string author, string organization, string originatingSystem, bool selectedOnly = false) :
			base(entList, layerList, blockDict, stream, units)
		{
			// Stream variant of the header constructor; it keeps the same field assignments so
			// both outputs write identical headers.
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		#endregion Constructors

		#region Properties
		/// <summary>
		/// Supported linear units to use in WriteSTEP.
		/// </summary>
		public static supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				// Bit flags combined with OR. DoWork tests the document units against this set
				// with HasFlag, so adding or removing a unit here directly changes which documents
				// can be exported. Unitless is not in the set, so a unitless document is rejected.
				return supportedLinearUnitsType.Inches | supportedLinearUnitsType.Feet | supportedLinearUnitsType.Miles | supportedLinearUnitsType.Millimeters | supportedLinearUnitsType.Centimeters | supportedLinearUnitsType.Meters | supportedLinearUnitsType.Kilometers;
			}
		}
		#endregion Properties

		#region Methods
		
		/// <summary>
		/// Gets data to writes in STEP format.
		/// </summary>
		/// <param name="worker">A reference to a backgroundworker for asyncronous operation.</param>
		/// <param name="doWorkEventArgs">A reference to a doWorkEventArgs for asyncronous operation.</param>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{ EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "0>bQ@a2Z)Z", new object[] { (byte)3, this, true });
			// Units are checked before any stream is opened, so an unsupported unit throws without
			// creating or truncating the output file.
			if (SupportedLinearUnitsType.HasFlag(Utility.GetSupportedLinearUnits(units)) == false)
				throw new EyeshotException("Unsupported linear units type: " + units.ToString());

			// The worker and event args are kept in fields because StepFile_ProgressChanged runs
			// as a callback and has no other way to reach them.
			bw = worker;
			dowea = doWorkEventArgs;

			Init(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Replaces '\' with '/' as required in the STEP format.
		/// </summary>
		/// <param name="blockName">The name to use.</param>		
		internal static string SanitizeName(string blockName)
		{
			// Only backslashes are replaced; a null name throws here. Example: "Parts\Bolt"
			// becomes "Parts/Bolt".
			return blockName.Replace(@"\", "/");
		}

		/// <summary>
		/// Builds either a block assembly or a set of layer groups, then writes the whole file in a
		/// single Export call. The stream is closed in the finally block whether or not Export
		/// succeeds.
		/// </summary>
		void Init(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Output is ASCII-encoded. When a Stream was supplied it is used instead of FilePath,
			// but FilePath is still passed on to the exporter below.
			StreamWriter streamWriter = new StreamWriter(Stream ?? File.Open(FilePath, FileMode.Create, FileAccess.Write), Encoding.ASCII);
			SetWriter(streamWriter);
			// The exporter writes through the same StreamWriter that SetWriter registered, so
			// CloseStream in the finally block releases it.
			stepFile = new StepExporter(FilePath, streamWriter);
			stepFile.AddProgressListener(StepFile_ProgressChanged);

			var stepBlocks = new List<ModelBuilder>();

			// Entities are filtered by exportable layer and, when selectedOnly is set, by
			// selection. Both branches below start from this list.
			var visibleAndSelectedEntities = GetEntities().Where(entityFilter).ToList();

			var referencedBlocks = UtilityEx.GetReferencedBlocksNames(visibleAndSelectedEntities, blocks.BaseDictionary);

			// Despite its name, this flag means "at least one block is referenced". When it is
			// true, the output is block assemblies; otherwise it is layer groups of triangles.
			bool isSingleProductToExport = referencedBlocks.Count > 0;

			// These two collections are filled by ComposeSTEP, including its recursive calls. They
			// are read after all blocks have been composed, so they must not be reset inside the
			// loop.
			HashSet<string> productsModified = new HashSet<string>(); // needed to check nested blocks
			var productsExcluded = new List<string>(); // needed to check nested blocks

			if (isSingleProductToExport)
			{
				log.AppendLine("Single product STEP");
				foreach (var block in blocks)
				{
					// A block flagged by IsVisibleAdded is composed from the filtered top-level
					// entities rather than from its own entity list.
					var visibleEntsAdded = blocks.IsVisibleAdded(block);

					if (referencedBlocks.Contains(block.Name) || visibleEntsAdded)
					{
						var stepBlock = new ModelBuilder();
						stepBlock.SetName(SanitizeName(block.Name));
						// A unitless block inherits the document units so that conversion factors
						// in ComposeSTEP always compare two real units.
						stepBlock.LinearUnits = block.Units != linearUnitsType.Unitless ? block.Units : units;
						stepBlock.SetAttached(true);
						// The product color is taken from the first entity only. An empty block
						// keeps the default coordinates.
						if (block.Entities.Count > 0)
							stepBlock.Coordinates = Utility.ColorToDoubleArray(block.Entities[0].Color);

						ComposeSTEP(stepBlock, visibleEntsAdded ? visibleAndSelectedEntities : block.Entities, units, blocks, log, productsModified, productsExcluded, layers);

						stepBlocks.Add(stepBlock);
					}
				}

				// A block that was exploded somewhere because of non-unit scaling is
				// dropped as a product, because its geometry now lives inside the parent.
				// This runs after the loop, because a block composed later can explode one
				// composed earlier.
				stepBlocks.RemoveAll(b => productsExcluded.Contains(b.GetName()));

				// This runs only after every block has been composed, because productsModified is
				// filled by references found in any block. A block never referenced as a nested
				// product is detached.
				foreach (var item in stepBlocks)
				{
					if (!productsModified.Contains(item.GetName()))
					{
						item.SetAttached(false);
					}
				}

				stepFile.SetModelBuilders(stepBlocks);
			}
			else
			{
				// Layer names are matched case-insensitively. A duplicate name differing only in
				// case would make Add throw.
				var stepLayers = new Dictionary<string, List<Element2>>(StringComparer.OrdinalIgnoreCase);

				foreach (var layer in layers)
				{
					stepLayers.Add(layer.Name, new List<Element2>());
				}

				// With no layers nothing is triangulated, and only empty groups are written.
				if (layers.Count > 0)
				{
					for (int i = 0; i < visibleAndSelectedEntities.Count; i++)
					{
						Entity ent = visibleAndSelectedEntities[i];
						// Visibility and selection are checked again even though entityFilter
						// already applied selection. Hidden entities and hidden layers are skipped
						// here only.
						if (ent.Visible)
						{
							if (!selectedOnly || ent.Selected)
							{
								if (layers.TryGetValue(ent.LayerName, out var layer))
								{
									if (layer.Visible)
										ent.BuildTrianglePlanes(ent.GetColor(null, layers, null), stepLayers, units);
								}
							}
						}
					}
				}

				// stepBlocks is always empty in this branch. The call is kept so the exporter
				// receives an assembly list in both paths.
				stepFile.SetModelBuilders(stepBlocks);

				var stepProductLayers = new List<EntityGroup>();

				foreach (var dictionaryPair in stepLayers)
				{
					// Empty layers are omitted, so the file contains only layers that produced
					// triangles.
					if (dictionaryPair.Value.Count > 0)
					{
						stepProductLayers.Add(new EntityGroup(dictionaryPair.Value, dictionaryPair.Key, string.Empty));
					}
				}

				stepFile.SetEntityGroups(stepProductLayers);
			}

			LicenseManager.GetProductInfo(out _, out _, out _, out Version version, out _, out _);

			string originatingVersion = version.Major + "." + version.Minor + "." + version.Build;

			try
			{
				// Export failures are logged and not rethrown, so the caller sees a completed job
				// and has to check the log.
				stepFile.Export(author, organization, originatingSystem, originatingVersion, units, angularUnitsType.Radians);
			}
			catch (Exception ex)
			{
				var message = ex.Message;
				log.AppendLine(message);
			}
			finally
			{
				CloseStream();
			}
		}

		private void StepFile_ProgressChanged(object sender, WorkUnit.ProgressChangedEventArgs e)
		{
			// When the user cancels, setting CancellationPending makes the exporter stop at its
			// next check. The callback does not throw.
			if (!UpdateProgressAndCheckCancelled(e.Progress, 100, WritingText, bw, dowea))
				stepFile.AbortRequested = true; // interrupts WriteSTEP
		}

		/// <summary>
		/// Recursively fills one ModelBuilder. Block references either become nested products or
		/// are exploded in place. Other entities become B-rep bodies or triangle loops, and
		/// unsupported types are only logged.
		/// </summary>
		static void ComposeSTEP(ModelBuilder block, IEnumerable<Entity> entities, linearUnitsType blockUnitsType, BlockKeyedCollection blockDict, StringBuilder log, HashSet<string> productsModified, List<string> productsExcluded, LayerKeyedCollection layers)
		{
			foreach (var item in entities)
			{
				if (item is BlockReference blockRef)
				{
					// The blockDict indexer is used without a check, so a reference to a missing
					// block throws here.
					double blockConversionFactor = Utility.GetLinearUnitsConversionFactor(block.LinearUnits, blockDict[blockRef.BlockName].Units);

					// A reference is exploded only when it has scaling that is not explained by a
					// unit change. Uniform unit scaling keeps the nested-product path.
					if (!BlockHasUnitScaling(blockRef, blockConversionFactor) &&
						blockRef.Transformation.HasScaling)
					{
						// Eyeshot does not produce a unique if the reference has no unit scaling but another one in the same assembly does; this leads to
						// a wrong overall assembly when the reference with unit scaling is modified: the -no unit scaling- reference does not reference the block anymore,
						// but the modified one instead. Exploding the unique to avoid this problem until something better can be done.
						log.AppendLine($"Exploding block with scaling: {blockRef.BlockName}");

						// The name is recorded before recursing so that Init can drop the block as
						// a separate product. The list may hold the same name more than once.
						productsExcluded.Add(blockRef.BlockName);

						var explodedEntities = blockRef.Explode(blockDict, true, false, null, false);
						// Exploded entities are composed into the same parent with the parent's
						// units, so the scale is baked into the geometry.
						ComposeSTEP(block, explodedEntities, blockUnitsType, blockDict, log, productsModified, productsExcluded, layers);
					}
					else
					{
						// References to empty blocks are skipped entirely and do not mark the
						// block as modified.
						if (blockDict[blockRef.BlockName].Entities.Count > 0) // nested block
						{
							// Only blocks containing solid-like geometry or further references
							// become nested products. Blocks holding only curves or other types
							// are silently skipped.
							if (blockDict[blockRef.BlockName].Entities.Any(e => e is Mesh || e is Solid || e is Surface || e is Brep || e is BlockReference))
							{
								CoordinateSystemInfo block2 = blockRef.ConvertToStepBlock(blockDict, null, true);
								// This overrides the units returned by the conversion with the
								// block's own units, including Unitless.
								block2.LinearUnits = blockDict[blockRef.BlockName].Units; // respect block units

								block.GetGroups().Add(block2);
								productsModified.Add(blockRef.BlockName);
							}
						}
					}
				}
				else
				{
					// The color is resolved through the layers, so entities that take their color
					// from the layer get the layer color.
					var color = item.GetColor(null, layers, null);

					switch (item)
					{
						case Brep brep:
							block.GetBodies().Add(brep.CreateTranslationData(color));
							break;
						case Mesh mesh:
							// Each triangle is composed individually...
							block.GetLoops().Add((ReportTable)mesh.BuildTrianglePlanes(color, null, blockUnitsType)[0]);
							break;
						case Surface surface:
							// Get Individual surfaces..
							var surfs = Surface.GetIndividualSurfaces(surface);
							foreach (var item1 in surfs)
							{
								// Convert BrepSurface to Brep...
								var brep = item1.ConvertToBrep();
								// then Brep to STEPbrep...
								block.GetBodies().Add(brep.CreateTranslationData(color));
							}
							break;
						case Joint joint:
							// Convert Joint to Surface...
							var surfFromJoint = joint.ConvertToSurface();
							// then convert Surface to Brep...
							var brepFromSurf = surfFromJoint.ConvertToBrep();
							// then convert Brep to STEPbrep...
							block.GetBodies().Add(brepFromSurf.CreateTranslationData(color));
							break;
						case Bar bar:
							// Convert Bar to Surface...
							var surfFromBar = bar.ConvertToSurface();
							// then convert Surface to Brep...
							var brepFromBar = surfFromBar.ConvertToBrep();
							// then convert Brep to STEPbrep...
							block.GetBodies().Add(brepFromBar.CreateTranslationData(color));
							break;
						case Solid solid:
							// Solids are written as triangle loops like meshes, not as B-rep
							// bodies.
							block.GetLoops().Add((ReportTable)solid.BuildTrianglePlanes(color, null, blockUnitsType)[0]);
							break;
						default:
							log.AppendLine($"Unsupported entity type {item.GetType()}");
							break;
					}
				}
			}
		}


		// Eyeshot does not produce a unique if the reference has no unit scaling but another one in the same assembly does; this leads to
		// a wrong overall assembly when the reference with unit scaling is modified: the -no unit scaling- reference does not reference the block anymore,
		// but the modified one instead. Exploding the unique to avoid this problem until something better can be done.
		static bool BlockHasUnitScaling(BlockReference blockRef, double blockConversionFactor)
		{
			// Returns true when the uniform scale equals the unit conversion factor or its
			// inverse, within 0.001. Example: a factor of 25.4 matches a scale of 25.4 or 0.03937.
			// Non-uniform scaling always returns false. Only the X scale is compared.
			return blockRef.Transformation.IsScaleFactorUniform() &&
					(Math.Abs(blockConversionFactor - blockRef.GetScaleFactorX()) < 0.001 ||
					Math.Abs(blockConversionFactor - 1 / blockRef.GetScaleFactorX()) < 0.001);
		}

		bool entityFilter(Entity entity)
		{
			// Entities on layers not present in the collection are excluded rather than throwing.
			return layers.TryGetValue(entity.LayerName, out _) && layers[entity.LayerName].Exportable && (!selectedOnly || entity.Selected);
		}
		#endregion Methods

		#region Fields

		/// <summary>
		/// The following fields are hidden from the debugger view and are set only while DoWork
		/// runs.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private StepExporter stepFile;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BackgroundWorker bw;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DoWorkEventArgs dowea;

		#endregion Fields
	}
}
