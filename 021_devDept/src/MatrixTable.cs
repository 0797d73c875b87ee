/*
 * Reads a patch table from a delimited parameter record: a type, two counts, two breakpoint
 * arrays, then per-patch coefficient blocks that GetParts hands out as they are.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class MatrixTable : ElementBase2
{
	#region Variables

	private int splineType;
	private int patchType;
	private double[] uBreakpoints;
	private double[] vBreakpoints;

	// 4x4 coefficient vectors for each patch
	private Vector3D[,][,] coefficients;

	#endregion Variables

	#region Constructors and destructor

	public MatrixTable(bool enabled, string layer, Color color, bool extra) : base(StringResolver.Lookup(966157161), enabled, layer, color)
	{
		EntityType = 114;
		EntityLabel = StringResolver.Lookup(965893844);
	}

	public MatrixTable(int first, int second, int third, int fourth, bool fifth, bool sixth, int seventh) : base(first, second, third, fourth, fifth, sixth, seventh)
	{
	}

	#endregion Constructors and destructor

	#region Methods

	public void GetParts(out int splineType, out double[] uBreakpoints, out double[] vBreakpoints, out Vector3D[,][,] coefficients)
	{
		splineType = this.splineType;
		uBreakpoints = this.uBreakpoints;
		vBreakpoints = this.vBreakpoints;
		coefficients = this.coefficients;
	}

	public override void ReadParameters(string text, List<ElementBase2> entities)
	{
		string[] fields = ElementBase2.SplitFields(text);

		if (fields.Length < 5)
			return;

		splineType = StringUtility.ParseCount(fields[1]);
		if (splineType != 3)
			return;

		patchType = StringUtility.ParseCount(fields[2]);

		int uCount = StringUtility.ParseCount(fields[3]);
		int vCount = StringUtility.ParseCount(fields[4]);

		if (uCount < 0 || vCount < 0)
			return;

		// Field count needed before any read: 5 header fields, uCount+1 and vCount+1 breakpoints,
		// 48 per patch, and a 48-field gap between patch rows; with uCount=1 and vCount=1 this is
		// 5+2+2+0+48 = 57.
		long required = 5L + uCount + 1L + vCount + 1L;
		if (uCount > 0 && vCount > 0)
			required += 48L * (uCount - 1) + 48L * uCount * vCount;

		if (required > fields.Length)
			return;

		int index = 5;

		uBreakpoints = new double[uCount + 1];
		for (int i = 0; i < uCount + 1; i++)
			uBreakpoints[i] = Utility.DoubleParse(fields[index++]);

		vBreakpoints = new double[vCount + 1];
		for (int i = 0; i < vCount + 1; i++)
			vBreakpoints[i] = Utility.DoubleParse(fields[index++]);

		coefficients = new Vector3D[uCount, vCount][,];

		for (int u = 0; u < uCount; u++)
		{
			if (u != 0)
				index += 48;

			for (int v = 0; v < vCount; v++)
			{
				coefficients[u, v] = new Vector3D[4, 4];

				for (int k = 0; k < 4; k++)
				{
					for (int l = 0; l < 4; l++)
					{
						// Each patch spans 48 fields: 16 x values, then 16 y, then 16 z, so the y
						// and z for a slot sit 16 and 32 fields later. Because l varies fastest,
						// the 4x4 array fills column by column.
						coefficients[u, v][l, k] = new Vector3D(Utility.DoubleParse(fields[index]), Utility.DoubleParse(fields[index + 16]), Utility.DoubleParse(fields[index + 32]));
						index++;
					}
				}

				// After 16 steps the index is past the x block; skipping 32 more jumps over the y
				// and z blocks to the next patch.
				index += 32;
			}
		}
	}

	#endregion
}
