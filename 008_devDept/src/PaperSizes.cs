/*
 * Maps page dimensions to PaperKind values. Lookups round width and height to whole numbers and
 * try both orientations, so near-miss sizes such as 595.3 by 841.9 still match A4. Sizes that
 * match nothing become Custom.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

static class PaperSizes
{
	static readonly Dictionary<PageDimensions, PaperKind> ComponentMap = new Dictionary<PageDimensions, PaperKind>
	{
		{ new PageDimensions(2384, 3370), PaperKind.A0 },
		{ new PageDimensions(1684, 2384), PaperKind.A1 },
		{ new PageDimensions(1190, 1684), PaperKind.A2 },
		{ new PageDimensions(1191, 1684), PaperKind.A2 },
		{ new PageDimensions( 842, 1190), PaperKind.A3 },
		{ new PageDimensions( 842, 1191), PaperKind.A3 },
		{ new PageDimensions( 595,  842), PaperKind.A4 },
		{ new PageDimensions( 595,  841), PaperKind.A4 },
		{ new PageDimensions( 420,  595), PaperKind.A5 },
		{ new PageDimensions( 298,  420), PaperKind.A6 },
		{ new PageDimensions( 210,  298), PaperKind.A7 },
		{ new PageDimensions( 147,  210), PaperKind.A8 },
		{ new PageDimensions( 105,  147), PaperKind.A9 },
		{ new PageDimensions(  74,  105), PaperKind.A10 },
		{ new PageDimensions( 612,  792), PaperKind.Letter },
		{ new PageDimensions( 612, 1008), PaperKind.Legal },
		{ new PageDimensions(1224,  792), PaperKind.Ledger },
		{ new PageDimensions( 792, 1224), PaperKind.Tabloid },
		{ new PageDimensions( 540,  720), PaperKind.Executive },
		{ new PageDimensions( 522,  756), PaperKind.Executive }
	};

	public static PaperKind GetPaperSize(this PdfRectangle size)
	{
		PaperKind result;
		// Portrait is tried first, then the swapped size. Ledger and Tabloid are each other's
		// swap, so 792 by 1224 gives Tabloid and 1224 by 792 gives Ledger.
		if (!ComponentMap.TryGetValue(new PageDimensions(size.sgj(), size.sgk()), out result) &&
		    !ComponentMap.TryGetValue(new PageDimensions(size.sgk(), size.sgj()), out result))
			return PaperKind.Custom;

		return result;
	}

	public static bool TryGetPageSize(this PaperKind paperKind, out PdfRectangle size)
	{
		size = default(PdfRectangle);
		// Takes the first pair the dictionary enumerates for the kind. A kind with no entry, such
		// as Custom, yields the default pair whose width is 0, so the method returns false.
		var result = ComponentMap.FirstOrDefault((s) => s.Value == paperKind);
		if (result.Key.GetWidth() > 0)
			size = new PdfRectangle(0, 0, result.Key.GetWidth(), result.Key.GetHeight());

		return result.Key.GetWidth() > 0;
	}

	private struct PageDimensions
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly double w;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly double h;

		public PageDimensions(double width, double height)
		{
			w = width;
			h = height;
		}

		public double GetWidth() => w;
		public double GetHeight() => h;

		/// <summary>
		/// Math.Round uses banker's rounding, so 594.5 rounds to 594 and does not match A4's 595.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj is PageDimensions)
			{
				var s = (PageDimensions)obj;
				return Math.Round(GetWidth()) == Math.Round(s.GetWidth()) &&
				       Math.Round(GetHeight()) == Math.Round(s.GetHeight());
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes the same rounded values that Equals compares, so sizes that count as equal
			// land in the same bucket.
			var hashCode = -259550751 + Math.Round(GetWidth()).GetHashCode();
			hashCode = hashCode * -1521134295 + Math.Round(GetHeight()).GetHashCode();
			return hashCode;
		}
	}
}
