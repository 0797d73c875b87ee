using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	public partial class EntityList
	{
		/// <summary>
		/// Renames the blocks the map names, and the block references to them in
		/// <paramref name="entities"/> and in the blocks; blocks takes a collection of the renamed
		/// blocks.
		/// </summary>
		public static void ReplaceBlockNames(Dictionary<string, string> blockNames, IList<Entity> entities, ref BlockKeyedCollection blocks)
		{
			ReplaceBlockNames<Block>(blockNames, entities, ref blocks);
		}

		/// <summary>
		/// Renames the blocks the map names, and the block references to them in
		/// <paramref name="entities"/> and in the blocks of type <typeparamref name="T"/>; blocks takes
		/// a collection of the renamed blocks.
		/// </summary>
		public static void ReplaceBlockNames<T>(Dictionary<string, string> blockNames, IList<Entity> entities, ref BlockKeyedCollection blocks) where T : Block
		{
			if (entities != null)
				AdjustBlockReferenceBlockNames(blockNames, entities);

			if (blocks == null)
				return;

			BlockKeyedCollection renamed = new BlockKeyedCollection();
			foreach (Block block in blocks)
			{
				if (block is T)
					AdjustBlockReferenceBlockNames(blockNames, block.Entities);

				string newName;
				if (blockNames.TryGetValue(block.Name, out newName))
					block.Name = newName;
				renamed.Add(block);
			}
			blocks = renamed;
		}

		/// <summary>
		/// Points the block references of <paramref name="entities"/> at the new names of their blocks.
		/// </summary>
		public static void AdjustBlockReferenceBlockNames(Dictionary<string, string> blockNames, IList<Entity> entities)
		{
			foreach (Entity entity in entities)
			{
				BlockReference reference = entity as BlockReference;
				string newName;
				if (reference != null && reference.BlockName != null && blockNames.TryGetValue(reference.BlockName, out newName))
					reference.BlockName = newName;
			}
		}
	}
}
