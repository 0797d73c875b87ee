using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Entities;

namespace devDept.Serialization
{
	/// <summary>Class used only by the serialization process</summary>
	public sealed class FileBody
	{
		#region Constructors
		/// <summary>
		/// No camera is passed here, so Camera stays null.
		/// </summary>
		public FileBody(WriteFileParams writeParams) : this(writeParams.Entities, writeParams.Layers, writeParams.Blocks, writeParams.Materials, writeParams.TextStyles, writeParams.LineTypes, null, writeParams.Content, writeParams.Drawings)
		{
		}

		internal FileBody(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, Camera camera = null, contentType isGeometryOnly = contentType.GeometryAndTessellation, Drawings drawings = null)
		{
			// A null argument keeps the property's default empty collection. Camera stays null if
			// none is given.
			if (entities != null) Entities = entities;
			if (layers != null) Layers = layers;
			if (blocks != null) Blocks = blocks;
			if (materials != null) Materials = materials;
			if (textStyles != null) TextStyles = textStyles;
			if (lineTypes != null) LineTypes = lineTypes;
			if (camera != null) Camera = camera;

			WriteDrawingsInfo(drawings, isGeometryOnly);
		}

		private void WriteDrawingsInfo(Drawings drawings, contentType isGeometryOnly)
		{
			// Without drawings, all drawing properties keep their defaults: null names and empty
			// collections.
			if (drawings == null)
				return;

			DrawingsSilhouettesLayerName = drawings.SilhouettesLayerName;
			DrawingsEdgesLayerName = drawings.EdgesLayerName;
			DrawingsWiresLayerName = drawings.WiresLayerName;
			DrawingsHiddenSilhouettesLayerName = drawings.HiddenSilhouettesLayerName;
			DrawingsHiddenEdgesLayerName = drawings.HiddenEdgesLayerName;
			DrawingsHiddenWiresLayerName = drawings.HiddenWiresLayerName;
			DrawingsGhostCirclesLayerName = drawings.GhostCirclesLayerName;
			DrawingsCenterlinesLayerName = drawings.CenterlinesLayerName;
			DrawingsHiddenSegmentsLineTypeName = drawings.HiddenSegmentsLineTypeName;
			DrawingsCenterlinesLineTypeName = drawings.CenterlinesLineTypeName;
			DrawingsSheets = drawings.Sheets;
			DrawingsBlocks = new BlockKeyedCollection(drawings.Blocks);

			// when Content is Geometry, we want to be able to show the single part without the Views.
			// We will remove the root block from the Blocks list
			// and we will also remove all Views from the Blocks list (so that we don't incur an exception from inserting 
			// the block twice).
			if (isGeometryOnly == contentType.Geometry)
			{
				// remove root block first
				int rootBlockIndex = DrawingsBlocks.IndexOf(drawings.RootBlock);
				// The root block is taken out before the view scan, so it is never counted among
				// view blocks. It is always put back afterwards, even if a view names it.
				if (rootBlockIndex >= 0) DrawingsBlocks.RemoveAt(rootBlockIndex);

				foreach (Sheet sheet in DrawingsSheets)
				{
					foreach (Entity entity in sheet.Entities)
					{
						var view = entity as View;
						if (view != null)
						{
							Block blockToRemove;
							// A block name shared by several views is removed only once. Later
							// lookups fail and are skipped.
							if (DrawingsBlocks.TryGetValue(view.BlockName, out blockToRemove))
							{
								// Offsets are taken after earlier removals. If the root sat at
								// index 3 and view blocks at 1 and 5 are removed, the root goes
								// back at index 2, its old place among the remaining blocks.
								int indexToRemove = DrawingsBlocks.IndexOf(blockToRemove);

								// if one of the Views references a Block with
								// a lower index than the root block,
								// the rootBlockIndex will need to be offset
								// see below in the code of this function
								if (indexToRemove < rootBlockIndex)
									rootBlockIndex--;

								DrawingsBlocks.RemoveAt(indexToRemove);
							}
						}
					}
				}

				// add root block back in (if there was one - if not, rootBlockIndex next will equal negative 1)
				if (rootBlockIndex >= 0) DrawingsBlocks.Insert(rootBlockIndex, drawings.RootBlock);
			}

			// These are assigned as given. Only the drawing blocks are filtered by content kind.
			DrawingsLayers = drawings.Layers;
			DrawingsLineTypes = drawings.LineTypes;
			DrawingsTextStyles = drawings.TextStyles;
		}
		#endregion

		public IList<Entity> Entities { get; set; } = new List<Entity>();

		public BlockKeyedCollection Blocks { get; set; } = new BlockKeyedCollection();

		public LayerKeyedCollection Layers { get; set; } = new LayerKeyedCollection();

		public MaterialKeyedCollection Materials { get; set; } = new MaterialKeyedCollection();

		public LineTypeKeyedCollection LineTypes { get; set; } = new LineTypeKeyedCollection();

		public TextStyleKeyedCollection TextStyles { get; set; } = new TextStyleKeyedCollection();

		public Camera Camera { get; set; }

		private contentType contentKind;

		internal contentType GetContentKind()
		{
			return contentKind;
		}

		internal void SetContentKind(contentType content)
		{
			contentKind = content;
		}

		public string DrawingsSilhouettesLayerName { get; set; }
		public string DrawingsEdgesLayerName { get; set; }
		public string DrawingsWiresLayerName { get; set; }
		public string DrawingsHiddenSilhouettesLayerName { get; set; }
		public string DrawingsHiddenEdgesLayerName { get; set; }
		public string DrawingsHiddenWiresLayerName { get; set; }
		public string DrawingsGhostCirclesLayerName { get; set; }
		public string DrawingsCenterlinesLayerName { get; set; }
		public string DrawingsHiddenSegmentsLineTypeName { get; set; }
		public string DrawingsCenterlinesLineTypeName { get; set; }
		public SheetKeyedCollection DrawingsSheets { get; set; } = new SheetKeyedCollection();
		public BlockKeyedCollection DrawingsBlocks { get; set; } = new BlockKeyedCollection();
		public LayerKeyedCollection DrawingsLayers { get; set; } = new LayerKeyedCollection();
		public LineTypeKeyedCollection DrawingsLineTypes { get; set; } = new LineTypeKeyedCollection();
		public TextStyleKeyedCollection DrawingsTextStyles { get; set; } = new TextStyleKeyedCollection();

		public FileBodySurrogate ConvertToSurrogate()
		{
			return new FileBodySurrogate(this);
		}

		// Some objects are not supposed to be serialized so we remove them.
		internal void FilterForContentKind(contentType content)
		{
			// Null entities are dropped for every content kind, not only for tessellation.
			Entities = Entities.Where(f => f != null).ToList();

			// exclude not serializable objects from the serialization
			if (content == contentType.Tessellation)
				Entities = Entities.Where(f => !(f is Text || f is Leader)).ToList();

			foreach (Block bl in Blocks)
			{
				// Null entries are dropped inside every block too, so no block keeps a null entry.
				bl.Entities.baseList.RemoveAll(f => f == null);

				if (content == contentType.Tessellation)
				{
					// The filtered copy is built before Clear, because Clear empties the list it
					// reads from.
					List<Entity> entityTmp = bl.Entities.Where(f => !(f is Text || f is Leader)).ToList();
					bl.Entities.Clear();
					bl.Entities.baseList.AddRange(entityTmp);
				}
			}
		}
	}
}
