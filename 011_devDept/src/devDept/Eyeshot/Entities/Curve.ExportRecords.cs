namespace devDept.Eyeshot.Entities {
    public partial class Curve {
        internal override void ExportObj(ref int a, System.IO.TextWriter b, ref int c, ref int d, ref int e, System.IO.TextWriter f, devDept.Eyeshot.LayerKeyedCollection g, string h, devDept.Eyeshot.MaterialKeyedCollection i, double j, double k, devDept.Eyeshot.BlockKeyedCollection l, devDept.Geometry.linearUnitsType m) {
            WriteObjAsLines(ref a, b, ref c, ref d, ref e, f, g, h, i, j, k, l);
        }
    }
}
