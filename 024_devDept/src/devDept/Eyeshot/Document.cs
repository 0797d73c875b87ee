using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The model a workspace shows: its blocks, the root block among them holding the model's
	/// own entities, the fonts its texts were drawn with, and the defaults its entities fall back
	/// to. A document belongs to one workspace at most.
	/// </summary>
	public class Document
	{
		/// <summary>
		/// The workspace the document is attached to; null while it is attached to none.
		/// </summary>
		internal IWorkspaceInternal workspace;

		/// <summary>
		/// Name of the layer of the workspace's own elements (view cube, origin symbol, clipping
		/// plane meshes and such).
		/// </summary>
		internal string internalElementsLayerName = string.Empty;

		/// <summary>
		/// Set when entities changed so that the box around them has to be computed again.
		/// </summary>
		internal bool isBoundingBoxDirty = true;

		/// <summary>
		/// The glyphs drawn so far, per font.
		/// </summary>
		internal FontDataDictionary fontDefs = new FontDataDictionary();

		private BlockKeyedCollection blocks;

		/// <summary>
		/// A document holding only an empty root block.
		/// </summary>
		public Document()
		{
			BlockKeyedCollection newBlocks = new BlockKeyedCollection();
			newBlocks.AddRootBlock();
			Blocks = newBlocks;

			Layers.SetDocument(this);
			TextStyles.SetDocument(this);
			LineTypes.SetDocument(this);
			HatchPatterns.SetDocument(this);
		}

		/// <summary>
		/// Gets or sets the blocks; the collection must hold a root block.
		/// </summary>
		public BlockKeyedCollection Blocks
		{
			get { return blocks; }
			set
			{
				blocks?.SetDocument(null);
				blocks = value;
				blocks.SetDocument(this);
				foreach (Block block in blocks)
					block.Entities.SetDocument(this);

				isBoundingBoxDirty = true;
			}
		}

		/// <summary>
		/// Gets the block that holds the model's own entities.
		/// </summary>
		public Block RootBlock => blocks.RootBlock;

		/// <summary>
		/// Gets the model's own entities, those of the root block.
		/// </summary>
		public EntityList Entities => RootBlock.Entities;

		/// <summary>
		/// Gets or sets the layers of the entities.
		/// </summary>
		public LayerKeyedCollection Layers
		{
			get { return layers; }
			set { layers = value; layers.SetDocument(this); }
		}

		private LayerKeyedCollection layers = new LayerKeyedCollection();

		/// <summary>
		/// Gets or sets the styles of the texts.
		/// </summary>
		public TextStyleKeyedCollection TextStyles
		{
			get { return textStyles; }
			set { textStyles = value; textStyles.SetDocument(this); }
		}

		private TextStyleKeyedCollection textStyles = new TextStyleKeyedCollection();

		/// <summary>
		/// Gets or sets the line types (dash patterns) of the entities.
		/// </summary>
		public LineTypeKeyedCollection LineTypes
		{
			get { return lineTypes; }
			set { lineTypes = value; lineTypes.SetDocument(this); }
		}

		private LineTypeKeyedCollection lineTypes = new LineTypeKeyedCollection();

		/// <summary>
		/// Gets or sets the hatch patterns of the hatches.
		/// </summary>
		public HatchPatternKeyedCollection HatchPatterns
		{
			get { return hatchPatterns; }
			set { hatchPatterns = value; hatchPatterns.SetDocument(this); }
		}

		private HatchPatternKeyedCollection hatchPatterns = new HatchPatternKeyedCollection();

		/// <summary>
		/// Gets or sets the factor every line type's dashes are scaled by.
		/// </summary>
		public float LineTypeScale { get; set; } = 1;

		/// <summary>
		/// Gets or sets the color of entities whose color comes from nowhere else.
		/// </summary>
		public Color DefaultColor { get; set; } = Color.Black;

		/// <summary>
		/// Gets or sets the units the model is measured in.
		/// </summary>
		public linearUnitsType Units { get; set; }

		/// <summary>
		/// Gets or sets the maximum number of line type pattern repetitions between two vertices of a curve.
		/// </summary>
		public int MaxPatternRepetitions { get; set; } = 1000;

		/// <summary>
		/// Gets or sets the maximum number of pattern lines of a hatch.
		/// </summary>
		public int MaxHatchPatternLines { get; set; } = 1000000;

		/// <summary>
		/// Gets or sets when the attributes of block references are shown.
		/// </summary>
		public attributeReferenceVisibilityType AttributeReferenceVisibilityMode { get; set; } = attributeReferenceVisibilityType.Normal;

		/// <summary>
		/// Gets the drawing context of the workspace the document is attached to; null while it is attached to none.
		/// </summary>
		internal devDept.Graphics.RenderContextBase RenderContext => workspace?.RenderContext;

		/// <summary>
		/// Attaches the document to <paramref name="workspace"/>, or detaches it when null.
		/// </summary>
		internal void SetWorkspace(IWorkspaceInternal workspace)
		{
			this.workspace = workspace;
		}

		/// <summary>
		/// Gets the regeneration parameters that suit the scene: a chordal deviation worked out
		/// from the diagonal of the box of the entities.
		/// </summary>
		public RegenParams GetVisualRefinement()
		{
			Size3D size = Entities.BoxSize;
			return new RegenParams(Utility.ComputeTolerance(size != null ? size.Diagonal : 0));
		}

		/// <summary>
		/// Computes the box around the entities of the root block again.
		/// </summary>
		public void UpdateBoundingBox()
		{
			Entities.UpdateBoundingBox();
			isBoundingBoxDirty = false;
		}

		/// <summary>
		/// Empties the layers, text styles, line types and hatch patterns and frees the glyphs
		/// drawn so far; the blocks are emptied by the workspace.
		/// </summary>
		public virtual void Clear()
		{
			Layers.Clear();
			TextStyles.Clear();
			LineTypes.Clear();
			HatchPatterns.Clear();
			ClearCharDefs();
		}

		/// <summary>
		/// Frees the glyphs drawn so far; they are built again when texts are next drawn.
		/// </summary>
		internal void ClearCharDefs()
		{
			foreach (FontData fontData in fontDefs.Values)
				fontData.Dispose();

			fontDefs.Clear();
		}

		/// <summary>
		/// Frees the graphics resources of the entities of every block and the glyphs.
		/// </summary>
		internal void FreeGraphicsResources()
		{
			foreach (Block block in blocks)
				block.Dispose();

			ClearCharDefs();
		}

		/// <summary>
		/// Copies the blocks to <paramref name="destination"/>. A block whose name the destination
		/// already has is kept there, except the root block, whose entities are replaced by copies
		/// of these when <paramref name="replaceRootBlock"/> is set; with
		/// <paramref name="keepTessellation"/> those copies keep their tessellation.
		/// </summary>
		public void CopyTo(Document destination, bool replaceRootBlock = true, bool keepTessellation = false)
		{
			foreach (Block block in blocks)
			{
				if (block.Name.Equals(blocks.RootBlockName) || destination.blocks.Contains(block.Name))
					continue;

				Block copy = (Block)block.Clone();
				copy.Entities.SetDocument(destination);
				destination.blocks.Add(copy);
			}

			if (replaceRootBlock)
			{
				EntityList target = destination.Entities;
				target.Clear();
				foreach (Entity entity in Entities)
					target.Add((Entity)(keepTessellation ? entity.CloneWithTessellation() : entity.Clone()));
			}

			destination.UpdateBoundingBox();
		}

		/// <summary>
		/// Removes the blocks that no block reference reached from the root block uses.
		/// </summary>
		public void Purge()
		{
			HashSet<string> used = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { blocks.RootBlockName };
			Stack<Block> toVisit = new Stack<Block>();
			toVisit.Push(RootBlock);
			while (toVisit.Count > 0)
			{
				foreach (Entity entity in toVisit.Pop().Entities)
				{
					if (entity is BlockReference reference && used.Add(reference.BlockName) && blocks.Contains(reference.BlockName))
						toVisit.Push(blocks[reference.BlockName]);
				}
			}

			for (int i = blocks.Count - 1; i >= 0; i--)
			{
				if (!used.Contains(blocks[i].Name))
					blocks.RemoveAt(i);
			}
		}
	}
}
