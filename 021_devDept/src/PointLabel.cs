using System.Collections.Generic;
using devDept.Geometry;

internal sealed class PointLabel : EntityBase {
    private Point3D position;

    public PointLabel(Point3D pt, string name)
        : base(StringResolver.Lookup(966157161), false, name, System.Drawing.Color.Black) {
        fdd = 116;
        fde = StringResolver.Lookup(966191973);
        this.position = pt;
    }

    public PointLabel(Point3D pt, bool bbox, string name, System.Drawing.Color color)
        : base(StringResolver.Lookup(966157161), bbox, name, color) {
        fdd = 116;
        fde = StringResolver.Lookup(966191973);
        this.position = pt;
    }

    public PointLabel(int nClass, int lineEntity, int lineFont, int lineColour, bool bShowed, bool bSelected, int nMaterial)
        : base(nClass, lineEntity, lineFont, lineColour, bShowed, bSelected, nMaterial) {
    }

    public Point3D GetPosition() {
        return this.position;
    }

    public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> DicDim) {
        base.__naa05eddb6fd2209db336fa15(DicDim);
        fet(this.GetPosition().X, ',');
        fet(this.GetPosition().Y, ',');
        fet(this.GetPosition().Z, ';');
    }

    public override void ParseArguments(string line, List<EntityBase> List) {
        string[] word = EntityBase.few(line);
        if (word.Length > 3) {
            this.position = new Point3D(devDept.Geometry.Utility.DoubleParse(word[1]), devDept.Geometry.Utility.DoubleParse(word[2]), devDept.Geometry.Utility.DoubleParse(word[3]));
        } else {
            this.position = Point3D.Origin;
        }
    }
}
