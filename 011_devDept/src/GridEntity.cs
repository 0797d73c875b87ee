/// <summary>
/// Entity that may carry a 2-D array of values. When prepared for output, it first runs the base
/// preparation. Then, if values were supplied, it wraps them with the material reference in a
/// TransformationRecord, numbers that record from the shared IFCstart counter and adds it as a
/// child.
/// </summary>
internal class GridEntity : Entity2
{
	protected double[,] Values;

	#region Constructors

	public GridEntity(double[,] extrrusionanddirection, bool nullSafe, string name, System.Drawing.Color color)
		: base(StringResources.GetString(923234295), nullSafe, name, color)
	{
		this.Values = extrrusionanddirection;
		this.Color = color;
	}

	internal GridEntity(int startIndex, int familyElement, int familyType, int materialType, bool wantMaterials, bool wantHighResolution, int tempElement)
		: base(startIndex, familyElement, familyType, materialType, wantMaterials, wantHighResolution, tempElement)
	{ }

	#endregion

	#region Methods

	#region WriteIFC

	public override void Prepare(ref int IFCstart, string sameMaterialRef)
	{
		base.Prepare(ref IFCstart, sameMaterialRef);

		// Entities built by the second constructor leave Values null and add no child.
		if (Values != null)
		{
			Entity2 sweet = new TransformationRecord(Values, sameMaterialRef);
			sweet.AssignNumber(ref IFCstart);
			children.Add(sweet);
		}
	}

	#endregion

	#endregion
}
