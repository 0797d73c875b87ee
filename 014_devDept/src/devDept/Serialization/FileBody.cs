using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System.Linq;

namespace devDept.Serialization {
	/// <summary>Object to be serialized.</summary>
	public sealed class FileBody
	{
		/// <summary>Constructor.</summary>
		/// <param name="writeParams">The parameters to export.</param>
		public FileBody(WriteFileParams writeParams) : this(writeParams.Entities.ToList(), writeParams.Layers, writeParams.Blocks, writeParams.Materials, writeParams.TextStyles, writeParams.LineTypes, null, writeParams.Content, writeParams.Drawings) {

		}

		/// <summary>Constructor.</summary>
		/// <param name="entities">Entities.</param>
		/// <param name="layers">Layers.</param>
		/// <param name="blocks">Blocks.</param>
		/// <param name="materials">Materials.</param>
		/// <param name="textStyles">TextStyles.</param>
		/// <param name="lineTypes">LineTypes.</param>
		/// <param name="camera">Camera.</param>
		/// <param name="content">Content.</param>
		/// <param name="drawings">Drawings.</param>
		internal FileBody(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null,
							MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, Camera camera = null, contentType content = contentType.GeometryAndTessellation, Drawings drawings = null)
		{
			// A null argument keeps the empty default collection, so these properties are not null
			// after construction. Camera has no default and stays null.
			if (entities != null)
				Entities = entities;

			if (layers != null)
				Layers = layers;

			if (blocks != null)
				Blocks = blocks;

			if (materials != null)
				Materials = materials;

			if (textStyles != null)
				TextStyles = textStyles;

			if (lineTypes != null)
				LineTypes = lineTypes;

			// The cast to object makes this a reference check, bypassing any == operator defined
			// on Camera.
			if ((object)camera != null)
				Camera = camera;

			ApplyDrawings(drawings, content);
		}

		void ApplyDrawings(Drawings drawings, contentType contentType)
		{
			// Reference check, as for camera. With no drawings, every Drawings* property keeps its
			// default: empty collections and null names.
			if ((object)drawings == null)
				return;

			DrawingsSilhouettesLayerName = drawings.SilhouettesLayerName;
			DrawingsEdgesLayerName = drawings.EdgesLayerName;
			DrawingsWiresLayerName = drawings.WiresLayerName;
			DrawingsHiddenSilhouettesLayerName = drawings.HiddenSilhouettesLayerName;
			DrawingsHiddenEdgesLayerName = drawings.HiddenEdgesLayerName;
			DrawingsHiddenWiresLayerName = drawings.HiddenWiresLayerName;
			DrawingsHiddenSegmentsLineTypeName = drawings.HiddenSegmentsLineTypeName;

			DrawingsSheets = drawings.Sheets;
			// Removals below act on this new collection, while sheets, layers, line types and text
			// styles are kept as the same references as in drawings.
			DrawingsBlocks = new BlockKeyedCollection(drawings.Blocks);

			//In Geometry content mode the blocks associated with views are removed from the Drawings.Blocks collection
			if (contentType == contentType.Geometry)
            {
				foreach (Sheet sheet in DrawingsSheets)
                {
					foreach (Entity entity in sheet.Entities)
                    {
						if (entity is View view)
                        {
							DrawingsBlocks.TryRemove(view.BlockName);
                        }
                    }
                }
            }

			DrawingsLayers = drawings.Layers;
			DrawingsLineTypes = drawings.LineTypes;
			DrawingsTextStyles = drawings.TextStyles;
		}

		IList<Entity> entities = new List<Entity>();
		/// <summary>
		/// Represents the collection of <see cref="IList{T}">Entities</see> that make up the design. 
		///	</summary>
		public IList<Entity> Entities
		{
			get { return entities; }
			set { entities = value;	}
		}

		BlockKeyedCollection blocks = new BlockKeyedCollection();
		/// <summary>
		/// Repository collection for all the Block objects.
		/// </summary>
		public BlockKeyedCollection Blocks
		{
			get { return blocks; }
			set { blocks = value; }
		}

		LayerKeyedCollection layers = new LayerKeyedCollection();
		/// <summary>
		/// Repository collection for all the Layer objects.
		/// </summary>
		public LayerKeyedCollection Layers
		{
			get { return layers; }
			set { layers = value; }
		}

		MaterialKeyedCollection materials = new MaterialKeyedCollection();
		/// <summary>
		/// Repository collection for all the Material objects.
		/// </summary>
		public MaterialKeyedCollection Materials
		{
			get { return materials; }
			set { materials = value; }
		}

		LineTypeKeyedCollection lineTypes = new LineTypeKeyedCollection();
		/// <summary>
		/// Repository collection for all the LineType objects.
		/// </summary>
		public LineTypeKeyedCollection LineTypes
		{
			get { return lineTypes; }
			set { lineTypes = value; }
		}

		TextStyleKeyedCollection textStyles = new TextStyleKeyedCollection();
		/// <summary>
		/// Repository collection for all the TextStyle objects.
		/// </summary>
		public TextStyleKeyedCollection TextStyles
		{
			get { return textStyles; }
			set { textStyles = value; }
		}

		Camera camera;
		/// <summary>
		/// Camera parameters of the scene
		/// </summary>
		public Camera Camera
		{
			get { return camera; }
			set { camera = value;	}
		}

		contentType content;
		
		/// <summary>
		/// Reads the kind stored by SetContentKind. The constructor's content argument does not set
		/// it.
		/// </summary>
		internal contentType GetContentKind()
        {
			return content;
        }

		internal void SetContentKind(contentType contentType)
        {
			content = contentType;
        }

