namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// The labels ReadAutodesk gives the blocks it makes by exploding an entity (the block name is
	/// the label, "$0" and the entity handle).
	/// </summary>
	internal static class ExplodeText
	{
		/// <summary>Label of the blocks of exploded dimensions and leaders.</summary>
		internal const string Dimension = "Dimension";
	}
}
