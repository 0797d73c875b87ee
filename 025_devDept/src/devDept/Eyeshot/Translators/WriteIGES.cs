/*
 * Writes a document's layers, block definitions and chosen entities as ASCII IGES to a file or
 * stream. DoWork first rejects unsupported units. It then ranks every non-empty, non-root block by
 * the count GetNestingDepth returns and sorts the blocks in ascending order, so that each block
 * comes after the blocks it references. WriteEntities turns layers, the sorted blocks and the
 * entities into one element list numbered by a shared running counter. It fixes layer indices and
 * block links, renumbers the list, and hands it to HeaderFileWriter with the header strings, units
 * and a size taken from the bounding box. The header writer's progress comes back through
 * OnWriterProgress, which relies on worker fields that DoWork stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	public class WriteIGES : WriteFileAsyncWithUnits
	{
		/// <summary>
		/// Pairs a block with the count computed for it, so that blocks can be sorted by that
		/// count.
		/// </summary>
		private sealed class BlockDepthEntry
		{
			private int depth;

			private Block block;

			public int GetDepth()
			{
				return depth;
			}

			public void SetDepth(int value)
			{
				depth = value;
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

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly List<BlockDepthEntry> blockDepths = new List<BlockDepthEntry>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HeaderFileWriter headerWriter;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BackgroundWorker currentWorker;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DoWorkEventArgs currentDoWorkEventArgs;

		/// <summary>
		/// DoWork throws for any unit outside these ten.
		/// </summary>
		public static supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Inches | supportedLinearUnitsType.Feet | supportedLinearUnitsType.Miles | supportedLinearUnitsType.Millimeters | supportedLinearUnitsType.Centimeters | supportedLinearUnitsType.Meters | supportedLinearUnitsType.Kilometers | supportedLinearUnitsType.Microinches | supportedLinearUnitsType.Mils | supportedLinearUnitsType.Microns;

		public WriteIGES(IWorkspace workspace, string filePath, bool selectedOnly = false)
			: this(workspace.Document, filePath, selectedOnly)
		{
		}

		public WriteIGES(Document document, string filePath, bool selectedOnly = false)
			: this(new WriteParamsWithUnits(document, selectedOnly), filePath)
		{
		}

		public WriteIGES(IWorkspace workspace, Stream stream, bool selectedOnly = false)
			: this(workspace.Document, stream, selectedOnly)
		{
		}

		public WriteIGES(Document document, Stream stream, bool selectedOnly = false)
			: this(new WriteParamsWithUnits(document, selectedOnly), stream)
		{
		}

		public WriteIGES(IWorkspace workspace, string filePath, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: this(workspace.Document, filePath, author, organization, originatingSystem, selectedOnly)
		{
		}

		public WriteIGES(Document document, string filePath, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: this(new WriteParamsWithUnits(document, selectedOnly)
			{
				Author = author,
				Organization = organization,
				OriginatingSystem = originatingSystem
			}, filePath)
		{
		}

		public WriteIGES(IWorkspace workspace, Stream stream, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: this(workspace.Document, stream, author, organization, originatingSystem, selectedOnly)
		{
		}

		public WriteIGES(Document document, Stream stream, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: this(new WriteParamsWithUnits(document, selectedOnly)
			{
				Author = author,
				Organization = organization,
				OriginatingSystem = originatingSystem
			}, stream)
		{
		}

		public WriteIGES(WriteParamsWithUnits writeParams, string filePath)
			: base(writeParams, filePath)
		{
			Prepare();
		}

		public WriteIGES(WriteParamsWithUnits writeParams, Stream stream)
			: base(writeParams, stream)
		{
			Prepare();
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, linearUnitsType units, bool selectedOnly = false)
			: base(entList, layerList, blockDict, filePath, units)
		{
			// Unlike the WriteParams constructors, these set the base fields directly and do not
			// call Prepare.
			this.selectedOnly = selectedOnly;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units, bool selectedOnly = false)
			: base(entList, layerList, blockDict, stream, units)
		{
			this.selectedOnly = selectedOnly;
		}

		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, linearUnitsType units, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: base(entList, layerList, blockDict, filePath, units)
		{
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		[Obsolete("Use the constructor that accepts the document and header as parameters instead.")]
		public WriteIGES(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units, string author, string organization, string originatingSystem, bool selectedOnly = false)
			: base(entList, layerList, blockDict, stream, units)
		{
			this.selectedOnly = selectedOnly;
			this.author = author;
			this.organization = organization;
			this.originatingSystem = originatingSystem;
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int num = 3;
			WriteIGES writeIGES = this;
			bool flag = true;
			object obj = writeIGES;
			byte b = (byte)num;
			object[] array = null;
			array = new object[3]
			{
				b,
				obj,
				flag
			};
			Bootstrap.GetInstance().Invoke(Bootstrap.GetHandle(), "", array);
			// The unit is checked before any output is opened, so an unsupported unit throws
			// without creating a file; the message ends with the unit.
			if (!SupportedLinearUnitsType.HasFlag(devDept.Geometry.Utility.GetSupportedLinearUnits(units)))
			{
				throw new EyeshotException(StringLookup.GetString(1159834594) + units);
			}
			currentWorker = worker;
			currentDoWorkEventArgs = doWorkEventArgs;
			foreach (Block value in blocks)
			{
				int num2 = 0;
				EntityList entities = value.Entities;
				// Empty blocks and the root block are left out of the ranked list.
				if (entities.Count == 0 || value.Name.Equals(blocks.RootBlockName))
				{
					continue;
				}
				// num2 starts at 0 for each block and is shared through the whole recursion for
				// that block.
				int item = GetNestingDepth(entities, blocks, ref num2);
				List<BlockDepthEntry> list = blockDepths;
				BlockDepthEntry obj2 = new BlockDepthEntry();
				obj2.SetDepth(item);
				obj2.SetBlock(value);
				list.Add(obj2);
			}
			// Ascending order puts referenced blocks first. For example, with A referencing B and
			// B referencing C, C ranks 0, B ranks 1 and A ranks 2.
			blockDepths.Sort((BlockDepthEntry x, BlockDepthEntry y) => x.GetDepth().CompareTo(y.GetDepth()));
			WriteEntities(worker, doWorkEventArgs);
		}

		private void WriteEntities(BackgroundWorker a, DoWorkEventArgs b)
		{
			try
			{
				List<Element4> list = new List<Element4>();
				// A supplied stream is used as it is; otherwise the file is created or
				// overwritten. All text is written as ASCII.
				StreamWriter writer = new StreamWriter(Stream ?? File.Open(FilePath, FileMode.Create, FileAccess.Write), Encoding.ASCII);
				SetWriter(writer);
				ComputeBoundingBox(out var boundMin, out var boundMax);
				double[] array = new double[6]
				{
					Math.Abs(boundMin.X),
					Math.Abs(boundMin.Y),
					Math.Abs(boundMin.Z),
					Math.Abs(boundMax.X),
					Math.Abs(boundMax.Y),
					Math.Abs(boundMax.Z)
				};
				Array.Sort(array);
				// This is the largest absolute coordinate of the two box corners; for example, min
				// (-5, 2, 0) and max (3, 8, 1) give 8. It is passed to the header writer as the
				// diagonal value.
				double boundingBoxDiagonal = array[5];
				headerWriter = new HeaderFileWriter(writer);
				headerWriter.SetProgressHandler(OnWriterProgress);
				IList<Entity> entities = GetEntities();
				list.Capacity = entities.Count;
				// Running sequence number shared by layers, blocks and entities as each adds its
				// elements; it only grows until the renumbering pass below.
				int item = 1;
				// All element building sits inside this check, so with no layers the header writer
				// receives an empty list.
				if (layers.Count > 0)
				{
					for (int i = 0; i < layers.Count; i++)
					{
						Layer layer = layers[i];
						LayerElement obj = new LayerElement(i, layer.Name, layer.Color);
						obj.AddNameProperty(ref item, layer.Name);
						obj.AssignSequence(ref item);
						obj.LayerIndex = i;
						obj.AddTo(list);
					}
					Dictionary<string, int> dictionary = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
					for (int j = 0; j < blockDepths.Count; j++)
					{
						BlockDepthEntry obj2 = blockDepths[j];
						// Index j is the block's position in the sorted order.
						obj2.GetBlock().AddIgesElements(obj2.GetBlock().Name, j, list, layers, blocks, ref item);
						// Maps the block name, ignoring case, to the counter minus two after that
						// block's elements are added; ResolveBlockReferences receives this map
						// later.
						dictionary.Add(obj2.GetBlock().Name, item - 2);
					}
					// Marks where entity elements begin, so that the layer fix-up below touches
					// only those elements.
					int count = list.Count;
					for (int k = 0; k < entities.Count; k++)
					{
						Entity entity = entities[k];
						// An entity is written only when it is visible, selected if selectedOnly
						// is set, and on an existing visible layer.
						if (entity.Visible && (!selectedOnly || entity.Selected) && layers.TryGetValue(entity.LayerName, out var value) && value.Visible)
						{
							entity.AddIgesElements(list, blocks, ref item);
						}
						// Progress is reported for every entity, written or not. On cancel the
						// writer is closed and nothing more is written, while CloseStream still
						// runs in finally.
						if (!UpdateProgressAndCheckCancelled(k + 1, entities.Count, ComposingEntitiesText, a, b))
						{
							writer.Close();
							return;
						}
					}
					for (int l = count; l < list.Count; l++)
					{
						// Elements on the default layer get index 0; all others take their layer's
						// position in the collection.
						if (list[l].LayerName == Layer.DefaultLayerName)
						{
							list[l].LayerIndex = 0;
						}
						else
						{
							list[l].LayerIndex = layers.IndexOf(layers[list[l].LayerName]);
						}
					}
					foreach (Element4 item2 in list)
					{
						// Block links are resolved against the name map before the renumbering
						// pass runs.
						item2.ResolveBlockReferences(dictionary);
					}
					// The counter restarts at 1 and every element is renumbered in list order:
					// layers first, then blocks, then entities.
					item = 1;
					foreach (Element4 item3 in list)
					{
						item3.Renumber(ref item);
					}
				}
				LicenseManager.GetLicenseInfo(out var _, out var _, out var _, out var version, out var _, out var _);
				// The header text is the licensed version's major, minor and build numbers joined
				// by a looked-up separator.
				string header = version.Major + StringLookup.GetString(1159769408) + version.Minor + StringLookup.GetString(1159769408) + version.Build;
				headerWriter.WriteDocument(list, FilePath, author, organization, originatingSystem, header, units, boundingBoxDiagonal);
				UpdateProgressTo100(WritingText, a);
			}
			catch (Exception ex)
			{
				string text2 = ex.Message;
				log.AppendLine(text2);
				// Unlike the glTF writer, this writer both logs errors and rethrows them, wrapped
				// with the original as the inner exception.
				throw new EyeshotException(text2, ex);
			}
			finally
			{
				CloseStream();
			}
		}

		/// <summary>
		/// The result counts the block references reached through the list and, recursively,
		/// through the blocks they reference, because depth is one counter shared by every level.
		/// For example, a block holding two references to leaf blocks gives 2, and A→B→C gives 2
		/// for A. Each block's count is at least one more than that of every block it references,
		/// which is what the ascending sort relies on. The recursive call's own return value is
		/// ignored.
		/// </summary>
		private int GetNestingDepth(IList<Entity> entities, BlockKeyedCollection blockCollection, ref int depth)
		{
			int result = 0;
			foreach (Entity item in entities)
			{
				if (item is BlockReference blockReference)
				{
					GetNestingDepth(blockCollection[blockReference.BlockName].Entities, blockCollection, ref depth);
					depth++;
				}
				if (depth > result)
				{
					result = depth;
				}
			}
			return result;
		}

		private void OnWriterProgress(object sender, WorkUnit.ProgressChangedEventArgs e)
		{
			// Maps the header writer's 0 to 100 progress onto the worker. When the worker is
			// cancelled, this sets the writer's Cancel flag instead of throwing.
			if (!UpdateProgressAndCheckCancelled(e.Progress, 100, WritingText, currentWorker, currentDoWorkEventArgs))
			{
				headerWriter.Cancel = true;
			}
		}
	}
}
