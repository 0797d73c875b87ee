/*
 * Models a plain stud held on one ST line. Parse consumes exactly one line without checking its
 * function id, so the caller decides which line it gets; TopSill and StudLongitudal reuse this
 * parsing.
 */
using System;
using UnitsNet;
using UnitsNet.Units;

namespace Obnevex.LibCDT.Components
{
    [Component("ST")]
    public class Stud : BaseComponent
    {
        public string? Type { get; set; }

        public string? Length { get; set; }

        public string? Measurement { get; set; }

        public string? Quality { get; set; }

        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Type), nameof(Length), nameof(Measurement), nameof(Quality))]
        public override void Parse(CDTFileReader reader)
        {
            (double height, double depth, double width, double x, double y, double z,
                string Type, string Length, string Measurement, string Quality) =
                reader.ReadLineOrThrow().GetValues<
                double, double, double, double, double, double,
                string, string, string, string>()!;
            // The ten values come as height, depth, width, x, y, z, then Type, Length,
            // Measurement, Quality; Write passes Dimensions, Position and the four strings in that
            // same order.
            Dimensions = new Dimension(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
            Position = new Position(x, y, z);
            this.Type = Type;
            this.Length = Length;
            this.Measurement = Measurement;
            this.Quality = Quality;
        }

        public override void Write(ICDTWriter builder)
        {
            builder.WriteLine("ST",
                Dimensions, Position,
                Type, Length, Measurement, Quality);
        }
    }
}
