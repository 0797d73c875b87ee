using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// The attribute references of a block reference, by tag.
	/// </summary>
	public class AttributeReferenceDictionary : Dictionary<string, AttributeReference>
	{
	}
}
