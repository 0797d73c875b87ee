/*
 * Parses and writes a subassembly block: a SUB header line, the lines inside it, and a closing
 * SUE; marker. The header holds height, depth, width, x, y, z and a designation. Parse treats
 * every non-blank line before the marker as a plain Stud, whatever its function id, and Write
 * rebuilds the block by writing the header, each child in order, then the marker.
 */
using Obnevex.LibCDT.Operations;
using System.Collections.Generic;
using UnitsNet;
using UnitsNet.Units;

namespace Obnevex.LibCDT.Components
{
    [Component("SUB")]
    public class Subassembly : ISubComponent
    {
        public IEnumerable<IOperation> Operations { get; } = new List<IOperation>();

        public Dimension Dimensions { get; set; }

        public Position Position { get; set; }

        public string? Designation { get; set; }

        public CDTList<IComponent> Components { get; } = new();

        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Designation))]
        public void Parse(CDTFileReader reader)
        {
            var line = reader.ReadLineOrThrow();
            (double height, double depth, double width, double x, double y, double z,
                string designation) = line.GetValues<
                double, double, double, double, double, double, string>();
            Designation = designation;
            Position = new Position(x, y, z);
            Dimensions = new Dimension(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
            // Stops at SUE; or at the end of input; the marker is only peeked here and consumed
            // after the loop.
            while ((line = reader.PeekLine()) != null && line != FunctionEnds.SUBASSEMBLY_END)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    reader.ReadLine();
                    continue;
                }
                var component = new Stud();
                component.Parse(reader);
                Components.Add(component);
            }
            if (line == FunctionEnds.SUBASSEMBLY_END)
            {
                line = reader.ReadLine();
            }
        }

        public void Write(ICDTWriter builder)
        {
            builder.WriteLine("SUB", Dimensions, Position, Designation);
            foreach (var component in Components)
            {
                component.Write(builder);
            }
            builder.WriteLine(FunctionEnds.SUBASSEMBLY_END);
        }
    }
}
