/*
 * Holds one notch read from a single NOT line, which StudAngular passes in while collecting a
 * stud's notches. The internal constructor splits the line into thirteen values in fixed order:
 * three sizes, three coordinates, three angles, then four strings.
 */
using System;
using UnitsNet;
using UnitsNet.Units;

namespace Obnevex.LibCDT.Components
{
    public class Notch
    {
        public Dimension Dimensions { get; set; }

        public Position Position { get; set; }

        public double VerticalAngle { get; set; }

        public double HorizontalAngle { get; set; }

        public double RotationAngle { get; set; }

        public string Quality { get; set; }

        public string Measurement { get; set; }

        public string Length { get; set; }

        public string Type { get; set; }

        internal Notch(string input)
        {
            (double height, double depth, double width, double x, double y, double z,
                double VerticalAngle, double HorizontalAngle, double RotationAngle,
                string Quality, string Measurement, string Length, string Type) = input.GetValues<
                double, double, double, double, double, double,
                double, double, double,
                string, string, string, string>()!;
            // Sizes come in height, depth, width order and go through ToMillimeters; coordinates
            // and angles are kept as read.
            Dimensions = new Dimension(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
            Position = new Position(x, y, z);
            this.VerticalAngle = VerticalAngle;
            this.HorizontalAngle = HorizontalAngle;
            this.RotationAngle = RotationAngle;
            // The four strings arrive as Quality, Measurement, Length, Type, the reverse of a stud
            // line's order.
            this.Quality = Quality;
            this.Measurement = Measurement;
            this.Length = Length;
            this.Type = Type;
        }
    }
}
