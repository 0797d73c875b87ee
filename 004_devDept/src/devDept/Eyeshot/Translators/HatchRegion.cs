using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// A region the DWG/DXF translators read from and write as a hatch: its contours with the
	/// name, scale and angle of the hatch pattern.
	/// </summary>
	[Serializable]
	public class HatchRegion : Region
	{
		/// <summary>
		/// The pattern names a DWG/DXF file knows without a pattern definition: those of the
		/// standard pattern file (acad.pat).
		/// </summary>
		public static readonly HashSet<string> PredefinedHatchNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SOLID", "ANGLE", "ANSI31", "ANSI32", "ANSI33", "ANSI34", "ANSI35", "ANSI36", "ANSI37", "ANSI38",
			"AR-B816", "AR-B816C", "AR-B88", "AR-BRELM", "AR-BRSTD", "AR-CONC", "AR-HBONE", "AR-PARQ1",
			"AR-RROOF", "AR-RSHKE", "AR-SAND", "BOX", "BRASS", "BRICK", "BRSTONE", "CLAY", "CORK", "CROSS",
			"DASH", "DOLMIT", "DOTS", "EARTH", "ESCHER", "FLEX", "GOST_GLASS", "GOST_WOOD", "GOST_GROUND",
			"GRASS", "GRATE", "GRAVEL", "HEX", "HONEY", "HOUND", "INSUL", "ACAD_ISO02W100", "ACAD_ISO03W100",
			"ACAD_ISO04W100", "ACAD_ISO05W100", "ACAD_ISO06W100", "ACAD_ISO07W100", "ACAD_ISO08W100",
			"ACAD_ISO09W100", "ACAD_ISO10W100", "ACAD_ISO11W100", "ACAD_ISO12W100", "ACAD_ISO13W100",
			"ACAD_ISO14W100", "ACAD_ISO15W100", "JIS_LC_20", "JIS_LC_20A", "JIS_LC_8", "JIS_LC_8A", "JIS_RC_10",
			"JIS_RC_15", "JIS_RC_18", "JIS_RC_30", "JIS_STN_1E", "JIS_STN_2.5", "JIS_WOOD", "LINE", "MUDST",
			"NET", "NET3", "PLAST", "PLASTI", "SACNCR", "SQUARE", "STARS", "STEEL", "SWAMP", "TRANS",
			"TRIANG", "ZIGZAG"
		};

		/// <summary>
		/// Constructor requiring the contours, the outer one first.
		/// </summary>
		public HatchRegion(IList<ICurve> contours) : base(contours)
		{
			HatchScale = 1;
		}

		public HatchRegion(HatchRegion another) : base(another)
		{
			HatchName = another.HatchName;
			HatchScale = another.HatchScale;
			HatchAngle = another.HatchAngle;
		}

		/// <summary>The name of the hatch pattern; empty for the default one.</summary>
		public string HatchName { get; set; }

		/// <summary>The scale of the pattern.</summary>
		public double HatchScale { get; set; }

		/// <summary>The angle of the pattern, in degrees.</summary>
		public double HatchAngle { get; set; }

		public override object Clone()
		{
			return new HatchRegion(this);
		}
	}
}
