/*
 * Parses an angular stud: one STA header line followed by any number of CUT and NOT lines, each
 * stored as a Cut or a Notch. The header extends the stud layout with three angles placed between
 * the coordinates and the four strings. An STE line closes the stud and is consumed, but it is
 * optional: the loop also ends on any other id or at the end of input, so a missing STE does not
 * make parsing fail.
 */
using System;
using System.Collections.Generic;
using UnitsNet;
using UnitsNet.Units;

namespace Obnevex.LibCDT.Components
{
    [Component("STA")]
    public class StudAngular : Stud
    {
        public double VerticalAngle { get; set; }

        public double HorizontalAngle { get; set; }

        public double RotationAngle { get; set; }

        public List<Cut> Cuts { get; set; } = new List<Cut>();

        public List<Notch> Notches { get; set; } = new List<Notch>();

        public override void Parse(CDTFileReader reader)
        {
            var line = reader.ReadLineOrThrow();
            (double height, double depth, double width, double x, double y, double z,
                double VerticalAngle, double HorizontalAngle, double RotationAngle,
                string Type, string Length, string Measurement, string Quality) =
                line.GetValues<
                double, double, double, double, double, double,
                double, double, double,
                string, string, string, string>()!;
            this.Type = Type;
            this.Length = Length;
            this.Measurement = Measurement;
            this.Quality = Quality;
            Dimensions = new Dimension(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
            Position = new Position(x, y, z);
            this.VerticalAngle = VerticalAngle;
            this.HorizontalAngle = HorizontalAngle;
            this.RotationAngle = RotationAngle;

            bool staEnd = false;
            // staEnd is tested after the peek, so the stopping line is peeked once more but never
            // read here.
            while ((line = reader.PeekLine()) != null && !staEnd)
            {
                // A line with any other function id ends the stud and is left unconsumed for the
                // next section.
                switch (line.GetFunctionId())
                {
                    case "CUT":
                        // Each case reads the line it peeked, so the reader advances exactly one
                        // line per CUT or NOT.
                        Cuts.Add(new Cut(reader.ReadLineOrThrow()));
                        break;
                    case "NOT":
                        Notches.Add(new Notch(reader.ReadLineOrThrow()));
                        break;
                    case "STE":
                        reader.ReadLine();
                        staEnd = true;
                        break;
                    default:
                        staEnd = true;
                        break;
                }
            }
        }

        public override void Write(ICDTWriter builder)
        {
            // Passes the header fields in the order Parse reads them.
            builder.WriteLine("STA", Dimensions, Position,
                VerticalAngle, HorizontalAngle, RotationAngle,
                Type, Length, Measurement, Quality);
        }
    }
}
