using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.ComponentModel;

namespace devDept.Eyeshot.Translators {
	/// <summary>Writes STEP file AP214.</summary>
	/// <remarks>Specifications are available at <a href="http://www.steptools.com/library/standard/">http://www.steptools.com/library/standard/</a>.</remarks>
	public class WriteSTEP : WriteFileAsyncWithUnits {

		DrawingSession step;
		System.ComponentModel.BackgroundWorker bw;
		DoWorkEventArgs dwea;

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(IWorkspace workspace, string filePath, bool selectedOnly = false) : this(workspace.Document, filePath, selectedOnly) { }

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(Document document, string filePath, bool selectedOnly = false) : this(new devDept.Eyeshot.Translators.WriteParamsWithUnits(document, selectedOnly), filePath) { }

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(IWorkspace workspace, Stream stream, bool selectedOnly = false) : this(workspace.Document, stream, selectedOnly) { }

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(Document document, Stream stream, bool selectedOnly = false) : this(new devDept.Eyeshot.Translators.WriteParamsWithUnits(document, selectedOnly), stream) { }

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Workspace">Workspace</see>.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="author">Author ID number.</param>
		/// <param name="organization">Organization ID number.</param>
		/// <param name="originatingSystem">Originating system.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(IWorkspace workspace, string filePath, string author, string organization, string originatingSystem, bool selectedOnly = false) : this(workspace.Document, filePath, author, organization, originatingSystem, selectedOnly) { }

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="author">Author ID number.</param>
		/// <param name="organization">Organization ID number.</param>
		/// <param name="originatingSystem">Originating system.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(Document document, string filePath, string author, string organization, string originatingSystem, bool selectedOnly = false) : this(new devDept.Eyeshot.Translators.WriteParamsWithUnits(document, selectedOnly) {
			Author = author,
			Organization = organization,
			OriginatingSystem = originatingSystem
		}, filePath) { }

		/// <summary>
		/// Writes a STEP file from Entities in a <see cref="Document">Document</see>.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="author">Author ID number.</param>
		/// <param name="organization">Organization ID number.</param>
		/// <param name="originatingSystem">Originating system.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		public WriteSTEP(Document document, Stream stream, string author, string organization, string originatingSystem, bool selectedOnly = false) : this(new devDept.Eyeshot.Translators.WriteParamsWithUnits(document, selectedOnly) {
			Author = author,
			Organization = organization,
			OriginatingSystem = originatingSystem
		}, stream) { }

		/// <summary>
		/// Writes a STEP file from Entities.
		/// </summary>
		/// <param name="writeParams">Parameters for writing operations.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		public WriteSTEP(WriteParamsWithUnits writeParams, string filePath) : base(writeParams, filePath) {
			init();
		}

		/// <summary>
		/// Writes a STEP file from Entities.
		/// </summary>
		/// <param name="writeParams">Parameters for writing operations.</param>
		/// <param name="stream">File stream to write to.</param>
		public WriteSTEP(WriteParamsWithUnits writeParams, Stream stream) : base(writeParams, stream) {
			init();
		}

		#region Obsolete Constructors

		/// <summary>
		/// Writes a STEP file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="units">Units.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, Geometry.linearUnitsType units, bool selectedOnly = false) : base(entList, layerList, blockDict, filePath, units) {
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// Writes a STEP file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="units">Units.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, Geometry.linearUnitsType units, bool selectedOnly = false) : base(entList, layerList, blockDict, stream, units) {
			this.selectedOnly = selectedOnly;
		}

		/// <summary>
		/// Writes a STEP file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="filePath">Path and name of the output file.</param>
		/// <param name="units">Units.</param>
		/// <param name="author">Author ID number.</param>
		/// <param name="organization">Organization ID number.</param>
		/// <param name="originatingSystem">Originating system.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, Geometry.linearUnitsType units, string author, string organization, string originatingSystem, bool selectedOnly = false) : base(entList, layerList, blockDict, filePath, units) {
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		/// <summary>
		/// Writes a STEP file.
		/// </summary>
		/// <param name="entList">Entities to be written.</param>
		/// <param name="layerList">Layers.</param>
		/// <param name="blockDict">Block dictionary.</param>
		/// <param name="stream">File stream to write to.</param>
		/// <param name="units">Units.</param>
		/// <param name="author">Author ID number.</param>
		/// <param name="organization">Organization ID number.</param>
		/// <param name="originatingSystem">Originating system.</param>
		/// <param name="selectedOnly">Only selected entities are written.</param>
		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteSTEP(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, Geometry.linearUnitsType units, string author, string organization, string originatingSystem, bool selectedOnly = false) : base(entList, layerList, blockDict, stream, units) {
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}
		#endregion

		public static new Geometry.supportedLinearUnitsType SupportedLinearUnitsType => Geometry.supportedLinearUnitsType.Inches |
																						Geometry.supportedLinearUnitsType.Feet |
																						Geometry.supportedLinearUnitsType.Miles |
																						Geometry.supportedLinearUnitsType.Millimeters |
																						Geometry.supportedLinearUnitsType.Centimeters |
																						Geometry.supportedLinearUnitsType.Meters |
																						Geometry.supportedLinearUnitsType.Kilometers;

		public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs) {
			Debug.Capture(Debug.Telemetries.WriteSTEP, Debug.ItemAssembly, this);

			if (!(SupportedLinearUnitsType).HasFlag(this.units.GetSupportedLinearUnits()))
				throw new EyeshotException(eyeshotErrors.StepUnsupportedUnits + this.units);

			this.bw = worker;
			this.dwea = doWorkEventArgs;

			writeEnd(worker, doWorkEventArgs);
		}

		internal static string SanitizeName(string s) {
			return s.Replace("\x0009", "\x0020");
		}

		void writeEnd(System.ComponentModel.BackgroundWorker worker, DoWorkEventArgs e) {
			StreamWriter sw = new StreamWriter(this.Stream ?? File.Open(this.FilePath, FileMode.Create, FileAccess.Write), Encoding.ASCII);
			this.SetWriter(sw);
			this.step = new DrawingSession(this.FilePath, sw);
			this.step.ProgressChanged += this.step_ProgressChanged;

			List<ModelNode> sdList = new List<ModelNode>();

			IList<Entity> eList = this.GetEntities()
				.Where(cp => layers.CheckItemKey(cp.LayerName, false) && layers[cp.LayerName].Exportable && (!selectedOnly || cp.Selected))
				.ToList();

			HashSet<string> blockDefNames = Utility.GetReferencedBlocksNames(eList, this.blocks.BaseDictionary, null);
			bool writeBlockDefinitions = blockDefNames.Count > 0;
			HashSet<string> processedBlocks = new HashSet<string>();
			List<string> failedBlocks = new List<string>();

			if (writeBlockDefinitions) {
				log.AppendLine(eyeshotMessages.WritingBlockDefinitions);
				foreach (Block b in this.blocks) {
					bool isOpenBlock = blocks.IsOpenBlock(b);
					if (blockDefNames.Contains(b.Name) || isOpenBlock) {
						// Writes geometric context and other definitions
						ModelNode sd = new ModelNode();
						sd.SetName(SanitizeName(b.Name));
						sd.LinearUnits = b.Units != Geometry.linearUnitsType.Unitless ? b.Units : this.units;
						sd.SetMarked(true);

						if (b.Entities.Count > 0)
							sd.values = Utility.ColorToDoubleArray(b.Entities[0].Color);

						writeEntities(sd, isOpenBlock ? eList : b.Entities, this.units, this.blocks, this.log, processedBlocks, failedBlocks);                 

						if (!failedBlocks.Contains(sd.GetName()))
							sdList.Add(sd);
					}
				}

				sdList.RemoveAll(n => failedBlocks.Contains(n.GetName()));

				foreach (ModelNode sd in sdList) {
					if (!processedBlocks.Contains(sd.GetName()))
						sd.SetMarked(false);
				}

				this.step.WriteEntities(sdList);
			} else {
				Dictionary<string, List<ParsedRecord>> layerContextDict = new Dictionary<string, List<ParsedRecord>>(StringComparer.OrdinalIgnoreCase);
				foreach (Layer l in this.layers) {
					layerContextDict.Add(l.Name, new List<ParsedRecord>());
				}

				if (this.layers.Count > 0) {
					for (int i = 0; i < eList.Count; i++) {
						Entity e1 = eList[i];
						if (e1.Visible) {
							if (!selectedOnly || e1.Selected) // Only selected entities are converted when selectedOnly == true.
							{
								if (this.layers.TryGetValue(e1.LayerName, out Layer value) && value.Visible) {
									e1.ToSerializableEntities(e1.GetColor(null, this.layers, null), layerContextDict, this.units);
								}
							}
						}
					}
				}

				this.step.WriteEntities(sdList);

				List<NodeGroup2> usdList = new List<NodeGroup2>();
				foreach (KeyValuePair<string, List<ParsedRecord>> kvp in layerContextDict) {
					if (kvp.Value.Count > 0)
						usdList.Add(new NodeGroup2(kvp.Value, kvp.Key, string.Empty));
				}

				this.step.WriteEntities(usdList);
			}

			LicenseManager.Read(out _, out _, out _, out Version apiVersion, out _, out _);
			string fileSchema = $"{apiVersion.Major}{'.'}{apiVersion.Minor}{'.'}{apiVersion.Build}";

			try {
				this.step.WriteHeader(author, organization, originatingSystem, fileSchema, this.units, angularUnitsType.Radians);
			}
			catch (Exception ex) {
				string msg = ex.Message;
				this.log.AppendLine(msg);
			}
			finally {
				this.CloseStream();
			}
		}

		void step_ProgressChanged(object sender, WorkUnit.ProgressChangedEventArgs e) {
			if (!UpdateProgressAndCheckCancelled(e.Progress, 100, WritingText, this.bw, this.dwea, false))
				this.step.Cancelled = true;
		}

		static void writeEntities(ModelNode stepData, IEnumerable<Entity> entities, Geometry.linearUnitsType fileUnits, BlockKeyedCollection blocks, StringBuilder log, HashSet<string> processedBlocks, List<string> failedBlocks) {
			foreach (Entity e in entities) {
				BlockReference br = e as BlockReference;

				if (br != null) {
					double factor = Utility.GetLinearUnitsConversionFactor(stepData.LinearUnits, blocks[br.BlockName].Units);
					if (!checkBlockReferenceScale(br, factor) && br.Transformation.HasScaling) {
						log.AppendLine(eyeshotMessages.SkippingBlockRef_DecomposingEntities1 + br.BlockName + eyeshotMessages.SkippingBlockRef_DecomposingEntities2);
						failedBlocks.Add(br.BlockName);

						Entity[] entArray = br.Explode(blocks);
						writeEntities(stepData, entArray, fileUnits, blocks, log, processedBlocks, failedBlocks);
					}
					else {
						if (blocks[br.BlockName].Entities.Count > 0 && blocks[br.BlockName].Entities.Any(y => (y is Mesh || y is Solid || y is Surface || y is Brep || y is BlockReference))) {
							LinkRef usd = br.ToStepContext(blocks);
							usd.Units = blocks[br.BlockName].Units;
							stepData.GetBlocks().Add(usd);

							processedBlocks.Add(br.BlockName);
						}
					}
				}
				else {
					if (e.ColorMethod != colorMethodType.byEntity)
						log.AppendLine(eyeshotMessages.StepWritingSkippingColorInformation);

					Brep brp = e as Brep;
					if (brp != null) {
						stepData.GetLoops().Add(brp.ToBrepData(e.Color));
					}
					else if (e is Mesh mesh) {
						stepData.GetSections().Add((DetailLeaf)mesh.ToSerializableEntities(e.Color, null, fileUnits)[0]);
					}
					else if (e is Surface surf) {
						foreach (Surface s in Surface.GetIndividualSurfaces(surf)) {
							Brep b = s.ConvertToBrep();
							stepData.GetLoops().Add(b.ToBrepData(e.Color));
						}
					}
					else if (e is Joint joint) {
						Brep b = joint.ConvertToSurface().ConvertToBrep();
						stepData.GetLoops().Add(b.ToBrepData(e.Color));
					}
					else if (e is Bar bar) {
						Brep b = bar.ConvertToSurface().ConvertToBrep();
						stepData.GetLoops().Add(b.ToBrepData(e.Color));
					}
					else if (e is Solid solid) {
						stepData.GetSections().Add((DetailLeaf)solid.ToSerializableEntities(e.Color, null, fileUnits)[0]);
					}
					else {
						log.AppendLine(string.Format(eyeshotMessages.StepWritingUnsupportedEntity, e.GetType()));
					}
				}
			}
		}

		static bool checkBlockReferenceScale(BlockReference br, double factor) {
			bool result = br.Transformation.IsScaleFactorUniform() && (Math.Abs(factor - br.GetScaleFactorX()) < 0.001 || Math.Abs(factor - 1 / br.GetScaleFactorX()) < 0.001);
			return result;
		}

	}
}
