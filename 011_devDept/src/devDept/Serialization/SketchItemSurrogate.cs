using System;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a sketch item (point, curve or constraint); each item kind has its own
	/// subclass, made by the item's ConvertToSurrogate.
	/// </summary>
	public abstract class SketchItemSurrogate
	{
	}
}
