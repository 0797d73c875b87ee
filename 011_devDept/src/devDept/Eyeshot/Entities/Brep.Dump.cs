using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// Appends the geometrical properties of the solid (or of a mesh, for Mesh.Dump) to a dump, in the
        /// form Face.Dump writes those of a face; values not computed are NaN.
        /// </summary>
        internal static StringBuilder AddDumpItems(StringBuilder sb, double area, Point3D centroidArea, double volume, Point3D centroidVolume, double mass, double convertedDensity,
            linearUnitsType linearUnits, massUnitsType massUnits, MaterialKeyedCollection materials, LayerKeyedCollection layers)
        {
            string units = linearUnits.ToString().ToLower();
            string massUnitsName = massUnits.ToString().ToLower();

            sb.AppendLine();
            sb.AppendLine("***" + Utility.Tr("geometricalProperties") + "***");
            sb.AppendLine("-Data----------------");
            sb.AppendLine("Units " + units);
            sb.AppendLine("Mass " + massUnitsName);
            sb.AppendLine("Surface area " + area.ToString("N02") + " square " + units);
            sb.AppendLine("Surface area Center " + centroidArea);
            sb.AppendLine("Volume " + volume.ToString("N02") + " cubic " + units);
            sb.AppendLine("Volume Center " + centroidVolume);
            sb.AppendLine("Density " + convertedDensity.ToString("N02") + " " + massUnitsName + " per cubic " + units);
            sb.AppendLine("Mass " + mass.ToString("N02") + " " + massUnitsName);

            return sb;
        }
    }
}
