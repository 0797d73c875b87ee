/*
 * FST operation: one fastener, from head to tip position, with an integer type and a free-text
 * comment, parsed and written in that order.
 */
using System.Diagnostics.CodeAnalysis;
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("FST")]
public class Fastener : IOperation
{
	public Position HeadPosition { get; set; }
	public Position TipPosition { get; set; }
	public int Type { get; set; }
	public string Comment { get; set; }

	/// <summary>
	/// Tells the compiler that Comment is non-null once Parse returns.
	/// </summary>
	[MemberNotNull(nameof(Comment))]
	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		var (startX, startY, startZ, endX, endY, endZ, type, note) = line.GetValues<double, double, double, double, double, double, int, string>();
		Comment = note;
		// NailLine.ToFasteners fills this same Type slot with its ToolIndex.
		Type = type;
		HeadPosition = new(startX, startY, startZ);
		TipPosition = new(endX, endY, endZ);
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("FST", HeadPosition, TipPosition, Type, Comment);
	}
}
