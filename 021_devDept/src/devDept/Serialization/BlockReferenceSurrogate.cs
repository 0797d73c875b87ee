using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="BlockReference"/>: the name of the block it inserts and
	/// its transformation, over the common entity attributes.
	/// </summary>
	public class BlockReferenceSurrogate : EntitySurrogate
	{
		public BlockReferenceSurrogate(BlockReference blockReference) : base(blockReference)
		{
		}

		public Transformation Transformation { get; set; }

		public string BlockName { get; set; }

		protected override Entity ConvertToObject()
		{
			BlockReference blockReference = new BlockReference(Transformation, BlockName);
			CopyDataToObject(blockReference);
			return blockReference;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			BlockReference blockReference = (BlockReference)entity;
			Transformation = blockReference.Transformation;
			BlockName = blockReference.BlockName;

			base.CopyDataFromObject(entity);
		}
	}
}