		string drawingsSilhouettesLayerName;
		/// <summary>
		/// SilhouettesLayerName 
		/// </summary>
		public string DrawingsSilhouettesLayerName
		{
			get { return drawingsSilhouettesLayerName; }
			set { drawingsSilhouettesLayerName = value; }
		}

		string drawingsEdgesLayerName;
		/// <summary>
		/// EdgesLayerName
		/// </summary>
		public string DrawingsEdgesLayerName
		{
			get { return drawingsEdgesLayerName; }
			set { drawingsEdgesLayerName = value; }
		}

		string drawingsWiresLayerName;
		/// <summary>
		/// WiresLayerName
		/// </summary>
		public string DrawingsWiresLayerName
		{
			get { return drawingsWiresLayerName; }
			set { drawingsWiresLayerName = value; }
		}

		string drawingsHiddenSilhouettesLayerName;
		/// <summary>
		/// HiddenSilhouettesLayerName 
		/// </summary>
		public string DrawingsHiddenSilhouettesLayerName
		{
			get { return drawingsHiddenSilhouettesLayerName; }
			set { drawingsHiddenSilhouettesLayerName = value; }
		}

		string drawingsHiddenEdgesLayerName;
		/// <summary>
		/// HiddenEdgesLayerName
		/// </summary>
		public string DrawingsHiddenEdgesLayerName
		{
			get { return drawingsHiddenEdgesLayerName; }
			set { drawingsHiddenEdgesLayerName = value; }
		}

		string drawingsHiddenWiresLayerName;
		/// <summary>
		/// HiddenWiresLayerName
		/// </summary>
		public string DrawingsHiddenWiresLayerName
		{
			get { return drawingsHiddenWiresLayerName; }
			set { drawingsHiddenWiresLayerName = value; }
		}

		string drawingsHiddenSegmentsLineTypeName;
		/// <summary>
		/// HiddenSegmentsLineTypeName
		/// </summary>
		public string DrawingsHiddenSegmentsLineTypeName
		{
			get { return drawingsHiddenSegmentsLineTypeName; }
			set { drawingsHiddenSegmentsLineTypeName = value; }
		}

		SheetKeyedCollection drawingsSheets = new SheetKeyedCollection();
		/// <summary>
		/// Sheets 
		/// </summary>
		public SheetKeyedCollection DrawingsSheets
		{
			get { return drawingsSheets; }
			set { drawingsSheets = value; }
		}

		BlockKeyedCollection drawingsBlocks = new BlockKeyedCollection();
		/// <summary>
		/// Blocks
		/// </summary>
		public BlockKeyedCollection DrawingsBlocks
		{
			get { return drawingsBlocks; }
			set { drawingsBlocks = value; }
		}

		LayerKeyedCollection drawingsLayers = new LayerKeyedCollection();
		/// <summary>
		/// Layers 
		/// </summary>
		public LayerKeyedCollection DrawingsLayers
		{
			get { return drawingsLayers; }
			set { drawingsLayers = value; }
		}

		LineTypeKeyedCollection drawingsLineTypes = new LineTypeKeyedCollection();
		/// <summary>
		/// LineTypes
		/// </summary>
		public LineTypeKeyedCollection DrawingsLineTypes
		{
			get { return drawingsLineTypes; }
			set { drawingsLineTypes = value; }
		}

		TextStyleKeyedCollection drawingsTextStyles = new TextStyleKeyedCollection();
		/// <summary>
		/// TextStyles 
		/// </summary>
		public TextStyleKeyedCollection DrawingsTextStyles
		{
			get { return drawingsTextStyles; }
			set { drawingsTextStyles = value; }
		}

		/// <summary>Convert to a surrogate.</summary>
		/// <returns>Surrogate generated.</returns>
		public FileBodySurrogate ConvertToSurrogate()
		{
			return new FileBodySurrogate(this);
		}

		internal IList<Entity> unfilteredEntities;
		internal Dictionary<string, List<Entity>> blockEntities;
		/// <summary>Filters entities based on entity type.</summary>
		internal void FilterForContent(contentType contentType)
		{
			// Nulls are dropped before the snapshot is taken, so RestoreEntities brings back the
			// list without nulls rather than the caller's original list.
			Entities = Entities.Where(x => x != null).ToList();

			//These are used later to set the entities back to their original state
			unfilteredEntities = Entities;
			blockEntities = new Dictionary<string, List<Entity>>();

			// Only Tessellation mode removes Text and Leader. Every other mode only removes nulls.
			// ToList builds a new list, so unfilteredEntities is left untouched.
			if (contentType == contentType.Tessellation)
				Entities = Entities.Where(x => !(x is Text) && !(x is Leader)).ToList();

			foreach (Block block in Blocks)
			{
				// Dictionary.Add throws if two blocks share a name. The list stored is the block's
				// own list from before filtering, so restoring puts back that list object.
				blockEntities.Add(block.Name, block.Entities);

				// The block gets a new filtered list, while blockEntities keeps the unfiltered
				// one.
				if (contentType == contentType.Tessellation)
					block.Entities = block.Entities.Where(x => !(x is Text) && !(x is Leader)).ToList();
			}
		}

		/// <summary>Restores the entities stored before filtering.</summary>
		internal void RestoreEntities()
		{
			// If FilterForContent never ran, Entities is left as it is.
			if (unfilteredEntities != null)
				Entities = unfilteredEntities;

			// Needs FilterForContent to have run on these same blocks. Any block whose name was
			// not recorded then, such as one added since, has no entry here and the lookup throws.
			foreach (Block block in Blocks)
				block.Entities = blockEntities[block.Name];
		}
	}
}
