/*
 * Element that carries a single 3D point, writing it to and reading it from a comma-separated
 * parameter line.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class PointLabel : ElementBase2 {
    private Point3D position;

    /// <summary>
    /// Both position constructors set entity type 116 and the looked-up label; this one uses black
    /// and no bounding box.
    /// </summary>
    public PointLabel(Point3D pt, string name)
        : base(StringResolver.Lookup(966157161), false, name, System.Drawing.Color.Black) {
        EntityType = 116;
        EntityLabel = StringResolver.Lookup(966191973);
        this.position = pt;
    }

    public PointLabel(Point3D pt, bool bbox, string name, System.Drawing.Color color)
        : base(StringResolver.Lookup(966157161), bbox, name, color) {
        EntityType = 116;
        EntityLabel = StringResolver.Lookup(966191973);
        this.position = pt;
    }

    /// <summary>
    /// This constructor does not set the position; it stays unset until ReadParameters assigns it.
    /// </summary>
    public PointLabel(int nClass, int lineEntity, int lineFont, int lineColour, bool bShowed, bool bSelected, int nMaterial)
        : base(nClass, lineEntity, lineFont, lineColour, bShowed, bSelected, nMaterial) {
    }

    public Point3D GetPosition() {
        return this.position;
    }

    /// <summary>
    /// The base writes its fields first. X and Y follow, each ended with a comma, and Z ends the
    /// record with a semicolon.
    /// </summary>
    public override void WriteParameters(Dictionary<string, int> DicDim) {
        base.WriteParameters(DicDim);
        WriteValue(this.GetPosition().X, ',');
        WriteValue(this.GetPosition().Y, ',');
        WriteValue(this.GetPosition().Z, ';');
    }

    /// <summary>
    /// Needs at least four fields: field 0 is skipped and fields 1 to 3 become X, Y and Z. Shorter
    /// lines fall back to the origin instead of failing.
    /// </summary>
    public override void ReadParameters(string line, List<ElementBase2> List) {
        string[] word = ElementBase2.SplitFields(line);
        if (word.Length > 3) {
            this.position = new Point3D(devDept.Geometry.Utility.DoubleParse(word[1]), devDept.Geometry.Utility.DoubleParse(word[2]), devDept.Geometry.Utility.DoubleParse(word[3]));
        } else {
            this.position = Point3D.Origin;
        }
    }
}
