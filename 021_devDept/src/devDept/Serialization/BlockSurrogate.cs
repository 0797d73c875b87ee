using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Block"/>: name, base point, units, descriptive strings,
	/// entities and groups.
	/// </summary>
	public class BlockSurrogate : Surrogate<Block>
	{
		public BlockSurrogate(Block block) : base(block)
		{
		}

		public string Name { get; set; }

		public Point3D BasePoint { get; set; }

		public string Description { get; set; }

		public linearUnitsType Units { get; set; }

		public string OriginalBlockName { get; set; }

		public string FullPath { get; set; }

		public Entity[] Entities { get; set; }

		public List<List<int>> Groups { get; set; }

		protected override Block ConvertToObject()
		{
			return new Block(this);
		}

		/// <summary>
		/// Used by the constructors that build a block from its surrogate.
		/// </summary>
		internal void CopyDataTo(Block block)
		{
			CopyDataToObject(block);
		}

		protected override void CopyDataToObject(Block block)
		{
			block.Name = Name;
			block.BasePoint = BasePoint;
			block.Description = Description;
			block.Units = Units;
			block.OriginalBlockName = OriginalBlockName;
			block.FullPath = FullPath;

			if (Entities != null)
				foreach (Entity entity in Entities)
					block.Entities.Add(entity);

			if (Groups != null)
				foreach (List<int> group in Groups)
					block.Groups.Add(new List<int>(group));
		}

		protected override void CopyDataFromObject(Block block)
		{
			Name = block.Name;
			BasePoint = block.BasePoint;
			Description = block.Description;
			Units = block.Units;
			OriginalBlockName = block.OriginalBlockName;
			FullPath = block.FullPath;
			Entities = block.Entities.ToArray();
			Groups = block.Groups;
		}

		/// <summary>
		/// A null surrogate gives a null block.
		/// </summary>
		public static implicit operator Block(BlockSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator BlockSurrogate(Block source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}

	/// <summary>
	/// Surrogate of the extended blocks, read back as a BlockEx so the type is kept.
	/// </summary>
	public class BlockExSurrogate : BlockSurrogate
	{
		public BlockExSurrogate(Block block) : base(block)
		{
		}

		protected override Block ConvertToObject()
		{
#pragma warning disable 618
			devDept.Eyeshot.Translators.BlockEx block = new devDept.Eyeshot.Translators.BlockEx(Name, BasePoint);
#pragma warning restore 618
			CopyDataTo(block);
			return block;
		}
	}
}
