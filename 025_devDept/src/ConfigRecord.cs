/// <summary>
/// Plain data record with public length, version, marker, name, block and terminator fields, whose
/// Owner also serves as the BindableBase root node through explicit interface members.
/// </summary>
internal sealed class ConfigRecord :
    BindableBase
{
    #region public properties

    public OwnerRef Owner
    {
        get { return this.owner; }
        set { this.owner = value; }
    }

    OwnerRef BindableBase.GetRootNode() { return Owner; }
    void BindableBase.SetRootNode(OwnerRef value) { Owner = value; }

    #endregion

    #region public fields

    public uint Length;
    public ushort Version;
    public char Marker;
    public string[] Names;
    public BlockInfo[] Blocks;
    public char Terminator;

    #endregion

    #region private fields

    private OwnerRef owner;

    #endregion
}
