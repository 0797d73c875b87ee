/*
 * Carries two counts and two flags for one element type, and writes them out and reads them back
 * as comma-separated parameters ending in a semicolon. The first constructor builds a new element
 * with both flags zero. The second passes its arguments straight to the base and leaves every
 * field for ReadParameters to fill.
 */
using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot
{
	internal sealed class DegreeCurve : ElementBase2
	{
		public int countU;

		public int countV;

		private int directionFlag;

		private int developableFlag;

		private int form;

		public DegreeCurve(int countU, int countV, int form, bool hidden, string layerName, Color color) : base(StringResolver.Lookup(966157161), hidden, layerName, color)
		{
			this.countU = countU;
			this.countV = countV;
			this.form = form;
			this.directionFlag = 0;
			this.developableFlag = 0;
			this.EntityType = 118;
			this.EntityLabel = StringResolver.Lookup(965893737);
		}

		public DegreeCurve(int index, int sequence, int count, int form, bool visible, bool dependent, int level) : base(index, sequence, count, form, visible, dependent, level)
		{
		}

		/// <summary>
		/// Fields go out as countU, countV, directionFlag, developableFlag, matching field
		/// positions 1 to 4 in ReadParameters. The form field is not written.
		/// </summary>
		public override void WriteParameters(Dictionary<string, int> table)
		{
			base.WriteParameters(table);
			this.WriteValue(this.countU, ',');
			this.WriteValue(this.countV, ',');
			this.WriteValue(this.directionFlag, ',');
			this.WriteValue(this.developableFlag, ';');
		}

		public override void ReadParameters(string line, List<ElementBase2> entities)
		{
			string[] fields = ElementBase2.SplitFields(line);
			this.countU = StringUtility.ParseCount(fields[1]);
			// Link is called on each count field as soon as it is read, before the next field is
			// parsed.
			this.Link(this.countU, entities);
			this.countV = StringUtility.ParseCount(fields[2]);
			this.Link(this.countV, entities);
			this.directionFlag = StringUtility.ParseCount(fields[3]);
			this.developableFlag = StringUtility.ParseCount(fields[4]);
		}
	}
}
