internal sealed class ColorItem
{
    public readonly devDept.Eyeshot.Entities.Brep.Face SourceFace;
    public readonly devDept.Eyeshot.Entities.FastMesh SourceMesh;

    public ColorItem(devDept.Eyeshot.Entities.Brep.Face face, devDept.Eyeshot.Entities.FastMesh mesh)
    {
        this.SourceFace = face;
        this.SourceMesh = mesh;
    }
}
