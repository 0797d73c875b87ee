/*
 * NL operation: a line of nails from Start to End at a given spacing with a tool index. Besides
 * reading and writing its line, it expands into individual Fastener operations through
 * ToFasteners, using one of three spacing strategies set by NailLineToFastenersMethod.
 * EsimatedNailUsage counts that expansion, so it runs the full computation and throws whenever
 * ToFasteners would.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("NL")]
public class NailLine : IOperation
{
	public NailLineToFastenersMethod NailLineToFastenersMethod { get; set; } = NailLineToFastenersMethod.DistributedBetweenReducedCC;

	public Position Start { get; set; }
	public Position End { get; set; }
	public Length NailSpacing { get; set; }
	public int ToolIndex { get; set; }
	public int EsimatedNailUsage => ToFasteners().Count();

	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		var (startX, startY, startZ, endX, endY, endZ, nailSpacing, toolIndex) = line.GetValues<double, double, double, double, double, double, double, int>();
		Start = new(startX, startY, startZ);
		End = new(endX, endY, endZ);
		NailSpacing = nailSpacing.ToMillimeters();
		ToolIndex = toolIndex;
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("NL", Start, End, NailSpacing, ToolIndex);
	}

	public IEnumerable<Fastener> ToFasteners(double nailLength = 50.0)
	{
		// When the start lies above Z = 0, the nail is flipped so the tip sits below the head.
		if (Start.Z > 0) nailLength = -nailLength;
		if (NailSpacing.Millimeters <= 0) throw new InvalidOperationException("Nail distance must be greater than zero.");
		List<Fastener> fasteners = new();

		// Coinciding start and end in XY gives a single nail and keeps a zero length out of the
		// spacing math below.
		if (Start.X == End.X && Start.Y == End.Y)
		{
			AddFastener(fasteners, Start.X, Start.Y, nailLength);
		}
		else
		{
			var angle = Math.Atan2(End.Y - Start.Y, End.X - Start.X);
			var length = Math.Sqrt((End.X - Start.X) * (End.X - Start.X) + (End.Y - Start.Y) * (End.Y - Start.Y));
			switch(NailLineToFastenersMethod)
			{
				// Places nails every spacing from Start, then adds an end nail only if the
				// leftover exceeds half a spacing. With spacing 100: length 260 ends the loop at i
				// = 300, 40 < 50, so a nail is added at 260; length 250 gives 50, which is not
				// less than 50, so no end nail.
				case NailLineToFastenersMethod.AddLastNailIfBigRest:
					{
						double i = 0;
						for (; i <= length; i += NailSpacing.Millimeters)
						{
							var x = Start.X + Math.Cos(angle) * i;
							var y = Start.Y + Math.Sin(angle) * i;
							// Computed points are rounded to two decimals; the Start and End nails
							// added directly are not rounded.
							var xpos = Math.Round(x, 2);
							var ypos = Math.Round(y, 2);
							AddFastener(fasteners, xpos, ypos, nailLength);
						}

						if (i - length < NailSpacing.Millimeters / 2)
						{
							AddFastener(fasteners, End.X, End.Y, nailLength);
						}
						break;
					}
				case NailLineToFastenersMethod.DistributedBetweenSameCC:
					{
						// This is (length % spacing) / 2, which is always below half a spacing, so
						// the next line always adds that half. For length 250 and spacing 100, the
						// offset is 75, giving nails at 0, 75, 175 and 250.
						var offset = length % NailSpacing.Millimeters / 2;
						if (offset < NailSpacing.Millimeters / 2) offset += NailSpacing.Millimeters / 2;

						AddFastener(fasteners, Start.X, Start.Y, nailLength);

						for (double i = offset; i <= length; i += NailSpacing.Millimeters)
						{
							var x = Start.X + Math.Cos(angle) * i;
							var y = Start.Y + Math.Sin(angle) * i;
							var xpos = Math.Round(x, 2);
							var ypos = Math.Round(y, 2);
							AddFastener(fasteners, xpos, ypos, nailLength);
						}

						AddFastener(fasteners, End.X, End.Y, nailLength);
						break;
					}
				case NailLineToFastenersMethod.DistributedBetweenReducedCC:
					{
						// Shrinks the spacing so the intervals fit evenly with nails at both ends.
						// Length 250 and spacing 100 give 3 intervals of 83.33, so there are four
						// nails.
						var numberOfIntervals = Math.Ceiling(length / NailSpacing.Millimeters);
						var realCC = length / numberOfIntervals;
						for(int i = 0; i <= numberOfIntervals; i++)
						{
							var combinedLength = i * realCC;
							var x = Start.X + Math.Cos(angle) * combinedLength;
							var y = Start.Y + Math.Sin(angle) * combinedLength;
							var xpos = Math.Round(x, 2);
							var ypos = Math.Round(y, 2);
							AddFastener(fasteners, xpos, ypos, nailLength);
						}
						break;
					}
			}
		}

		return fasteners;
	}

	/// <summary>
	/// Every nail's head uses Start.Z and its type is ToolIndex, whatever End.Z is.
	/// </summary>
	void AddFastener(List<Fastener> fasteners, double nailX, double nailY, double nailLength)
	{
		Fastener fastener = new Fastener
		{
			HeadPosition = new(nailX, nailY, Start.Z),
			TipPosition = new(nailX, nailY, Start.Z + nailLength),
			Type = ToolIndex
		};
		fasteners.Add(fastener);
	}
}
