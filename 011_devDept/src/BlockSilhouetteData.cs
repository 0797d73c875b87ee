/// <summary>
/// Passes the entity, the block reference stack and the project flag to the base silhouette data
/// constructor, and adds nothing of its own.
/// </summary>
internal sealed class BlockSilhouetteData : devDept.Eyeshot.SilhoWireAndTriangleData
{
    public BlockSilhouetteData(devDept.Eyeshot.Entities.Entity entity, System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> blockReferencesInMaterialAndColorPath, bool project) : base(entity, blockReferencesInMaterialAndColorPath, project)
    {

    }
}
