using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using entity = Entity2;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Generates an IGES stream or file from entities, block and layers.
	/// Default IGES version:5.3.
	/// </summary>
	/// <remarks>
	/// <para>Unsupported entities: <seealso cref="Arrow"/> is exported as <seealso cref="Point"/> or <seealso cref="Curve"/>, 
	/// <seealso cref="Spline"/> and <seealso cref="SketchCurve"/> are exported as 3D <seealso cref="Curve"/> or <seealso cref="Line"/>, 
	/// <seealso cref="PointCloud"/> and <seealso cref="Ellipse"/> are exported as 3D <seealso cref="Point"/> or <seealso cref="Curve"/>, 
	/// <seealso cref="Hatch"/> is exported as <seealso cref="Region"/>, <seealso cref="SurfaceOfRevolution"/> as sampled <seealso cref="Region"/>, <seealso cref="RuledSurface"/> as sampled <seealso cref="Region"/>, 
	/// <seealso cref="BoxMesh"/> as sampled <seealso cref="Region"/>, </para>
	/// <para>Unsupported reference section: line weights, labels, views, orientation matrices, graphical and visibility states, top levels,
	/// subfigures, external reference, macros substitution, associativities, property entities, name strings, dimensions, solids.</para>
	/// IGES specifications: http://www.uspro.org/documents/IGES_5-3.pdf
	/// </remarks>
	/// <example>
	/// <code>
	/// //how to export to an IGES file
	/// 
	/// using devDept.Eyeshot.Translators;
	/// using devDept.Geometry;
	/// 
	/// WriteParamsWithUnits piwu = new WriteParamsWithUnits(viewportLayout1.Entities, viewportLayout1.Layers, viewportLayout1.Blocks, linearUnitsType.Millimeters);
	/// if (!WriteIGES.IsValidParams(piwu, out string msg)) {
	/// 	MessageBox.Show(msg);
	/// 	return;
	/// }
	/// 
	/// WriteIGES wfile = new WriteIGES(piwu, "Test.iges");
	/// wfile.DoWork();
	/// </code>
	/// <code>
	/// //export to an IGES file using the async method
	/// 
	/// using devDept.Eyeshot.Translators;
	/// using devDept.Geometry;
	/// using System.Threading.Tasks;
	/// 
	/// WriteParamsWithUnits piwu = new WriteParamsWithUnits(viewportLayout1.Entities, viewportLayout1.Layers, viewportLayout1.Blocks, linearUnitsType.Millimeters);
	/// if (!WriteIGES.IsValidParams(piwu, out string msg)) {
	/// 	MessageBox.Show(msg);
	/// 	return;
	/// }
	/// 
	/// WriteIGES wfile = new WriteIGES(piwu, "Test.iges");
	/// int percentageProgress = 0;
	/// Progress&lt;int&gt; progress = new Progress&lt;int&gt;((o) =&gt; { percentageProgress = o; });
	/// await Task.Run(() =&gt; wfile.DoWorkAsync(progress));		
	/// </code>
	/// </example>
	public class WriteIGES : WriteFileAsyncWithUnits
	{
		private ExchangeFileSectionWriter igesWriter;
		/// <summary>
		/// Kept so the writer's progress handler can report progress and detect cancellation.
		/// </summary>
		private BackgroundWorker worker;
		private DoWorkEventArgs doWorkEventArgs;
		/// <summary>
		/// Filled by DoWork and sorted by key before iterate reads it.
		/// </summary>
		private readonly List<BlockSortItem> blockSortItems = new List<BlockSortItem>();

		/// <param name="environment">Entities' container.</param>
		/// <param name="fileName">Full path of file to open.</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(Environment environment, string fileName, bool selectedOnly = false)
			: base(environment, fileName, selectedOnly) { }

		/// <param name="environment">Entities' container.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(Environment environment, Stream stream, bool selectedOnly = false)
			: base(environment, stream, selectedOnly) { }

		/// <param name="environment">Entities container.</param>
		/// <param name="fileName">Fill path of file to open.</param>
		/// <param name="author">Author of the IGES model.</param>
		/// <param name="organization">Organization related to author of the IGES model.</param>
		/// <param name="originatingSystem">File's originating system; i.e. "MyCadApplication 1.2".</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES( Environment environment, string fileName, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: base(environment, fileName, selectedOnly) 
		{
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		/// <param name="environment">Entities container.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="author">Author of the IGES model.</param>
		/// <param name="organization">Organization related to author of the IGES model.</param>
		/// <param name="originatingSystem">File's originating system; i.e. "MyCadApplication 1.2".</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(Environment environment, Stream stream, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: base(environment, stream, selectedOnly) 
		{
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		/// <param name="writeParams">The parameters related to the write operation.</param>
		/// <param name="fileName">The name of the file.</param>
		public WriteIGES(WriteParamsWithUnits writeParams, string fileName)
			: base(writeParams, fileName) { }

		/// <param name="writeParams">The parameters related to the write operation.</param>
		/// <param name="stream">The stream.</param>
		public WriteIGES(WriteParamsWithUnits writeParams, Stream stream)
			: base(writeParams, stream) { }

		/// <param name="entList">Entities' list.</param>
		/// <param name="layerList">Layers' list.</param>
		/// <param name="blockDict">Blocks' dictionary.</param>
		/// <param name="fileName">Full path of file to open.</param>
		/// <param name="units">Export units.</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName, linearUnitsType units, bool selectedOnly = false)
			: base(entList, layerList, blockDict, fileName, units) 
		{
			// These base constructors take no selection flag, so it is set here.
			this.selectedOnly = selectedOnly;
		}

		/// <param name="entList">Entities' list.</param>
		/// <param name="layerList">Layers' list.</param>
		/// <param name="blockDict">Blocks' dictionary.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="units">Export units.</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units, bool selectedOnly = false)
			: base(entList, layerList, blockDict, stream, units) 
		{
			this.selectedOnly = selectedOnly;
		}

		/// <param name="entList">Entities' list.</param>
		/// <param name="layerList">Layers' list.</param>
		/// <param name="blockDict">Blocks' dictionary.</param>
		/// <param name="fileName">Full path of file to open.</param>
		/// <param name="units">Export units.</param>
		/// <param name="author">Author of the IGES model.</param>
		/// <param name="organization">Organization related to author of the IGES model.</param>
		/// <param name="originatingSystem">File's originating system; i.e. "MyCadApplication 1.2".</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName, linearUnitsType units, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: base(entList, layerList, blockDict, fileName, units) 
		{
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		/// <param name="entList">Entities' list.</param>
		/// <param name="layerList">Layers' list.</param>
		/// <param name="blockDict">Blocks' dictionary.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="units">Export units.</param>
		/// <param name="author">Author of the IGES model.</param>
		/// <param name="organization">Organization related to author of the IGES model.</param>
		/// <param name="originatingSystem">File's originating system; i.e. "MyCadApplication 1.2".</param>
		/// <param name="selectedOnly">Indicates whether only selected entities have to be exported.</param>
		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: base(entList, layerList, blockDict, stream, units) 
		{
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		/// <summary>
		/// Gets the supported <see cref="linearUnitsType"/>.
		/// </summary>
		public static supportedLinearUnitsType SupportedLinearUnitsType
		{
			// Bit mask of supportedLinearUnitsType flags, tested with HasFlag against the export
			// units in DoWork.
			get { return (supportedLinearUnitsType)9214; }
		}

        #region IWriteFileAsync
        /// <summary>
        /// Writes the IGES document; throws an exception if the export units are not supported.
        /// </summary>
        /// <exception cref="EyeshotException">The export units are not supported.</exception>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Runs before the output is opened, so a failed check creates no file.
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "779Wk0L.ul", null);

			// Unsupported units are rejected before anything is written.
			if (!SupportedLinearUnitsType.HasFlag(Geometry.Utility.GetSupportedLinearUnits(units)))
				throw new EyeshotException(StringResolver.GetString(-436556628) + units.ToString());

			this.worker = worker;
			this.doWorkEventArgs = doWorkEventArgs;

			// first scans Blocks to find the max nesting
			foreach (Block b in blocks)
			{
				EntityList entList = b.Entities;
				// Empty blocks and the root block get no subfigure, so they never appear in
				// blockNamesToDEIds.
				if (entList.Count == 0 || b.Name.Equals(blocks.RootBlockName))
					continue;

				int currentNesting = 0; // current nesting starts at 0
				// The key grows by one for every block reference reached, including references
				// inside referenced blocks, because currentNesting is shared by ref across the
				// whole walk. A block's key is therefore always greater than the key of any block
				// it references. For example, a block holding one reference to a block with no
				// references gets 1, and the referenced block gets 0.
				int nesting = maxNesting(entList, blocks, ref currentNesting);

				BlockSortItem item = new BlockSortItem();
				item.SetSortKey(nesting);
				item.SetBlock(b);
				blockSortItems.Add(item);
			}

			// Sorts in ascending nesting order
			blockSortItems.Sort((a, b) => a.GetSortKey().CompareTo(b.GetSortKey()));

			iterate(worker, doWorkEventArgs);
		}
		#endregion

		private void iterate(BackgroundWorker backgroundWorker, DoWorkEventArgs e)
		{
			try
			{
				// A supplied stream takes precedence over FileName. Encoding.ASCII turns any
				// non-ASCII character in names or header strings into '?'.
				TextWriter tw = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
				SetWriter(tw);

				Point3D min, max;
				ComputeBoundingBox(out min, out max);
				// This is the largest absolute coordinate over both box corners. For example, min
				// (-120, 5, 0) and max (30, 40, 80) give 120.
				double[] deltas = new double[6] { Math.Abs(min.X), Math.Abs(min.Y), Math.Abs(min.Z), Math.Abs(max.X), Math.Abs(max.Y), Math.Abs(max.Z) };
				Array.Sort(deltas);
				double maxDeltaCoordinates = deltas[5];

				igesWriter = new ExchangeFileSectionWriter(tw);
				igesWriter.AddProgressListener(IgesWriterProgressChanged);

				List<entity> igesEntities;

				IList<Entity> ents = GetEntities();
				igesEntities = new List<entity>(ents.Count);

				// Entry ids start at 1 and increase through layers, subfigures and entities, in
				// that order.
				int dataII = 1; // current index - this is progressive

				// Build the list with all entities
				if (layers.Count > 0)
				{
					// Iges specification defines order layers order - layer identifiers start from 0
					for (int i = 0; i < layers.Count; i++)
					{
						Layer lyr = layers[i];
						LayerLevel cl = new LayerLevel(i, lyr.Name, lyr.Color);
						cl.Prepare(ref dataII, lyr.Name);
						cl.AssignNumber(ref dataII);
						// Set after AssignID, so the level id is the layer's list index.
						cl.baseIndex = i;
						cl.CollectInto(igesEntities);
					}

					Dictionary<string, int> blockNamesToDEIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

					// blocks are written as subfigure definitions
					for (int i = 0; i < blockSortItems.Count; i++)
					{
						BlockSortItem item = blockSortItems[i];

						item.GetBlock().AddAsSubFigure(item.GetBlock().Name, i, igesEntities, layers, blocks, ref dataII);
						// The stored id assumes AddAsSubFigure leaves dataII two past the
						// subfigure's own entry. Names are compared ignoring case, so two blocks
						// whose names differ only in case make Add throw, and the export fails.
						blockNamesToDEIds.Add(item.GetBlock().Name, dataII - 2);
					}

					// Marks where the entities from the second pass begin. Only those entries get
					// their level id reassigned below.
					int itinerant = igesEntities.Count;

					// Second pass; individual entities
					for (int j = 0; j < ents.Count; j++)
					{
						Entity entity = ents[j];
						if (entity.Visible && (!selectedOnly || entity.Selected))
						{
							// Entities whose layer name is not in the layer collection, or whose
							// layer is hidden, are skipped without notice.
							if (layers.TryGetValue(entity.LayerName, out Layer lyr) && lyr.Visible)
							{
								entity.CollectIgesEntities(igesEntities, blocks, ref dataII);
							}
						}

						// Progress counts every entity, including skipped ones. On cancel, the
						// output has already been opened with FileMode.Create, so it is left
						// without IGES content.
						if (!UpdateProgressAndCheckCancelled(j + 1, ents.Count, ComposingEntitiesText, backgroundWorker, e))
						{
							tw.Close();
							return;
						}

					}

					for ( int i = itinerant; i < igesEntities.Count; i++)
                    {
						// The default layer always maps to level 0, whatever its position in the
						// list. Other layers use their list index, as in the first pass.
						if (igesEntities[i].suffix == Layer.DefaultLayerName)
							igesEntities[i].baseIndex = 0;
						else
							igesEntities[i].baseIndex = layers.IndexOf(layers[igesEntities[i].suffix]);
					}

					// Building of the parameter string
					foreach (entity ent in igesEntities)
						ent.WriteFlagEntry(blockNamesToDEIds);

					// The counter restarts at 1 for a second numbering pass in list order. The
					// list must not be reordered or extended after this.
					dataII = 1; // current index - this is progressive
					foreach (entity igsEntity in igesEntities)
						igsEntity.AssignStartIndex(ref dataII);

				}

				// With no layers nothing is built, and the file is written with an empty entity
				// list.
				Environment.GetAssembly(out _, out _, out _, out Version version, out _);
				// Version Major.Minor.Build
				string preprocessorVersion = version.Major + StringResolver.GetString(-436497163) + version.Minor + StringResolver.GetString(-436497163) + version.Build;
				igesWriter.WriteReport(igesEntities, FileName, author, organization, originatingSystem, preprocessorVersion, this.units, maxDeltaCoordinates);

				UpdateProgressTo100(WritingText, backgroundWorker);

			}
			catch (Exception ex)
			{
				// Callers see only an EyeshotException with the original message. The message is
				// also added to the log.
				log.AppendLine(ex.Message);
				throw new EyeshotException(ex.Message);
			}
			finally
			{
				// Runs on every exit, including the early return on cancel.
				CloseStream();
			}
		}

		private int maxNesting(IList<Entity> entList, BlockKeyedCollection blockCollection, ref int currentNesting)
		{
			int max = 0;
			foreach (Entity ent in entList)
			{
				if (ent is BlockReference)
				{
					BlockReference br = (BlockReference)ent;
					maxNesting(blockCollection[br.BlockName].Entities, blockCollection, ref currentNesting);
					currentNesting = currentNesting + 1;
				}

				if (currentNesting > max)
					max = currentNesting;
			}
			return max;
		}

		private void IgesWriterProgressChanged(object sender, WorkUnit.ProgressChangedEventArgs e)
		{
			// Cancellation is passed to the writer through its Cancel flag rather than by throwing
			// here.
			if (!UpdateProgressAndCheckCancelled(e.Progress, 100, WritingText, worker, doWorkEventArgs))
				igesWriter.AbortRequested = true;
		}

		/// <summary>
		/// Pairs a block with its nesting key for sorting.
		/// </summary>
		private sealed class BlockSortItem
		{
			private int sortKey;
			private Block block;

			public int GetSortKey()
			{
				return sortKey;
			}

			public void SetSortKey(int value)
			{
				sortKey = value;
			}

			public Block GetBlock()
			{
				return block;
			}

			public void SetBlock(Block value)
			{
				block = value;
			}
		}
	}
}
