/*
 * An element of type 402. For form 15, it reads a count from the second field and that many
 * indices after it, then marks the referenced elements.
 */
using System.Collections.Generic;

internal sealed class SwitchRow : ElementBase2
{
	public SwitchRow(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g)
	{
		EntityType = 402;
		EntityLabel = StringTable.Get(-908591449);
	}

	public override void ReadParameters(string text, List<ElementBase2> elements)
	{
		string[] parts = text.TrimEnd(new char[] { ';' }).Split(new char[] { ',' });
		if (FormNumber == 15)
		{
			int count = SerialHelper.ParseLeadingInt(parts[1]);
			int[] indices = new int[count];
			for (int i = 0; i < count; i++)
			{
				indices[i] = SerialHelper.ParseLeadingInt(parts[2 + i]);
				// Each index is halved to find the position, so index 7 marks elements[3].
				elements[indices[i] / 2].SetMarked(true);
			}
		}
	}
}
