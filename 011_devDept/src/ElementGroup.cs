internal sealed class ElementGroup:Element2 {
    private ContainerNode first;
    private ContainerNode second;
    private ContainerNode third;
    private System.Collections.Generic.List<int> indices;
    private System.Collections.Generic.List<ContainerNode> members;
    internal ElementGroup(CommandNode command,System.Collections.Generic.Dictionary<int,Element2> elements,ref int counter,bool flag) :base(command.Index,command.Name,string.Empty,elements,ref counter,flag) {
        first=null;second=null;third=null;indices=null;
        members=new System.Collections.Generic.List<ContainerNode>();
        command.GetIntRow(0,ref indices);
    }
    /// <summary>
    /// Only two or three indices are resolved; other counts leave members empty. An index that
    /// fails to resolve or is not a ContainerNode adds a null member.
    /// </summary>
    internal override void Reset(System.Collections.Generic.Dictionary<int,Element2> elements,bool flag) {
        if (indices!=null && indices.Count==3) {
            first=Element2.Find(indices[0],elements) as ContainerNode;
            second=Element2.Find(indices[1],elements) as ContainerNode;
            third=Element2.Find(indices[2],elements) as ContainerNode;
            members.Add(first);
            members.Add(second);
            members.Add(third);
        }
        if (indices!=null && indices.Count==2) {
            first=Element2.Find(indices[0],elements) as ContainerNode;
            second=Element2.Find(indices[1],elements) as ContainerNode;
            members.Add(first);
            members.Add(second);
        }
    }
    /// <summary>
    /// Hands out the group's own list, so changes made by the caller change this group's members.
    /// </summary>
    internal void GetElements(ref System.Collections.Generic.List<ContainerNode> result) {
        result=members;
    }
}
