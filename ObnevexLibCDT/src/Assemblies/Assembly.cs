/*
 * Holds the shared header of an assembly: sizes, position, designation and a component list. Parse
 * reads one line of six numbers and a designation, and subclasses call it before reading their own
 * following lines.
 */
using Obnevex.LibCDT.Components;
using UnitsNet;
using UnitsNet.Units;

namespace Obnevex.LibCDT.Assemblies
{
    public abstract class Assembly
    {
        public Dimension Dimensions { get; set; }

        public Position Position { get; set; }

        public string? Designation { get; set; }

        /// <summary>
        /// It starts empty, so subclass parsers can add to it at once.
        /// </summary>
        public CDTList<IComponent> Components { get; set; } = new();

        /// <summary>
        /// After parsing, Designation is treated as non-null for nullable analysis.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Designation))]
        public virtual void Parse(CDTFileReader reader)
        {
            (double height, double depth, double width, double x, double y, double z,
                string designation) = reader.ReadLineOrThrow().GetValues<
                double, double, double, double, double, double, string>();
            // Only the three sizes are read as millimetres; the position values are kept
            // unconverted.
            Dimensions = new Dimension(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
            Position = new Position(x, y, z);
            Designation = designation;
        }
    }
}
