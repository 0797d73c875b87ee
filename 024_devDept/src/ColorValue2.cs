using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
struct ColorValue2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
readonly byte
		red;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly byte
		green;
	[DebuggerBrowsable(
		DebuggerBrowsableState.Never)]
	readonly byte
		blue;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	readonly byte
		alpha;
	public ColorValue2(byte red,
	byte green,
	byte blue,
	byte alpha)
	{this.red = red;
		this.green = green;
		this.blue
		= blue;
		this.alpha = alpha;
	}
	public readonly byte GetRed() { return red; }

	public readonly byte GetGreen()
	{
		return
		green;
	}
	public readonly byte GetBlue() {
		return
			blue;
	}
	public readonly byte GetAlpha()
	{
		return alpha;
	}

	public override
		string ToString()
	{
		return
			string.Format(StringTable.lha(873872532),
				GetRed(),
				GetGreen(),
				GetBlue(),
				GetAlpha()
				);
	}
}
