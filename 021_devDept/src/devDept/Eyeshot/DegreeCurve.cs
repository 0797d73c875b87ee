using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot
{
	internal sealed class DegreeCurve : EntityBase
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
			this.fdd = 118;
			this.fde = StringResolver.Lookup(965893737);
		}

		public DegreeCurve(int index, int sequence, int count, int form, bool visible, bool dependent, int level) : base(index, sequence, count, form, visible, dependent, level)
		{
		}

		public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> table)
		{
			base.__naa05eddb6fd2209db336fa15(table);
			this.fer(this.countU, ',');
			this.fer(this.countV, ',');
			this.fer(this.directionFlag, ',');
			this.fer(this.developableFlag, ';');
		}

		public override void ReadFrom(string line, List<EntityBase> entities)
		{
			string[] fields = EntityBase.few(line);
			this.countU = StringUtility.ParseCount(fields[1]);
			// fdv is called on each count field as soon as it is read, before the next field is
			// parsed.
			this.fdv(this.countU, entities);
			this.countV = StringUtility.ParseCount(fields[2]);
			this.fdv(this.countV, entities);
			this.directionFlag = StringUtility.ParseCount(fields[3]);
			this.developableFlag = StringUtility.ParseCount(fields[4]);
		}
	}
}
