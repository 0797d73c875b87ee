/// <summary>
/// Adds nothing to BlockReferenceBase; its constructor forwards all three arguments unchanged.
/// </summary>
class NestedBlockEntity : BlockReferenceBase
{
    public NestedBlockEntity(devDept.Eyeshot.Entities.Entity e, System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> bs, bool frze)
        : base(e, bs, frze)
    {
    }
}
