namespace devDept.Eyeshot
{
	/// <summary>
	/// An item the DWG/DXF translators read from an external reference (a block, layer, text
	/// style or line type of an xref): it keeps the name of the reference it came from, which the
	/// translators prefix when the xref is bound.
	/// </summary>
	internal interface IReadWriteDataEx
	{
		/// <summary>Name of the external reference the item came from; empty for the drawing's own.</summary>
		string XRefName { get; }

		void SetXrefName(string name);
	}
}
