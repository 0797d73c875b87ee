internal sealed class SourceNode:DefaultScaleElement {
    private string primaryText;
    private string secondaryText;
    private string label;
    private int parentIndex=-1;
    internal SourceNode(CommandNode command,System.Collections.Generic.Dictionary<int,Element2> elements,ref int counter,bool flag) :base(command,elements,ref counter,flag) {
        label=command.GetString(0);
        primaryText=command.GetString(1);
        secondaryText=command.GetString(2);
        DefaultScale=command.GetDouble(0,0);
        parentIndex=command.GetInt(0,0);
    }
    /// <summary>
    /// Runs after all elements exist. Parent is set only when the index resolves, and becomes null
    /// if the element found is not a ContainerNode.
    /// </summary>
    internal override void Reset(System.Collections.Generic.Dictionary<int,Element2> elements,bool flag) {
        Element2 element=Element2.Find(parentIndex,elements);
        if (element!=null) {
            Parent=element as ContainerNode;
        }
    }
}
