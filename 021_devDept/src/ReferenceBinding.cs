using System.Collections;

/// <summary>
/// Binds a configuration record to the container entity it refers to.
/// </summary>
internal sealed class ReferenceBinding : ReferenceBase
{
	private string secondText;
	private string thirdText;
	private string firstText;
	private int targetId = -1;

	internal ReferenceBinding(ConfigRecord record, Hashtable table) : base(record, table)
	{
		// Texts at positions 0 to 2 of the record are read once at construction.
		firstText = record.ffo(0);
		secondText = record.ffo(1);
		thirdText = record.ffo(2);
		lmv = record.ffq(0, 0);
		targetId = record.ffr(0, 0);
	}

	internal override void ResolveState()
	{
		// When no element has that id, lmu keeps its previous value. An element that is not a
		// ContainerEntity sets lmu to null.
		Element2 target = lqf(targetId, lpx);
		if (target != null)
			lmu = target as ContainerEntity;
	}
}
