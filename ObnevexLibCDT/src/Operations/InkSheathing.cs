/*
 * INKT operation: a text mark along a line from a start to an end position. Parse reads six
 * coordinates then the text, and Write emits them in the same order.
 */
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("INKT")]
public class InkSheathing : IOperation
	{
		public Position Start { get; set; }
		public Position End { get; set; }
		public string Text { get; set; }

        public void Parse(CDTFileReader input)
        {
			var line = input.ReadLineOrThrow();
			var (startX, startY, startZ, endX, endY, endZ, text) = line.GetValues<double, double, double, double, double, double, string>();
			Start = new(startX, startY, startZ);
			End = new(endX, endY, endZ);
			Text = text;
		}

        public void Write(ICDTWriter writer)
        {
            writer.WriteLine("INKT", Start, End, Text);
        }
    }
