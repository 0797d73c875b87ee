using System;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// The blocks read from a CAD file, by name.
	/// </summary>
	public class BlockExKeyedCollection : BlockKeyedCollection<BlockEx>
	{
		public BlockExKeyedCollection()
		{
		}

		public BlockExKeyedCollection(StringComparer comparer) : base(comparer)
		{
		}
	}
}
